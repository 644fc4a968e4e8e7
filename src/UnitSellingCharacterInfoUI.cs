/*
 * Shows one owned character's details in the selling screen: animated sprite, name, grade, five
 * stats, level, class icon, strength grade and skill icons. Reset clears the labels and hides the
 * widgets. SetCharacter looks the character up by serial in UserDB, then fills and reactivates
 * them. Skill icons fill skillSlotS in order: leader skill first, then the main skill, then each
 * additional skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSellingCharacterInfoUI : MonoBehaviour
{
	public UIAnimationCharacter charAniSprite;
	public UILabel charNameLabel;
	public ClassGrade gradeUI;

	public UIPanel statPanel;
	public List<UISprite> skillSlotS;

	public void Reset()
	{
		// statPanel must contain a CurrentStat child and this object a CharacterInfoUI/UnitInfo
		// path; every stat and info label below is found under these two.
		var statTrans = statPanel.transform.FindChild("CurrentStat");
		var charInfoTrans = transform.FindChild("CharacterInfoUI/UnitInfo");
		charAniSprite.gameObject.SetActive(false);
		gradeUI.gameObject.SetActive(false);
		charNameLabel.gameObject.SetActive(false);

		statTrans.FindChild("HP").GetComponent<UILabel>().text = string.Empty;
		statTrans.FindChild("Def").GetComponent<UILabel>().text = string.Empty;
		statTrans.FindChild("Mass").GetComponent<UILabel>().text = string.Empty;
		statTrans.FindChild("Power").GetComponent<UILabel>().text = string.Empty;
		statTrans.FindChild("Speed").GetComponent<UILabel>().text = string.Empty;

		charInfoTrans.FindChild("Level").GetComponent<UILabel>().text = string.Empty;
		charInfoTrans.FindChild("StrengthLabel").GetComponent<UILabel>().text = string.Empty;
		charInfoTrans.FindChild("ClassIcon").gameObject.SetActive(false);
		charInfoTrans.FindChild("Name/NameBG").gameObject.SetActive(false);
		
		for (int i = 0; i < skillSlotS.Count; i += 1)
		{
			skillSlotS[i].gameObject.SetActive(false);
		}
	}

	public void SetCharacter(long charSrl)
	{
		var userChar = UserDB.instance.GetUserOwnedCharacter(charSrl);

		charAniSprite.SetCharacter(userChar.characterID, userChar.strengthGrade, -0.2f);
		gradeUI.UpdateGrade(userChar.grade);
		charNameLabel.text = userChar.characterInfo.name;
		charAniSprite.gameObject.SetActive(true);
		gradeUI.gameObject.SetActive(true);
		charNameLabel.gameObject.SetActive(true);

		var statTrans = statPanel.transform.FindChild("CurrentStat");
		var charInfoTrans = transform.FindChild("CharacterInfoUI/UnitInfo");

		statTrans.FindChild("HP").GetComponent<UILabel>().text = userChar.GetHPStat().ToString();
		statTrans.FindChild("Def").GetComponent<UILabel>().text = userChar.GetDefenseStat().ToString();
		statTrans.FindChild("Mass").GetComponent<UILabel>().text = userChar.GetMassStat().ToString();
		statTrans.FindChild("Power").GetComponent<UILabel>().text = userChar.GetPowerStat().ToString();
		statTrans.FindChild("Speed").GetComponent<UILabel>().text = userChar.GetSpeedStat().ToString();

		charInfoTrans.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv {0}", userChar.level);
		charInfoTrans.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = userChar.characterInfo.GetClassIcon();
		// A nonzero strength grade gets a plus sign, so 3 shows as "+3", while 0 shows as "0".
		charInfoTrans.FindChild("StrengthLabel").GetComponent<UILabel>().text = (userChar.strengthGrade != 0) ? string.Format("+{0}", userChar.strengthGrade) : userChar.strengthGrade.ToString();
		charInfoTrans.FindChild("ClassIcon").gameObject.SetActive(true);
		charInfoTrans.FindChild("Name/NameBG").gameObject.SetActive(true);

		var character = userChar.characterInfo;
		// Capacity covers the leader skill, the main skill and every additional skill.
		var skillIconS = new List<string>(2 + character.add_character_skill_id.Length);
		skillIconS.Add(_GetLeaderSkillIcon(character.leader_skill_id));
		skillIconS.Add(_GetSkillIcon(character.character_skill_id));
		for (int i = 0; i < character.add_character_skill_id.Length; i += 1)
		{
			skillIconS.Add(_GetSkillIcon(character.add_character_skill_id[i]));
		}

		// skillSlotS needs at least skillIconS.Count entries, or the indexing below throws.
		for (int i = 0; i < skillIconS.Count; i += 1)
		{
			var skillIcon = skillIconS[i];
			// An empty icon hides its slot but keeps later icons at their own positions. Example:
			// an unknown leader skill leaves slot 0 hidden while the main skill still fills slot
			// 1.
			if (string.IsNullOrEmpty(skillIcon))
			{
				skillSlotS[i].gameObject.SetActive(false);
				continue;
			}

			skillSlotS[i].gameObject.SetActive(true);
			skillSlotS[i].spriteName = skillIcon;
		}

		// Slots past the icon count are hidden. Example: with 4 slots and 3 icons, only slot 3 is
		// hidden here.
		for (int i = skillIconS.Count; i < skillSlotS.Count; i += 1)
		{
			skillSlotS[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns an empty string when GameDB has no leader skill info for the id, which SetCharacter
	/// treats as a hidden slot.
	/// </summary>
	static private string _GetLeaderSkillIcon(int skillId)
	{
		var skill = GameDB.instance.GetLeaderSkillInfo(skillId);
		if (skill == null)
			return string.Empty;
		return skill.icon;
	}

	static private string _GetSkillIcon(int skillId)
	{
		return GameDB.instance.GetSkillInfo(skillId).icon;
	}
}
