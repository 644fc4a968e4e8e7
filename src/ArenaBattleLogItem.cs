using UnityEngine;

public class ArenaBattleLogItem : MonoBehaviour
{

	public UISprite battleTimeBG;
	public UISprite battleTimeTitleIcon;
	public UILabel battleTimeTitleLabel;
	public UILabel battleTimeLabel;
	public UISprite outcomeBG;
	public UILabel outcomeLabel;

	public UILabel rankLabel;
	public UISprite rankFluctuationIcon;
	public UILabel rankFluctuationLabel;
	public UnitDisplaySlot unitDisplaySlot;
	public UILabel level;
	public UILabel oppName;
	public UILabel power;

	long oppGsn;

	Color32 rankUpColor = new Color32(10, 125, 0, 255);
	Color32 rankDownColor = new Color32(210, 0, 0, 255);
	Color32 bagicColor = new Color32(70, 45, 35, 255);
	Color32 battleTimeAttackColor = new Color32(204, 116, 116, 255);
	Color32 battleTimeDefenseColor = new Color32(113, 145, 208, 255);

	/// <summary>
	/// Fills one log row from a record; oppGsn is kept so the row's button can later request that
	/// opponent's unit info.
	/// </summary>
	public void Init(ArenaRecord record)
	{
		oppGsn = record.oppGsn;

		InitBattleTime(record.isAttacker, record.recordDate);

		if (record.isWin) {
			outcomeBG.spriteName = "i_win";
			outcomeLabel.text = "WIN";
		}
		else {
			outcomeBG.spriteName = "i_lose";
			outcomeLabel.text = "LOSE";
		}

		InitRank(record.beforeRank, record.afterRank);

		// Builds a display-only character from the opponent leader's ID, strength grade and EXP;
		// the other arguments are left at zero, null or false.
		UserDB.UserOwnedCharacter leaderCharacter = new UserDB.UserOwnedCharacter(0, record.oppLeaderCharacterID, record.oppLeaderStrengthGrade, record.oppLeaderEXP, null, null, false, 0, false);
		unitDisplaySlot.SetCharacter(leaderCharacter, UnitDisplaySlot.Option.Strength);

		level.text = record.oppLevel.ToString();
		oppName.text = record.oppName;
		power.text = CharacterHelper.GetTeamAndSkillPowerString(record.oppPower);
	}

	private void InitBattleTime(bool isAttacker, System.DateTime recordDate)
	{
		if (isAttacker) {
			battleTimeBG.color = battleTimeAttackColor;
			battleTimeTitleIcon.spriteName = "arena_record_attack";
			battleTimeTitleLabel.text = Localization.instance.Get("ARENA_RECORD_ATTACK");
		}
		else {
			battleTimeBG.color = battleTimeDefenseColor;
			battleTimeTitleIcon.spriteName = "arena_record_defense";
			battleTimeTitleLabel.text = Localization.instance.Get("ARENA_RECORD_DEFENSE");
		}

		string time = string.Empty;
		// Elapsed time uses local DateTime.Now, so recordDate must be in the same local time for
		// the text to be right.
		System.TimeSpan timeSpan = System.DateTime.Now - recordDate;
		// Over one day shows whole days; 1 to 24 hours shows hours and minutes, e.g. 2h35m; under
		// one hour shows minutes only.
		if (timeSpan.TotalDays > 1) {
			time += string.Format(Localization.instance.Get("TIME_DAY_AGO"), (int)timeSpan.TotalDays);
		}
		else if (timeSpan.TotalHours > 1) {
			time += string.Format(Localization.instance.Get("TIME_HOUR_MIN_AGO"), (int)timeSpan.TotalHours, timeSpan.Minutes);
		}
		else {
			time += string.Format(Localization.instance.Get("TIME_MIN_AGO"), timeSpan.Minutes);
		}

		battleTimeLabel.text = string.Format("({0})", time);
	}

	/// <summary>
	/// Lower rank numbers are better, so a smaller afterRank counts as a rise and gets the up icon
	/// and green colour.
	/// </summary>
	private void InitRank(int beforeRank, int afterRank)
	{
		int curRank = afterRank;
		int prevRank = beforeRank;
		
		rankLabel.text = string.Format(Localization.instance.Get("RANK"), curRank);

		if (curRank < prevRank) {
			rankFluctuationIcon.spriteName = "icon_guildrank_0";
			rankFluctuationLabel.color = rankUpColor;
		}
		else if (curRank > prevRank) {
			rankFluctuationIcon.spriteName = "icon_guildrank_1";
			rankFluctuationLabel.color = rankDownColor;
		}
		else {
			rankFluctuationIcon.spriteName = "icon_guildrank_2";
			rankFluctuationLabel.color = bagicColor;
		}
		
		// Only the size of the change is shown; its direction comes from the icon and colour, e.g.
		// 120 to 95 shows 25.
		rankFluctuationLabel.text = Mathf.Abs(curRank - prevRank).ToString();
	}

	public void OnPressHomeBtn()
	{
		// The opponent request is sent before the popup closes.
		CommonTools.RequestFriendUnitInfo(oppGsn);
		ArenaBattleLogPopup.instance.OnClose();
	}
}
