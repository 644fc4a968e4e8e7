/*
 * Fills one row of the PVP war ranking from a server dictionary with RANK, NAME, LAND, EXP, GRADE
 * and GSN, and keeps the user's gsn so a click can ask for that user's info.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PVPWarRankItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel rankLabel;
    public UILabel landLabel;
    public UISprite gradeIcon;
    public UILabel gradeLabel;
    public UILabel levelLabel;

    private long gsn;
    public UISprite rankIcon;

    private int level;

    public void SetItem(Dictionary<string, System.Object> info)
    {
        // Ranks 1 to 3 replace the text with a medal sprite numbered from 0 (rank 2 uses
        // icon_score_rank_1); rank 0 shows "--"; any other rank goes into the localized RANK
        // format.
        int rank = Convert.ToInt32(info["RANK"]);
        if (rank == 1)
        {
			rankLabel.gameObject.SetActive(false);
			rankIcon.gameObject.SetActive(true);

            rankIcon.spriteName = "icon_score_rank_0";
        }
        else if (rank == 2)
        {
            rankLabel.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);

            rankIcon.spriteName = "icon_score_rank_1";
        }
        else if (rank == 3)
        {
            rankLabel.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);

            rankIcon.spriteName = "icon_score_rank_2";
        }
        else if (rank == 0)
        {
			rankLabel.gameObject.SetActive(true);
			rankIcon.gameObject.SetActive(false);
            rankLabel.text = "--";
        }
		else
		{
			rankLabel.gameObject.SetActive(true);
			rankIcon.gameObject.SetActive(false);
			rankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
		}

        nameLabel.text = Convert.ToString(info["NAME"]);
        landLabel.text = string.Format(Localization.instance.Get("N_SCORE"), Convert.ToInt32(info["LAND"]));

        // level 및 칭호
        level = GameDB.instance.GetUserLevelByExp(Convert.ToInt32(info["EXP"]));
        // The server sends only EXP; the level shown and kept for OnClickUserInfo is worked out
        // from it by GameDB.
        levelLabel.text = level.ToString();

        int grade = Convert.ToInt32(info["GRADE"]);
        GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(grade);
        // The grade number picks the icon name, for example ClassIcon_3, and the grade name from
        // GameDB.
        gradeIcon.spriteName = string.Format("ClassIcon_{0}", grade);
        gradeLabel.text = gradeInfo.grade_name;
         

        gsn = Convert.ToInt64(info["GSN"]);
    }

    public void OnClickUserInfo()
    {
        UserDB.UserFriendInfo info = new UserDB.UserFriendInfo();
        info.gsn = gsn;
        info.name = nameLabel.text;
        info.level = level;

        // Only the stored gsn is passed on for the request.
        CommonTools.RequestFriendUnitInfo(gsn);
    }
}
