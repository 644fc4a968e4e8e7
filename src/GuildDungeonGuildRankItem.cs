/*
 * Fills one guild rank row. Ranks 1 to 3 hide the number and show a medal sprite whose suffix is
 * the rank minus one, so rank 2 uses icon_score_rank_1. Rank 0 is what the rank panel gives a
 * guild missing from the list, and it shows "--". Any other rank is printed as a number, and the
 * score gets group separators.
 */
using UnityEngine;

public class GuildDungeonGuildRankItem : MonoBehaviour {
    public UILabel rankLabel;
    public UISprite rankIcon;
    public UILabel nameLabel;
    public UILabel scoreLabel;

    public void SetInfo(Guild.GuildDungeonGuildRankInfo info) {
        if(info.rank == 1) {
            rankLabel.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);
            rankIcon.spriteName = "icon_score_rank_0";
        } else if(info.rank == 2) {
            rankLabel.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);
            rankIcon.spriteName = "icon_score_rank_1";
        } else if(info.rank == 3) {
            rankLabel.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);
            rankIcon.spriteName = "icon_score_rank_2";
        } else if(info.rank == 0) {
            rankLabel.gameObject.SetActive(true);
            rankIcon.gameObject.SetActive(false);
            rankLabel.text = "--";
        } else {
            rankLabel.gameObject.SetActive(true);
            rankIcon.gameObject.SetActive(false);
            rankLabel.text = info.rank.ToString();    
        }
        this.nameLabel.text = info.name;
        this.scoreLabel.text = string.Format("{0:n0}", info.score);
    }
}
