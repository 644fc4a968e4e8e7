using UnityEngine;

/// <summary>
/// The cut-in banner of a leader or ultimate skill: the caster's illustration with the skill's
/// name and description. It stays for its run time, then calls back and removes itself.
/// </summary>
public class LeaderSkillEffect : MonoBehaviour
{
	public UITexture illust;
	public UILabel nameLabel;
	public UILabel descLabel;

	System.Action onEnd;

	/// <summary>The leader skill of caster.</summary>
	public void Play(float runTime, Character caster)
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(caster.characterId);
		GameDB.LeaderSkillInfo lsInfo = GameDB.instance.GetLeaderSkillInfo(info.leader_skill_id);
		Play(runTime, info.illust_large, lsInfo != null ? lsInfo.name : string.Empty, lsInfo != null ? lsInfo.desc : string.Empty, null);
		illust.color = info.GetIllustRGB();
	}

	/// <summary>The ultimate skill of caster.</summary>
	public void PlayUltimateSkill(float runTime, Character caster, GameDB.UltimateSkillInfo skillInfo)
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(caster.characterId);
		Play(runTime, info.illust_large, GameDB.instance.GetUltimateSkillName(skillInfo), GameDB.instance.GetUltimateSkillDesc(skillInfo), null);
		illust.color = info.GetIllustRGB();
	}

	public void Play(float runTime, string illustName, string skillName, string skillDesc, System.Action callback)
	{
		illust.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset(illustName) as Texture;
		illust.MakePixelPerfect();
		nameLabel.text = skillName;
		descLabel.text = skillDesc;
		onEnd = callback;
		Invoke("End", runTime);
	}

	void End()
	{
		if (onEnd != null)
			onEnd();
		Destroy(gameObject);
	}
}
