/*
 * Runs a character's area attack. It plays the attack animation unless the action is a GoAction,
 * plays the area effect and sound around the trigger, and picks the opposing team. It then hits
 * every boss part, character and map object of that team that lies within range. Boss parts and
 * characters are measured centre to centre, less their sphere radius. Map objects are measured
 * along a ray to their collider bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterActionAreaAttack : CharacterActionBase
{
    public override void DoAction(Character trigger, Actor target, Vector2 goDir)
    {
        if (CharacterActionType.GoAction != actionType) { trigger.PlayAnimation("attack"); }
        int dis = range;
        EffectManager.Inst.PlayAreaAttackEffect(missile_prefab, trigger.centerPos, dis);
        SoundManager.Inst.Play(atk_sound);
        Team team = null;

       
        // A trigger on ComTeam attacks userTeam, and a trigger on any other side attacks comTeam.
        if (trigger.side == TeamSide.ComTeam)
        {
            team = BattleController.instance.userTeam;
        }
        else
        {
            team = BattleController.instance.comTeam;
        }

        if (team)
        {
            foreach (KeyValuePair<int, BigBoss> boss in team.bosses)//bossart를 보유한대상
            {
                foreach (BossParts bp in boss.Value.bosspartslist)
                {
                    // A part counts when its collider edge is inside range. For example, a centre
                    // 120 away with radius 20 at lossyScale.x 1.5 gives 120 - 30 = 90, which hits
                    // when range is 100.
                    Vector3 disVec = bp.centerPos - trigger.centerPos;
                    float r = bp.GetComponent<SphereCollider>().radius;
                    r *= bp.transform.lossyScale.x;
                    
                    if (Mathf.Abs(disVec.magnitude) - r < dis)
                    {
                        trigger.AreaAttack(bp, AttackType.AttackType_Area, new AttackInfo(), 0.01f);
                    }
                }
            }

            foreach (KeyValuePair<long, Character> chr in team.characters)//일반유닛
            {
                Vector3 disVec = chr.Value.centerPos - trigger.centerPos;
                // Unlike boss parts, the character's sphere radius is used without its transform
                // scale.
                float r = chr.Value.GetComponent<SphereCollider>().radius;
                if (Mathf.Abs(disVec.magnitude) - r < dis)
                {
                    trigger.AreaAttack(chr.Value, AttackType.AttackType_Area, new AttackInfo(), 0.01f);
                }
            }

            foreach (KeyValuePair<int, MapObject> mapObj in team.mapObjects)//포탑
            {
                Vector3 disVec = mapObj.Value.centerPos - trigger.centerPos;
                Collider mapObjCollider = mapObj.Value.collider;
                if (mapObjCollider)
                {
                    float m = 0f;
                    // m is the distance from the trigger's centre along the ray to where the ray
                    // enters the collider's bounds, and this is compared with range instead of the
                    // centre distance.
                    mapObjCollider.bounds.IntersectRay((new Ray(trigger.centerPos, disVec.normalized)), out m);
                    if (m <= dis)
                    {
                        AttackInfo info;
                        info.atkSound = string.Empty;
                        info.dmgSound = dmg_sound;
                        trigger.AreaAttack(mapObj.Value, AttackType.AttackType_Area, new AttackInfo(), 0.01f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the area effect prefab from Resources/Prefabs/AreaAttack by the configured name. When
    /// the name is empty, missile_prefab keeps whatever the base setup left in it.
    /// </summary>
    public override void SetActionInfo(GameDB.ActionImplInfo actionInfo)
    {
        base.SetActionInfo(actionInfo);

        if (!string.IsNullOrEmpty(actionInfo.effect.effect_prefab))
        {
            missile_prefab = Resources.Load("Prefabs/AreaAttack/" + actionInfo.effect.effect_prefab) as GameObject;
        }
    }
}
