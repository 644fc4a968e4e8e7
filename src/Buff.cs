/*
 * Holds one turn-limited stat effect (type, amount, duration, casting team, optional character id
 * and effect names) and derives its presentation. IsDebuff classifies it, PlayStateAnimation
 * spawns an up, down or state indicator under the target's damage UI, and GetBuffEffectName maps
 * type and sign of value to an effect name, which a character lookup can override. Clone copies
 * every field into a new instance.
 */
using UnityEngine;

[System.Serializable]
public class Buff : System.ICloneable
{
	public BuffType type;
	public int value;
	public int turn_duration;
    public int characterId;
    public TeamSide castTeam;
    public string effect_target_Name;
    public string effect_my_Name;


	public Buff(BuffType type, int val, int dur, TeamSide team, string effect_target =null, string effect_my= null)
	{
		this.type = type;
		this.value = val;
		this.turn_duration = dur;
        // Zero means no character, so GetBuffEffectName skips the character lookup.
        this.characterId = 0;
        this.castTeam = team;

        this.effect_target_Name = effect_target;
        this.effect_my_Name = effect_my;
	}
    public Buff(BuffType type, int val, int dur, int characterId, TeamSide team, string effect_target =null, string effect_my= null)
    {
        this.type = type;
        this.value = val;
        this.turn_duration = dur;
        this.characterId = characterId;
        this.castTeam = team;

        this.effect_target_Name = effect_target;
        this.effect_my_Name = effect_my;
    }

    public object Clone()
	{
		// Uses the full constructor so characterId and both effect names carry over; the copy
		// holds the same string references.
		Buff retValue = new Buff(this.type, this.value, this.turn_duration, this.characterId, this.castTeam, effect_target_Name, effect_my_Name);
		return retValue;
	}

	public bool IsDebuff()
	{
		// These two types are debuffs whatever their value; any other type is a debuff only when
		// value is negative, so 0 is not.
		if(this.type == BuffType.InActiveSkill || this.type == BuffType.Sturn)
			return true;

		if(this.value < 0)
			return true;

		return false;
	}

    public void PlayStateAnimation(Actor target)
	{
        string animationImageName = string.Empty;
		switch(type)
		{
			case BuffType.Power:
                animationImageName = "ATK";
				break;

			case BuffType.Defence:
                animationImageName = "DEF";
				break;

			case BuffType.Speed:
                animationImageName = "SPD";
				break;

            case BuffType.TornadoImmune:
                animationImageName = "TornadoImmune";
                break;

            case BuffType.TowerDefence:
                animationImageName = "TowerDefence";
                break;
        }

		// Types other than the five above leave the name empty and show nothing.
		if(animationImageName != string.Empty)
		{
            DamageUIController damageUIController = target.getDamageUI;
            if (type == BuffType.TornadoImmune || type == BuffType.TowerDefence)
            {
                // The effect object is named after its image, so a second TornadoImmune or
                // TowerDefence buff finds the existing child and adds no duplicate.
                Transform childTransform = damageUIController.transform.FindChild(animationImageName);
                if (childTransform != null)
                    return;

                GameObject FX =  CommonTools.AddChild(damageUIController.gameObject, Resources.Load("Prefabs/Effects/StateEffectPrefab2") as GameObject, false);
                FX.name = animationImageName;
                StateBuffUpEffect stateBuffUpEffect = FX.GetComponent<StateBuffUpEffect>();
                stateBuffUpEffect.Play(animationImageName, this.value);
            }
            else
            {
                // Zero counts as an increase here and uses the up prefab, whereas
                // GetBuffEffectName sends a Power, Defence or Speed value of 0 to the DeBuff name.
                if (value >= 0)
                {
                    GameObject stateBuffUpObj = CommonTools.AddChild(damageUIController.gameObject, Resources.Load("Prefabs/Effects/StateEffectPrefab2") as GameObject, false);
                    StateBuffUpEffect stateBuffUpEffect = stateBuffUpObj.GetComponent<StateBuffUpEffect>();
                    stateBuffUpEffect.Play(animationImageName, this.value);
                }
                else
                {
                    GameObject stateBuffDownObj = CommonTools.AddChild(damageUIController.gameObject, Resources.Load("Prefabs/Effects/StateEffectPrefab3") as GameObject, false);
                    StateBuffDownEffect stateBuffDownEffect = stateBuffDownObj.GetComponent<StateBuffDownEffect>();
                    stateBuffDownEffect.Play(animationImageName, this.value);
                }
            }
        }
    }

    public string GetBuffEffectName()
    {
        GameDB.CharacterInfo charInfo = null;
        // A zero id skips the GameDB lookup; a non-zero id needs GameDB.instance to exist.
        if (characterId != 0)
        {
            charInfo = GameDB.instance.GetCharacterInfo(characterId);
        }

        // A matching character overrides every buff type, so its buffs always use FX_Shild_Angel.
        if (charInfo != null && charInfo.character_original_id == 405)
        {
            return "FX_Shild_Angel";
        }

        switch (type)
        { 
            case BuffType.Power:
                if (value > 0) 
                    return "FX_Buff_PowerUP";
                else
                    return "FX_DeBuff_PowerDown";
                
            case BuffType.Defence:
                if (value > 0)
                    return "FX_Buff_DefenceUP";
                else
                    return "FX_DeBuff_DefenceDown";
                
            case BuffType.Speed:
                if (value > 0)
                    return "FX_Buff_SpeedUP";
                else
                    return "FX_DeBuff_SpeedDown";
                
            case BuffType.InActiveSkill:
                return "FX_DeBuff_BlockMagic";
                
            case BuffType.TornadoImmune:
                return "FX_Shild01";
                
            case BuffType.TowerDefence:
                return "FX_Shild02";

            case BuffType.DefenceSpecificChar:
                return "FX_Shild_Angel";

            default:
                // Sturn and any other unlisted type have no effect name.
                return null;
        }
    }

    public override string ToString()
    {
        // A Power buff with value 10 lasting 3 turns prints "Power v:10 d:3".
        return type.ToString() + " v:" + value + " d:" + turn_duration;
    }
}
