/*
 * Teleports an actor that triggers the zone to a random point within 50 units of targetZone on
 * each axis, keeping the actor's z. For a character, GetSafePosition may replace that point, and
 * the user team's acting character gets its controller reinitialised. If the arrival point
 * overlaps an actor already inside the target Zone, the actor is nudged once. Archers and
 * BlackWizards get the camera to follow them. Zone's effect and sound play last.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarpZone : Zone
{
    public Transform targetZone;

    /// <summary>
    /// Warp zones start with startgame true, so Zone's Always handling acts on them from the first
    /// entry.
    /// </summary>
    private WarpZone()
    {
        startgame = true;
    }

    public override void DoAction(Actor target)
    {
        if(targetZone != null && target != null)
        {
            float xRange = UnityEngine.Random.Range(-50f, 50f);
            float yRange = UnityEngine.Random.Range(-50f, 50f);
            Vector3 safePosition = new Vector3(targetZone.position.x+xRange, targetZone.position.y+yRange, target.transform.position.z);
            Character tc = target.GetComponent<Character>();
            //빙의된 캐릭터가 순간이동시 Actor를 컨트롤 할 수 없게됨.
            if (tc)
            {
                Vector3 pos = tc.GetSafePosition(safePosition);
                // A result of Vector3.zero from GetSafePosition counts as no answer, and the
                // random point is kept.
                if(pos != Vector3.zero)
                {
                    safePosition = pos;
                }

                //순간이동 후 우리팀의 턴이고 해당 캐릭터가 행동중이었다면 재빙의 해야 함.
                if (BattleController.instance.curAttackSide == TeamSide.UserTeam && BattleController.instance.userTeam.teamController.actingCharacter == tc)
                {
                    (BattleController.instance.userTeam.teamController as UserTeamController).InitReflect();
                }
            }
            SphereCollider scT = target.GetComponent<SphereCollider>();
            target.transform.position = safePosition;

            // Only the first overlapping resident is handled; the nudged point is not checked
            // again against others.
            foreach (KeyValuePair<int, Actor> kv in targetZone.GetComponent<Zone>().enteredActors)
            {
                if (kv.Value != null)
                {
                    SphereCollider sc = kv.Value.GetComponent<SphereCollider>();
                    if (IsOverlaped(scT, sc))
                    {
                        CommonTools.Log("OverLaped");
                        Vector2 lastMonsterDir = target.GetComponent<Actor>().lastVelocity;
                        // Example: lastVelocity (30, 40) has magnitude 50, which is not above 50,
                        // so the point shifts by half the resident's radius on both axes. At (60,
                        // 80), it shifts one radius along (0.6, 0.8).
                        if (lastMonsterDir.magnitude > 50)
                        {
                            Vector2 newDir = target.GetComponent<Actor>().lastVelocity.normalized;
                            safePosition.x = safePosition.x + (sc.radius * newDir.x);
                            safePosition.y = safePosition.y + (sc.radius * newDir.y);
                        }
                        else
                        {
                            safePosition.x = safePosition.x + (sc.radius / 2.0f);
                            safePosition.y = safePosition.y + (sc.radius / 2.0f);
                        }


                        target.transform.position = safePosition;
                        break;
                    }
                }
            }
            // 캐릭터일 경우 카메라 이동
            if (target.tag == "Character")
            {
                Character check = (Character)target;
                if (check.classType == CharacterClass.Archer || check.classType == CharacterClass.BlackWizard)
                {
                    BattleController.instance.battleCamera.ChaseTransform(target.transform, true);
                }
            }

            base.DoAction(target);
        }
    }

    /// <summary>
    /// Counts as overlap when the centres are closer than either radius, not closer than the sum of
    /// the radii.
    /// </summary>
    private bool IsOverlaped(SphereCollider c1, SphereCollider c2)
    {
        float distance = (c1.bounds.center - c2.bounds.center).magnitude;
        if (distance <= c1.radius || distance <= c2.radius)
        {
            return true;
        }

        return false;
    }
}
