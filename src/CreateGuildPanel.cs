/*
 * Runs the guild creation panel. The player types a name and runs a server duplicate check, then
 * confirms a yes/no popup, and the panel sends the create request with the checked emblem and join
 * type. The name is checked for length and prohibited words before the duplicate check and again
 * before creation. Creation is refused until a duplicate check has succeeded. A successful create
 * records the new guild in UserDB and takes the server-reported cost from silver; closing the
 * result popup loads the GuildMain level.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateGuildPanel : MonoBehaviour
{
	public UIInput guildName;
	public UIFont uiFont;
	public UILabel uiCost;

	public UICheckbox chkEmblem_0;
	public UICheckbox chkEmblem_1;
	public UICheckbox chkEmblem_2;
	public UICheckbox chkEmblem_3;

	public UICheckbox chkJoinType_0;
	public UICheckbox chkJoinType_1;
	public UICheckbox chkJoinType_2;

	int selectEmblemType = 0;
	int selectJoinType = 0;

	/// <summary>
	/// Set by a successful duplicate-check reply and read by OnCreateGuild; nothing in this class
	/// sets it back to false.
	/// </summary>
	bool checkDuplicate = false;

	void Start()
	{
		// Shows the creation cost from the balance setting, while the amount actually deducted
		// comes from the COST field of the create reply.
		uiCost.text = GameDB.instance.GetBalanceSettingValue("guildgenerate_costs").ToString();
	}

	int GetSelectEmblemType()
	{
		if ( chkEmblem_0.isChecked )
		{
			selectEmblemType = 0	;
		}
		else if (chkEmblem_1.isChecked)
		{
			selectEmblemType = 1;
		}
		else if (chkEmblem_2.isChecked)
		{
			selectEmblemType = 2;
		}
		else if (chkEmblem_3.isChecked)
		{
			selectEmblemType = 3;
		}

		return selectEmblemType;
	}

	int GetSelectJoinType()
	{
		if ( chkJoinType_0.isChecked )
		{
			selectJoinType = 0;
		}
		else if (chkJoinType_1.isChecked)
		{
			selectJoinType = 1;
		}
		else if (chkJoinType_2.isChecked)
		{
			selectJoinType = 2;
		}
		return selectJoinType;
	}

	void OnCheckDuplicateName()
	{
		CurseFilter filter = new CurseFilter(uiFont);
		bool bCurse = filter.FilterCurse( guildName.text );

		// Accepted names are 1 to 9 characters; a 10-character name gets the size message and no
		// request is sent. The length test comes first, so an over-long name never shows the
		// prohibited-word message.
		if( guildName.text.Length < 1 || guildName.text.Length > 9 )
		{
			CommonTools.MessageBox( Localization.instance.Get("CREATE_GUILD_NAME_SIZE"), UIPopupType.OK );
			return;
		}
		else if (!bCurse)
		{
			// 이상한 단어 배제되어야 할 떄 메시지 
			CommonTools.MessageBox(Localization.instance.Get("CREATE_GUILD_PROHIBITED_WORD"), UIPopupType.OK);
			return;
		}

		StartCoroutine(NetworkManager.instance.RequestCheckDuplicateGuild(guildName.text, OnCheckDuplicateNameResult));

	}

	void OnCheckDuplicateNameResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		checkDuplicate = true;
		CommonTools.MessageBox( Localization.instance.Get("POSSIBLE_GUILD_NAME"), UIPopupType.OK );
	}

	void OnCreateGuild()
	{
		if( !checkDuplicate )
		{
			CommonTools.MessageBox( Localization.instance.Get("CHECK_DUPLICATE_GUILD_NAME_MSG"), UIPopupType.OK );
			return;
		}

		CurseFilter filter = new CurseFilter(uiFont);

		bool bCurse = filter.FilterCurse( guildName.text );

		if( guildName.text.Length < 1 || guildName.text.Length > 9 )
		{
			CommonTools.MessageBox( Localization.instance.Get("CREATE_GUILD_NAME_SIZE"), UIPopupType.OK );
			return;
		}
		else if (!bCurse)
		{
			// 이상한 단어 배제되어야 할 떄 메시지 
			CommonTools.MessageBox(Localization.instance.Get("CREATE_GUILD_PROHIBITED_WORD"), UIPopupType.OK);
			return;
		}

		CommonTools.MessageBox( Localization.instance.Get("CREATE_GUILD_MSG"), UIPopupType.YN, OnCreatePopup);
	}

	void OnCreatePopup(UIPopupState state)
	{
		if( state == UIPopupState.SUBMIT )
		{
			StartCoroutine(NetworkManager.instance.RequestCreateGuild(guildName.text, GetSelectJoinType(), GetSelectEmblemType(), OnCreateGuildResult));
		}
	}

	void OnCreateGuildResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		// The guild serial comes from the reply, while the master and the join status are set on
		// the client, making this user the master of a joined guild.
		UserDB.instance.userGuildInfo.guildSrl = System.Convert.ToInt64(result["GUILD_SRL"]);
		UserDB.instance.userGuildInfo.masterGsn = UserDB.instance.gsn;
		UserDB.instance.userGuildInfo.joinStatus = GuildJoinStatus.Join;
		int guildGenerateCosts = System.Convert.ToInt32(result["COST"]);
		// Silver is reduced on the client by the cost the server reports.
		UserDB.instance.silver -= guildGenerateCosts;

		CommonTools.MessageBox(Localization.instance.Get("COMPLETE_CREATE_GUILD"), UIPopupType.OK, OnPopup);

		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Guild", "Create Guild", 1L);
	}

	void OnPopup(UIPopupState state)
	{
		CommonTools.LoadLevel( "GuildMain", true, false, false );
	}
}
