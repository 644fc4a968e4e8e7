/*
 * Runs the guild dungeon lobby screen. Start loads the background and asks the server for the
 * guild dungeon state; only a reply without an error stores that data in UserDB and then fills the
 * stage items, scrolls to the current stage and draws the hunting-point reward bar. The other
 * handlers open the dungeon info scene, the reward and rank popups, or a help message.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildDungeon : MonoBehaviour {

	public UITexture bg;
	public GuildDungeonStageItem[] stageItem;

	public UILabel guildName;
	public UILabel[] pointLabel;
	
	public EnterRewardSlot rewardSlot;
	public UISlider pointBar;
	public Transform trPointBar;
	public Transform warIcon;
	public Transform currentPoint;
	public UILabel currentPointLabel;
	public GameObject nextRewardLabel;

	public UIPanel dragPanel;

	void Start () {
		bg.mainTexture = 
			AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;
		
		GetGuildInfoToServer();
	}

	void GetGuildInfoToServer()
	{
		StartCoroutine(
			NetworkManager.instance.RequestEnterGuildDungeon(OnEnterGuildDungeonResult)
			);
	}
	
	private void OnEnterGuildDungeonResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			// On an error the screen keeps its empty stages and reward bar.
			return;
		}
		// UserDB must be loaded first, because Init and UpdateRewardPanel read the guild and
		// progress data from it.
		UserDB.instance.LoadEnterGuildDungeon(result);

		Init();

		UpdateRewardPanel();
	}

	private void Init()
	{
		List<GameDB.GuildDungeonInfo> dungeonList = GameDB.instance.GetGuildDungeonList();

		int index = 0;
		foreach( GameDB.GuildDungeonInfo info in dungeonList)
		{
			// Stages fill the items in GameDB list order, so stageItem needs at least as many
			// entries as the list has.
			stageItem[index].SetInfo(info);
			index++;
		}

		SetTransfrom();
	}

	private void UpdateRewardPanel()
	{
		guildName.text = UserDB.instance.guildDungeonGuildInfo.name;

		List<GameDB.GuildHuntingPointReward> rewardList = GameDB.instance.GetGuildHuntingPointRewardList();
		int i = 0;
		foreach (GameDB.GuildHuntingPointReward info in rewardList)
		{
			// Reward thresholds go to pointLabel in list order, one label per reward.
			pointLabel[i].text = info.condition_point.ToString();
			i++;
		}

		int guildPoint = UserDB.instance.guildDungeonGuildInfo.huntingPoint;
		// Points are clamped to the maximum so the slider never passes 1; for example a maximum of
		// 1000 and 250 points give 0.25.
		if(guildPoint > GameDB.instance.GetGuildHuntingMaxPoint())
			guildPoint = GameDB.instance.GetGuildHuntingMaxPoint();

		pointBar.sliderValue = (float)guildPoint / (float)GameDB.instance.GetGuildHuntingMaxPoint();
		
		Vector3 localScale = trPointBar.localScale;
		// The bar's x scale serves as its length: a scale of 400 at 0.25 moves the icons 100 units
		// up along y from where they stand.
		float movement = localScale.x * pointBar.sliderValue;
		
		warIcon.localPosition = new Vector3(warIcon.localPosition.x, warIcon.localPosition.y + movement, warIcon.localPosition.z);
		
		currentPointLabel.text = guildPoint.ToString() + "pts";
		currentPoint.localPosition = new Vector3(currentPoint.localPosition.x, currentPoint.localPosition.y + movement, currentPoint.localPosition.z);
		
		GameDB.GuildHuntingPointReward nextReward = GameDB.instance.GetGuildHuntingPointNextReward(guildPoint);
		
		// When GameDB returns no next reward, the reward slot and its label are hidden.
		if (nextReward == null) 
		{
			rewardSlot.gameObject.SetActive(false);
			nextRewardLabel.SetActive(false);
		}
		else
		{
			rewardSlot.UpdateRewardSlot((GiftType)nextReward.reward_type, nextReward.reward_value);
		}
	}

	void EnterGuildDungeon()
	{
		CommonTools.LoadLevel("GuildDungeonInfo", true, false);
	}

	void AllRewardButton()
	{
		GuildDungeonRewardPanel.Show();
	}

	void OnRank()
	{
		GuildDungeonRankPanel.Show();
	}

	private void SetTransfrom()
	{
		// progressDungeonId is 1-based; the index is clamped to 0..11, the range of stage items
		// used here.
		int currentStageIndex = UserDB.instance.userGuildDungeonInfo.progressDungeonId - 1;
		
		if(currentStageIndex < 0)
			currentStageIndex = 0;

		if(currentStageIndex > 11)
			currentStageIndex = 11;

		Transform tr = stageItem[currentStageIndex].transform;
		Transform firstTr = stageItem[0].transform;

		// The drag panel moves by the y distance from the first stage to the current one, and
		// clipRange.y moves back by the same amount, so the clip window stays on screen while the
		// current stage slides into view; for example a first y of 0 and a current y of -600 move
		// the panel up 600.
		dragPanel.transform.localPosition = new Vector3(dragPanel.transform.localPosition.x, dragPanel.transform.localPosition.y + (firstTr.localPosition.y - tr.localPosition.y), dragPanel.transform.localPosition.z);

		Vector4 range = dragPanel.clipRange;
		range.y -= (firstTr.localPosition.y - tr.localPosition.y);
		dragPanel.clipRange = range;
	}

	void OnHelp()
	{
		CommonTools.MessageBoxBig(Localization.instance.Get("GUILD_DUNGEON_HELP_MSG"), UIPopupType.OK, UIWidget.Pivot.Left);
	}
}
