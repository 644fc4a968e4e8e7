/*
 * Shows one skill slot (icon, grade, level, name and lock state) for a normal skill or a leader
 * skill, and opens a tooltip with the skill description when clicked. SetSkillInfo stores the
 * level and name that OnClickSkill later uses. The leader-skill overload updates only sprites and
 * labels and does not replace the stored skillInfo.
 */
using UnityEngine;

/// <summary>
/// 스킬 아이템 
/// </summary>
public class SkillInfoItem:MonoBehaviour {
	public UISprite icon;
	public UISprite grade;
	public UILabel level;
	public GameObject usableLock;
    public GameObject noOpenBG;
	public Transform tooltipPos;
	public UILabel skillName;

	/// <summary>
	/// Starts as an empty SkillInfo, so OnClickSkill can read its id before any SetSkillInfo call.
	/// </summary>
	private GameDB.SkillInfo skillInfo = new GameDB.SkillInfo();
	private int mLevel = 0;
	private string name = string.Empty;

	/// <summary>
	/// 스킬인포 정보를 초기화 합니다. 
	/// </summary>
	/// <param name="info"> SkillInfo</param>
	/// <param name="_level">레벨</param>
	public void SetSkillInfo(GameDB.SkillInfo info, int _level = 0, bool _lock = false)
	{
		skillInfo = info;
		if(icon){
			icon.gameObject.SetActive(true);
			icon.spriteName = info.icon;
		}

		if(grade) {
			grade.gameObject.SetActive(true);
			grade.spriteName = SkillHelper.GetSkillGradeSpriteName(info.skill_grade);
		}

		if(level){
			level.gameObject.SetActive(true);
			// Levels below 1 display as LV.1; level 30 or above, or a skill that cannot be
			// strengthened, displays MAX instead.
			level.text = "LV."+(_level>=1?_level:1).ToString();
            if (_level >= 30) {//30레벨은 무조건 MAX
                level.text = "MAX";
            } else if (!info.enable_skill_strength) {
                level.text = "MAX";
            }
		}

		if(skillName){
			skillName.gameObject.SetActive(true);
			skillName.text = info.name;
		}

		mLevel = _level;

		name = info.name;
		if(usableLock){
			usableLock.SetActive(false);

			// A level of 0 or below means the skill is not opened: with _lock, the lock and the
			// not-open background both show, with the lock tinted; without it, the background
			// shows only for a positive skill id.
			if(_level <= 0){
				if(_lock == true){
					noOpenBG.SetActive(true);
						usableLock.SetActive(true);
						usableLock.GetComponent<UISprite>().color = new Color32(188,149,118,255);
				}else{
					if(noOpenBG){
						if(info.id > 0){
							noOpenBG.SetActive(true);
						}else{
							noOpenBG.SetActive(false);
						}
					}
				}
			}else{
				if(noOpenBG){
					noOpenBG.SetActive(false);
				}
				level.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Acts only when _lock is true: it hides every skill visual and the SkillLevelBG child,
	/// leaving just the lock visible.
	/// </summary>
	public void SetEmptySkill(bool _lock = true)
	{
		if(_lock == true){
			this.gameObject.SetActive(true);
			usableLock.SetActive(true);
			icon.gameObject.SetActive(false);
			grade.gameObject.SetActive(false);
			level.gameObject.SetActive(false);
			noOpenBG.SetActive(false);
			transform.FindChild("SkillLevelBG").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// 리더스킬인포 정보를 초기화 합니다. 
	/// </summary>
	/// <param name="info"> SkillInfo</param>
	/// <param name="_level">레벨</param>
	public void SetSkillInfo(GameDB.LeaderSkillInfo info, int _level = 1)
	{
		if(icon){
			icon.spriteName = info.icon;
		}
		
		if(grade) {
			grade.spriteName = SkillHelper.GetSkillGradeSpriteName(info.skill_grade);

		}
		
		if(level){
			level.text = "LV."+(_level>=1?_level.ToString():"1");
		}

		mLevel = _level;

        // Checks the strengthen flag before the level, the reverse of the other overload, with the
        // same result.
        if (level && !info.enable_skill_strength) {
            level.text = "MAX";
        }else if (level && mLevel >= 30) {//30레벨은 무조건 MAX
			level.text = "MAX";
		}

		name = info.name;
	}

	void SetVisible(bool flag)
	{
		if( icon) icon.gameObject.SetActive(flag);
		if(grade) grade.gameObject.SetActive(flag);
		if(level) level.gameObject.SetActive(flag);
	}

	void OnClickSkill()
	{
		// A negative skill id opens no tooltip.
		if(skillInfo.id < 0)return;

			string desc = SkillHelper.MakeSkillDesc(mLevel,skillInfo);

			Vector3 vec = Vector3.zero;
			vec = tooltipPos.position;

			// The tooltip shows the name in NGUI color markup, then the description, left-pivoted
			// at tooltipPos with width 400.
			ToolTipMessage.SetMessage(string.Format("[9B2837]{0}[-]\n{1}",name ,desc),vec, UIWidget.Pivot.Left,400,false);
	}
}
