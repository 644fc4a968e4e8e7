/*
 * Draws one dungeon stage entry as cleared, current or locked by comparing its id with the user's
 * progressDungeonId. It also shows the top-scoring clear record from UserDB's per-dungeon clear
 * list. The click handlers use the same data: clear records open GuildDungeonClearPanel, or a
 * message if there are none. Entry is allowed only on the current stage, which loads the
 * GuildDungeonInfo level.
 */
using UnityEngine;

public class GuildDungeonStageItem : MonoBehaviour
{
	public enum DungeonState
	{
		Clear = 1,
		Now = 2,
		Lock = 3,
	}
	
	int dungeonID; // 플레이하려는 던전
	public GameObject clearMark; // 획득한 보상
	public GameObject clearUserInfo; // 첫번째 성공한 유저 정보
	public UILabel titleLable; // 던전 타이틀
	public UILabel huntingPointLabel; // 헌팅 포인트
	public UISprite gateBg; // 문배경
	public UILabel no1ClearUserName; // 첫번째 성공한 유저 이름
	public UILabel clearUserCount; // 성공한 인원 수
	public GuildDungeonClearUserSlot clearUserSlot;
	
	public void SetInfo(GameDB.GuildDungeonInfo info)
	{
		dungeonID = info.dungeon_id;
		titleLable.text = "Stage " + dungeonID;

		
		huntingPointLabel.text = info.hunting_point.ToString() + "pts";

		clearUserInfo.SetActive(false);


		// Stages below progressDungeonId count as cleared and get a greyed first gate sprite. For
		// example, with progress 5, stage 3 is cleared, stage 5 is current and stage 7 falls to
		// the last branch.
		if (dungeonID < UserDB.instance.userGuildDungeonInfo.progressDungeonId)
		{
			clearMark.SetActive(true);
			gateBg.spriteName = "guild_dungeon_gate_1";
			gateBg.color = new Color32(134, 134, 134, 255);
		}
		else if (dungeonID == UserDB.instance.userGuildDungeonInfo.progressDungeonId)
		{
			clearMark.SetActive(false);
			gateBg.spriteName = "guild_dungeon_gate_2";
		}
		else
		{
			// Stages past the current one leave gateBg's sprite and color as they already are.
			clearMark.SetActive(false);
		}
		
		if (UserDB.instance.guildDungeonClearUserList.ContainsKey(dungeonID))
		{
			clearUserInfo.SetActive(true);
			
			Guild.DungeonMemberInfo tmpData = null;
			// Keeps the member with the highest score. On a tie the later entry replaces the
			// earlier one, because the kept entry survives only when its score is strictly higher.
			foreach (Guild.DungeonMemberInfo memberInfo in UserDB.instance.guildDungeonClearUserList[dungeonID] )
			{
				if(tmpData != null && tmpData.score > memberInfo.score)
				{}
				else
					tmpData = memberInfo;
			}
			
			// tmpData stays null for an empty list, so the slot and name keep their old values
			// while the count shows 0.
			if (tmpData != null)
			{
				clearUserSlot.SetInfo(tmpData);
				no1ClearUserName.text = tmpData.name;
			}
			
			clearUserCount.text = UserDB.instance.guildDungeonClearUserList[dungeonID].Count.ToString();
		}
		
		
	}
	
	void OnClearUser()
	{
		if (UserDB.instance.guildDungeonClearUserList.ContainsKey(dungeonID))
		{
			GuildDungeonClearPanel.Show(dungeonID);
		}
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("GUILD_DUNGEON_NO_CLEAR_MSG"),UIPopupType.OK,null);
		}
	}
	
	void EnterGuildDungeon()
	{
		if (dungeonID < UserDB.instance.userGuildDungeonInfo.progressDungeonId) {
			CommonTools.MessageBox(Localization.instance.Get("GUILD_DUNGEON_ENTER_MSG_0"), UIPopupType.OK, null);
		} else if (dungeonID > UserDB.instance.userGuildDungeonInfo.progressDungeonId) {
			CommonTools.MessageBox(Localization.instance.Get("GUILD_DUNGEON_ENTER_MSG_1"), UIPopupType.OK, null);
		} else {
			//던전 참가 성공 
			CommonTools.LoadLevel("GuildDungeonInfo", true, false, false);
		}
	}
}
