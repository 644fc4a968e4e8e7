/*
 * Shows the grade reward table. For each of grades 0 to 10 it fills a prebuilt row with the
 * grade's icon, name, up to two rewards and the condition for reaching it. It then highlights the
 * player's current grade and moves the arrow to that row's height. Show closes any open instance
 * before adding a new one. Awake registers the instance, and OnClose clears it before destroying
 * the object.
 */
using UnityEngine;

public class PVPWarRewardNoticeUI : MonoBehaviour {

	static PVPWarRewardNoticeUI _instance;

	public static PVPWarRewardNoticeUI instance {
		get { return _instance; }
		set { _instance = value; }
	}
		
	public GameObject RewardListPanel;
	public GameObject arrowIcon;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	public static void Show() {
		if(instance != null) {
			Close();
		}

		UIRoot uiRoot = UIRoot.list[ 0 ];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		Transform parentUI = cam.transform;
		
		GameObject go = CommonTools.AddChild(parentUI.gameObject, (GameObject)Resources.Load("Prefabs/PvPWarRewardNoticeUI"));
		PVPWarRewardNoticeUI ui = go.GetComponent<PVPWarRewardNoticeUI>();
		ui.Initialize();
	}
	
	public static void Close() {
		instance.OnClose();
	}
	
	public void OnClose() {
		instance = null;
		NGUITools.Destroy(gameObject);
	}

	public void Initialize() {

		// Rows are found by path under RewardListPanel and named by grade number, so grade 3 uses
		// "3/GradeLabel".
		for(int i = 0; i < 11; ++i) {
			GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(i);
			RewardListPanel.transform.FindChild(string.Format("{0}/GradeSprite", i)).GetComponent<UISprite>().spriteName = ("ClassIcon_" + i.ToString());
			RewardListPanel.transform.FindChild(string.Format("{0}/GradeLabel", i)).GetComponent<UILabel>().text = gradeInfo.grade_name;

			// 등급 달성 보상
			if(gradeInfo.reward_value > 0) { 
				// Shown only for a positive value, and the label then reads "X 500" for a value of
				// 500. Otherwise the slot stays as the prefab left it.
				UISprite icon = RewardListPanel.transform.FindChild(string.Format("{0}/Reward1_Sprite", i)).GetComponent<UISprite>();
				UILabel label = RewardListPanel.transform.FindChild(string.Format("{0}/Reward1_Label", i)).GetComponent<UILabel>();
				icon.gameObject.SetActive(true);
				icon.spriteName = GetRewardIcon(gradeInfo.reward_type);
				label.gameObject.SetActive(true);
				label.text = string.Format("X {0}", gradeInfo.reward_value);
			}
			if(gradeInfo.reward_value2 > 0) {
				UISprite icon = RewardListPanel.transform.FindChild(string.Format("{0}/Reward2_Sprite", i)).GetComponent<UISprite>();
				UILabel label = RewardListPanel.transform.FindChild(string.Format("{0}/Reward2_Label", i)).GetComponent<UILabel>();
				icon.gameObject.SetActive(true);
				icon.spriteName = GetRewardIcon(gradeInfo.reward_type2);
				label.gameObject.SetActive(true);
				label.text = string.Format("X {0}", gradeInfo.reward_value2);
			}

			// 등급 달성 조건
			if(gradeInfo.condition_ranking_min != -1 && gradeInfo.condition_ranking_max != -1) {
				// Used when neither ranking bound is -1. Otherwise a positive land minimum gives
				// the point-only text, and with neither the label is left unchanged.
				string condition = string.Format(Localization.instance.Get("PVPWAR_REWARD_GRADE_POINT_RANK"), gradeInfo.condition_land_min, gradeInfo.condition_ranking_min, gradeInfo.condition_ranking_max);
				RewardListPanel.transform.FindChild(string.Format("{0}/ConditionLabel", i)).GetComponent<UILabel>().text = condition;
			} else if(gradeInfo.condition_land_min > 0) {
				string condition = string.Format(Localization.instance.Get("PVPWAR_REWARD_GRADE_POINT"), gradeInfo.condition_land_min);
				RewardListPanel.transform.FindChild(string.Format("{0}/ConditionLabel", i)).GetComponent<UILabel>().text = condition;
			}

			// The player's grade row gets its background faded between 0.9 and 0.7 alpha in a
			// linear ping-pong. Nothing happens if the row has no Bg child.
			if(UserDB.instance.pvpWarUserInfo.grade == i) {
				Transform highlight = RewardListPanel.transform.FindChild(string.Format("{0}/Bg", i));
				if(highlight != null) {
					highlight.gameObject.SetActive(true);
					TweenAlpha tw = TweenAlpha.Begin(highlight.gameObject, 0.5f, 1.0f);
					tw.from = 0.9f;
					tw.to = 0.7f;
					tw.method = UITweener.Method.Linear;
					tw.style = UITweener.Style.PingPong;
				}
			}
		}

		arrowIcon.SetActive(true);
		Vector3 v = arrowIcon.transform.position;
		// The arrow keeps its x and z and takes the world y of the player's grade row.
		float pos = RewardListPanel.transform.FindChild(string.Format("{0}", UserDB.instance.pvpWarUserInfo.grade)).position.y;
		v.y = pos;
		arrowIcon.transform.position = v;
	}

	/// <summary>
	/// Maps a reward type to its icon sprite name. Types not listed give an empty name.
	/// </summary>
	public static string GetRewardIcon(int rewardType) {
		string icon = string.Empty;
		switch((GiftType)rewardType) {
			case GiftType.SILVER:
				icon = "Info_Coin_Icon";
				break;
			case GiftType.CRYSTAL:
				icon = "Info_Crystal_Icon";
				break;
			case GiftType.SUMMON_STONE:
				icon = "SummonStone";
				break;
			case GiftType.HONOR_POINT:
				icon = "Info_HonorPoint_Icon";
				break;
			case GiftType.ARENA_POINT:
				icon = "arena_point";
				break;
		}
		return icon;
	}
}
