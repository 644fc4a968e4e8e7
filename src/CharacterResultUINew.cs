/*
 * Shows the result window after a character levels up, is strengthened or evolves, first as a
 * timed reveal and then as a final screen with close and info buttons. Each static Show method
 * puts the prefab under the first UIRoot's camera, then calls SetCharacterInfo, InitUI and
 * StartDramatic in that order: InitUI must come before StartDramatic because it sets uiType and
 * loads the effect object the reveal coroutines switch on. Every reveal coroutine ends in
 * ResultUI, and a background click during the reveal stops all coroutines and calls the matching
 * End method to jump straight to the final state. Closing runs a static close delegate once,
 * resumes common music and destroys the window. Static level-up event fields outlive each window,
 * and when both are set the close button shows a reward popup before closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Called at most once per SetCloseDelegate, because OnClose clears it right after calling it.
/// </summary>
public delegate void CloseCharacterResultUINewDelegate();

public class CharacterResultUINew : MonoBehaviour {
	/// <summary>
	/// Chooses the effect prefab in InitUI, the reveal coroutine in StartDramatic and the skip path
	/// in OnBGClick.
	/// </summary>
	public enum UIType {
		LevelUp = 0,
		Strength,
		Evolution
	}

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened window; Close uses it and then sets
	/// it to null.
	/// </summary>
	private static CharacterResultUINew _instance;

	private UIType uiType;

	/// <summary>
	/// Static handle to the window made by the latest Show call, used only inside those methods to
	/// set the new window up.
	/// </summary>
	static CharacterResultUINew thisUI;

	public BoxCollider bgBoxCollider;
	/// <summary>
	/// Stays false while the reveal runs; ResultUI sets it to true, so background clicks after the
	/// final screen appears do nothing.
	/// </summary>
	bool skipdramatic;

	public GameObject closeBtn;
	public GameObject openCharacterInfoBtn;

	/// <summary>
	/// Static, so it outlives the window that was open when it was set.
	/// </summary>
	static CloseCharacterResultUINewDelegate _closeDelegate;

	public GameObject infoPanel;
	public GameObject StatsPanel;
	public UILabel defLabel;
	public UILabel hpLabel;
	public UILabel massLabel;
	public UILabel powerLabel;
	public UILabel speedLabel;
	public UILabel strengthLabel;

	public GameObject characterPanel;
	public ClassGrade starGradeIcon;
	public UIAnimationCharacter charAniSprite;
	public UISprite classIcon;
	public UILabel charNameLabel;
	public UISprite getGradeMark;

	/// <summary>
	/// Serial used to read the stored character again from UserDB in the End methods, the strength
	/// and evolution coroutines, the max-level popup title and the info button.
	/// </summary>
	long mCharacterSrl;

	int characterID;

	public GameObject expPanel;

	public GameObject levelUpTitleFX;

	public GameObject levelUpTitleFXbg;

	/// <summary>
	/// Set by ShowLevelUpUI and reset to -1 by CloseResult; -1 in either field means there is no
	/// reward to show on close.
	/// </summary>
	static int levelupevent_type = -1;

	static int levelupevent_value = -1;

	/// <summary>
	/// Kept so the skip path shows BonusExp the same way the reveal would have.
	/// </summary>
	bool bonusFlag;
	/// <summary>
	/// Set by ShowLevelUpUI once StartDramatic returns; only EndDramaticLevelUpUI reads it, to
	/// decide whether the level-up title is shown.
	/// </summary>
	bool finallyLevelUp;

	public GameObject skillPanel;
	/// <summary>
	/// These skill values are cached by SetSkill so OnSkillIconClick can build tooltips later
	/// without the character object.
	/// </summary>
	int leader_skill_lv;
	int character_skill_lv;
	int[] added_skill_id;
	int[] added_skill_lv;
	public UILabel classDesc;

	public GameObject effectRoot;
	/// <summary>
	/// Object returned by LoadEffectPrefabAsset for the current UIType; InitUI deactivates it, and
	/// each reveal and skip path activates it again.
	/// </summary>
	private GameObject effect;

	public static CharacterResultUINew instance {
		get { return _instance; }
		set { _instance = value; }
	}

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// The background collider drives OnBGClick, which skips the reveal.
	/// </summary>
	void Start() {
		UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;
		skipdramatic = false;
	}

	/// <summary>
	/// The instance check uses Unity's object test, so a destroyed window is not called; the
	/// reference is cleared either way.
	/// </summary>
	public static void Close() {
		if (instance) {
			instance.OnClose();
		}
		instance = null;
	}

	public void OnClose() {

		// The delegate runs before Destroy, and Destroy only takes effect at the end of the frame,
		// so the delegate still sees this window.
		if (_closeDelegate != null) {
			_closeDelegate();
			_closeDelegate = null;
		}

		// Resumes music paused by StartDramatic.
		BGMPlayer.PlayCommon();
		Destroy(gameObject);
	}

	/// <summary>
	/// Calling it with no argument removes any pending delegate.
	/// </summary>
	public static void SetCloseDelegate(CloseCharacterResultUINewDelegate del = null) {
		_closeDelegate = del;
	}

	/// <summary>
	/// Matches the popup callback signature so it can be passed as the OK handler; it clears the
	/// event fields first so the next window does not show the same reward again.
	/// </summary>
	void CloseResult(UIPopupState state) {
		levelupevent_type = -1;
		levelupevent_value = -1;
		Close();
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.CloseCharacterResultUI);
	}

	public void OnCloseBtnClick() {
		// With a pending event, a reward slot is built and shown inside an OK popup whose callback
		// is CloseResult, so the window closes only after the player dismisses the popup;
		// otherwise it closes at once.
		if (levelupevent_type != -1 && levelupevent_value != -1) {
			GameObject rewardInfo = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
			rewardInfo.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)levelupevent_type, levelupevent_value, 1);

			string title = string.Format(Localization.instance.Get("CHAR_LEVELUP_EVENT"), RewardHelp.GetRewardText((GiftType)levelupevent_type, levelupevent_value));
			UIPopup ui_popup = CommonTools.MessageBox(title, UIPopupType.OK, CloseResult, null, rewardInfo);
			// The popup title shows the character's max_level, read again by serial.
			ui_popup.titleText = string.Format(Localization.instance.Get("MAXLEVEL_CHAR_EVENT_TITLE"), UserDB.instance.GetUserOwnedCharacter(mCharacterSrl).characterInfo.max_level);
		} else {
			CloseResult(UIPopupState.SUBMIT);
		}
	}



	public void OnOpenCharacterInfoUIBtnClick() {
		CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(mCharacterSrl));
	}

	/// <summary>
	/// Resets the layout to the default size, because setClassDescOnStrengthUI enlarges the
	/// background for the strength view, then hides every panel so the reveal can show them step by
	/// step.
	/// </summary>
	public void InitUI(UIType type) {
		uiType = type;

		Transform BG = infoPanel.transform.FindChild("BG");
		Transform BGunder = infoPanel.transform.FindChild("BGunder");
		Transform BGbottom = infoPanel.transform.FindChild("BGbottom");

		// Default skill panel height; the strength layout moves it down to -117.
		skillPanel.transform.localPosition = new Vector3(0, -63, 0);

		if (BG != null && BGunder != null && BGbottom != null)
		{
			BG.localScale = new Vector3(574, 260, 1);
			BG.localPosition = new Vector3(-2, 19, 0);
			BGunder.localScale = new Vector3(574, 100, 0);
			BGbottom.localPosition = new Vector3(0, -117f, -1);
		}

		infoPanel.SetActive(false);
		closeBtn.SetActive(false);
		openCharacterInfoBtn.transform.localPosition = new Vector3(210, -2, 0);
		openCharacterInfoBtn.SetActive(false);
		StatsPanel.SetActive(false);
		characterPanel.SetActive(false);
		classIcon.gameObject.SetActive(false);
		charNameLabel.gameObject.SetActive(false);
		getGradeMark.gameObject.SetActive(false);
		expPanel.SetActive(false);
		levelUpTitleFX.SetActive(false);
		skillPanel.SetActive(false);
		starGradeIcon.gameObject.SetActive(false);
		classDesc.gameObject.SetActive(false);

		// One effect prefab per UIType; the instance is added under effectRoot and its particle
		// shaders are reset.
		string prefabName = string.Empty;
		if (uiType == UIType.LevelUp) {
			prefabName = "prefab_LevelUpFX";
		} else if (uiType == UIType.Strength) {
			prefabName = "prefab_PowerUpFX";
		} else if (uiType == UIType.Evolution) {
			prefabName = "prefab_GradeUpFX";
		}

		effect = AssetBundleManager.instance.LoadEffectPrefabAsset(prefabName) as GameObject;
		GameObject obj = CommonTools.AddChild(effectRoot, effect, false);
		CommonTools.ResetParticleSystemShader(obj);
		effect.SetActive(false);

		// Tells an active conditional tutorial that the reveal is starting; ResultUI reports the
		// matching end.
		if (ConditionalTutorialController.IsActive())
		{
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartDramaticEvolution);
		}
	}

	/// <summary>
	/// Final state shared by every reveal and skip path: buttons appear, the character panel's
	/// collider is enabled, and skipdramatic blocks further skipping.
	/// </summary>
	public void ResultUI()
	{
		skipdramatic = true;
		closeBtn.SetActive(true);
		openCharacterInfoBtn.SetActive(true);
		characterPanel.GetComponent<BoxCollider>().enabled = true;

		if (ConditionalTutorialController.IsActive())
		{
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.EndDramaticEvolution);
		}
	}

	public void showTeamPowerEffect()
	{
		// Places the team power effect 10 units in front of this window on z; for example a window
		// at z 0 gives -10.
		CharacterHelper.PlayTeamPowerUpEffect(this.transform.localPosition.z - 10);
	}

	/// <summary>
	/// Only the LevelUp path reads p: p[0] is the before copy, p[1] the added exp as int and p[2]
	/// the bonus flag, and the casts throw if they are missing. Strength and Evolution ignore p.
	/// </summary>
	public void StartDramatic(params object[] p) {
		BGMPlayer.PauseMusic();

		if (uiType == UIType.LevelUp) {
			UserDB.UserOwnedCharacter beforeCharacter = p[0] as UserDB.UserOwnedCharacter;
			int addExp = (int)p[1];
			bool bonus = (bool)p[2];
			// StartCoroutine runs the coroutine up to its first yield at once; it changes no
			// character data before that yield, so ShowLevelUpUI can still compare levels
			// afterwards.
			StartCoroutine(StartDramaticLevelUpUI(beforeCharacter, addExp, bonus));
			FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.StartLevelUp);
		} else if (uiType == UIType.Strength) {
			StartCoroutine(StartDramaticStrengthUI());
		} else if (uiType == UIType.Evolution) {
			StartCoroutine(StartDramaticEvolutionUI());
		}
	}

	public static CharacterResultUINew ShowLevelUpUI(long characterSrl, int addedExp, bool bonusExp, int lvevent_type, int lvevent_value) {
		CommonTools.Log("[CharacterResultUINew::ShowLevelUpUI]");

		levelupevent_type = lvevent_type;
		levelupevent_value = lvevent_value;

		// Uses the first UIRoot and the camera under it as the parent of the new window.
		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();

		GameObject prefab = Resources.Load("Prefabs/CharacterResultUINew") as GameObject;
		thisUI = CommonTools.AddChild(cam.gameObject, prefab, true).GetComponent<CharacterResultUINew>();

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		// Makes a new character object from the stored one's serial, ID, strength grade, exp and
		// skill arrays; the level-up coroutine then raises this copy's exp and level.
		UserDB.UserOwnedCharacter beforeCharacter = new UserDB.UserOwnedCharacter(character.characterSerial, character.characterID, character.strengthGrade, character.exp,
			character.added_skill_id, character.added_skill_lv);
		// Removing the gain gives the exp before training; for example 1500 stored minus 300 added
		// gives 1200.
		beforeCharacter.exp -= addedExp;

		thisUI.SetCharacterInfo(characterSrl);
		thisUI.InitUI(UIType.LevelUp);
		thisUI.StartDramatic(beforeCharacter, addedExp, bonusExp);
		// True when the stored character now has a higher level than the copy.
		thisUI.finallyLevelUp = character.level > beforeCharacter.level;

		return thisUI;
	}

	public static CharacterResultUINew ShowStrengthUI(long characterSrl, int addedExp, bool success) {
		CommonTools.Log("[CharacterResultUINew::ShowStrengthUI]");

		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();

		GameObject prefab = Resources.Load("Prefabs/CharacterResultUINew") as GameObject;
		thisUI = CommonTools.AddChild(cam.gameObject, prefab, true).GetComponent<CharacterResultUINew>();
		// Keeps the character sprite in idle for the strength view.
		thisUI.charAniSprite.isAlwaysIdle = true;

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);

		UserDB.UserOwnedCharacter beforeCharacter = new UserDB.UserOwnedCharacter(character);
		beforeCharacter.exp -= addedExp;

		thisUI.SetCharacterInfo(characterSrl);
		thisUI.InitUI(UIType.Strength);
		// StartDramatic gets no arguments here; the strength coroutine shows strengthGrade - 1 as
		// the before state instead.
		thisUI.StartDramatic();

		return thisUI;
	}

	public static CharacterResultUINew ShowEvolutionUI(long characterSrl, int addedExp) {
		CommonTools.Log("[CharacterResultNew::ShowEvolutionUI]");

		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();

		GameObject prefab = Resources.Load("Prefabs/CharacterResultUINew") as GameObject;
		thisUI = CommonTools.AddChild(cam.gameObject, prefab, true).GetComponent<CharacterResultUINew>();

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);

		UserDB.UserOwnedCharacter beforeCharacter = new UserDB.UserOwnedCharacter(character);
		beforeCharacter.exp -= addedExp;

		thisUI.SetCharacterInfo(characterSrl);
		thisUI.InitUI(UIType.Evolution);
		// The evolution coroutine takes its before sprite ID from MemPlayerPrefs rather than from
		// a copy.
		thisUI.StartDramatic();

		return thisUI;
	}

	public void SetCharacterInfo(long characterSrl) {
		// The serial is stored even when the lookup fails; in that case the visuals are left as
		// they are.
		mCharacterSrl = characterSrl;

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
		if (character == null) {
			return;
		}
		
		SetCharacterInfo(character);
	}

	/// <summary>
	/// Fills sprite, class icon, name, grade stars and grade mark; the level-up loop calls it again
	/// at each new level with the copy to refresh stats.
	/// </summary>
	public void SetCharacterInfo(UserDB.UserOwnedCharacter character) {
		charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
		classIcon.spriteName = character.characterInfo.GetClassIcon();
		charNameLabel.text = character.characterInfo.name;
		starGradeIcon.UpdateGrade(character.grade);
		getGradeMark.spriteName = CharacterHelper.GetGradeMark(character.grade, true);
		getGradeMark.MakePixelPerfect();
		// Both coroutines do all their work before their first yield, so the labels and skills
		// update during this call.
		StartCoroutine(SetStats(character));
		StartCoroutine(SetSkill(character));
	}

	/// <summary>
	/// Labels show the values of whichever character is passed, stored or copy.
	/// </summary>
	IEnumerator SetStats(UserDB.UserOwnedCharacter character) {
		strengthLabel.text = '+' + character.strengthGrade.ToString();
		powerLabel.text = character.GetPowerStat().ToString();
		speedLabel.text = character.GetSpeedStat().ToString();
		hpLabel.text = character.GetHPStat().ToString();
		defLabel.text = character.GetDefenseStat().ToString();
		massLabel.text = character.GetMassStat().ToString();
		yield return null;
	}

	IEnumerator SetSkill(UserDB.UserOwnedCharacter character) {
		characterID = character.characterID;

		leader_skill_lv = character.leader_skill_lv;
		character_skill_lv = character.character_skill_lv;
		added_skill_id = character.added_skill_id;
		added_skill_lv = character.added_skill_lv;

		SetSkillInfoUI(GameDB.instance.GetCharacterInfo(characterID), leader_skill_lv, character_skill_lv, added_skill_id, added_skill_lv,character.strengthGrade);
		yield return null;
	}

	/// <summary>
	/// Does nothing while skillPanel is inactive. InitUI hides it and only the strength and
	/// evolution paths turn it back on, so calls from the level-up path skip this body.
	/// </summary>
	void SetSkillInfoUI(GameDB.CharacterInfo characterInfo, int leader_skill_lv = 1, int character_skill_lv = 1, int[] added_skill_id = null, int[] added_skill_lv = null, int strengthGrade = 0) {
		if (skillPanel.activeSelf) {
			GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
			skillPanel.transform.FindChild("LeaderSkill").GetComponent<SkillInfoItem>().SetSkillInfo(leaderSkillInfo, leader_skill_lv);
			// Handlers are set with = rather than +=, so repeated calls replace the handler
			// instead of stacking it.
			UIEventListener.Get(skillPanel.transform.FindChild("LeaderSkill").gameObject).onClick = OnSkillIconClick;


			GameDB.SkillInfo characterSkillInfo = GameDB.instance.GetSkillInfo(characterInfo.character_skill_id);
			// Slot0 always holds the character skill; added skills go in Slot{i+1}.
			SkillInfoItem skillInfoItem = skillPanel.transform.FindChild("NounSkills/Slot0/SkillInfo").GetComponent<SkillInfoItem>();
			UIEventListener.Get(skillPanel.transform.FindChild("NounSkills/Slot0").gameObject).onClick = OnSkillIconClick;
			skillInfoItem.gameObject.SetActive(true);
			skillInfoItem.SetSkillInfo(characterSkillInfo, character_skill_lv, false);
			UIEventListener.Get(skillInfoItem.gameObject).onClick = OnSkillIconClick;

			if (added_skill_id != null) {
				for (int i = 0; i < added_skill_id.Length; i++) {
					// An id of 0 or less means an empty added slot, and a slot with no matching
					// child is skipped.
					if (added_skill_id[i] > 0) {
						GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(added_skill_id[i]);
						if (skillPanel.transform.FindChild(string.Format("NounSkills/Slot{0}", i+1)) != null) {
							UIEventListener.Get(skillPanel.transform.FindChild(string.Format("NounSkills/Slot{0}", i + 1)).gameObject).onClick = OnSkillIconClick;
							SkillInfoItem addedSkillInfoItem = skillPanel.transform.FindChild(string.Format("NounSkills/Slot{0}/SkillInfo", i + 1)).GetComponent<SkillInfoItem>();
							addedSkillInfoItem.gameObject.SetActive(true);

							// The strength info is looked up for the next level; for example
							// added_skill_lv[i] 2 reads entry 3.
							GameDB.SkillStrengthInfo skilInfo = GameDB.instance.GetSkillStrengthInfo(added_skill_lv[i] + 1);

							bool lockskill = true;
							// The skill unlocks when strength reaches that entry's condition for
							// this slot index; for example a condition of 5 locks it at grade 4
							// and unlocks it at grade 5.
							if (strengthGrade >= skilInfo.add_skill_strength_condition[i])
							{
								lockskill = false;
							}

							addedSkillInfoItem.SetSkillInfo(skillInfo, added_skill_lv[i], lockskill);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the skill by the clicked object's name: LeaderSkill, Slot0 for the character skill,
	/// and Slot1 to Slot3 for added_skill_id[0] to [2]. It uses the values cached by SetSkill.
	/// </summary>
	public void OnSkillIconClick(GameObject sender) {
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
		Vector3 pos = Vector3.zero;
		string sName = string.Empty;
		string sDesc = string.Empty;

		if (sender.name == "LeaderSkill")
		{
			pos = skillPanel.transform.Find("SkillToolTipPos").position;
			GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
			sName = leaderSkillInfo.name;
			sDesc = LeaderSkillHelper.MakeSkillDesc(leader_skill_lv, leaderSkillInfo);
			// When the skill cannot be strengthened, the description is built at a fixed level of
			// 30 and wrapped in the CANT_STRENGTH text.
			if (leaderSkillInfo.enable_skill_strength == false)
			{
				sDesc = string.Format(Localization.instance.Get("CANT_STRENGTH"), LeaderSkillHelper.MakeSkillDesc(30, leaderSkillInfo));
			}
		}
		else
		{
			//ID를 통한 종유기는 슬롯개념이 없음. 따라서 어떤 슬롯을 클릭했는지에 따라 적당한 서치를 해줘야 한다.
			pos = skillPanel.transform.Find("SkillToolTipPos").position;
			if (sender.name == "Slot0")
			{
				GameDB.SkillInfo characterSkillInfo = GameDB.instance.GetSkillInfo(characterInfo.character_skill_id);
				sName = characterSkillInfo.name;
				sDesc = SkillHelper.MakeSkillDesc(character_skill_lv, characterSkillInfo);
				if (characterSkillInfo.enable_skill_strength == false)
				{
					sDesc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, characterSkillInfo));
				}
			}
			else if (sender.name == "Slot1")
			{
				GameDB.SkillInfo pSkillInfo1 = GameDB.instance.GetSkillInfo(added_skill_id[0]);
				sName = pSkillInfo1.name;
				sDesc = SkillHelper.MakeSkillDesc(added_skill_lv[0], pSkillInfo1);
				if (pSkillInfo1.enable_skill_strength == false)
				{
					sDesc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, pSkillInfo1));
				}
			}
			else if (sender.name == "Slot2")
			{
				GameDB.SkillInfo pSkillInfo2 = GameDB.instance.GetSkillInfo(added_skill_id[1]);
				sName = pSkillInfo2.name;
				sDesc = SkillHelper.MakeSkillDesc(added_skill_lv[1], pSkillInfo2);
				if (pSkillInfo2.enable_skill_strength == false)
				{
					sDesc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, pSkillInfo2));
				}
			}
			else if (sender.name == "Slot3")
			{
				GameDB.SkillInfo pSkillInfo3 = GameDB.instance.GetSkillInfo(added_skill_id[2]);
				sName = pSkillInfo3.name;
				sDesc = SkillHelper.MakeSkillDesc(added_skill_lv[2], pSkillInfo3);
				if (pSkillInfo3.enable_skill_strength == false)
				{
					sDesc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, pSkillInfo3));
				}
			}
		}

		if (sender.name == "LeaderSkill") {
			// The name is wrapped in an NGUI color tag and followed by a newline and the
			// description; the leader skill also gets the localized LEADERSKILL suffix.
			ToolTipMessage.SetMessage(string.Format("[FFFF24]{0}[-]\n{1}", sName + " [" + Localization.instance.Get("LEADERSKILL") + "]", sDesc), pos);
		} else {
			ToolTipMessage.SetMessage(string.Format("[FFFF24]{0}[-]\n{1}", sName, sDesc), pos);
		}
	}

	void OnBGClick(GameObject sender) {

		// Only the first click during the reveal acts. StopAllCoroutines also stops StatUI, and
		// the End method rebuilds the final screen from stored data.
		if (uiType == UIType.LevelUp && skipdramatic == false)
		{
			skipdramatic = true;
			StopAllCoroutines();
			EndDramaticLevelUpUI();
		}
		else if (uiType == UIType.Strength && skipdramatic == false)
		{
			skipdramatic = true;
			StopAllCoroutines();
			EndDramaticStrengthUI();
		}
		else if (uiType == UIType.Evolution && skipdramatic == false)
		{
			skipdramatic = true;
			StopAllCoroutines();
			EndDramaticEvolutionUI();
		}
	}

	/// <summary>
	/// Shows the info panel in stages 0.1 seconds apart; the last wait changes nothing on screen.
	/// </summary>
	IEnumerator StatUI() {
		infoPanel.SetActive(true);

		yield return new WaitForSeconds(0.1f);
		classIcon.gameObject.SetActive(true);
		charNameLabel.gameObject.SetActive(true);
		starGradeIcon.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
		StatsPanel.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
	}

	void skipStatUI()
	{
		// Turns off the info panel's TweenPosition and puts the panel straight at its resting
		// position, then shows everything StatUI would have shown.
		TweenPosition tp = infoPanel.GetComponent<TweenPosition>();
		tp.enabled = false;

		infoPanel.transform.localPosition = new Vector3(0, 132, 0);
		infoPanel.SetActive(true);
		classIcon.gameObject.SetActive(true);
		charNameLabel.gameObject.SetActive(true);
		starGradeIcon.gameObject.SetActive(true);

		StatsPanel.SetActive(true);
	}


	/// <summary>
	/// Here character is the pre-gain copy from ShowLevelUpUI. The bar climbs one percent per frame
	/// from the old to the new value and bumps the level each time it wraps.
	/// </summary>
	IEnumerator StartDramaticLevelUpUI(UserDB.UserOwnedCharacter character, int addExp, bool bonus) {
		bonusFlag = bonus;

		UISlider expBar = expPanel.transform.Find("ExpBar").GetComponent<UISlider>();
		UILabel expLabel = expPanel.transform.Find("ExpBar/Label").GetComponent<UILabel>();
		UILabel levelLabel = expPanel.transform.Find("LevelLabel").GetComponent<UILabel>();

		effect.SetActive(true);
		SoundManager.Inst.Play("LEVELUP01");
		yield return new WaitForSeconds(1.0f);

		characterPanel.SetActive(true);

		StartCoroutine(StatUI());
		yield return new WaitForSeconds(0.5f);
		
		expPanel.gameObject.SetActive(true);
		expPanel.transform.Find("BonusExp").gameObject.SetActive(bonus);

		SetCharacterInfo(character);

		int levelBeforeEvolution = character.level;
		levelLabel.text = character.level.ToString();
		int beforeExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);
		// Adding the gain back returns the copy to the stored total; its level is then read as the
		// target level.
		character.exp += addExp;
		int afterLevelUpEvolution = character.level;
		int afterExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);

		// Each level spans 101 steps (0 to 100 percent). Example: level 5 at 40% to level 6 at 20%
		// gives 101 + 20 - 40 = 81, so i runs 0..81, the percent goes 40..100, wraps to 0 at i =
		// 61 (level 6) and ends at 20.
		int loopCount = (afterLevelUpEvolution - levelBeforeEvolution) * 101 + afterExpPercent - beforeExpPercent;
		for (int i = 0; i <= loopCount; i++) 
		{
			int curExpPercent = (beforeExpPercent + i) % 101;
			expLabel.text = curExpPercent.ToString() + "%";
			expBar.sliderValue = curExpPercent / 100f;

			// The first check stops a level-up from firing on the very first step when the bar
			// starts at 0%.
			if (beforeExpPercent + i != 0 && curExpPercent == 0)
			{
				levelBeforeEvolution += 1;
				character.level = levelBeforeEvolution;
				levelLabel.text = character.level.ToString();
				levelUpTitleFX.SetActive(false);
				levelUpTitleFXbg.SetActive(true);
				levelUpTitleFX.SetActive(true);
				SoundManager.Inst.Play("LEVELUP02");
				SetCharacterInfo(character);

				// Each level gained adds a 0.2 second pause so its title effect and sound can
				// play.
				yield return new WaitForSeconds(0.2f);
			}
			yield return null;
		}
		showTeamPowerEffect();



		// 경험치 바 풀로 채우기 용
		GameDB.CharacterInfo maxLevel = GameDB.instance.GetCharacterInfo(character.characterID);
		// At or above max level the bar is shown full, whatever percent the loop ended on.
		if(afterLevelUpEvolution >= maxLevel.max_level)
		{
			expBar.sliderValue = 1f;
			expLabel.text = "100%";
		}

		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticTraining);
		ResultUI();
	}

	/// <summary>
	/// Reads the stored character rather than the copy, so it sets the final level and percent
	/// directly without animating.
	/// </summary>
	void EndDramaticLevelUpUI() {
		UISlider expBar = expPanel.transform.Find("ExpBar").GetComponent<UISlider>();
		UILabel expLabel = expPanel.transform.Find("ExpBar/Label").GetComponent<UILabel>();
		UILabel levelLabel = expPanel.transform.Find("LevelLabel").GetComponent<UILabel>();

		effect.SetActive(true);

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
		SetCharacterInfo(character);
		characterPanel.SetActive(true);

		skipStatUI();

		expPanel.gameObject.SetActive(true);
		expPanel.transform.Find("BonusExp").gameObject.SetActive(bonusFlag);

		int expPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);

		expBar.sliderValue = expPercent / 100f;

		GameDB.CharacterInfo maxLevel = GameDB.instance.GetCharacterInfo(character.characterID);
		expLabel.text = expPercent.ToString() + "%";
		if (character.level >= maxLevel.max_level)
		{
			expBar.sliderValue = 1f;
			expLabel.text = "100%";
		}

		levelLabel.text = character.level.ToString();

		// The level-up title appears only if ShowLevelUpUI found that a level was gained.
		levelUpTitleFXbg.SetActive(finallyLevelUp);
		levelUpTitleFX.SetActive(finallyLevelUp);

		SoundManager.Inst.Play("LEVELUP02");
		showTeamPowerEffect();
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticTraining);
		ResultUI();
	}

	IEnumerator StartDramaticEvolutionUI() {
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

		effect.SetActive(true);
		SoundManager.Inst.Play("EVOLUTION");
		yield return new WaitForSeconds(1.0f);

		// Shows the pre-evolution sprite, whose ID is read from MemPlayerPrefs, and two seconds
		// later swaps to the current ID, replaying the scale tween each time.
		charAniSprite.SetCharacter(MemPlayerPrefs.instance.GetInt("EvolutionScene_RequestCharacterEvolution_before_CharacterID"), character.strengthGrade);
		characterPanel.SetActive(true);
		charAniSprite.transform.parent.gameObject.SetActive(true);
		charAniSprite.transform.parent.GetComponent<TweenScale>().Play(true);

		yield return new WaitForSeconds(2.0f);

		charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
		charAniSprite.transform.parent.gameObject.SetActive(true);
		charAniSprite.transform.parent.GetComponent<TweenScale>().Play(true);

		yield return new WaitForSeconds(0.7f);

		StartCoroutine(StatUI());
		yield return new WaitForSeconds(0.5f);
		skillPanel.SetActive(true);
		showTeamPowerEffect();

		yield return new WaitForSeconds(0.7f);
	    // Evolution shows the skill panel but not the class description.
	    ResultUI();

		yield return null;
	}

	/// <summary>
	/// Jumps to the evolved sprite without showing the before sprite.
	/// </summary>
	void EndDramaticEvolutionUI() {
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

		effect.SetActive(true);
		characterPanel.SetActive(true);
		charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
		charAniSprite.transform.parent.gameObject.SetActive(true);
		charAniSprite.transform.parent.GetComponent<TweenScale>().Play(true);
		skipStatUI();
		skillPanel.SetActive(true);
		showTeamPowerEffect();
		
		ResultUI();
	}

	/// <summary>
	/// Shows the previous strength grade first; for example a stored grade of 3 shows "+2", swaps
	/// the sprite to grade 3 after 0.2 seconds and sets the label to "+3" one second later.
	/// </summary>
	IEnumerator StartDramaticStrengthUI() {
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

		effect.SetActive(true);
		SoundManager.Inst.Play("REINFORCE");
		yield return new WaitForSeconds(2.0f);

		characterPanel.SetActive(true);
		
		charAniSprite.SetCharacter(character.characterID, character.strengthGrade - 1);
		charAniSprite.PlayReadyAnimation();
		strengthLabel.text = '+' + (character.strengthGrade - 1).ToString();

		StartCoroutine(StatUI());
		yield return new WaitForSeconds(0.2f);

		// Enlarges the layout before the skill panel appears, so the panel shows in its lower
		// position.
		setClassDescOnStrengthUI(character);
		skillPanel.SetActive(true);
		charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
		yield return new WaitForSeconds(1.0f);
		strengthLabel.text = '+' + character.strengthGrade.ToString();

		showTeamPowerEffect();
		charAniSprite.PlayAnimationOnce("attack", true);

		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticStrength);
		ResultUI();
		yield return null;
	}

	/// <summary>
	/// Sets the final grade, label and attack animation at once, then runs the same layout and
	/// result steps as the end of the coroutine.
	/// </summary>
	void EndDramaticStrengthUI() {
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

		effect.SetActive(true);
		characterPanel.SetActive(true);
		charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
		strengthLabel.text = '+' + character.strengthGrade.ToString();
		charAniSprite.PlayAnimationOnce("attack", true);

		skipStatUI();

		setClassDescOnStrengthUI(character);
		skillPanel.SetActive(true);
	
		showTeamPowerEffect();
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticStrength);
		ResultUI();
	}


	/// <summary>
	/// Makes room for the class description: the background grows, and the skill panel and info
	/// button move down. InitUI sets the smaller values back.
	/// </summary>
	void setClassDescOnStrengthUI(UserDB.UserOwnedCharacter character) {
		Transform BG = infoPanel.transform.FindChild("BG");
		Transform BGunder = infoPanel.transform.FindChild("BGunder");
		Transform BGbottom = infoPanel.transform.FindChild("BGbottom");

		skillPanel.transform.localPosition = new Vector3(0, -117, 0);

		if (BG != null && BGunder != null && BGbottom != null)
		{
			BG.localScale = new Vector3(574, 315, 1);
			BG.localPosition = new Vector3(-2, -7, 0);
			BGunder.localScale = new Vector3(574, 150, 0);
			BGbottom.localPosition = new Vector3(0, -170f, -1);
		}

		if (classDesc.gameObject.activeSelf == false)
		{
			classDesc.gameObject.SetActive(true);
		}

		GameDB.CharacterClassInfo classInfo = character.GetClassInfo();
		classDesc.text = classInfo.class_desc;

		openCharacterInfoBtn.transform.localPosition = new Vector3(210, -55, 0);
	}
}
