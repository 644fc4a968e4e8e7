/*
 * Shows one skill in a slot, either as an empty placeholder or as a skill's icon, grade badge and
 * level, for a leader skill or a regular skill. One of the two Init overloads stores the skill
 * data and a flag for its kind, then calls RefreshUI. RefreshUI switches the three child objects
 * and fills the sprites and label from whichever data that flag selects. ShowSkillDesc builds a
 * description from the same stored fields and shows it as a tooltip.
 */
using UnityEngine;

public class SkillSlot : MonoBehaviour
{
	public bool IsEmpty = true;

	private GameDB.LeaderSkillInfo mLeaderSkillInfo;
	private GameDB.SkillInfo mSkillInfo;
	private int mSkillLevel;
	/// <summary>
	/// Selects whether mLeaderSkillInfo or mSkillInfo is read; only the one stored by the latest
	/// Init call is current.
	/// </summary>
	private bool IsLeaderSkill = true;

	/// <summary>
	/// Indexed directly by skill_grade, so grade 0 gives the E sprite and grade 5 the S sprite; a
	/// grade outside 0..5 throws IndexOutOfRangeException.
	/// </summary>
	private static readonly string[] skillGradeSpriteName = new string[]
	{
		"Unit_SkillClass5_E", "Unit_SkillClass4_D", "Unit_SkillClass3_C", 
		"Unit_SkillClass2_B", "Unit_SkillClass1_A", "Unit_SkillClass0_S"
	};

	void Start()
	{
		// Same layout as the IsEmpty branch of RefreshUI: icon and info hidden, placeholder shown.
		transform.FindChild("SkillIcon").gameObject.SetActive(false);
		transform.FindChild("Empty").gameObject.SetActive(true);
		transform.FindChild("SkillInfo").gameObject.SetActive(false);
	}

	public void Init(GameDB.LeaderSkillInfo info, int skillLevel)
	{
		mLeaderSkillInfo = info;
		mSkillLevel = skillLevel;

		IsEmpty = false;
		IsLeaderSkill = true;

		RefreshUI();
	}

	public void Init(GameDB.SkillInfo info, int skillLevel)
	{
		mSkillInfo = info;
		mSkillLevel = skillLevel;

		IsEmpty = false;
		IsLeaderSkill = false;

		RefreshUI();
	}

	public void RefreshUI()
	{
		string spriteName = string.Empty;
		string skillGradeSpriteName = string.Empty;
		string skillLevelString = string.Empty;

		if (IsEmpty)
		{
			transform.FindChild("SkillIcon").gameObject.SetActive(false);
			transform.FindChild("Empty").gameObject.SetActive(true);
			transform.FindChild("SkillInfo").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("SkillIcon").gameObject.SetActive(true);
			transform.FindChild("Empty").gameObject.SetActive(false);
			transform.FindChild("SkillInfo").gameObject.SetActive(true);

			if (IsLeaderSkill)
			{
				spriteName = mLeaderSkillInfo.icon;
				// The local skillGradeSpriteName hides the static array of the same name, so the
				// array is reached through the class name.
				skillGradeSpriteName = SkillSlot.skillGradeSpriteName[mLeaderSkillInfo.skill_grade];
				skillLevelString = string.Format("LV.{0}", mSkillLevel);
			}
			else
			{
				spriteName = mSkillInfo.icon;
				skillGradeSpriteName = SkillSlot.skillGradeSpriteName[mSkillInfo.skill_grade];
				// Regular skills show at least LV.1, so a stored level of 0 displays as LV.1; the
				// leader branch above shows the level as given.
				skillLevelString = string.Format("LV.{0}", (mSkillLevel>=1)? mSkillLevel : 1);
			}

			transform.FindChild("SkillIcon").GetComponent<UISprite>().spriteName = spriteName;
			transform.FindChild("SkillInfo/GradeIcon").GetComponent<UISprite>().spriteName = skillGradeSpriteName;
			transform.FindChild("SkillInfo/SkillLevel").GetComponent<UILabel>().text = skillLevelString;
		}
	}

	private void ShowSkillDesc()
	{
		if (IsEmpty)
			return;

		string skillDesription = string.Empty;

		if (IsLeaderSkill)
		{
			skillDesription = LeaderSkillHelper.MakeSkillDesc(mSkillLevel, mLeaderSkillInfo);
		}
		else
		{
			skillDesription = SkillHelper.MakeSkillDesc(mSkillLevel, mSkillInfo);
		}

		// The tooltip is anchored at a ToolTipPos child of this slot's parent, so the slot must
		// sit under a parent that has one.
		Vector3 Const_MagicPos	= transform.parent.FindChild("ToolTipPos").transform.position;
		ToolTipMessage.SetMessage(skillDesription, Const_MagicPos, UIWidget.Pivot.Center, 270, false);
	}
}
