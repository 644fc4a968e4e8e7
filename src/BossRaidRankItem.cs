/*
 * Fills one row of the raid ranking list. SetItem shows a player's name, level, rank and score and
 * remembers the gsn for the visit button, while SetEmpty blanks the row and hides its icons and
 * button.
 */
using UnityEngine;

public class BossRaidRankItem : MonoBehaviour 
{
    public UILabel userNameLabel;
    public UILabel levelLabel;
    public UILabel rankLabel;
    public UILabel scoreLabel;
    public GameObject levelIcon;
    public GameObject visitButton;
    public GameObject rankIcon;
    
    long mGsn = -1;


    public void SetItem(long gsn, string userName, int level, int rank, int score)
    {
        mGsn = gsn;

        levelIcon.SetActive(true);
        visitButton.SetActive(true);

        userNameLabel.text = userName;
        levelLabel.text = level.ToString();

        // Ranks below 4 use a sprite instead of text, named with the zero-based rank: rank 1 gives
        // icon_score_rank_0 and rank 3 gives icon_score_rank_2.
        if (rank < 4)
        {
            rankLabel.text = string.Empty;

            rankIcon.SetActive(true);
            UISprite spr = rankIcon.GetComponent<UISprite>();
            spr.spriteName = "icon_score_rank_" + (rank - 1).ToString();
        }
        else
        {
            rankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
            rankIcon.SetActive(false);
        }

        scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), score);

    }
    
    public void SetEmpty()
    {
        // A gsn of zero, like the initial -1, makes OnVisitButtonClick do nothing.
        mGsn = 0;

        levelIcon.SetActive(false);
        rankIcon.SetActive(false);
        visitButton.SetActive(false);
        rankLabel.text = string.Empty;
        userNameLabel.text = "-";
        levelLabel.text = string.Empty;
        scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), "-");
    }

    public void OnVisitButtonClick()
    {
        if (mGsn > 0)
        {
            CommonTools.RequestFriendUnitInfo(mGsn);
        }
    }

}
