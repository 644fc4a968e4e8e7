/*
 * Shows one arena user card, either an opponent through InitOppUserInfo or the local user through
 * InitMyInfo, with a leader illustration, rank, level, name and power. The two modes switch
 * between the normal and the own background sprites. SetSelectionMark highlights opponent cards by
 * recoloring them and leaves the user's own card unchanged.
 */
using UnityEngine;

public class ArenaUserInfoItem : MonoBehaviour
{
	public long gsn;
	public bool isMyRankSlot = false;

	public UILabel rankLabel;
	public UITexture illust;
	public UILabel level;
	public UILabel userName;
	public UILabel power;
	
	public UISprite bg;
	public UISprite bg_mine;
	public UISprite rank_bg;
	public UISprite rank_bg_mine;
	
	public GameObject selected;
	
	private Color32 normalBGColor = new Color32(224, 208, 173, 255);
	private Color32 selectedBGColor = new Color32(240, 180, 110, 255);
	
	private Color32 normalRankBGColor = new Color32(208, 181, 152, 255);
	private Color32 selectedRankBGColor = new Color32(200, 145, 95, 255);
	
	public void InitOppUserInfo(UserDB.ArenaOppUserInfo info)
	{
		isMyRankSlot = false;
		gsn = info.gsn;
		
		// RANK is a localized format string that is filled with the rank number.
		rankLabel.text			= string.Format(Localization.instance.Get("RANK"), info.rank);
		GameDB.CharacterInfo leaderCharacterInfo =
		GameDB.instance.GetCharacterInfo(info.leaderCharacterID);
		// The leader's illustration asset is found through its character ID in game data.
		illust.mainTexture		= AssetBundleManager.instance.LoadCharacterIconAsset(leaderCharacterInfo.illust) as Texture;
		level.text				= info.level.ToString();
		userName.text			= info.name;
		power.text				= CharacterHelper.GetTeamAndSkillPowerString(info.teamPower);
		
		bg.gameObject.SetActive(true);
		bg_mine.gameObject.SetActive(false);
		rank_bg.gameObject.SetActive(true);
		rank_bg_mine.gameObject.SetActive(false);
		
		bg.color = normalBGColor;
		rank_bg.color = normalRankBGColor;
	}
	
	public void InitMyInfo()
	{
		isMyRankSlot = true;

		gsn = UserDB.instance.gsn;

		// If arena info is missing, the flag and gsn are already set, but the labels and
		// backgrounds stay as they were.
		if (UserDB.instance.arenaUserInfo == null)
		{
			CommonTools.LogError("Arena user info is not exist.");
			return;
		}

		rankLabel.text			= string.Format(Localization.instance.Get("RANK"), UserDB.instance.arenaUserInfo.rank);
		GameDB.CharacterInfo leaderCharacterInfo =
		GameDB.instance.GetCharacterInfo(UserDB.instance.arenaUserInfo.leaderCharacterID);
		illust.mainTexture		= AssetBundleManager.instance.LoadCharacterIconAsset(leaderCharacterInfo.illust) as Texture;
		level.text				= UserDB.instance.level.ToString();
		userName.text			= UserDB.instance.nick;
		
		// Power is computed from the local defense unit, not taken from a server value.
		power.text				= CharacterHelper.GetTeamAndSkillPowerString(CharacterHelper.MyTeamPower(UserDB.instance.arenaUserInfo.defenseUnit));
		
		bg.gameObject.SetActive(false);
		bg_mine.gameObject.SetActive(true);
		rank_bg.gameObject.SetActive(false);
		rank_bg_mine.gameObject.SetActive(true);
	}
	
	public void SetSelectionMark(bool b)
	{
		// The user's own card never shows a selection mark.
		if(isMyRankSlot) return;
		
		selected.SetActive(b);
		bg.color = b ? selectedBGColor : normalBGColor;
		rank_bg.color = b ? selectedRankBGColor : normalRankBGColor;
	}
}
