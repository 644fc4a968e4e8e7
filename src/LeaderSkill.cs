///////////////////////////////////////////////////////////////////////////////
//
//	LeaderSkill.cs
//	
//	리더 스킬 처리 관련 코드(연출)
//
///////////////////////////////////////////////////////////////////////////////
using System.Security.AccessControl;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays the cutscene for a battle leader skill and then applies its effect, with one nested class
/// per skill kind, each exposing a DoSkill coroutine. Every DoSkill first runs the shared Dramatic
/// steps in order, each followed by its step wait: Step1, Step2, Step3, Step4. It then runs its own
/// effects and target rolls, calls Dramatic.End and invokes the callback if one was given. The
/// Dramatic steps share state through BattleController.instance: Step1 hides the play UI, locks
/// input and stores a camera size, and End shows the UI, unlocks input and zooms back to that
/// stored size, so End must come after Step1. Targets are chosen by percent rolls against
/// lsInfo.GetProbability(skillLv), and several skills use _SampleCharactersMoreThanZero so that a
/// non-empty opposing team always yields at least one target.
/// </summary>
public class LeaderSkill
{
	/// <summary>
	/// Each value has the same name as a nested class below whose DoSkill plays that skill kind.
	/// </summary>
	public enum Type
	{
		FixedDamageAttack,
		PercentDamageAttack,
		AttachMyTeamBuff,
		DettachMyTeamDebuff,
		AttachOppTemDebuff,
		ActivateMyTeam,
		Revival,
		AttachSelfBuff,
		Transformation,
		FocusAttack
	}
	
	/// <summary>
	/// step1time is the wait after Step1 and is also the duration passed to the camera zooms in
	/// Step1, Step3 and _BlizzardEffect.
	/// </summary>
	static readonly float step1time = 0.3f;
	static readonly float step2time = 1f;
	/// <summary>
	/// DoSkill waits only step3time (2.5s) after Step3.
	/// </summary>
	static readonly float step3time = 2.5f;
	static readonly float step4time = 0.2f;
	/// <summary>
	/// step3runtime (3s) is the run time handed to the Step3 effect, so it is longer than the
	/// step3time wait that follows Step3.
	/// </summary>
	static readonly float step3runtime = 3f;

	/// <summary>
	/// Rolls each entry on its own and, in the same pass, records one entry at a random position as
	/// a fallback. The probability is floored and compared with an integer roll of 0..99 using
	/// &lt;=. For example, 49.9 becomes 49, so a roll passes for values 0..49, which is 50 of 100.
	/// Values of 100 or more always pass. A negative value never passes, so only the fallback can
	/// be returned.
	/// </summary>
	static public List<Character> _SampleCharactersMoreThanZero(Dictionary<long,Character> characterDict, float probability)
	{
		List<Character> findCharacters = new List<Character>();

		Character anyCharacter = null;

		// A fallback pick is drawn for any non-empty dictionary, so the result is empty only when
		// the dictionary is.
		int rndIndex = Random.Range(0, characterDict.Count);

		// Counts the position in enumeration order so the fallback can be taken from the same loop
		// without a second pass.
		int internalIndex = 0;

		int probabilityForInt = Mathf.FloorToInt(probability);
		
		foreach(var pair in characterDict)
		{
			if(Random.Range(0, 100) <= probabilityForInt)
			{
				findCharacters.Add(pair.Value);
			}
			// The fallback is always recorded, whether or not this entry's own roll passed.
			if(internalIndex == rndIndex)
			{
				anyCharacter = pair.Value;
			}
			internalIndex += 1;
		}

		// With one or more entries, the result is never empty: if every roll failed, the one
		// entry at the random index is returned instead.
		if(findCharacters.Count == 0 && anyCharacter != null)
		{
			findCharacters.Add(anyCharacter);
		}

		return findCharacters;
	}

	/// <summary>
	/// Like _SampleCharactersMoreThanZero, but with no fallback and with an integer probability
	/// used as is, so the result can be empty even when the dictionary is not.
	/// </summary>
	static private List<Character> _SampleCharacters(Dictionary<int,Character> characterDict, int probability)
	{
		List<Character> findCharacters = new List<Character>();
		
		foreach(var pair in characterDict)
		{
			if(Random.Range(0, 100) <= probability)
			{
				findCharacters.Add(pair.Value);
			}
		}
		
		return findCharacters;
	}
	

	/// <summary>
	/// Shared cutscene phases. Each DoSkill calls Step1 to Step4 with the matching step waits
	/// between them, and calls End once its effect is done.
	/// </summary>
	public class Dramatic
	{
		static public void Step1(Character caster)
		{
			// Step1 hides the play UI, shows the letterbox and locks user control. Step4 removes
			// the letterbox, and End restores the UI and control.
			BattleController.instance.ShowPlayUI(false);
			BattleController.instance.ShowLetterBox(true);
			BattleController.instance.UserControllLock(true);
			BattleController.instance.battleCamera.ChaseTransform(caster.transform, true);
			// The zoom's return value is stored on the camera, and End reads it back through
			// PlaySavedCameraSizeZoom, so Step1 has to have run before End.
			float savedCameraSize = BattleController.instance.battleCamera.PlayCameraZoom(0.1f, step1time);
			BattleController.instance.battleCamera.SetSavedCameraSize(savedCameraSize);
			BGMPlayer.PlayOneShot(BattleController.instance.soundClips.leaderSkillCommon);
		}

		static public void Step2(Character caster)
		{
			// Plays the caster's ready animation. End switches the caster back to idle.
			caster.PlayAnimation("ready");
			BattleController.instance.battleCamera.PlayShake(3.0f, 30f, 150, false);
		}

		/// <summary>
		/// The prefab path defaults to the player effect and changes to the enemy effect only for
		/// ComTeam, so any other side gets the player version. skillLv does not affect what is
		/// shown.
		/// </summary>
		static public void Step3(Character caster, int skillLv)
		{
			BattleController.instance.battleCamera.PlayCameraZoom(0.6f, step1time);
			GameObject playUI = BattleController.instance.battleUIManager.playUI;
			string effect_path = "Prefabs/Effects/LeaderSkillEffect_Player";
			if(caster.teamController.GetTeam().side == TeamSide.UserTeam)
			{
				effect_path = "Prefabs/Effects/LeaderSkillEffect_Player";
			}
			else if(caster.teamController.GetTeam().side == TeamSide.ComTeam)
			{
				effect_path = "Prefabs/Effects/LeaderSkillEffect_Enemy";
			}
			
			// The effect is added as a child of the play UI object and is given step3runtime as
			// its run time.
			GameObject leaderskill_go = CommonTools.AddChild((GameObject)playUI, (GameObject)Resources.Load(effect_path, typeof(GameObject)));
			LeaderSkillEffect leaderskill = leaderskill_go.GetComponent<LeaderSkillEffect>();
			leaderskill.Play(step3runtime, caster);
		}
		/// <summary>
		/// A caster-free variant of Step3 that always uses the enemy effect with a fixed 2.2s run
		/// time, and passes the illustration name, display name and description straight to the
		/// effect.
		/// </summary>
		static public void Step3_RaidBoss(string illustname, string name, string desc)
		{
			BattleController.instance.battleCamera.PlayCameraZoom(0.6f, step1time);
			GameObject playUI = BattleController.instance.battleUIManager.playUI;
			float run_time = 2.2f;
			string effect_path = "Prefabs/Effects/LeaderSkillEffect_Enemy";
			
			GameObject leaderskill_go = CommonTools.AddChild((GameObject)playUI, (GameObject)Resources.Load(effect_path, typeof(GameObject)));
			LeaderSkillEffect leaderskill = leaderskill_go.GetComponent<LeaderSkillEffect>();
			leaderskill.Play(run_time, illustname, name, desc, null);
		}


		/// <summary>
		/// Only removes the letterbox. The play UI stays hidden and input stays locked until End.
		/// </summary>
		static public void Step4(Character caster)
		{
			BattleController.instance.ShowLetterBox(false);
		}

		/// <summary>
		/// The caster check lets End run without a character. The remaining calls undo Step1: the
		/// play UI is shown, the camera zooms back to the stored size over 0.3s, input is unlocked
		/// and the UI is refreshed.
		/// </summary>
		static public void End(Character caster)
		{
			if(caster)
			{
				caster.PlayAnimation("idle");
			}
			BattleController.instance.ShowPlayUI(true);
			BattleController.instance.battleCamera.PlaySavedCameraSizeZoom(0.3f);
			BattleController.instance.UserControllLock(false);
			BattleController.instance.UIRefresh();
		}
	}

	public class FixedDamageAttack
	{
		/// <summary>
		/// After the cutscene, plays eight impact effects at random screen spots, then deals one
		/// flat damage value to each sampled opponent.
		/// </summary>
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);
			SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillMeteo);

			// Each point is drawn from the middle 80% of the camera's pixel rect. For a
			// 1000px-wide view, x falls in 100..900.
			Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
			for(int i=0; i<8; ++i)
			{
				float randomX = Random.Range(screenRect.xMin + (screenRect.width  * 0.1f), screenRect.xMax - (screenRect.width  * 0.1f));
				float randomY = Random.Range(screenRect.yMin + (screenRect.height * 0.1f), screenRect.yMax - (screenRect.height * 0.1f));
				// The screen point is converted to world space and z is forced to 0; the effect is
				// then placed 500 units further along x.
				Vector3 randomScreenPoint = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0f));
				randomScreenPoint.z = 0f;
				BattleController.instance.battleEffect.PlayEffectLeaderSkillAttack1(randomScreenPoint + new Vector3(500f, 0f, 0f));
				BattleController.instance.battleCamera.PlayCriticalShake();
				
				// A random 0.1–0.3s gap after each hit makes the eight hits take between 0.8s and
				// 2.4s in total.
				float randomDelay = Random.Range(0.1f, 0.3f);
				yield return new WaitForSeconds(randomDelay);
			}

			// Targets are chosen only after the visuals finish, and there is at least one target
			// whenever the opposing team has characters.
			List<Character> targetCharacters = _SampleCharactersMoreThanZero(caster.teamController.GetOppTeam().characters, lsInfo.GetProbability(skillLv));
			// The damage is rounded once and is the same for every target. For example, a skill
			// value of 123.4 deals 123.
			int damage = Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv));
			for(int i=0;i<targetCharacters.Count;++i)
			{
				// Each hit gets its own new AttackInfo.
				AttackInfo attackInfo = new AttackInfo();
				targetCharacters[i].Damage(caster, AttackType.AttackType_FixedDamage, damage, attackInfo);
			}
			
			// The one-second pause lets the hits play out before End restores the camera and UI.
			// The callback comes one frame after End.
			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}
		
	}
	
	public class PercentDamageAttack
	{
		/// <summary>
		/// The whole sequence runs inside a BattleLogger scope. Because this is an iterator, the
		/// scope is disposed when the coroutine finishes or when its enumerator is disposed.
		/// </summary>
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			using(BattleLogger.Scope(caster, "Leader skill", lsInfo.name))
			{
				Dramatic.Step1(caster);
				yield return new WaitForSeconds(step1time);
				Dramatic.Step2(caster);
				yield return new WaitForSeconds(step2time);
				Dramatic.Step3(caster, skillLv);
				yield return new WaitForSeconds(step3time);
				Dramatic.Step4(caster);
				yield return new WaitForSeconds(step4time);

				// An optional effect on the caster, shown only when a name is set and the prefab
				// loads. AttachCustomShader is added to the loaded object before it is played.
				if(CommonTools.IsStringValue(lsInfo.my_buff_effect_name))
				{
					GameObject myEffect = AssetBundleManager.instance.LoadEffectPrefabAsset(lsInfo.my_buff_effect_name) as GameObject;
					if(myEffect != null)
					{
						myEffect.AddComponent<AttachCustomShader>();
						EffectManager.PlayFxEffect(myEffect, caster.transform, new Vector3(0, 0, 0), true, 5.0f);

						// For this one effect name, an extra casting sound plays 0.2s in. The
						// one-second wait that follows applies only when the effect loaded.
						if(lsInfo.my_buff_effect_name == "FX_Casting_Vampire")
						{
							yield return new WaitForSeconds(0.2f);
							AudioClip clip = AssetBundleManager.instance.LoadBGM("HYPERSKILL_CASTING_VAMPIRE") as AudioClip;
							if(clip != null)
							{
								SoundManager.Inst.Play(clip);
							}
						}

						yield return new WaitForSeconds(1.0f);
					}
				}


				// A my_buff_type of -1 means there is no self effect.
				if(lsInfo.my_buff_type != -1)
				{
					// For these three ids, the self effect is a heal instead of a buff. The heal
					// is floor(maxHp × my_buff_value / 100), so maxHp 1000 with a value of 15
					// heals 150, and the damage animation plays.
					if(lsInfo.id == 151 || lsInfo.id == 152 || lsInfo.id == 153 )
					{
						float fValue = caster.maxHp * lsInfo.my_buff_value/100f;
						caster.RecoveryHp(Mathf.FloorToInt(fValue));

						caster.PlayAnimation("damage");
					}
					else
					{
						// Every other type becomes a Buff on the caster that carries the effect
						// name, applied through ActiveBuffs.
						Buff buff = new Buff((BuffType)lsInfo.my_buff_type, lsInfo.my_buff_value, 0, caster.side, null, lsInfo.my_buff_effect_name);
						caster.ActiveBuffs(buff);
					}
				}

				// A named sound that fails to load plays nothing. The lightning clip is used only
				// when no name is set.
				if(CommonTools.IsStringValue(lsInfo.effect_sound_name))
				{
					AudioClip clip = AssetBundleManager.instance.LoadBGM(lsInfo.effect_sound_name) as AudioClip;
					if(clip != null)
					{
						SoundManager.Inst.Play(clip);
					}
				}
				else
				{
					SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillLightning);
				}

				// effectPrefab stays null when no fullscreen name is set, and it is passed on to
				// PlayEffectLeaderSkillAttack2 either way.
				GameObject effectPrefab = null;
				if(CommonTools.IsStringValue(lsInfo.effect_fullscreen_name))
				{
					effectPrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(lsInfo.effect_fullscreen_name) as GameObject;
				}
				Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
				// Same eight-point scatter as FixedDamageAttack, but with no x offset.
				for(int i = 0; i < 8; ++i)
				{
					float randomX = Random.Range(screenRect.xMin + (screenRect.width  * 0.1f), screenRect.xMax - (screenRect.width  * 0.1f));
					float randomY = Random.Range(screenRect.yMin + (screenRect.height * 0.1f), screenRect.yMax - (screenRect.height * 0.1f));
					Vector3 randomScreenPoint = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0f));
					randomScreenPoint.z = 0f;
					BattleController.instance.battleEffect.PlayEffectLeaderSkillAttack2(randomScreenPoint, effectPrefab);
					BattleController.instance.battleCamera.PlayCriticalShake();
					
					float randomDelay = Random.Range(0.1f, 0.3f);
					yield return new WaitForSeconds(randomDelay);
				}

				yield return new WaitForSeconds(1.0f);

				// There is at least one target whenever the opposing team has characters, and each
				// target's damage is computed separately from its own current hp.
				List<Character> targetCharacters = _SampleCharactersMoreThanZero(caster.teamController.GetOppTeam().characters, lsInfo.GetProbability(skillLv));

				for(int i = 0; i < targetCharacters.Count; ++i)
				{			
					ApplyPercentDamage(caster, targetCharacters[i], lsInfo, skillLv);
				}
			
				yield return new WaitForSeconds(1.0f);
				Dramatic.End(caster);
				yield return null;
				if(callback != null)
					callback();
			}
		}

		/// <summary>
		/// Base damage is the skill value as a percentage of the target's current hp, not its max
		/// hp. For example, hp 800 with a value of 25 gives 200. Every DefensePercentDamage skill
		/// on the target whose check passes adds its result/100, clamped to 0..1, to a reduction.
		/// The total is then capped at 1, and damage is scaled by (1 − reduction) and truncated.
		/// </summary>
		private static void ApplyPercentDamage(Character caster, Character target, GameDB.LeaderSkillInfo lsInfo, int skillLv)
		{
			int damage = Mathf.RoundToInt(target.hp * lsInfo.GetSkillValue(skillLv) / 100.0f);

			float randomValue = 0;
			List<Skill> skillList = target.GetSkillsByType(SkillType.DefensePercentDamage);
			foreach(Skill skill in skillList)
			{
				float result = 0f;
				// The target is passed as both the owner and the subject of the check, with every
				// attack, combo and buff type allowed.
				if(SkillHelper.CheckSkillResultIf_V1(out result, skill, target, null, target, AttackType.AttackType_All, ComboType.All, BuffType.All))
				{
					randomValue += Mathf.Clamp(result/100f, 0f, 1f);
				}
			}

			// Example: results of 25 and 25 give a reduction of 0.5, so 200 becomes 100. Results
			// of 75 and 50 add up to 1.25, which is capped at 1, so 0 damage is dealt.
			randomValue = Mathf.Clamp(randomValue, 0f, 1f);
			damage = (int)(damage * (1f - randomValue));
			target.Damage(caster, AttackType.AttackType_PercentDamage, damage, default(AttackInfo));
		}
	}

	/// <summary>
	/// Buffs allies after a casting effect that depends on the skill and the caster. Buff type 0
	/// favours the lowest-hp allies, and every other type rolls each ally independently.
	/// </summary>
	public class AttachMyTeamBuff
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);

			Team myTeam = caster.teamController.GetTeam();

			GameDB.CharacterInfo _character_info = null;
			// The caster's character info is used only to pick the casting effect below.
			_character_info = GameDB.instance.GetCharacterInfo(caster.characterId);
			
			// There are three casting variants: the shield effect with a 1s pause for this buff
			// type and id, the angel effect with a 1.2s pause for casters of original id 405, and
			// otherwise the generic effect with no extra pause.
			if(lsInfo.buff_type == 7 && lsInfo.id == 2201 && caster != null)
			{
				//방어진 fx 이름
				EffectManager.PlayFxEffect( "FX_ShildCast", caster.transform, Vector3.zero, false, 5.0f);
				yield return new WaitForSeconds(1.0f);
			}
			else if (caster != null && _character_info != null && _character_info.character_original_id == 405)
			{
				EffectManager.PlayFxEffect( "FX_Casting_Angel", caster.transform, Vector3.zero, false, 5.0f);
				yield return new WaitForSeconds(1.2f);
			}
			else
			{
				EffectManager.PlayFxEffect("FX_LeaderSkillBuffCasting", caster.transform, new Vector3(0, 0, -0.1f), true, 5.0f);
			}

            List<Character> buffCharaceters = new List<Character>();

            // The probability is not floored here and is compared directly with the integer roll.
            // For example, 30.5 passes for rolls 0..30.
            float probability = lsInfo.GetProbability(skillLv);

            // The rolls decide only how many allies are buffed. Allies are sorted by hp ascending
            // and the first buffCount of them are chosen. For example, with 5 allies and 2 passing
            // rolls, the two lowest-hp allies are buffed.
            if (lsInfo.buff_type == 0 && myTeam.characters.Count > 0 )
            {
            	List<Character> myCharacters = new List<Character>(myTeam.characters.Values);
                myCharacters.Sort(delegate(Character l, Character r) {
                    return l.hp - r.hp;
                });

                int buffCount = 0;
                for (int i = 0; i < myCharacters.Count; i++)
                {
                    if (Random.Range(0, 100) <= probability)
                    {
                        buffCount++;
                    }
                }
				// There is at least one buff, and the count can never exceed the ally count
				// because there is at most one success per ally.
				buffCount = Mathf.Max(1, buffCount);

				for (int i = 0; i < buffCount; i++)
				{
					buffCharaceters.Add(myCharacters[i]);
				}
            }
			else
			{
				// The fallback here is the first ally in enumeration order, not a random one.
				Character anyCharacter = null;
				foreach(var pair in myTeam.characters)
				{
					Character character = pair.Value;
					anyCharacter = anyCharacter ?? pair.Value;
					if(Random.Range(0, 100) <= probability)
					{
						buffCharaceters.Add(character);
					}
				}
				
				if(buffCharaceters.Count == 0 && anyCharacter != null)
				{
					buffCharaceters.Add(anyCharacter);
				}
			}

			// All selection happens before this pause; buffs are applied after it.
			yield return new WaitForSeconds(0.5f);

			for(int i = 0; i < buffCharaceters.Count; ++i)
			{
				// Each chosen ally gets the same rounded value and turn count, tagged with the
				// caster's id and side.
				buffCharaceters[i].AttachBuff
					(new Buff(
							  (BuffType)lsInfo.buff_type,
							  Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv)),
							  lsInfo.GetTurn(skillLv),
							  caster.characterId, caster.side));
			}
			buffCharaceters.Clear();
			
			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}
	}
	
	/// <summary>
	/// A buff_type of -1 clears every debuff from every ally. Any other type is removed only from
	/// allies whose roll passes, with no fallback, so it may be removed from no one.
	/// </summary>
	public class DettachMyTeamDebuff
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);
			
			// The team is read after the cutscene, so allies at that moment are the ones affected.
			Team myTeam = caster.teamController.GetTeam();

			Dictionary<long, Character> characters = myTeam.characters;
			
			EffectManager.PlayFxEffect("FX_LeaderSkillBuffCasting", caster.transform, new Vector3(0, 0, -0.1f), true, 5.0f);

			if(lsInfo.buff_type == -1)
			{
				yield return new WaitForSeconds(0.5f);
								
				foreach(var pair in characters)
				{
					Character character = pair.Value;
					character.ClearAllDebuff();
				}
			}
			else
			{
				yield return new WaitForSeconds(0.5f);

				// The probability is floored here, so 49.9 becomes 49 and passes for rolls 0..49.
				int probability = Mathf.FloorToInt(lsInfo.GetProbability(skillLv));

				foreach(var pair in characters)
				{
					Character character = pair.Value;
					if(Random.Range(0, 100) <= probability)
					{
						character.ClearDebuff((BuffType)lsInfo.buff_type);
					}
				}
			}

			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}
	}

	/// <summary>
	/// Shows an optional caster effect, then a stun-specific blizzard or a generic debuff cast, and
	/// optionally a fullscreen effect. It then applies an optional self effect and finally debuffs
	/// sampled opponents.
	/// </summary>
	public class AttachOppTemDebuff
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);

			// The caster effect is loaded from my_buff_effect_name and shown only when the prefab
			// loads. The vampire effect adds 0.2s and a sound, and every loaded effect adds 0.7s.
			GameObject myEffect = AssetBundleManager.instance.LoadEffectPrefabAsset(lsInfo.my_buff_effect_name) as GameObject;
			if(myEffect != null)
			{
				myEffect.AddComponent<AttachCustomShader>();
				EffectManager.PlayFxEffect(myEffect, caster.transform, new Vector3(0, 0, 0), true, 5.0f);

				if(lsInfo.my_buff_effect_name == "FX_Casting_Vampire")
				{
					yield return new WaitForSeconds(0.2f);
					AudioClip clip = AssetBundleManager.instance.LoadBGM("HYPERSKILL_CASTING_VAMPIRE") as AudioClip;
					if(clip != null)
					{
						SoundManager.Inst.Play(clip);
					}
				}

				yield return new WaitForSeconds(0.7f);
			}

			// For Sturn, the blizzard is detached from the caster so it stays where it was spawned
			// instead of following, is destroyed after 6s and holds the sequence for 3s.
			if(lsInfo.buff_type == (int)BuffType.Sturn)
			{
				GameObject blizzardEffect = _BlizzardEffect(caster.gameObject);
				blizzardEffect.transform.parent = null;
				Object.Destroy(blizzardEffect, 6f);

				yield return new WaitForSeconds(3f);
			}
			else
			{
				EffectManager.PlayFxEffect("FX_LeaderSkillDeBuffCasting", caster.transform, new Vector3(0, 0, -0.1f), true, 5.0f);
				yield return new WaitForSeconds(0.7f);
			}
			
			// The fullscreen effect is parented to the object named "UI Camera" and destroyed
			// after 1.7s. The effect, its sound and the 1.5s pause are all skipped silently when
			// that camera is not found; only a failed prefab load is logged.
			if(CommonTools.IsStringValue(lsInfo.effect_fullscreen_name))
			{
				GameObject prefab = AssetBundleManager.instance.LoadEffectPrefabAsset(lsInfo.effect_fullscreen_name) as GameObject;
				if(prefab != null)
				{
					GameObject uiCamera = GameObject.Find("UI Camera");
					if(uiCamera != null)
					{
						// The check keeps the loaded prefab from getting a second
						// AttachCustomShader on repeated casts.
						if(prefab.GetComponent<AttachCustomShader>() == null)
						{
							prefab.AddComponent<AttachCustomShader>();
						}

						GameObject fullEffect = CommonTools.AddChild(uiCamera, prefab);
						Object.Destroy(fullEffect, 1.7f);

						AudioClip clip = AssetBundleManager.instance.LoadBGM(lsInfo.effect_sound_name) as AudioClip;
						if(clip != null)
						{
							SoundManager.Inst.Play(clip);
						}
						yield return new WaitForSeconds(1.5f);
					}
				}
				else
				{
					Debug.LogError("effect_fullscreen_name is null!");
				}
			}

			// Same self-effect rule as PercentDamageAttack, with these three ids healing
			// floor(maxHp × my_buff_value / 100) instead of buffing.
			if(lsInfo.my_buff_type != -1)
			{
				if(lsInfo.id == 1309 || lsInfo.id == 1310 || lsInfo.id == 1311)
				{
					float fValue = caster.maxHp * lsInfo.my_buff_value/100f;
					caster.RecoveryHp(Mathf.FloorToInt(fValue));

					caster.PlayAnimation("damage");
				}
				else
				{
					Buff buff = new Buff((BuffType)lsInfo.my_buff_type, lsInfo.my_buff_value, 0, caster.side, null, lsInfo.my_buff_effect_name);
					caster.ActiveBuffs(buff, true);
				}
			}

			// Targets are sampled before the 0.5s pause and debuffed after it. Each target gets
			// the rounded value, the turn count and the target effect name.
			List<Character> targetChracterS = _SampleCharactersMoreThanZero(caster.teamController.GetOppTeam().characters, lsInfo.GetProbability(skillLv));

			yield return new WaitForSeconds(0.5f);

			foreach(Character c in targetChracterS)
			{
				c.AttachBuff(new Buff((BuffType)lsInfo.buff_type, Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv)), lsInfo.GetTurn(skillLv), caster.characterId, caster.side, lsInfo.target_buff_effect_name));
			}
			targetChracterS.Clear();

			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}


		/// <summary>
		/// Also zooms the battle camera before spawning the prefab from Resources as a child of
		/// parent. The caller then detaches it and schedules its destruction.
		/// </summary>
		static private GameObject _BlizzardEffect(GameObject parent)
		{
			BattleController.instance.battleCamera.PlayCameraZoom(0.6f, step1time);
			var path = "Prefabs/EffectsFx/BlizzardEffect";
			GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
			return CommonTools.AddChild(parent, prefab);
		}
	}

	/// <summary>
	/// Lets allies that have finished acting (End state) and are not stunned act again. Each
	/// succeeds on a roll, one is forced if all fail, and the team gains one turn point per
	/// success, capped at MaxTurnPoint.
	/// </summary>
	public class ActivateMyTeam
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);
			
			int successCount = 0;
			
			Team myTeam = caster.teamController.GetTeam();
			
			List<Character> unactivateCharacters = new List<Character>();
			foreach(var pair in myTeam.characters)
			{
				Character character = pair.Value;
				// Stunned characters are left out even when they have finished acting.
				if(character.controlState == Character.ControlState.End && character.buffList.ContainsKey(BuffType.Sturn) == false)
				{
					unactivateCharacters.Add(character);
				}
			}

			// The float probability is compared directly with the integer roll. Each success moves
			// the character back to Wait and plays the double-move effect at its local position.
			foreach(Character character in unactivateCharacters)
			{
				if(Random.Range(0, 100) <= lsInfo.GetProbability(skillLv))
				{
					character.controlState = Character.ControlState.Wait;
					BattleController.instance.battleEffect.PlayEffectDoubleMove(character.transform.localPosition);
					++successCount;
				}
			}

			// With at least one candidate, at least one is reactivated: the first in list order.
			if(successCount == 0 && unactivateCharacters.Count > 0)
			{
				unactivateCharacters[0].controlState = Character.ControlState.Wait;
				BattleController.instance.battleEffect.PlayEffectDoubleMove(((Actor)unactivateCharacters[0]).transform.localPosition);
				++successCount;
			}

			// Example: CurTurnPoint 3, MaxTurnPoint 5 and 3 successes gives 6, which is capped to
			// 5.
			int curTurnPoint = myTeam.CurTurnPoint + successCount;
			curTurnPoint = System.Math.Min(myTeam.MaxTurnPoint, curTurnPoint);
			myTeam.CurTurnPoint = curTurnPoint;

			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			// Unlike the other skills, work continues after the callback: the move button is
			// re-enabled or disabled according to the caster's own control state.
			if(callback != null)
				callback();

			//리더 스킬 발동 후 명령 우물 버튼 리셋
			BattleController.instance.EnableCantMove(caster.controlState != Character.ControlState.Wait);
		}
	}

	public class Revival
	{
		/// <summary>
		/// Revives dead characters of the caster's team. The path depends on the team side, on
		/// whether target_character restricts revival to one original id, and for ComTeam on the
		/// game mode, which decides which id identifies the character.
		/// </summary>
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);
			
			Team myTeam = caster.teamController.GetTeam();
			Dictionary<long, Team.DeadCharacterInfo> deadCharacterDict = myTeam.deadCharacters;
			// Probability is floored for the rolls, and skillValue is rounded and passed to every
			// revival call.
			int probability = Mathf.FloorToInt(lsInfo.GetProbability(skillLv));
			int skillValue = Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv));
			

			if(myTeam.side == TeamSide.UserTeam)
			{
				// For UserTeam, a dead entry's key is treated as a user-owned character serial.
				List<long> revivCharacterSerialS = new List<long>();
				// With a target, each dead character first rolls and then must match the target's
				// original id, and exactly one random match is revived. If nothing matches,
				// nothing is revived.
				if(lsInfo.target_character > 0)
				{
					foreach (var pair in deadCharacterDict)
					{
						if(Random.Range(0, 100) <= probability)
						{
							UserDB.UserOwnedCharacter userCharacterInfo = UserDB.instance.GetUserOwnedCharacter(pair.Key);
							GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(userCharacterInfo.characterID);
							if(characterInfo.character_original_id == lsInfo.target_character)
							{
								revivCharacterSerialS.Add(pair.Key);
							}
						}	
					}
					
					if(revivCharacterSerialS.Count > 0)
					{
						int choose = Random.Range(0, revivCharacterSerialS.Count);
						myTeam.RevivalCharacter(revivCharacterSerialS[choose], skillValue);
					}
				}
				else
				{
					// Without a target, every dead character whose roll passes is revived, which
					// may be none.
					foreach (var pair in deadCharacterDict)
					{
						if(Random.Range(0, 100) <= probability)
						{
							revivCharacterSerialS.Add(pair.Key);
						}	
					}
					
					for(int i = 0; i < revivCharacterSerialS.Count; ++i)
					{
						myTeam.RevivalCharacter(revivCharacterSerialS[i], skillValue);
					}	
				}
			}
			else if(myTeam.side == TeamSide.ComTeam)
			{
				// For ComTeam, the map goes from dead-entry key to the id handed to the revival
				// call, and the second map holds the team index, filled only for GuildDungeon.
				Dictionary<long, long> revivCharacterSerialS = new Dictionary<long, long>();
				Dictionary<long, int> revivCharacterIndex = new Dictionary<long, int>();

				if(lsInfo.target_character > 0)
				{
					foreach (var pair in deadCharacterDict)
					{
						if(Random.Range(0, 100) <= probability)
						{
							GameDB.CharacterInfo characterInfo = null;

							//pvp 와 원정 대전에서는 character ID
							if ( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ||
								 BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ||
								 BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
							{
								// In the PvP-style modes, dead entries are matched through the
								// user character looked up by characterSrl, and that serial is
								// stored.
								UserDB.UserOwnedCharacter usercharacter = UserDB.instance.GetUserCharacter(pair.Value.characterSrl);
								if(usercharacter != null) { characterInfo = GameDB.instance.GetCharacterInfo(usercharacter.characterID); }
								if (characterInfo != null && characterInfo.character_original_id == lsInfo.target_character)
								{
									revivCharacterSerialS[pair.Key] = pair.Value.characterSrl;
								}
							}
							else
							{
								//리더 스킬의 경우 TargetCharacter 는 CharacterOId string 으로 나옴.
								//ex) { "target_character_id":4 }
								
								GameDB.GameAICharacter aiCharacterInfo = GameDB.instance.GetAICharacter(pair.Value.aiCharacterID);
								// In other modes, the AI character's info is used for the match,
								// and its aiCharacterID is stored.
								if(aiCharacterInfo != null) { characterInfo = GameDB.instance.GetCharacterInfo(aiCharacterInfo.characterID); }
								// In EventDungeon, an entry with a positive characterID is taken
								// without the original-id match, stores that characterID, and
								// skips the AI match below.
								if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
								{
									Team.DeadCharacterInfo charinfo = pair.Value;
									if(charinfo.characterID > 0)
									{
										characterInfo = GameDB.instance.GetCharacterInfo(pair.Value.characterID);
										revivCharacterSerialS[pair.Key] = pair.Value.characterID;
										continue;
									}
								}

								if (characterInfo != null && characterInfo.character_original_id == lsInfo.target_character)
								{
									revivCharacterSerialS[pair.Key] = pair.Value.aiCharacterID;
									// GuildDungeon also records the team index so the revival call
									// can put the character back at the same index.
									if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
									{
										revivCharacterIndex[pair.Key] = pair.Value.teamIndex;
									}
								}
							}

						}	
					}

					// Picks one random entry by counting through the map's enumeration order to
					// the chosen position.
					if(revivCharacterSerialS.Count > 0)
					{
						int i = 0;
						int choose = Random.Range(0, revivCharacterSerialS.Count);
						foreach(var pair in revivCharacterSerialS)
						{
							if(i == choose)
							{
								//pvp 와 원정 대전에서는 amsCharacterSerialID
								if(	BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ||
									BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ||
									BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
								{
									myTeam.RevivalOtherCharacter(pair.Value, skillValue); }
								else
								{
									if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
									{
										// GuildDungeon passes the recorded team index, and other
										// modes pass 0. The stored long id is cast to int.
										myTeam.RevivalCharacterComTeam(pair.Key, (int)pair.Value, skillValue, revivCharacterIndex[pair.Key]);
									}
									else
									{
										myTeam.RevivalCharacterComTeam(pair.Key, (int)pair.Value, skillValue, 0);
									}
						
								}
								break;
							}
							i = i + 1;
						}
					}
				}
				else
				{
					// Without a target, every dead entry whose roll passes is revived. The
					// PvP-style modes revive by characterSrl and the others by aiCharacterID, so
					// EventDungeon here uses the AI id too.
					if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ||
					   BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ||
					   BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
					{
						foreach (var pair in deadCharacterDict)
						{
							if(Random.Range(0, 100) <= probability)
							{
								revivCharacterSerialS[pair.Key] = pair.Value.characterSrl;
							}	
						}

						foreach(var pair in revivCharacterSerialS)
						{
							myTeam.RevivalOtherCharacter(pair.Value, skillValue);
						}

					}
					else
					{
						foreach (var pair in deadCharacterDict)
						{
							if(Random.Range(0, 100) <= probability)
							{
								revivCharacterSerialS[pair.Key] = pair.Value.aiCharacterID;
								if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
								{
									revivCharacterIndex[pair.Key] = pair.Value.teamIndex;
								}
							}	
						}

						foreach(var pair in revivCharacterSerialS)
						{
							if(BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
							{
								myTeam.RevivalCharacterComTeam(pair.Key, (int)pair.Value, skillValue, revivCharacterIndex[pair.Key]);
							}
							else
							{
								myTeam.RevivalCharacterComTeam(pair.Key, (int)pair.Value, skillValue, 0);
							}
						}
					}

				}




			}
			
			// Here End runs before the final one-second wait, while the other skills wait first.
			// Teams on neither side reach this point with nothing revived.
			Dramatic.End(caster);
			yield return new WaitForSeconds(1.0f);
			
			yield return null;
			if(callback != null)
				callback();
		}

	}

	/// <summary>
	/// Buffs the caster. For Defence, it also buffs one random ally whose original id matches
	/// target_character with the same buff.
	/// </summary>
	public class AttachSelfBuff
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);
			EffectManager.PlayFxEffect("FX_LeaderSkillBuffCasting", caster.transform, new Vector3(0, 0, -0.1f), true, 5.0f);
			
			yield return new WaitForSeconds(0.5f);
			// The caster's buff uses the rounded value and turn count, with no roll.
			caster.AttachBuff(new Buff((BuffType)lsInfo.buff_type,
									   Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv)),
									   lsInfo.GetTurn(skillLv),
									   caster.characterId, caster.side));
			
			Team myTeam = caster.teamController.GetTeam();
			
			// Allies are checked against target_character through their character info. If no ally
			// matches, only the caster is buffed.
			if(lsInfo.buff_type == (int)BuffType.Defence && myTeam.characters.Count > 0 )
			{			
				List<Character> buffCharaceterslist = new List<Character>();
				List<Character> myCharacters = new List<Character>(myTeam.characters.Values);
				
				for(int i = 0; i < myCharacters.Count; ++i)
				{
					GameDB.CharacterInfo charinfo = GameDB.instance.GetCharacterInfo(myCharacters[i].characterId);
					if(charinfo != null && charinfo.character_original_id == lsInfo.target_character)
					{
						buffCharaceterslist.Add(myCharacters[i]);	
					}
				}

				if(buffCharaceterslist.Count > 0)
				{
					int choose = Random.Range(0, buffCharaceterslist.Count);
					buffCharaceterslist[choose].AttachBuff(new Buff((BuffType)lsInfo.buff_type,
									   								Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv)),
									   								lsInfo.GetTurn(skillLv),
									   								caster.characterId, caster.side));
				}
			}
			
			
			yield return new WaitForSeconds(1.0f);
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}
	}

	/// <summary>
	/// Replaces the caster with the character returned by MakeOverCharacter, enlarged 1.5 times,
	/// and ends the cutscene on that new character.
	/// </summary>
	public class Transformation
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);

			Character originalCharacter = caster;
			BattleController.instance.battleEffect.PlayEffectLeaderTransformation(originalCharacter.transform.localPosition);
			BattleController.instance.battleCamera.PlayCriticalShake();
			yield return new WaitForSeconds(1.2f);

			// The rounded skill value and the turn count are passed to the team to build the
			// transformed character.
			Character newCharacter = caster.teamController.GetTeam().MakeOverCharacter(caster, Mathf.RoundToInt(lsInfo.GetSkillValue(skillLv)), lsInfo.GetTurn(skillLv));
			
			newCharacter.transform.localScale = newCharacter.transform.localScale * 1.5f;
			
			BattleController.instance.battleCamera.PlayCriticalShake();
			// End receives the new character, so its idle animation plays and the camera and UI
			// are restored. The old caster reference is still used below for its team controller.
			Dramatic.End(newCharacter);
			yield return new WaitForSeconds(1.0f);
			
			// Under Type1_Control on the user side, the new character becomes the selected one.
			if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control &&
			   caster.teamController.GetTeam().side == TeamSide.UserTeam)
			{
				caster.teamController.SelectedCharacter(newCharacter);
			}
			
			yield return null;
			if(callback != null)
				callback();
		}
	}

	/// <summary>
	/// Marks up to six random opponents (boss parts and characters) with lock-on effects, then
	/// picks one of them, sends a missile at it and deals damage based on the caster's power to
	/// that one target only.
	/// </summary>
	public class FocusAttack
	{
		public static IEnumerator DoSkill(Character caster, GameDB.LeaderSkillInfo lsInfo, int skillLv, System.Action callback)
		{
			Dramatic.Step1(caster);
			yield return new WaitForSeconds(step1time);
			Dramatic.Step2(caster);
			yield return new WaitForSeconds(step2time);
			Dramatic.Step3(caster, skillLv);
			yield return new WaitForSeconds(step3time);
			Dramatic.Step4(caster);
			yield return new WaitForSeconds(step4time);

			SoundManager.Inst.Play("HYPERSKILL_SNIPER_01_01");

			const float focusAttackRunningTime = 0.3f;
			// focusAttackRunningTime is the missile flight time passed to Init.
			// focusattack_drama_time is the pause between lock-on marks.
			const float focusattack_drama_scope_time = 1; //const value
			const int MAX_FOCUSATTACK_COUNT = 6;
			const float focusattack_drama_time = 0.4f;

			Team oppTeam = caster.teamController.GetOppTeam();
			List<Actor> oppTeamCharacterlist = new List<Actor>();
			List<Actor> tempCharacterlist = new List<Actor>();
			
			// Boss parts are added to the pool before regular characters, so both kinds can be
			// chosen.
			foreach(KeyValuePair<int, BigBoss> pair in oppTeam.bosses)
			{
				for(int i = 0, c = pair.Value.bosspartslist.Count; i < c; ++i)
				{
					tempCharacterlist.Add(pair.Value.bosspartslist[i]);
				}
			}
			foreach(KeyValuePair<long, Character> pair in oppTeam.characters)
			{
				Character character = pair.Value;
				tempCharacterlist.Add(character);
			}
			
			// Draws without repeats: each pass takes a random remaining entry and removes it,
			// stopping at six. With 9 candidates, 6 are chosen; with 4, all 4 are chosen in random
			// order.
			for(int i = 0, chcount = tempCharacterlist.Count; i < chcount; ++i)
			{
				int r = UnityEngine.Random.Range(0, tempCharacterlist.Count);
				oppTeamCharacterlist.Add(tempCharacterlist[r]);
				tempCharacterlist.RemoveAt(r);
				if(oppTeamCharacterlist.Count >= MAX_FOCUSATTACK_COUNT)
					break;
			}
			
			//get last target char
			Actor lasttargetch = oppTeamCharacterlist[UnityEngine.Random.Range(0, oppTeamCharacterlist.Count)];

			for(int i = 0; i < oppTeamCharacterlist.Count; ++i)
			{
				SoundManager.Inst.Play("HYPERSKILL_SNIPER_01");

				GameObject focusobj = AssetBundleManager.instance.LoadEffectPrefabAsset("FX_SniperLock") as GameObject;
				
				Vector3 charpos = oppTeamCharacterlist[i].transform.position;
				// Effects are placed at the target's x and y with z at -2000.
				Vector3 newpos = new Vector3(charpos.x, oppTeamCharacterlist[i].transform.position.y, -2000);
				EffectManager.Inst.PlayFxEffect(focusobj, newpos, true, false, 5.0f);
				yield return new WaitForSeconds(focusattack_drama_time);
			}
			
			// The camera follows the chosen target for the scope and shot phases.
			BattleController.instance.battleCamera.ChaseTransform(lasttargetch.transform, true);
			yield return new WaitForSeconds(1.0f);
			SoundManager.Inst.Play("HYPERSKILL_SNIPER_02");

			GameObject lastfocusobj = AssetBundleManager.instance.LoadEffectPrefabAsset("FX_SniperScope") as GameObject;
			
			Vector3 lastcharpos = lasttargetch.transform.position;

			Vector3 newlastpos = new Vector3(lastcharpos.x, lasttargetch.transform.position.y, -2000);
			EffectManager.Inst.PlayFxEffect(lastfocusobj, newlastpos, true, false, 1.3f);
			yield return new WaitForSeconds(1.0f);
						
			SoundManager.Inst.Play("HYPERSKILL_SNIPER_03");
			GameObject shotobj = AssetBundleManager.instance.LoadEffectPrefabAsset("FX_SniperShot") as GameObject;
			// The shot effect is flipped when the current character direction equals 1.
			bool flip = BattleController.instance.GetCurrentCharactorDirection == 1.0f;
			GameObject shoteffect = EffectManager.Inst.PlayFxEffect(shotobj, caster.transform.position, true, flip, 5.0f);
			GameObject missile_prefab = UnityEngine.Object.Instantiate(Resources.Load( "Prefabs/Missile/Missile_FocusAttackPrefab")) as GameObject;
			FocusAttackMissile missile = missile_prefab.GetComponent<FocusAttackMissile>();
			missile.Init(caster.transform.position, lasttargetch.transform.position, focusAttackRunningTime);
			yield return new WaitForSeconds(0.5f);
			//damage
			int damage = (int)(caster.power * (lsInfo.GetSkillValue(skillLv) * 0.01f ));
			AttackInfo attackInfo = new AttackInfo();
			lasttargetch.Damage(caster, AttackType.AttackType_FixedDamage, damage, attackInfo);
			GameObject damageeffect = AssetBundleManager.instance.LoadEffectPrefabAsset("FX_SniperDamage") as GameObject;
			EffectManager.Inst.PlayFxEffect(damageeffect, lasttargetch.transform.position, true, false, 5.0f);
			yield return new WaitForSeconds(0.5f);
			
			
			// End comes 0.5s after the damage effect, and the callback runs one frame later.
			Dramatic.End(caster);
			yield return null;
			if(callback != null)
				callback();
		}
	}
}
