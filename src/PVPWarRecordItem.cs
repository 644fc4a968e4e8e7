/*
 * Fills one row of the defence record list from a stored PVP war record and handles its revenge
 * buttons. SetRecord shows the opponent, elapsed time, lost silver, result, revenge state,
 * opponent illustration and battle type. The stored record is read again when the revenge button
 * is clicked. Two alpha tweens make the revenge button blink, and the finish handlers reverse and
 * replay them.
 */
using UnityEngine;

public class PVPWarRecordItem : MonoBehaviour {
	UserDB.PVPWarRecord _record;

	public UILabel oppNameLabel;
	public UILabel gradeLabel;
	public UILabel levelLabel;
	public UILabel resultLabel;
	public UILabel timeLabel;
	public UILabel lostSilverLabel;

	public UISprite gradeIcon;
	public UITexture illust;

	public GameObject revengeButton;
	public GameObject revengeInActiveButton;

	public TweenAlpha twAlphaRevengeLabel;
	public TweenAlpha twAlphaRevengeIcon;

	public UISprite pvpTypeBg;
	public UISprite pvpTypeIcon;
	public UILabel pvpTypeLabel;

	bool revengeLabelFlag;
	bool revengeIconFlag;

	public void SetRecord(UserDB.PVPWarRecord record) {
		this._record = record;
		oppNameLabel.text = record.opp_name;

		levelLabel.text = GameDB.instance.GetUserLevelByExp(record.opp_exp).ToString();

		string time = string.Empty;
		// Elapsed time picks the unit. 30 hours gives TotalDays 1.25 and shows 1 day. 90 minutes
		// shows 1 hour 30 minutes. Exactly 24 hours is not over one day, so it shows 24 hours 0
		// minutes.
		System.TimeSpan t = System.DateTime.Now - record.record_time;
		if( t.TotalDays > 1) {
			time += string.Format(Localization.instance.Get("TIME_DAY_AGO"),(int)t.TotalDays);
		} else if(t.TotalHours > 1) {
			time += string.Format(Localization.instance.Get("TIME_HOUR_MIN_AGO"), (int)t.TotalHours, t.Minutes);
		} else {
			time += string.Format(Localization.instance.Get("TIME_MIN_AGO"), t.Minutes);
		}
		timeLabel.text = time;
		// The stored loss is shown negated, so 500 reads as -500.
		lostSilverLabel.text = (-record.lost_silver).ToString();

		// Zero opponent wins means the defence held. The revenge branches below can replace this
		// text and colour.
		if(record.opp_win == 0) {
			resultLabel.color = new Color32((byte)155, (byte)40, (byte)55, (byte) 255);
			resultLabel.text = Localization.instance.Get("PVPWAR_RI_SUCCESS_DEFENCE");
		} else {
			resultLabel.color = new Color32((byte)110, (byte)105, (byte)105, (byte)255);
			resultLabel.text = Localization.instance.Get("PVPWAR_RI_FAIL_DEFENCE");
		}

		// Checked in order: a revenge match, then a record still open for revenge, then a revenge
		// already made, whose outcome replaces the defence result.
		if(record.revenge_match == 1) {		// 대결으로 한 복수일 경우
			revengeButton.SetActive(false);
			revengeInActiveButton.SetActive(true);
			resultLabel.color = new Color32((byte)110, (byte)105, (byte)105, (byte)255);
			resultLabel.text = Localization.instance.Get("PVPWAR_RI_REVENGE_MATCH_RESULT");
		}
		else if(record.revenge == 0) {		 // 방어기록이고 복수를 하지 않았을 경우
			revengeButton.SetActive(true);
			DisplayRevengeEffect();		// 복수 깜빡거림 효과
			revengeInActiveButton.SetActive(false);

			// While the opponent's protection lasts, the button shows a protect marker, and a
			// click only shows a message.
			if(record.protect_time > System.DateTime.Now) {
				revengeButton.transform.FindChild("Protect").gameObject.SetActive(true);
			}
		}
		else {
			revengeButton.SetActive(false);
			revengeInActiveButton.SetActive(true);

			if(record.revenge_win == 0) {
				resultLabel.color = new Color32((byte)110, (byte)105, (byte)105, (byte)255);
				resultLabel.text = Localization.instance.Get("PVPWAR_RI_FAIL_REVENGE");
			} else {
				resultLabel.color = new Color32((byte)155, (byte)40, (byte)55, (byte)255);
				resultLabel.text = Localization.instance.Get("PVPWAR_RI_SUCCESS_REVENGE");
			}
		}		

		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(record.opp_leader_cid);
		illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(charInfo.illust) as Texture;
		illust.color = charInfo.GetIllustRGB();

		// Type 0 uses the invasion style, and any other value uses the ranking war style.
		if(record.pvp_type == 0) {
			pvpTypeBg.color = new Color32((byte)195, (byte)165, (byte)135, (byte)255);
			pvpTypeIcon.spriteName = "icon_pvp_battle";
			pvpTypeLabel.text = Localization.instance.Get("INVASION");
		} else {
			pvpTypeBg.color = new Color32((byte)180, (byte)90, (byte)90, (byte)255);
			pvpTypeIcon.spriteName = "icon_pvp_ranking";
			pvpTypeLabel.text = Localization.instance.Get("PVP_RANKING_WAR");
		}

		pvpTypeIcon.MakePixelPerfect();
	}

	void OnRevengeButtonClick() {
		// Revenge is refused while the opponent's protection lasts. Otherwise the list closes
		// before the opponent view opens for this record.
		if(_record.protect_time > System.DateTime.Now) {
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_410"), UIPopupType.OK, null, null, null, false);
			return;
		}
		PVPWarRecordListView.Close();
		PVPWarExploreResultOppUser.Show(_record.opp_gsn, 0, 0, true, _record.id);
	}

	void OnRevengeInActiveButtonClick() {
		CommonTools.MessageBox(Localization.instance.Get("PVPWAR_CANTNOT_REVENGE_MSG"), UIPopupType.OK, null, null, null, false);
	}

	void DisplayRevengeEffect() {
		revengeLabelFlag = true;
		revengeIconFlag = true;
		twAlphaRevengeLabel.Play(revengeLabelFlag);
		twAlphaRevengeIcon.Play(revengeIconFlag);
	}

	/// <summary>
	/// Each call flips the direction and replays the tween, so repeated calls fade the icon back
	/// and forth. The label handler below works the same way.
	/// </summary>
	void OnRevengeIconAlphaFinish() {
		revengeIconFlag = !revengeIconFlag;
		twAlphaRevengeIcon.Play(revengeIconFlag);
	}

	void OnRevengeLabelAlphaFinish() {
		revengeLabelFlag = !revengeLabelFlag;
		twAlphaRevengeLabel.Play(revengeLabelFlag);
	}
}
