/*
 * Fills one ranking row from a server record: rank as a medal sprite or a number, name, level
 * derived from experience, optional guild, team power and a gray-tinted character icon. The stored
 * GSN is what OnVisit sends when the row is clicked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankingGridItem : MonoBehaviour 
{
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel guildLabel;
    public UILabel teampowerLabel;
    public UITexture characterIcon;
    public UISprite rankspr;

    private long gsn;

    void Awake () 
    {
    }

    void Start()
    {
       
    }

    public void Init(object obj)
    {
        // obj must be a Dictionary<string, object> holding every key read below; a missing key
        // makes the indexer throw KeyNotFoundException.
        Dictionary<string, object> data = obj as Dictionary<string, object>;
        this.gsn = Convert.ToInt64 (data ["GSN"]);
        int rank = Convert.ToInt32 (data ["RANK"]);
        int teampower = Convert.ToInt32 (data ["TEAMPOWER"]);
        string name = Convert.ToString (data ["NAME"]);
        string guildname = Convert.ToString (data ["GUILDNAME"]);
        int exp = Convert.ToInt32 (data ["EXP"]);
        int characterID = Convert.ToInt32 (data ["CHARACTER_ID"]);

        // RANK is zero-based: values 0 to 2 select sprites icon_score_rank_0 to icon_score_rank_2,
        // while rank 4 shows the label text "5".
        if (rank < 3) 
        {       
            rankspr.enabled = true;
            rankspr.spriteName = "icon_score_rank_" + rank;
            rankLabel.enabled = false;
        }
        else
        {
            rankspr.enabled = false;
            rankLabel.text = (rank + 1).ToString ();
        }

        nameLabel.text = name;
        levelLabel.text = GameDB.instance.GetUserLevelByExp(exp).ToString();
        
        if (guildname.Length == 0)
        {
            guildLabel.gameObject.SetActive (false);
        }
        else
        {
            guildLabel.gameObject.SetActive (true);
            guildLabel.text = guildname;
        }

        teampowerLabel.text = teampower.ToString ();

        // When the character ID has no entry, the icon falls back to the info for ID 5010, so the
        // row still gets an image.
        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo (characterID);
        
        if (characterInfo != null)
        {
            characterIcon.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset (characterInfo.illust) as Texture;
        }
        else
        {
            characterInfo = GameDB.instance.GetCharacterInfo(5010);
            characterIcon.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset (characterInfo.illust) as Texture;
        }

        characterIcon.color = new Color32(128, 128, 128, 255);
    }

    void OnVisit()
    {
        //사용자를 클릭하면 게스트 테이블을 내 테이블로..
        CommonTools.RequestFriendUnitInfo (gsn);
    }
}
