/*
 * Turns one hit area of a giant boss into a damage target: each hit is scaled by the part's damage
 * ratio, passed to the actor damage logic and reported to the owning boss.
 */
using UnityEngine;

public class BossParts : Actor
{
    private float damageratio = 0.0f;
    public BigBoss bossObject { get; set; }

    private void Awake()
    {
        this.bossObject = null;
        base.Awake();
    }

    private void Start()
    {
        base.tag = "BigBoss";
        base.hp = 100000000;
        base.Start();
    }

    /// <summary>
    /// Called from BigBoss.Initialize with the boss's defence, this part's damage ratio and the
    /// boss's race.
    /// </summary>
    public void Init(int defense, float damage_ratio, CharacterRace characterRace)
    {
        this.statsBuffed[(int)eStatType.Defence] = defense;
        this.damageratio = damage_ratio;
        this.race = characterRace;
    }

    public override int Damage(Actor attacker, AttackType attackType, int damage, AttackInfo attackInfo, bool critical)
    {
        GameObject cri_effect = null;
        if(critical)
            cri_effect = BattleController.instance.battleEffect.PlayEffectCriDamage(this);
        else
            cri_effect = BattleController.instance.battleEffect.PlayEffectDamage(this);
        
        if(cri_effect != null)
        {
            CommonTools.ChangeLayersRecursively(cri_effect.transform, "3DObject");            
            float zOffset = BattleController.instance.battleCamera3D.transform.position.z;
            cri_effect.transform.position = new Vector3(cri_effect.transform.position.x, cri_effect.transform.position.y, zOffset + 10);
        }

        // Damage is scaled and truncated, so 99 at a ratio of 0.5 becomes 49. The result is sent
        // to the boss under this object's name, so bossObject must be set first. The same amount
        // is then added back to the part's own hp.
        int realdamage = base.Damage(attacker, attackType, (int)(damage * damageratio), attackInfo, critical);
        this.bossObject.SetDamage(realdamage, gameObject.name);
        this.hp += realdamage;

        return realdamage;
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
    }
}
