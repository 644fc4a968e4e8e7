/*
 * Fills one skill row in a character info panel with a title, level text, grade sprite and icon,
 * and shows a leader-skill tooltip when tapped. The full SetInfo records the skill id that the
 * tooltip needs. The title-only overload clears the other fields and leaves the stored id
 * untouched.
 */
using UnityEngine;

public class SkillInfoInCharacterInfoPanel : MonoBehaviour
{
	public const int objHeight = 100;

	public UILabel skillDescLabel;

	public UILabel skillTitleLabel;

	public UILabel skillNameLabel;

	public UISprite skillGradeSprite;

	public UISprite skillIcon;

	public int skilllevel;

	public Transform tooltipPos;

	/// <summary>
	/// Stays -1 until the full SetInfo runs, which keeps OnSkillInfo from showing a tooltip.
	/// </summary>
	private int skillId = -1;

	/// <summary>
	/// Indexed by grade: 0 maps to the E sprite and 5 to S.
	/// </summary>
	private static readonly string[] skillGradeSpriteName = new string[]
	{
		"Unit_SkillClass5_E",
		"Unit_SkillClass4_D",
		"Unit_SkillClass3_C",
		"Unit_SkillClass2_B",
		"Unit_SkillClass1_A",
		"Unit_SkillClass0_S"
	};

	public void SetInfo(string skillTitle)
	{
		skillTitleLabel.text = skillTitle;
		skillDescLabel.text = string.Empty;
		skillNameLabel.text = string.Empty;
		skillGradeSprite.enabled = false;
		skillIcon.enabled = false;
	}

	public void SetInfo(int leaderSkillId, string skillName, string skillDesc, int skillLevel, int skillGrade, string iconName, string skillTitle = "", bool reposition = true)
	{
		this.skillId = leaderSkillId;
		// Passing the default empty title keeps the label's current text.
		if (skillTitle != string.Empty)
		{
			this.skillTitleLabel.text = skillTitle;
		}
		this.skillDescLabel.text = skillDesc;
		this.skillNameLabel.text = "Lv." + skillLevel;
		GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(leaderSkillId);
		// "MAX" replaces "Lv.N" when the skill cannot be strengthened or its level is 30 or more.
		// For example, level 12 shows "Lv.12" and level 30 shows "MAX".
		if (leaderSkillInfo != null && !leaderSkillInfo.enable_skill_strength)
		{
			this.skillNameLabel.text = "MAX";
		}
		else if (skillLevel >= 30)
		{
			this.skillNameLabel.text = "MAX";
		}
		this.skilllevel = skillLevel;
		// Grades of 6 or more hide the grade sprite.
		if (skillGrade < SkillInfoInCharacterInfoPanel.skillGradeSpriteName.Length)
		{
			this.skillGradeSprite.enabled = true;
			this.skillGradeSprite.spriteName = SkillInfoInCharacterInfoPanel.skillGradeSpriteName[skillGrade];
			if (reposition)
			{
				this.RepositionGrade();
			}
		}
		else
		{
			this.skillGradeSprite.enabled = false;
		}
		// An empty icon name leaves the icon's sprite and enabled state as they were.
		if (!string.IsNullOrEmpty(iconName))
		{
			this.skillIcon.spriteName = iconName;
			this.skillIcon.enabled = true;
		}
	}

	public void RepositionGrade()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.skillNameLabel.transform);
		Vector3 scaledSize = Vector3.Scale(bounds.size, this.skillNameLabel.transform.localScale);
		// Places the grade sprite at the name label's x minus its scaled width minus 15. For
		// example, label x 200 and width 60 at scale 1 give x 125.
		this.skillGradeSprite.transform.localPosition = new Vector3(this.skillNameLabel.transform.localPosition.x - scaledSize.x - 15f, this.skillGradeSprite.transform.localPosition.y, this.skillGradeSprite.transform.localPosition.z);
	}

	public void EnableSkill(bool enabled)
	{
		if (enabled)
		{
			this.skillNameLabel.color = new Color(0.5f, 0.76f, 1f);
		}
		else
		{
			this.skillNameLabel.color = new Color(0.7f, 0.7f, 0.7f);
		}
	}

	private void OnSkillInfo()
	{
		if (this.skillId < 0)
		{
			return;
		}
		GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(this.skillId);
		string message = LeaderSkillHelper.MakeSkillDesc(this.skilllevel, leaderSkillInfo);
		Vector3 position = Vector3.zero;
		position = this.tooltipPos.position;
		// The skill name sits on the first line inside NGUI colour markup, with the level-based
		// description below it.
		ToolTipMessage.SetMessage(string.Format("[9B2837]{0}[-]\n{1}", leaderSkillInfo.name, message), position, UIWidget.Pivot.Left, 400, false);
	}
}
