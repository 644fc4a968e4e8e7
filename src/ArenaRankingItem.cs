/*
 * Fills one row of the arena ranking list, either from a server ranker record or, through the
 * parameterless Init, from the local user's own arena data. Both paths set isMyRankSlot before
 * calling InitRank. InitRank reads that flag to choose between the plain rank display and the
 * own-rank display, which shows the change against the previous rank. The stored gsn is what the
 * home button later uses to request that user's defense team.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRankingItem : MonoBehaviour
{
	/// <summary>
	/// Owner of this row, set by either Init, so that OnPressHomeBtn can ask for this user's
	/// defense team.
	/// </summary>
	private long gsn;
	public bool isMyRankSlot = false;

	public GameObject bagicRankObj;
	public UILabel rankLabel;
	public UISprite rankSprite;

	public GameObject myRankObj;
	public UILabel myRankLabel;
	public UISprite myRankFluctuationIcon;
	public UILabel myRankFluctuationLabel;

	public UnitDisplaySlot unitDisplaySlot;
	public UILabel level;
	public UILabel userName;
	public UILabel power;
	
	public UISprite bg;
	public UISprite bg_left;
	public UISprite bg_left_high_ranker;
	public UISprite bg_mine;
	
	private Color32 rankUpColor = new Color32(10, 125, 0, 255);
	private Color32 rankDownColor = new Color32(210, 0, 0, 255);
	private Color32 bagicColor = new Color32(70, 45, 35, 255);


	public void Init(ArenaRankerInfo info)
	{
		isMyRankSlot = false;
		
		gsn = info.gsn;

        InitRank(info.rank);
		unitDisplaySlot.SetCharacter(info.leaderCharacter, UnitDisplaySlot.Option.Strength);
		level.text			= info.level.ToString();
		userName.text		= info.name;
		power.text			= CharacterHelper.GetTeamAndSkillPowerString(info.power);
		
		bg.gameObject.SetActive(true);
		// Ranks 1 to 3 get a highlighted left background whose sprite index is rank minus one, so
		// rank 2 uses arena_rank_1.
		if(1 <= info.rank && info.rank <= 3)
		{
			bg_left.gameObject.SetActive(false);
			bg_left_high_ranker.gameObject.SetActive(true);
			bg_left_high_ranker.spriteName = string.Format("arena_rank_{0}", info.rank - 1);
			bg_left_high_ranker.MakePixelPerfect();
		}
		else
		{
			bg_left.gameObject.SetActive(true);
		}
		bg_mine.gameObject.SetActive(false);
		
		gameObject.name = info.rank.ToString();
	}

	/// <summary>
	/// Own-rank row: the rank comes from the stored arena user info, and the leader shown is the
	/// first character of the defense slot, so that slot must hold at least one character. If arena
	/// info is absent, the flag and gsn are still set, but the method logs and returns with the
	/// labels untouched.
	/// </summary>
	public void Init()
	{
		isMyRankSlot = true;

		gsn = UserDB.instance.gsn;

		if (UserDB.instance.arenaUserInfo == null)
		{
			CommonTools.LogError("Arena user info is not exist.");
			return;
		}
		InitRank(UserDB.instance.arenaUserInfo.rank);

		List<UserDB.UserOwnedCharacter> characters = UserDB.instance.GetSlotCharacters(UserDB.instance.arenaUserInfo.defenseUnit);
		UserDB.UserOwnedCharacter leader	= characters[0];
		unitDisplaySlot.SetCharacter(leader, UnitDisplaySlot.Option.Strength);
		level.text							= UserDB.instance.level.ToString();
		userName.text						= UserDB.instance.nick;
		power.text							= CharacterHelper.GetTeamAndSkillPowerString(CharacterHelper.MyTeamPower(UserDB.instance.arenaUserInfo.defenseUnit));

		bg.gameObject.SetActive(false);
		bg_mine.gameObject.SetActive(true);
	}

    /// <summary>
    /// Call only after isMyRankSlot is set, because that flag decides which half of the row is
    /// shown.
    /// </summary>
    private void InitRank(int rank)
    {
        if(isMyRankSlot)
        {
            bagicRankObj.SetActive(false);
            myRankObj.SetActive(true);

            int now = rank;
	        int prev = UserDB.instance.arenaUserInfo.prevRank;
	        myRankLabel.text = string.Format(Localization.instance.Get("RANK"), now);
	        // A smaller rank number is better, so now below prev means a rise: prev 15 and now 12
	        // show the up icon, green text and the label 3.
	        if(now < prev)
	        {
		        myRankFluctuationIcon.spriteName = "icon_guildrank_0";
		        myRankFluctuationLabel.color = rankUpColor;
	        }
	        else if(now > prev)
	        {
		        myRankFluctuationIcon.spriteName = "icon_guildrank_1";
		        myRankFluctuationLabel.color = rankDownColor;
	        }
            else
            {
                myRankFluctuationIcon.spriteName = "icon_guildrank_2";
                myRankFluctuationLabel.color = bagicColor;
            }

	        myRankFluctuationLabel.text = Mathf.Abs(now - prev).ToString();
        }
        else
        {
            bagicRankObj.SetActive(true);
            myRankObj.SetActive(false);

            // The top three show a medal sprite instead of text, and rank 1 maps to
            // icon_score_rank_0_b. A rank of 0 or less falls to the text label.
            if(0 < rank && rank <= 3)
            {
                rankSprite.gameObject.SetActive(true);
		        rankLabel.gameObject.SetActive(false);
		        rankSprite.spriteName = string.Format("icon_score_rank_{0}_b", rank - 1);
            }
            else
            {
                rankSprite.gameObject.SetActive(false);
		        rankLabel.gameObject.SetActive(true);
		        rankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
            }
        }
    }

    /// <summary>
    /// Requests the row owner's defense unit info, then closes the whole ranking popup through its
    /// static instance.
    /// </summary>
    public void OnPressHomeBtn()
    {
        CommonTools.RequestFriendArenaDefenseUnitInfo(gsn);
		ArenaRankingPopup.instance.OnClose();
    }
}
