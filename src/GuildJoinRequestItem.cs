/*
 * Shows one guild join request with name, level, time since last login, leader icon and team
 * power. It sends accept (1) or reject (0) for that user to the user's guild. A reply without
 * error removes this row through the parent GuildJoinRequestGridView, and a successful one also
 * reloads guild info through GuildMain.
 */
using UnityEngine;

public class GuildJoinRequestItem : MonoBehaviour
{
	public UILabel uiName;
	public UILabel uiLastTime;
	public UILabel uiLevel;
	public UILabel uiTeamLevel;
	public UITexture leaderCharacter;
	
	Guild.JoinRequestInfo requestInfo;
	
	public void SetInfo(Guild.JoinRequestInfo info)
	{
		requestInfo = info;
		
		uiName.text = info.name;
		uiLevel.text = info.level.ToString();
		uiLastTime.text = GetElapsedTime(info.lastLoginTime);

		GameDB.CharacterInfo cInfo = GameDB.instance.GetCharacterInfo(info.leaderCharacterId);
		leaderCharacter.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(cInfo.illust) as Texture;
		leaderCharacter.color = cInfo.GetIllustRGB();

		uiTeamLevel.text = info.teamPower.ToString();
	}
	
	string GetElapsedTime(string lastTime)
	{
		// Stays empty if parsing throws, so a bad timestamp shows nothing.
		string strLast = string.Empty;
		
		try
		{
			if (string.IsNullOrEmpty(lastTime))
				return string.Empty;
			
			// Parses with the current culture, and the result is compared against local now.
			System.DateTime dt = System.DateTime.Parse(lastTime);
			System.TimeSpan span = System.DateTime.Now.Subtract(dt);
			// Under an hour shows whole minutes, under a day whole hours, otherwise whole days;
			// e.g. 90 minutes shows 1 hour and 50 hours shows 2 days. A timestamp in the future
			// gives negative minutes and lands in this first branch.
			if (span.TotalMinutes < 60)
			{
				// 몇분전
				strLast = string.Format(Localization.instance.Get("BEFORE_MINUTES"), (int)span.TotalMinutes);
			}
			else if (span.TotalMinutes >= 60 && span.TotalMinutes < 60 * 24)
			{
				// 몇시간전
				strLast = string.Format(Localization.instance.Get("BEFORE_TIME"), (int)span.TotalHours);
			}
			else if (span.TotalMinutes >= 60 * 24)
			{
				// 몇일전
				strLast = string.Format(Localization.instance.Get("BEFORE_DAY"), (int)span.TotalDays);
			}
			else
			{
				strLast = string.Empty;
			}
		}
		catch (System.Exception e)
		{
			CommonTools.LogError("GetElapsedTime Exception Start");
			CommonTools.LogError("GetElapsedTime: " + e.ToString());
			CommonTools.LogError("GetElapsedTime Exception End");
		}

		return strLast;
	}

	void OnAcceptButton()
	{
		// The third argument is 1 for accept. OnRejectButton sends 0 with the same callback.
		StartCoroutine( NetworkManager.instance.RequestAcceptJoinGuild(requestInfo.gsn, 
		                                              UserDB.instance.userGuildInfo.guildSrl, 1, OnAcceptJoinResult) );
	}

	void OnRejectButton()
	{
		StartCoroutine( NetworkManager.instance.RequestAcceptJoinGuild(requestInfo.gsn, 
		                                              UserDB.instance.userGuildInfo.guildSrl, 0, OnAcceptJoinResult) );
	}

	void OnAcceptJoinResult(System.Collections.Generic.Dictionary<string, object> result, string error) 
	{
		// When the reply has an error, the row stays in the list.
		if (!string.IsNullOrEmpty(error))
			return;

		int authStatus = System.Convert.ToInt32(result ["RESULT_JOIN"]);
		if (authStatus == (int)RESULT_AUTH.SUCCESS) {
			//길드 정보 조회
			GameObject.Find ("GuildMain").GetComponent<GuildMain>().GetGuildInfoToServer();
		}

		// The row is removed for any reply without error, whatever RESULT_JOIN holds.
		transform.parent.GetComponent<GuildJoinRequestGridView>().Destroy(this);

		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Guild", "Accept Member", 1);
	}

    void OnVisitButton()
    {
        CommonTools.RequestFriendUnitInfo(requestInfo.gsn);
    }
}
