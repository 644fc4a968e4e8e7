/*
 * Shows the training target: its portrait, grade, class, strength grade and current stats, plus a
 * projection of stats and level after a given amount of experience is added. SetDestCharacter must
 * run first, because it stores the serial that SetAfterCharacter looks up again in UserDB. Both
 * end in SetCharacterLevel, which draws the level label, a scaled Foreground_Cur bar for current
 * progress and a slider for current or projected progress. Material slots read characterClassType
 * to decide whether to show their bonus.
 */
using UnityEngine;

public class UnitTrainingDestSlot : MonoBehaviour 
{
	public CharacterClass characterClassType { get; private set; }
	
	public UIAnimationCharacter charAniSprite;
	public UILabel charNameLabel;
	public ClassGrade gradeUI;
	public UISprite ClassIcon;
	public UILabel levelLabel;
	public UIPanel statPanel;
	public UILabel strengthGrade;
	
	private long mCharacterSrl;
	
	/// <summary>
	/// Full-width scale of Foreground_Cur, captured on the first SetCharacterLevel call;
	/// Vector3.zero marks it as not yet captured.
	/// </summary>
	private Vector3 foregroundCurScaleMax = Vector3.zero;
	
	/// <summary>
	/// Blanks the AfterStat labels so nothing shows before a projection exists. The local
	/// levelLabel here is AfterStat's Level label, not the field.
	/// </summary>
	void Start() {
		UnityEngine.Transform afterTransform = statPanel.transform.FindChild("AfterStat");
		UILabel levelLabel = afterTransform.FindChild("Level").GetComponent<UILabel>();
		UILabel hpLabel = afterTransform.FindChild("HP").GetComponent<UILabel>();
		UILabel defLabel = afterTransform.FindChild("Def").GetComponent<UILabel>();
		UILabel massLabel = afterTransform.FindChild("Mass").GetComponent<UILabel>();
		UILabel powerLabel = afterTransform.FindChild("Power").GetComponent<UILabel>();
		UILabel speedLabel = afterTransform.FindChild("Speed").GetComponent<UILabel>();
		
		levelLabel.text = null;
		hpLabel.text = null;
		defLabel.text = null;
		massLabel.text = null;
		powerLabel.text = null;
		speedLabel.text = null;
	}
	
	public void SetDestCharacter(long charSrl)
	{		
		mCharacterSrl = charSrl;
		UserDB.UserOwnedCharacter userOwnedChar = UserDB.instance.GetUserOwnedCharacter(charSrl);

		charAniSprite.SetCharacter(userOwnedChar.characterID, userOwnedChar.strengthGrade, 0.55f);
		gradeUI.UpdateGrade(userOwnedChar.grade);
		charNameLabel.text = string.Empty;
		ClassIcon.spriteName = userOwnedChar.characterInfo.GetClassIcon(false); 
		characterClassType = userOwnedChar.characterInfo.classType;
		// Positive grades get a plus sign, so 3 shows +3; zero or below shows the bare number.
		strengthGrade.text = userOwnedChar.strengthGrade <= 0 ? userOwnedChar.strengthGrade.ToString() : "+"+userOwnedChar.strengthGrade.ToString();
		levelLabel.text = "Lv "+userOwnedChar.level.ToString();

		UnityEngine.Transform currentTransform = statPanel.transform.FindChild("CurrentStat");
	    UILabel hpLabel = currentTransform.FindChild("HP").GetComponent<UILabel>();
	    UILabel defLabel = currentTransform.FindChild("Def").GetComponent<UILabel>();
	    UILabel massLabel = currentTransform.FindChild("Mass").GetComponent<UILabel>();
	    UILabel powerLabel = currentTransform.FindChild("Power").GetComponent<UILabel>();
	    UILabel speedLabel = currentTransform.FindChild("Speed").GetComponent<UILabel>();

		hpLabel.text = userOwnedChar.GetHPStat().ToString();
		defLabel.text = userOwnedChar.GetDefenseStat().ToString();
		massLabel.text = userOwnedChar.GetMassStat().ToString();
		powerLabel.text = userOwnedChar.GetPowerStat().ToString();
		speedLabel.text = userOwnedChar.GetSpeedStat().ToString();
		
		SetCharacterLevel(userOwnedChar, null);
	}

	public void SetAfterCharacter(int addExp)
	{
		UnityEngine.Transform afterTransform = statPanel.transform.FindChild("AfterStat");

		// Zero or negative experience hides the projection and redraws the bar for the current
		// character only.
		if(addExp <= 0)
		{
			afterTransform.gameObject.SetActive(false);
			SetCharacterLevel(UserDB.instance.GetUserOwnedCharacter(mCharacterSrl), null);
			return;
		}
		
		afterTransform.gameObject.SetActive(true);
		
	    UILabel hpLabel = afterTransform.FindChild("HP").GetComponent<UILabel>();
	    UILabel defLabel = afterTransform.FindChild("Def").GetComponent<UILabel>();
	    UILabel massLabel = afterTransform.FindChild("Mass").GetComponent<UILabel>();
	    UILabel powerLabel = afterTransform.FindChild("Power").GetComponent<UILabel>();
	    UILabel speedLabel = afterTransform.FindChild("Speed").GetComponent<UILabel>();
	
		var beforeCharacter = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
		// This is a throwaway projection built from the real character with exp raised by addExp.
		// Only the serial, ID, strength grade, exp and weaponSlot carry over.
		var afterCharacter = new UserDB.UserOwnedCharacter(
				beforeCharacter.characterSerial, 
				beforeCharacter.characterID,
				beforeCharacter.strengthGrade,
				beforeCharacter.exp + addExp,
				null,
				null,
				false,
				0,
	      		false					
				);
		afterCharacter.weaponSlot = beforeCharacter.weaponSlot;
		
		hpLabel.text = afterCharacter.GetHPStat().ToString();
		defLabel.text = afterCharacter.GetDefenseStat().ToString();
		massLabel.text = afterCharacter.GetMassStat().ToString();
		powerLabel.text = afterCharacter.GetPowerStat().ToString();
		speedLabel.text = afterCharacter.GetSpeedStat().ToString();	
		
		SetCharacterLevel(beforeCharacter, afterCharacter);
	}
	
	void SetCharacterLevel(UserDB.UserOwnedCharacter currentCharacter, UserDB.UserOwnedCharacter afterCharacter)
	{
		UnityEngine.Transform applicantTransform = statPanel.transform.FindChild("Level");
		UILabel levelLabel = applicantTransform.FindChild("Level").GetComponent<UILabel>();
		UISlider expSlider = applicantTransform.FindChild("Progress").GetComponent<UISlider>();
		
		UnityEngine.Transform foregroundCur = applicantTransform.FindChild("Progress").FindChild("Foreground_Cur");
		
		if(foregroundCurScaleMax == Vector3.zero) {
			foregroundCurScaleMax = foregroundCur.localScale;
		}
		
		// Example: a GetExpPercent of 40 gives 0.4, so the bar is 40% of the captured width.
		var expPercent = (float)(CharacterHelper.GetExpPercent(currentCharacter.grade, currentCharacter.level, currentCharacter.exp) / 100.0f);
		
		Vector3 curScale = new Vector3(foregroundCurScaleMax.x * expPercent, foregroundCurScaleMax.y, foregroundCurScaleMax.z);
		foregroundCur.localScale = curScale;
		
		// The current-progress bar is hidden when progress is zero.
		bool foregroundCurActive = !Mathf.Approximately(expPercent, 0);
		
		if(afterCharacter == null)
		{
			levelLabel.text = string.Format("Lv {0}", currentCharacter.level);
			foregroundCur.gameObject.SetActive(foregroundCurActive);
			expSlider.sliderValue = expPercent;
		}
		else
		{
		 // A projected level at or past max_level shows max_level and a full slider, whatever the
		 // projected exp is.
		 if (currentCharacter.characterInfo.max_level <= afterCharacter.level)
		 {
		     levelLabel.text = string.Format("Lv {0}", currentCharacter.characterInfo.max_level);
		     foregroundCur.gameObject.SetActive(foregroundCurActive);
		     expSlider.sliderValue = 1.0f;
		 } else {
				levelLabel.text = string.Format("Lv {0}", afterCharacter.level);
				// When the projected level differs from the current one, the current-progress bar
				// is hidden and the slider alone shows progress within the new level. Example:
				// level 5 at 80% plus enough exp to reach level 6 at 20% shows Lv 6, no
				// Foreground_Cur and a slider at 0.2.
				foregroundCur.gameObject.SetActive(afterCharacter.level != currentCharacter.level ? false : foregroundCurActive);
				
				var afterExpPercent = CharacterHelper.GetExpPercent(afterCharacter.grade, afterCharacter.level, afterCharacter.exp);
				expSlider.sliderValue = (float)afterExpPercent / 100.0f;	
			}
		}
	}
}
