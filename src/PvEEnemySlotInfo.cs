/*
 * Fills one enemy slot in a PvE preview with an AI character's animation, name, level, grade,
 * class icon and strength bonus. The IsLeader and IsReward setters keep their icons and the name
 * colour in step with the flags. A click on the background opens the character info view for the
 * last character set.
 */
using UnityEngine;

public class PvEEnemySlotInfo : MonoBehaviour 
{
	public UIAnimationCharacter aniCharacter;
	public UILabel labelName;
	public UILabel labelLevel;
	public GameObject rewardIcon;
	public GameObject rewardIconBG;
	public ClassGrade classGrade;
	public UILabel strengthLabel;

	public GameObject leaderIcon;

	public UISprite classIcon;

	public BoxCollider bgBoxCollider;

	GameDB.GameAICharacter aicharacter;

	public Color colorLeaderCharacterName = Color.red;

	bool isLeader;

	public bool IsLeader
	{
		get { return isLeader; }
		set
		{
			isLeader = value;
			leaderIcon.SetActive(isLeader);
			if (isLeader)
			{
				labelName.color = colorLeaderCharacterName;
			}
			else
			{
				labelName.color = Color.white;
			}
		}
	}

	bool isReward;

	public bool IsReward
	{
		get { return isReward; }
		set
		{
			isReward = value;
			rewardIcon.SetActive(isReward);
			rewardIconBG.SetActive(isReward);
		}
	}

	/// <summary>
	/// Both flags are reset so the leader and reward icons start hidden. Clicks on the background
	/// collider are routed to OnBGClick.
	/// </summary>
	void Awake()
	{
		IsReward = false;
		IsLeader = false;
		UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;
	}

	public void SetCharacter(GameDB.GameAICharacter AIcharacter)
	{
		// A null character is ignored, so the slot keeps showing whatever character it had before.
		if(AIcharacter == null)
		{
			return;
		}

		aicharacter = AIcharacter;

		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(aicharacter.characterID);

		aniCharacter.SetCharacter(aicharacter.characterID, aicharacter.strengthGrade, 0.55f);

		labelName.text = characterInfo.name;
		labelLevel.text = aicharacter.level.ToString();
		classGrade.UpdateGrade(characterInfo.grade);
		classIcon.spriteName = characterInfo.GetClassIcon( false );

		// The bonus label shows only for a positive grade: strengthGrade 3 shows "+3", and 0 hides
		// the label.
		if (aicharacter.strengthGrade > 0)
		{
			strengthLabel.gameObject.SetActive(true);
			strengthLabel.text = "+" + aicharacter.strengthGrade;
		}
		else
		{
			strengthLabel.gameObject.SetActive(false);
		}
	}

	void OnBGClick(GameObject sender)
	{
		// Clicks before any SetCharacter call do nothing, because aicharacter is still unset.
		if (aicharacter != null)
		{
			CharacterInfoUI.Show
			(
				aicharacter, 
				false,
				null,
				null,
				null
			);	
		}
	}
}
