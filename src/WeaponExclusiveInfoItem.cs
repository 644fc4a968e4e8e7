/*
 * Shows one exclusive-weapon entry: the weapon at strength grade 0, its character, and the icon
 * and grade of the skill it adds. SetInfo caches that skill for ShowSkillInfo, so the tooltip
 * needs SetInfo to have run first.
 */
using UnityEngine;

public class WeaponExclusiveInfoItem : MonoBehaviour
{
    public WeaponInfo weaponInfoUI;
    public UnitDisplaySlot characterInfo;
    public UISprite skillIcon;
    public UISprite grade;
    public UILabel level;

	private GameDB.SkillInfo skillInfo;
    
    public void SetInfo(GameDB.WeaponInfo weaponInfo)
    {
        weaponInfoUI.UpdateWeaponInfo(weaponInfo.weapon_id, 0);
		characterInfo.SetCharacterID(weaponInfo.character_id, UnitDisplaySlot.Option.Init);

		skillInfo = GameDB.instance.GetSkillInfo (weaponInfo.character_skill_id);
		skillIcon.spriteName = skillInfo.icon;
		grade.spriteName = SkillHelper.GetSkillGradeSpriteName (skillInfo.skill_grade);
    }

	public void ShowSkillInfo()
	{
		string desc = string.Format ("[FFFF24]{0}[-]\n{1}", 
		                             skillInfo.name, 
		                             string.Format (SkillHelper.MakeSkillDesc(0, skillInfo)));

		// The tooltip is anchored at the child named ToolTipPos with a left pivot.
		ToolTipMessage.SetMessage (desc, this.transform.FindChild("ToolTipPos").position, UIWidget.Pivot.Left, 400);
	}
}
