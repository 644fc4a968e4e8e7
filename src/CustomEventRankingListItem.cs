/*
 * Fills one ranking row with a user's name, level, rank and score, or blanks it through SetEmpty.
 * It keeps the user's id so the visit button can request that user's unit info.
 */
using UnityEngine;

public class CustomEventRankingListItem : MonoBehaviour {
	
	public UILabel userNameLabel;
	public UILabel levelLabel;
	public UILabel rankLabel;
	public UILabel scoreLabel;
	public GameObject levelIcon;
	public GameObject visitButton;
	public GameObject rankIcon;
	
	private long mGsn=-1L;
	
	public void SetItem(long gsn, string userName, int level, int rank, int score) {
		mGsn = gsn;
		
		levelIcon.SetActive(true);
		visitButton.SetActive(true);
		
		userNameLabel.text = userName;
		levelLabel.text = level.ToString();
		
		// Ranks 1 to 3 show an icon instead of text, picked by zero-based index, so rank 1 uses
		// icon_score_rank_0.
		if (rank < 4) {
			rankLabel.text = string.Empty;
			rankIcon.SetActive(true);
			UISprite sprite = rankIcon.GetComponent<UISprite>();
			sprite.spriteName = "icon_score_rank_"+(rank-1);
		} else {
			rankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
			rankIcon.SetActive(false);
		}
		
		scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), score);
	}
	
	public void SetEmpty() {
		// Zero turns off the visit action, because OnVisitButtonClick sends a request only for a
		// positive id; the initial -1 does the same.
		mGsn = 0L;
		
		levelIcon.SetActive(false);
		rankIcon.SetActive(false);
		visitButton.SetActive(false);
		
		rankLabel.text = string.Empty;
		userNameLabel.text = "-";
		levelLabel.text = string.Empty;
		scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), "-");
	}
	
	public void OnVisitButtonClick() {
		if (0 < mGsn) {
			CommonTools.RequestFriendUnitInfo(mGsn);
		}
	}

}
