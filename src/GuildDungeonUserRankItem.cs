/*
 * Displays one row of the guild dungeon ranking: a medal icon for ranks 1 to 3, text otherwise,
 * plus the stage name and the score. The visit button requests that user's unit info by gsn.
 */
using UnityEngine;

public class GuildDungeonUserRankItem : MonoBehaviour
{
    public UILabel rankLabel;
	public UISprite rankIcon;
	public UILabel nameLabel;
	public UILabel stageLabel;
	public UILabel scoreLabel;

	private Guild.GuildDungeonProgressUserInfo userInfo;

	public void SetInfo(Guild.GuildDungeonProgressUserInfo info)
	{
		userInfo = info;

		// Ranks 1, 2 and 3 map to icons 0, 1 and 2. Rank 0 shows "--", and other ranks show their
		// number, e.g. rank 4 shows "4".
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
			rankLabel.gameObject.SetActive(true);
			rankIcon.gameObject.SetActive(false);
			rankLabel.text = "--";
		}
		else
		{
			rankLabel.gameObject.SetActive(true);
			rankIcon.gameObject.SetActive(false);
			rankLabel.text = info.rank.ToString();
		}

		nameLabel.text = info.name;

		int dungeonId = info.progressDungeonId;
		// Ids above 12 are clamped before the stage lookup, so progress 13 shows the name of stage
		// 12.
		if (dungeonId > 12)
			dungeonId = 12;

		GameDB.GuildDungeonInfo idx = GameDB.instance.GetGuildDungeonInfo(dungeonId);
        stageLabel.text = idx.name;
		// n0 adds group separators and drops decimals, e.g. 1234567 shows as 1,234,567 in a
		// comma-grouping culture.
		scoreLabel.text = string.Format("{0:n0}", info.score);
	}

    void OnVisitButton()
    {
        CommonTools.RequestFriendUnitInfo(userInfo.gsn);
    }
}
