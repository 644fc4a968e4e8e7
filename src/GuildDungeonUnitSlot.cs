/*
 * Extends UnitSlot with an HP bar. Empty hides the portrait parts and the bar, and SetInfo shows a
 * character with its HP as a fraction of full HP.
 */
using UnityEngine;

public class GuildDungeonUnitSlot : UnitSlot {
	public UISlider hpBar;

	public void Empty(bool flag)
	{
		illust.gameObject.SetActive(!flag);
		gradeUI.gameObject.SetActive(!flag);
		levelLabel.gameObject.SetActive(!flag);
		classIcon.gameObject.SetActive(!flag);
		hpBar.gameObject.SetActive(!flag);

		SetEmptySlotGrade();
	}

	public void SetInfo(UserDB.UserOwnedCharacter character, int currentHp)
	{
		SetCharacter(character);

		// 1.0f forces float division; for example, 300 of 1200 HP gives 0.25.
		hpBar.sliderValue = 1.0f * currentHp / character.GetHPStat();
	}
}
