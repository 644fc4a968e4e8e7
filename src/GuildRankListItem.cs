/*
 * Fills one guild ranking row from a Guild.GuildRankInfo: SetInfo marks the player's own guild,
 * then shows a rank sprite or number, members, emblem, experience and rank change.
 */
using UnityEngine;

public class GuildRankListItem : MonoBehaviour 
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel memberCountLabel;
	public UILabel expLabel;
	public UILabel noticeLabel;
	public UITexture guildMark;
	public UILabel rankLabel;
	public UILabel updownLabel;
	public UISprite updownIcon;
	public UISprite rankIcon;
	public GameObject bar;
	public GameObject frame;

	public void SetInfo(Guild.GuildRankInfo info)
	{
		if (info.srl == UserDB.instance.userGuildInfo.guildSrl) 
		{
			frame.SetActive (true);
		}

		// Ranks 1 to 3 swap the number for a sprite whose suffix is rank minus one, so rank 2 uses
		// icon_score_rank_1.
		if (info.rank == 1) 
		{
			rankLabel.gameObject.SetActive(false);
			rankIcon.gameObject.SetActive(true);
			rankIcon.spriteName = "icon_score_rank_0";
		}

		else if (info.rank == 2) 
		{
			rankLabel.gameObject.SetActive(false);
			rankIcon.gameObject.SetActive(true);
			rankIcon.spriteName = "icon_score_rank_1";
		}

		else if (info.rank == 3) 
		{
			rankLabel.gameObject.SetActive(false);
			rankIcon.gameObject.SetActive(true);
			rankIcon.spriteName = "icon_score_rank_2";
		} 

		else if (info.rank == 0) 
		{
			// A rank of 0 shows "--" instead of a number.
			rankLabel.gameObject.SetActive (true);
			rankIcon.gameObject.SetActive(false);
			rankLabel.text = "--";
		}

		else 
		{

			rankLabel.gameObject.SetActive (true);
			rankIcon.gameObject.SetActive(false);
			rankLabel.text = info.rank.ToString ();
		}

		nameLabel.text = info.name;

		memberCountLabel.text = info.memberCount.ToString () + "/" + info.maxMemberCount.ToString ();
		
		GameDB.GuildEmblemInfo emblem = GameDB.instance.GetGuildEmblemInfo (info.emblemIndex);
		
		//UI 길드마크 정보
		guildMark.mainTexture = AssetBundleManager.instance.LoadBackgroundImage (emblem.icon_file_name) as Texture;
		
		// The n0 format adds group separators without decimals, so 1234567 becomes 1,234,567 in
		// cultures that group with commas.
		expLabel.text = string.Format ("{0:n0}", info.exp);
		
		//순위 업 및 다운 표시
		if(info.rank < info.prevRank && info.rank > 0 && info.prevRank > 0)
		{
			// A change is shown only when both ranks are positive; moving from 5 to 2 shows 3 with
			// the up sprite.
			bar.SetActive(false);
			updownLabel.text = (info.prevRank - info.rank).ToString();
			updownIcon.spriteName = "icon_guildrank_0";
		}
		else if(info.prevRank < info.rank && info.rank > 0 && info.prevRank > 0)
		
		{
			// Dropping from 3 to 5 shows -2 with the down sprite.
			bar.SetActive(false);
			updownLabel.text = (info.prevRank - info.rank).ToString();
			updownIcon.spriteName = "icon_guildrank_1";
		} 
		else 
		{
			// Equal ranks, or a zero current or previous rank, show the bar instead of the arrow
			// and count.
			bar.SetActive(true);
			updownIcon.gameObject.SetActive(false);
			updownLabel.gameObject.SetActive(false);
		}
	}
}
