/*
 * Shows one guild in the search list and sends a join request when clicked. Which join button
 * appears depends on whether the user already requested this guild and on the guild's join type.
 * With a request pending elsewhere, the user confirms first. After that reply the whole grid is
 * refreshed so every row's status is redrawn.
 */
using UnityEngine;

public class GuildListItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel memberCountLabel;
	public UILabel joinConditionLabel;
	public UILabel introMsgLabel;
	public UILabel statusLabel;
	public GameObject immediatelyJoinButton;
	public GameObject joinAdmissionButton;
	public GameObject statusButton;
	public UITexture guildMark;

	private Guild.GuildInfo guildInfo;
	/// <summary>
	/// Set only on the replace-existing-request path. It tells OnJoinGuildResult to refresh every
	/// item in the parent grid.
	/// </summary>
	private bool isRefresh = false;

	public void SetInfo(Guild.GuildInfo info)
	{
		this.guildInfo = info;
		nameLabel.text = info.name;
		levelLabel.text = info.level.ToString();
		memberCountLabel.text = info.memberCount.ToString() + "/" + info.maxMemberCount.ToString();
		joinConditionLabel.text = info.joinCondition.ToString() + Localization.instance.Get("MORE");
		introMsgLabel.text = info.introMsg;

		GameDB.GuildEmblemInfo emblemInfo = GameDB.instance.GetGuildEmblemInfo(info.emblemIndex);
		guildMark.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(emblemInfo.icon_file_name) as Texture;

		// A pending request to this guild shows the status button. Otherwise the join type chooses
		// the admission or the immediate button, and any other type hides all three.
		if (UserDB.instance.IsGuildJoinRequest(info.srl) == false)
		{
			if (info.joinType == (int)GuildJoinType.Admission)
			{
				immediatelyJoinButton.SetActive(false);
				joinAdmissionButton.SetActive(true);
				statusButton.SetActive(false);
			}
			else if (info.joinType == (int)GuildJoinType.Immediately)
			{
				immediatelyJoinButton.SetActive(true);
				joinAdmissionButton.SetActive(false);
				statusButton.SetActive(false);
			} 
			else 
			{
				immediatelyJoinButton.SetActive(false);
				joinAdmissionButton.SetActive(false);
				statusButton.SetActive(false);
			}
		}
		else
		{
			immediatelyJoinButton.SetActive(false);
			joinAdmissionButton.SetActive(false);
			statusButton.SetActive(true);
			statusLabel.text = Localization.instance.Get("GUILD_JOIN_REQUEST");
		}
	}

	public void Refresh()
	{
		SetInfo(guildInfo);
	}

	void OnJoinGuild()
	{
		// A user with a pending request must confirm replacing it; the same join request is then
		// sent.
		if (UserDB.instance.userGuildInfo.joinStatus == GuildJoinStatus.Request)
		{
			//기존길드 가입안내
			CommonTools.MessageBox(Localization.instance.Get("CHANGE_REQUEST_GUILD_MSG"), 
			                        UIPopupType.YN, OnJoinGuildPopup);
			return;
		}

		//길드 가입신청
		CommonTools.MessageBox(string.Format(Localization.instance.Get("GUILD_REQUEST_JOIN_MSG"), guildInfo.name), UIPopupType.YN, OnRequestJoinGuildPopup);
	}

	void OnJoinGuildPopup(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			//기존길드 가입신청
			isRefresh = true;
			StartCoroutine( NetworkManager.instance.RequestJoinGuild( guildInfo.srl, OnJoinGuildResult ) );
		}
	}

	void OnRequestJoinGuildPopup(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			//길드 가입신청
			StartCoroutine( NetworkManager.instance.RequestJoinGuild( guildInfo.srl, OnJoinGuildResult ) );
		}
	}

	void OnJoinGuildResult(System.Collections.Generic.Dictionary<string, object> result, string error) 
	{
		if (!string.IsNullOrEmpty(error))
			return;

		int joinStatus = System.Convert.ToInt32(result ["JOIN_STATUS"]);
		long gsn = System.Convert.ToInt64(result ["GUILD_MASTER_GSN"]);

		// Whatever the status, the reply is stored against this guild, along with its join status
		// and master gsn.
		UserDB.instance.userGuildInfo.guildSrl = guildInfo.srl;
		UserDB.instance.userGuildInfo.joinStatus = (GuildJoinStatus)joinStatus;
		UserDB.instance.userGuildInfo.masterGsn = gsn;

		// A joined user moves to the GuildMain level, while a request status only switches this
		// row to the status button.
		if (joinStatus == (int)GuildJoinStatus.Join) {
			CommonTools.LoadLevel("GuildMain", false, true, false);
		} else if (joinStatus == (int)GuildJoinStatus.Request) {
			//기존길드 가입여부 가입신청
			immediatelyJoinButton.SetActive(false);
			joinAdmissionButton.SetActive(false);
			statusButton.SetActive(true);
			statusLabel.text = Localization.instance.Get("GUILD_JOIN_REQUEST");
		}

		if (isRefresh)
		{
			transform.parent.GetComponent<GuildGridView>().RefreshAll();
		}
	}
}
