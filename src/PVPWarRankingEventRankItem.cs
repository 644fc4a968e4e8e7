/*
 * Fills one row of the PVP ranking event list, or blanks it, and asks for the shown user's info
 * from the visit button. SetItem stores the user's gsn, and SetEmpty sets it to 0, which
 * OnVisitButtonClick treats as no user.
 */
using UnityEngine;

public class PVPWarRankingEventRankItem : MonoBehaviour
{
    public UILabel userNameLabel;
    public UILabel levelLabel;
    public UILabel rankLabel;
    public UILabel scoreLabel;
    public GameObject levelIcon;
    public GameObject visitButton;
    public GameObject rankIcon;
    public UISprite gradeIcon;
    public UISprite rankBg;
    
    public GameObject bgMyFrame;
    public UISprite bgHighRank;

    private long mGsn = -1;
    public void SetItem(long gsn, string userName, int level, int rank, int score, int grade)
    {
        mGsn = gsn;

        levelIcon.SetActive(true);
        visitButton.SetActive(true);

        userNameLabel.text = userName;
        levelLabel.text = level.ToString();

        // Ranks below 4 use sprites numbered from 0; rank 2 gets icon_score_rank_1 and background
        // arena_rank_1. Ranks 2 and 3 also move the background to fixed offsets, keeping this
        // row's z.
        if (rank < 4)
        {
            rankLabel.text = string.Empty;
            rankIcon.SetActive(true);
            UISprite icon = rankIcon.GetComponent<UISprite>();
            icon.spriteName = "icon_score_rank_" + (rank - 1).ToString();

            bgHighRank.gameObject.SetActive(true);
            bgHighRank.spriteName = "arena_rank_" + (rank - 1).ToString();
            bgHighRank.MakePixelPerfect();

            if (rank == 2)
                bgHighRank.transform.localPosition = new Vector3(-90f, 8f, gameObject.transform.localPosition.z);
            else if (rank == 3)
                bgHighRank.transform.localPosition = new Vector3(-86f, 4f, gameObject.transform.localPosition.z);
        }
		else
		{
			rankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
			rankIcon.SetActive(false);
		}
       
        scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), score);

        //grade
        GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(grade);
        gradeIcon.spriteName = string.Format("ClassIcon_{0}", grade);

        // The own-player frame shows only when the row's gsn matches the logged-in user's.
        if (gsn == UserDB.instance.gsn)
        {
            bgMyFrame.SetActive(true);
        }
        else
        {
           bgMyFrame.SetActive(false);
        }
    }

    public void SetEmpty()
    {
        // 0 fails the mGsn > 0 check, so a visit click on an empty row sends no request.
        mGsn = 0;

        levelIcon.SetActive(false);
        rankIcon.SetActive(false);
        visitButton.SetActive(false);

        rankLabel.text = string.Empty;
        userNameLabel.text = "-";
        levelLabel.text = string.Empty;
        // Passes "-" to the same N_SCORE format that real scores use.
        scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), "-");
    }

    public void OnVisitButtonClick()
	{
		if(mGsn>0)
		{
			CommonTools.RequestFriendUnitInfo( mGsn ) ;
		}
    }
}
