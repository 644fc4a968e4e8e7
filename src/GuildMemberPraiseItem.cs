/*
 * Fills one row of the praise list and handles praising or visiting that member. A praise first
 * compares the member's team power with the user's and stops with a message when the member's is
 * lower. Otherwise it sends the request; on success it updates silver, AP and the praise count
 * from the reply, marks the row praised and shows a summary.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildMemberPraiseItem : MonoBehaviour
{
	public UILabel		uiName;
	public UILabel		uiLevel;
	public UILabel		uiTeamPower;
	public UILabel		uiContributiveness;
	public UITexture	leaderCharacter;
	public GameObject	masterInfo;
	public UILabel		uiMasterName;
	public GameObject	praiseButton;
	public GameObject	praised;
	public GameObject	visitButton;
	
	private Guild.MemberInfo	memberInfo;

	public void SetInfo(Guild.MemberInfo info, bool isPraise = false)
	{
		memberInfo = info;
		
		if(info.gsn == UserDB.instance.guildInfo.masterGsn)
		{
            masterInfo.SetActive(true);
            uiName.gameObject.SetActive(false);
            uiMasterName.text = info.name;
		}
		else
		{
            uiName.text = info.name;
		}
		
		uiTeamPower.text = info.teamPower.ToString();

        GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(info.leaderCharacterId);
        
        leaderCharacter.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(charInfo.illust) as Texture;
        leaderCharacter.color = charInfo.GetIllustRGB();
		uiContributiveness.text = string.Format("{0:n0}({1:n0})",info.contributiveness, info.weekContributiveness);
		
		// The user's own row hides praise, visit and the praised mark. Other rows show either the
		// mark or the button by isPraise, but only when a praised object is wired in.
		if(info.gsn == UserDB.instance.gsn)
		{
			praiseButton.SetActive(false);
			visitButton.SetActive(false);
			if(praised != null)
			{
				praised.SetActive(false);
			}
		}
		else
		{
			if(isPraise)
			{
				if(praised != null)
				{
					praised.SetActive(true);
					praiseButton.SetActive(false);
				}
			}
			else
			{
				if(praised != null)
				{
					praised.SetActive(false);
					praiseButton.SetActive(true);
				}
			}
		}
	}
	
	void OnPraiseButton()
	{
        int teamPower = CharacterHelper.GetMyTeamAndSkillPower();
	
		// Compares against the user's combined team and skill power. For example, a member at 9000
		// against the user's 10000 gets the message, and no request is sent.
		if(memberInfo.teamPower < teamPower)
		{
			CommonTools.MessageBox(  Localization.instance.Get( "PRAISE_LOW_TEAMPOWER_MSG" ) , UIPopupType.OK);
			return;
		}
				
		StartCoroutine(NetworkManager.instance.RequestPraiseGuildMember(UserDB.instance.userGuildInfo.guildSrl, memberInfo.gsn, OnPraiseGuildMemberResult));
	}
	
	void OnPraiseGuildMemberResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		int spent = 0;
		int recovery = 0;
		Dictionary<string, object> apInfo;
		
		// AP fields are optional in the reply, and without them recovery stays 0.
		if(result.ContainsKey("AP"))
		{
			apInfo = result[ "AP" ] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnAPInfoResult(apInfo);
			recovery = System.Convert.ToInt32(result[ "RECOVERY_AP" ]);
		}
		
		// COST is taken off the local silver total, and a cost of 0 picks the message that reports
		// only the recovered AP.
		spent = System.Convert.ToInt32(result[ "COST" ]);
		UserDB.instance.silver -= spent;
		UserDB.instance.userGuildInfo.praiseCount = System.Convert.ToInt32(result["PRAISE_COUNT"]);

		praised.SetActive(true);
		praiseButton.SetActive(false);
		
		string resultString = string.Format(Localization.instance.Get( "GUILD_MEMBER_PRAISE_RESULT_MSG" ), memberInfo.name) + "\n\n";
		
		if(spent > 0)
		{
			resultString += string.Format(Localization.instance.Get( "GUILD_MEMBER_PRAISE_RESULT_MSG2" ), spent, recovery);
		}
		else
		{
			resultString += string.Format(Localization.instance.Get( "GUILD_MEMBER_PRAISE_RESULT_MSG3" ), recovery);
		}
		
		CommonTools.MessageBox(resultString, UIPopupType.OK);
	}
	
	void OnVisitButton()
	{
		CommonTools.RequestFriendUnitInfo(memberInfo.gsn);
	}
}
