/*
 * Applies an effect to an actor according to zoneType: a buff, fire damage, or ending the battle
 * when a character of the matching team touches it. OnStartGame sets the started flag, replays
 * DoAction for actors collected before the game began, then clears that list.
 */
using UnityEngine;

public class SpecialZone : Zone
{
    public Buff buff;
    public int damageRatio;
    public string dmgSound;
    public enum ZoneType
    {
        Buff,
        Damage,         //불길
        BattleEnd_UserWin,
        BattleEnd_ComWin,
        Death,          //죽는 존
    }
    public ZoneType zoneType;
    protected AttackInfo attackInfo = new AttackInfo();

    void Start()
    {
        // Copies the configured sound into the attack info used for fire damage.
        attackInfo.dmgSound = dmgSound;
    }

    public override void DoAction(Actor target)
    {
        if (target != null)
        {
            if (zoneType == ZoneType.Buff)
            {
                if (buff.type == BuffType.HpRecovery && !buff.IsDebuff())
                {
                    // Clones the buff so that scaling its value does not change the shared buff.
                    Buff newBuff = buff.Clone() as Buff;

                    // The buff value is a percentage of the target's max HP: max HP 500 with value
                    // 10 gives 50.
                    newBuff.value = (target.maxHp * buff.value) / 100;

                    target.AttachBuff(newBuff, true, false);
                }
                else
                {
                    // Other buffs attach the shared buff instance itself.
                    target.AttachBuff(buff, true, false);
                }
            }
            else if (zoneType == ZoneType.Damage)
            {
                int damage = BattleHelper.CalculateDamage(this, target, AttackType.AttackType_SpecialZoneFire);

                target.Damage(null, AttackType.AttackType_SpecialZoneFire, damage, attackInfo, false);
            }
            else if (zoneType == ZoneType.BattleEnd_UserWin)
            {
                // Only a character of the same team ends the battle. Other actors of that team do
                // nothing here.
                if (target.side == TeamSide.UserTeam)
                {
                    if (target.isCharacter)
                    {
                        BattleController.instance.EndGame(TeamSide.UserTeam, BattleController.BattleDefeatReason.DestroyMainMapObject);
                    }
                }
            }
            else if (zoneType == ZoneType.BattleEnd_ComWin)
            {
                if (target.side == TeamSide.ComTeam)
                {
                    if (target.isCharacter)
                    {
                        BattleController.instance.EndGame(TeamSide.ComTeam, BattleController.BattleDefeatReason.DestroyMainMapObject);
                    }
                }
            }
            // The base action runs for every non-null target whatever the zone type, Death
            // included, which has no branch of its own.
            base.DoAction(target);
        }
    }

    public void OnStartGame()
    {
        // The flag is set before the replay, and the list is cleared afterwards.
        startgame = true;

        foreach (var it in preGamestartActors)
        {
            DoAction(it);
        }

        preGamestartActors.Clear();
    }
}
