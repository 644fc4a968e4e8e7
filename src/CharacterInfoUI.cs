using UnityEngine;

/// <summary>
/// Unit-detail popup: portrait, name, level, class, grade, strength, stats and skills of one character
/// (an owned one, a table character, an AI enemy or a character in battle). Only one is open at a time;
/// the static instance points at it. Its buttons lead to the skill, strengthen, evolution, training and
/// weapon screens, and hand arrange and release back to the caller.
/// </summary>
public class CharacterInfoUI : MonoBehaviour
{
	/// <summary>Button callback; gets the serial of the character shown (0 when not an owned one).</summary>
	public delegate void ButtonDelegate(long characterSrl);

	public static CharacterInfoUI instance;

	/// <summary>Serial of the owned character shown, 0 otherwise.</summary>
	public long characterSrl;
	/// <summary>Set by the friend list: the character is a friend's, so its skills open read-only.</summary>
	public bool useFriendInfo;

	public UIAnimationCharacter charAniSprite;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel strengthLabel;
	public UISprite classIcon;
	public ClassGrade gradeUI;
	public UILabel hpLabel;
	public UILabel powerLabel;
	public UILabel defenceLabel;
	public UILabel speedLabel;
	public UILabel massLabel;
	public UILabel unitPowerLabel;
	public UILabel leaderSkillLabel;
	public UILabel leaderSkillDescLabel;
	public UILabel skillLabel;
	public UILabel skillDescLabel;

	UserDB.UserOwnedCharacter userCharacter;
	GameDB.GameAICharacter aiCharacter;
	GameDB.CharacterInfo info;
	int strengthGrade;
	int level;

	ButtonDelegate onRelease;
	ButtonDelegate onArrange;
	ButtonDelegate onClose;

	void Awake()
	{
		instance = this;
		UIEventListener.Get(transform.Find("Buttons/skill").gameObject).onClick = OnSkillClick;
		UIEventListener.Get(transform.Find("Buttons/strength").gameObject).onClick = OnStrengthClick;
		UIEventListener.Get(transform.Find("Buttons/evolution").gameObject).onClick = OnEvolutionClick;
		UIEventListener.Get(transform.Find("Buttons/training").gameObject).onClick = OnTrainingClick;
		UIEventListener.Get(transform.Find("Buttons/equip").gameObject).onClick = OnEquipClick;
		UIEventListener.Get(transform.Find("Buttons/arrange").gameObject).onClick = OnArrangeClick;
		UIEventListener.Get(transform.Find("Buttons/release").gameObject).onClick = OnReleaseClick;
		UIEventListener.Get(transform.Find("CloseButton").gameObject).onClick = OnCloseClick;
	}

	void Start()
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.AppearCharacterInfoUI);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Shows an owned character. The buttons show unless showButtons is false; release and arrange go
	/// back to the caller. An open skill-manager request (from the battle result) opens the skills at once.
	/// </summary>
	public static GameObject Show(UserDB.UserOwnedCharacter character, bool showButtons = true,
		ButtonDelegate onRelease = null, ButtonDelegate onArrange = null, ButtonDelegate onClose = null)
	{
		CharacterInfoUI ui = Open(onRelease, onArrange, onClose);
		ui.userCharacter = character;
		ui.characterSrl = character.characterSerial;
		ui.Fill(character.characterID, character.strengthGrade, character.level, showButtons);
		if (MemPlayerPrefs.instance.GetInt("CharacterInfoUI.SkillManager") == 1)
		{
			MemPlayerPrefs.instance.DeleteKey("CharacterInfoUI.SkillManager");
			ui.OnSkillClick(null);
		}
		return ui.gameObject;
	}

	/// <summary>Shows a table character at a strength grade and level (rewards, book, evolution result).</summary>
	public static GameObject Show(int characterId, int strengthGrade = 0, int level = 1, bool showButtons = false,
		ButtonDelegate onRelease = null, ButtonDelegate onArrange = null, ButtonDelegate onClose = null)
	{
		CharacterInfoUI ui = Open(onRelease, onArrange, onClose);
		ui.Fill(characterId, strengthGrade, level, showButtons);
		return ui.gameObject;
	}

	/// <summary>Shows an AI (enemy) character with its own skills and fixed hp.</summary>
	public static GameObject Show(GameDB.GameAICharacter character, bool showButtons = false,
		ButtonDelegate onRelease = null, ButtonDelegate onArrange = null, ButtonDelegate onClose = null)
	{
		CharacterInfoUI ui = Open(onRelease, onArrange, onClose);
		ui.aiCharacter = character;
		ui.Fill(character.characterID, character.strengthGrade, character.level, showButtons);
		return ui.gameObject;
	}

	/// <summary>Shows a character in battle; onClose gets its serial when the popup closes.</summary>
	public static GameObject Show(Character character, ButtonDelegate onClose)
	{
		UserDB.UserOwnedCharacter owned = character.characterSrl > 0 ? UserDB.instance.GetUserOwnedCharacter(character.characterSrl) : null;
		GameDB.GameAICharacter ai = character.aiCharacterSrl > 0 ? GameDB.instance.GetAICharacter(character.aiCharacterSrl) : null;
		GameObject go = owned != null ? Show(owned, false, null, null, onClose)
			: ai != null ? Show(ai, false, null, null, onClose)
			: Show(character.characterId, character.strengthGrade, character.level, false, null, null, onClose);
		instance.characterSrl = character.characterSrl;
		return go;
	}

	/// <summary>Shows or hides one button ("skill", "strength", "evolution", "training", "equip", "arrange", "release").</summary>
	public static void ShowButton(string buttonName, bool show)
	{
		if (instance != null)
			CommonTools.SafeSetActive(instance.transform.Find("Buttons/" + buttonName).gameObject, show);
	}

	/// <summary>Closes the open popup; its close callback runs.</summary>
	public static void Close()
	{
		if (instance == null)
			return;
		CharacterInfoUI ui = instance;
		instance = null;
		Destroy(ui.gameObject);
		if (ui.onClose != null)
			ui.onClose(ui.characterSrl);
	}

	static CharacterInfoUI Open(ButtonDelegate onRelease, ButtonDelegate onArrange, ButtonDelegate onClose)
	{
		Close();
		Camera cam = UIRoot.list[0].GetComponentInChildren<Camera>();
		GameObject go = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/UI/CharacterInfoUI") as GameObject, true);
		CharacterInfoUI ui = go.GetComponent<CharacterInfoUI>();
		instance = ui;
		ui.onRelease = onRelease;
		ui.onArrange = onArrange;
		ui.onClose = onClose;
		return ui;
	}

	void Fill(int characterId, int strength, int lv, bool showButtons)
	{
		info = GameDB.instance.GetCharacterInfo(characterId);
		strengthGrade = strength;
		level = lv;

		charAniSprite.SetCharacter(characterId, strengthGrade, 1f);
		nameLabel.text = info.name;
		levelLabel.text = string.Format("Lv {0}/{1}", level, info.max_level);
		strengthLabel.text = strengthGrade != 0 ? "+" + strengthGrade : strengthGrade.ToString();
		classIcon.spriteName = info.GetClassIcon(true);
		gradeUI.UpdateGrade(info.grade);

		if (userCharacter != null)
		{
			hpLabel.text = userCharacter.GetHPStat().ToString();
			powerLabel.text = userCharacter.GetPowerStat().ToString();
			defenceLabel.text = userCharacter.GetDefenseStat().ToString();
			speedLabel.text = userCharacter.GetSpeedStat().ToString();
			massLabel.text = userCharacter.GetMassStat().ToString();
		}
		else
		{
			int hp = CharacterHelper.GetStat(eStatType.HP, characterId, strengthGrade, level);
			hpLabel.text = (aiCharacter != null && aiCharacter.hp > 0 ? aiCharacter.hp : hp).ToString();
			powerLabel.text = CharacterHelper.GetStat(eStatType.Power, characterId, strengthGrade, level).ToString();
			defenceLabel.text = CharacterHelper.GetStat(eStatType.Defence, characterId, strengthGrade, level).ToString();
			speedLabel.text = CharacterHelper.GetStat(eStatType.Speed, characterId, strengthGrade, level).ToString();
			massLabel.text = CharacterHelper.GetStat(eStatType.Mass, characterId, strengthGrade, level).ToString();
		}
		unitPowerLabel.text = CharacterHelper.UnitPower(characterId, strengthGrade, level,
			userCharacter != null ? userCharacter.weaponSlot : null, aiCharacter != null ? aiCharacter.hp : 0).ToString();

		RefreshSkillInfoUI();

		CommonTools.SafeSetActive(transform.Find("Buttons").gameObject, showButtons && userCharacter != null);
		CommonTools.SafeSetActive(transform.Find("Buttons/evolution").gameObject, info.can_evolve);
	}

	/// <summary>Refills the leader, main and added skills, rereading an owned character's skill levels.</summary>
	public void RefreshSkillInfoUI()
	{
		if (userCharacter != null)
			userCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl) ?? userCharacter;

		int leaderLv = userCharacter != null ? userCharacter.leader_skill_lv : aiCharacter != null ? aiCharacter.skill_level : 1;
		int skillLv = userCharacter != null ? userCharacter.character_skill_lv : aiCharacter != null ? aiCharacter.skill_level : 1;

		GameDB.LeaderSkillInfo leader = GameDB.instance.GetLeaderSkillInfo(info.leader_skill_id);
		leaderSkillLabel.text = leader == null ? "-" : string.Format("{0} Lv{1}", leader.name, leaderLv);
		leaderSkillDescLabel.text = leader == null ? string.Empty : LeaderSkillHelper.MakeSkillDesc(leaderLv, leader);

		GameDB.SkillInfo skill = GameDB.instance.GetSkillInfo(info.character_skill_id);
		skillLabel.text = skill == null ? "-" : string.Format("{0} Lv{1}", skill.name, skillLv);
		skillDescLabel.text = skill == null ? string.Empty : SkillHelper.MakeSkillDesc(skillLv, skill);

		for (int i = 0; i < 3; ++i)
		{
			int id = 0, lv = 0;
			if (userCharacter != null)
			{
				id = userCharacter.added_skill_id[i];
				lv = userCharacter.added_skill_lv[i];
			}
			else if (aiCharacter != null)
			{
				id = aiCharacter.skill_id[i];
				lv = aiCharacter.skill_lv[i];
			}
			else if (i < info.add_character_skill_id.Length)
			{
				id = info.add_character_skill_id[i];
			}
			GameDB.SkillInfo added = GameDB.instance.GetSkillInfo(id);
			transform.Find("Skills/Added" + i).GetComponent<UILabel>().text =
				added == null ? "-" : lv > 0 ? string.Format("{0} Lv{1}", added.name, lv) : added.name;
		}
	}

	void OnSkillClick(GameObject sender)
	{
		if (userCharacter != null)
			CharacterSKillMgrUI.Show(userCharacter, useFriendInfo ? CharacterSKillMgrUI.ShowMode.View : CharacterSKillMgrUI.ShowMode.Manager);
		else if (aiCharacter != null)
			CharacterSKillMgrUI.Show(aiCharacter);
		else
			CharacterSKillMgrUI.Show(info);
	}

	void OnStrengthClick(GameObject sender)
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickStrengthBtn);
		LoadTrainingScene("UnitStrengthScene");
	}

	void OnEvolutionClick(GameObject sender)
	{
		LoadTrainingScene("UnitEvolutionScene");
	}

	void OnTrainingClick(GameObject sender)
	{
		LoadTrainingScene("UnitTrainingScene");
	}

	/// <summary>The strengthen, evolution and training scenes take their target from this key.</summary>
	void LoadTrainingScene(string sceneName)
	{
		MemPlayerPrefs.instance.SetInt64("UnitTrainingScene.TrainingCharacterSrl", characterSrl);
		CommonTools.LoadLevel(sceneName);
	}

	void OnEquipClick(GameObject sender)
	{
		MemPlayerPrefs.instance.SetInt64("EquipCharacterSrl", characterSrl);
		CommonTools.LoadLevel("Weapon");
	}

	void OnArrangeClick(GameObject sender)
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickArrangeBtn);
		if (onArrange != null)
			onArrange(characterSrl);
	}

	void OnReleaseClick(GameObject sender)
	{
		if (onRelease != null)
			onRelease(characterSrl);
	}

	void OnCloseClick(GameObject sender)
	{
		Close();
	}
}
