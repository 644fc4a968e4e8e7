/*
 * Zone that, when a character touches it, points the battle camera at targetZone. If that
 * character is on the user team, it also moves every user-team character there.
 */
using UnityEngine;
using System.Collections;

public class TeamWarpZone : Zone
{
    public Transform targetZone;

    private TeamWarpZone()
    {
        // The zone counts as started from construction, so it acts before OnStartGame.
        startgame = true;
    }

    public override void DoAction(Actor target)
    {
        // The cast to Character relies on the "Character" tag check.
        if (targetZone != null && target != null && target.tag == "Character")
        {
            Character c = (Character)target;
            if (c.side == TeamSide.UserTeam)
            {
                // The camera chases the target for either team, but characters are moved only for
                // user-team triggers.
                StartCoroutine(MoveCharacter());
            }
            BattleController.instance.battleCamera.ChaseTransform(targetZone.transform, true);
            base.DoAction(target);
        }
    }

    IEnumerator MoveCharacter()
    {
        foreach (var it in BattleController.instance.userTeam.characters)
        {
            // One character is moved per frame, keeping its z, with a random vertical offset of 0
            // to 2 and its velocity cleared.
            it.Value.transform.position = new Vector3(targetZone.position.x, targetZone.position.y + Random.Range(0.0f, 2.0f), it.Value.transform.position.z);
            it.Value.rigidbody.velocity = Vector3.zero;
            yield return null;
        }
    }
}
