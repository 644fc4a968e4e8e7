/*
 * Shows one character enlarged, with its stats and skills, as a staged animation. StartDramatic
 * takes an owned character by serial, and StartDramaticNewCharacter takes a catalogue id with
 * every stat and skill level at zero. Both fill the labels and skill slots and then run
 * StartDramaticUI. That coroutine reveals the embedded OpenCharacterItem, slides in the character,
 * grade and stats panels, shows the skills, sets isSkipDramatic and invokes endDramaticCallback.
 * EndDramatic fast-forwards the same steps, and OnSkillIconClick builds tooltips from the skill
 * data cached by SetSkill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class OpenCharacterHilight : MonoBehaviour {
	/// <summary>
	/// Loads from Resources on every access and returns the asset, not an instance.
	/// </summary>
	public static GameObject prefab {
		get {
			return Resources.Load("Prefabs/UI/OpenCharacterResult/OpenCharacterHilight") as GameObject;
		}
	}

	/// <summary>
	/// Invoked each time StartDramaticUI reaches its end, on both the animated and the
	/// fast-forwarded path.
	/// </summary>
	public Action endDramaticCallback;

	[SerializeField] OpenCharacterItem characterItem;
	[SerializeField] GameObject statsPanel;
	[SerializeField] UILabel powerLabel;
	[SerializeField] UILabel speedLabel;
	[SerializeField] UILabel hpLabel;
	[SerializeField] UILabel defLabel;
	[SerializeField] UILabel massLabel;

	[SerializeField] GameObject skillPanel;
	[SerializeField] TweenPosition gradeTween;
	[SerializeField] GameObject detailBtn;


	/// <summary>
	/// Cached by SetSkill so that OnSkillIconClick can build tooltips later.
	/// </summary>
	int leader_skill_lv;
	int character_skill_lv;
	int[] added_skill_id;
	int[] added_skill_lv;
	long mCharacterSrl;

	int characterID;

	/// <summary>
	/// False while the staged animation runs and true after it finishes; EndDramatic and OnBgClick
	/// use it to tell the two apart.
	/// </summary>
	bool skipDramatic;

	public bool isSkipDramatic { get { return skipDramatic; } }

	public void StartDramatic(long characterSrl, bool isNew) {
		skipDramatic = false;

		mCharacterSrl = characterSrl;
		characterItem.SetInfo(mCharacterSrl, isNew, true);

		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
		// With no owned character for the serial, stats, skills and animation are left untouched.
		if (character == null)
			return;

		SetStats(character);
		SetSkill(character);

		StartCoroutine(StartDramaticUI());
	}


	public void StartDramaticNewCharacter(int newCharacterId) {
		skipDramatic = false;

		// Serial 0 makes the item and later lookups fall back to the catalogue id.
		mCharacterSrl = 0;
		characterItem.SetInfoByCharacterId(newCharacterId, true, true);



		var charInfo = GameDB.instance.GetCharacterInfo(newCharacterId);
		if (charInfo == null)
			return;
	

		// 미획득 캐릭터 (모든 스탯, 스킬강화 0)
		UserDB.UserOwnedCharacter newCharacterTmp = new UserDB.UserOwnedCharacter(-1, newCharacterId, 0, 0, null, null, false, 0, false);

		SetStats(newCharacterTmp);
		SetSkill(newCharacterTmp);

		StartCoroutine(StartDramaticUI());
	}

	/// <summary>
	/// With waterfallAnimated false none of the yields run, so StartCoroutine completes every step
	/// within the same call. Tweens are started, but nothing is waited on.
	/// </summary>
	IEnumerator StartDramaticUI(bool waterfallAnimated = true) {
		detailBtn.SetActive(false);
		statsPanel.SetActive(false);
		skillPanel.SetActive(false);

		var characterTween = characterItem.GetComponent<TweenPosition>();
		var statsTween = statsPanel.GetComponent<TweenPosition>();
		// Tweens are rewound only on the animated path; the fast-forward path plays them from
		// wherever they are.
		if (waterfallAnimated) {
			characterTween.Reset();
			statsTween.Reset();
			gradeTween.Reset();
		}
		characterItem.gameObject.SetActive(true);
		if (waterfallAnimated) {
			// Waits for the item's own reveal coroutine to complete.
			yield return characterItem.StartDramatic();
		} else {
			characterItem.EndDramatic();
		}
		characterTween.Play(true);
		if (waterfallAnimated) {
			yield return new WaitForSeconds(characterTween.duration);
		}
		gradeTween.Play(true);
		statsPanel.SetActive(true);
		statsTween.Play(true);
		if (waterfallAnimated) {
			// Gives the stats panel time to slide in before the skills and detail button appear.
			yield return new WaitForSeconds(0.7f);
		}
		skillPanel.SetActive(true);
		detailBtn.SetActive(true);



		// Set before the callback, so the callback already sees the highlight as finished.
		skipDramatic = true;
		if (endDramaticCallback != null) {
			endDramaticCallback();
		}

		if (waterfallAnimated) {
			yield return null;
		}
	}

	public void EndDramatic() {
		// Already finished; repeated background clicks do nothing.
		if (skipDramatic) {
			return;
		}
		StopAllCoroutines();
		// The item's reveal coroutine runs on the item itself, so stopping this component's
		// coroutines alone would leave it running.
		characterItem.StopAllCoroutines();
		StartCoroutine(StartDramaticUI(false));
	}

	void SetStats(UserDB.UserOwnedCharacter character) {
		powerLabel.text = character.GetPowerStat().ToString();
		speedLabel.text = character.GetSpeedStat().ToString();
		hpLabel.text = character.GetHPStat().ToString();
		defLabel.text = character.GetDefenseStat().ToString();
		massLabel.text = character.GetMassStat().ToString();
	}

	void SetSkill(UserDB.UserOwnedCharacter character) {
		characterID = character.characterID;
		leader_skill_lv = character.leader_skill_lv;
		character_skill_lv = character.character_skill_lv;
		added_skill_id = character.added_skill_id;
		added_skill_lv = character.added_skill_lv;

		// Added-skill locking is judged against the character's strengthGrade.
		SetSkillInfoUI(GameDB.instance.GetCharacterInfo(characterID), leader_skill_lv, character_skill_lv, added_skill_id, added_skill_lv, character.strengthGrade);
	}

	/// <summary>
	/// Relies on child objects named LeaderSkill, NounSkills/Slot0/SkillInfo and NounSkills/SlotN;
	/// added skill i fills Slot(i+1).
	/// </summary>
	void SetSkillInfoUI(GameDB.CharacterInfo characterInfo, int leader_skill_lv = 1, int character_skill_lv = 1, int[] added_skill_id = null, int[] added_skill_lv = null, int strengthGrade = 0) {
		GameDB.LeaderSkillInfo leaderSkillinfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
		skillPanel.transform.FindChild("LeaderSkill").GetComponent<SkillInfoItem>().SetSkillInfo(leaderSkillinfo, leader_skill_lv);
		UIEventListener.Get(skillPanel.transform.FindChild("LeaderSkill").gameObject).onClick = OnSkillIconClick;

		GameDB.SkillInfo characterSkillInfo = GameDB.instance.GetSkillInfo(characterInfo.character_skill_id);
		SkillInfoItem characterSkillItem = skillPanel.transform.FindChild("NounSkills/Slot0/SkillInfo").GetComponent<SkillInfoItem>();
		UIEventListener.Get(skillPanel.transform.FindChild("NounSkills/Slot0").gameObject).onClick = OnSkillIconClick;

		characterSkillItem.gameObject.SetActive(true);
		characterSkillItem.SetSkillInfo(characterSkillInfo, character_skill_lv, false);
		UIEventListener.Get(characterSkillItem.gameObject).onClick = OnSkillIconClick;

		if (added_skill_id != null) {
			for (int i = 0; i < added_skill_id.Length; i++) {
				// Ids of 0 or less are skipped, and that slot is left as it was.
				if (added_skill_id[i] > 0) {
					GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(added_skill_id[i]);
					UIEventListener.Get(skillPanel.transform.FindChild(string.Format("NounSkills/Slot{0}", i + 1)).gameObject).onClick = OnSkillIconClick;

					SkillInfoItem skillItem = skillPanel.transform.FindChild(string.Format("NounSkills/Slot{0}/SkillInfo", i + 1)).GetComponent<SkillInfoItem>();
					skillItem.gameObject.SetActive(true);

					// Strength data is read for the level after the current one. For example,
					// added skill 0 at level 2 reads entry 3 and stays locked unless strengthGrade
					// reaches that entry's add_skill_strength_condition[0].
					var skillStrengthInfo = GameDB.instance.GetSkillStrengthInfo(added_skill_lv[i]+1);
					bool bIsLocked = true;
					if (strengthGrade >= skillStrengthInfo.add_skill_strength_condition[i]){
						bIsLocked = false;
					}

					skillItem.SetSkillInfo(skillInfo, added_skill_lv[i], bIsLocked);
				}
			}
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name: LeaderSkill, Slot0 for the character skill, and
	/// Slot1 to Slot3 for added skills 0 to 2. Any other name leaves the title and description
	/// empty.
	/// </summary>
	public void OnSkillIconClick(GameObject sender) {
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterID);

		Vector3 pos = Vector3.zero;
		string name = string.Empty;
		string desc = string.Empty;
		if (sender.name == "LeaderSkill") {
			pos = skillPanel.transform.Find("SkillToolTipPos").position;
			var info = GameDB.instance.GetLeaderSkillInfo(charInfo.leader_skill_id);
			name = info.name;
			desc = LeaderSkillHelper.MakeSkillDesc(leader_skill_lv, info);
			// A skill that can't be strengthened shows its level-30 description inside the
			// localized CANT_STRENGTH format instead of the current-level one.
			if (info.enable_skill_strength == false){
				desc = string.Format(Localization.instance.Get("CANT_STRENGTH"), LeaderSkillHelper.MakeSkillDesc(30, info));//강화 불가
			}
		} else {
			pos = skillPanel.transform.Find("SkillToolTipPos").position;

			if (sender.name == "Slot0") {
				var info = GameDB.instance.GetSkillInfo(charInfo.character_skill_id);
				name = info.name;
				desc = SkillHelper.MakeSkillDesc(character_skill_lv, info);
				if (info.enable_skill_strength == false){
					desc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, info));//강화 불가
				}
			} else if (sender.name == "Slot1") {
				var info = GameDB.instance.GetSkillInfo(added_skill_id[0]);
				name = info.name;
				desc = SkillHelper.MakeSkillDesc(added_skill_lv[0], info);
				if (info.enable_skill_strength == false){
					desc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, info));//강화 불가
				}
			} else if (sender.name == "Slot2") {
				var info = GameDB.instance.GetSkillInfo(added_skill_id[1]);
				name = info.name;
				desc = SkillHelper.MakeSkillDesc(added_skill_lv[1], info);
				if (info.enable_skill_strength == false){
					desc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, info));//강화 불가
				}
			} else if (sender.name == "Slot3") {
				var info = GameDB.instance.GetSkillInfo(added_skill_id[2]);
				name = info.name;
				desc = SkillHelper.MakeSkillDesc(added_skill_lv[2], info);
				if (info.enable_skill_strength == false){
					desc = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, info));//강화 불가
				}
			}
		}

		// [FFFF24]...[-] colours the title with NGUI markup; the leader skill title also gets the
		// localized LEADERSKILL tag.
		if (sender.name == "LeaderSkill") {
			ToolTipMessage.SetMessage(string.Format("[FFFF24]{0}[-]\n{1}", name + " [" + Localization.instance.Get("LEADERSKILL") + "]", desc), pos, UIWidget.Pivot.Left, 400);
		} else {
			ToolTipMessage.SetMessage(string.Format("[FFFF24]{0}[-]\n{1}", name, desc), pos, UIWidget.Pivot.Left, 400);
		}
	}

	/// <summary>
	/// Editor helper that rewinds the highlight's tweens for previewing; null entries are skipped.
	/// </summary>
	[ContextMenu("Test Tween")]
	void TestTween() {
		var sub_tween = gradeTween.GetComponent<TweenScale>();
		UITweener[] tweens = { characterItem.GetComponent<TweenPosition>(), statsPanel.GetComponent<TweenPosition>(), gradeTween, sub_tween };
		foreach (var tween in tweens) {
			if (tween == null) {
				continue;
			}

			tween.Reset();
			sub_tween.enabled = true;
		}
	}
}
