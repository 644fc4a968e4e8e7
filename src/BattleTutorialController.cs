/*
 * Runs tutorial steps inside a battle scene by overriding TutorialController hooks and sending
 * each request to BattleController or its battle camera. Position tags are resolved to NGUI screen
 * positions or scene objects, and start checks let a tutorial run only for the PvP id or an
 * uncompleted PvE stage. Lock, unlock and letter box requests end in ShowLetterBox, which inverts
 * its flag to hide or show the play UI. The many parameterless helpers point the camera at named
 * objects, set isChapterPass from the turn team's damage or combo counts, or trigger intro
 * actions. Init caches the user character root that NonNGUIObjPosTag indexes. FurfurWarpOut finds
 * the unit that FurfurWarpIn spawned by its name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


/// <summary>
/// 배틀씬 튜토리얼 컨트롤러
/// </summary>
public class BattleTutorialController : TutorialController
{
	/// <summary>
	/// Holds the user team's character root, so its child order decides which unit "MyCharacterN"
	/// resolves to; it stays null until Init has run.
	/// </summary>
	Transform trUserTeamCharacter;



	public BattleTutorialController()
	{
	}

	protected override void Init()
	{
		// The body runs only while isInitialized is false, so the skip button is enabled and the
		// root cached once per initialization.
		if(!isInitialized)
		{
			base.Init();
			EnableSkipButton(true);
			
			// GameObject.Find returns null when this path is absent, and reading .transform would
			// then throw, so the scene must contain this hierarchy.
			trUserTeamCharacter = GameObject.Find("Teams/UserTeam/Characters").transform;
		}
	}

	// 태그이름으로 좌표 계산
	// 없을 경우 입력된 문자열 좌표로 분석하여위치 계산
	protected override Vector3 AnimationPosTag(string posTag)
	{
		// Stays at the origin when the tag is "x", the target is missing or nothing matches.
		Vector3 pos = Vector3.zero;

		switch( posTag )
		{
			case "x":
				break;
			case "UserFirstCharacter":
			{
				Character character = BattleController.instance.userTeam.GetFirstCharacter();
				if( character != null )
				{
					// Projects the character's foot position through the battle camera into
					// uiCamera's NGUI space.
					pos = CommonTools.WorldPosToNguiPos(BattleController.instance.battleCamera.camera, uiCamera ,character.bottomPos);
				}
				break;
			}
			case "BossCharacter":
			{
				Character character = BattleController.instance.comTeam.leaderCharacter;
				if(character != null)
				{
					pos = CommonTools.WorldPosToNguiPos(BattleController.instance.battleCamera.camera, uiCamera ,character.bottomPos);
				}
				break;
			}
			default:
			{
				// 페어리 스폰 위치 : UserSpawnRegion00에서 시작..
				if( posTag.Length >= "UserSpawnRegion".Length && posTag.Substring(0, "UserSpawnRegion".Length) == "UserSpawnRegion" )
				{
					// Takes exactly the two characters after the prefix, e.g. "UserSpawnRegion03"
					// gives "03" and looks up Respawns/UserTeam/region03; the tag needs at least
					// two characters after the prefix.
					string result = posTag.Substring("UserSpawnRegion".Length, 2);
					// A Respawns object must exist in the scene, because its transform is read
					// before the null check.
					Transform tr = GameObject.Find("Respawns").transform.FindChild("UserTeam/region"+result);
					if( tr != null )
						pos = CommonTools.WorldPosToNguiPos(BattleController.instance.battleCamera.camera, uiCamera ,tr.position);
				}
				else
				{
					GameObject obj = GameObject.Find(posTag);
					if( obj != null )
					{
						// Only objects tagged MapObject or Character are projected from world
						// space; any other object's transform position is returned unconverted.
						if(obj.tag == "MapObject" || obj.tag == "Character")
							pos = CommonTools.WorldPosToNguiPos(BattleController.instance.battleCamera.camera,uiCamera,obj.transform.position);
						else
							pos = obj.transform.position;
					}
				}
				break;
			}
		}
		
		pos.z = 0; // 3D에서 2D로 변환시 크기 조정을 위해 z는 0으로 고정..
		return pos;
	}

	protected override GameObject NonNGUIObjPosTag(string posTag)
	{
		// Matches only tags one character longer than "MyCharacter", e.g. "MyCharacter2" gives
		// index 2, the third child; Convert.ToInt32 throws FormatException if that character is
		// not a digit.
		if (posTag.Length == "MyCharacterN".Length && posTag.Substring(0, "MyCharacter".Length) == "MyCharacter" )
		{
			int index = Convert.ToInt32(posTag.Substring("MyCharacter".Length, 1));
			// An index past the last child falls through to the null return.
			if (trUserTeamCharacter.childCount > index)
			{
				Transform child = trUserTeamCharacter.GetChild(index);
				if (child)
				{
					return child.gameObject;
				}
			}
		}
		else
		{
			// Tags that do not match the pattern are resolved by the base class.
			return base.NonNGUIObjPosTag(posTag);
		}

		return null;

	}

	// 튜토리얼을 실행할 수 있는지 체크..
	protected override bool CanStartTutorial(int tutorial_id)
	{
		if( tutorialDataSet != null )
		{
			// Negative ids are checked by their absolute value, so -5 and 5 are treated alike.
			int check_tutorial_id = Mathf.Abs(tutorial_id);

			// PvP 튜토리얼이면 탭락을 걸지 않고 넘김..
			if( check_tutorial_id == 1 )
			{
				return true;
			}
			else if( GameDB.instance.GetPvEBaseInfo(check_tutorial_id) != null )
			{
				// 명확한 체크를 위해 유저의 PvE정보를 받아가서 체크... (PvE확인이필요한로직이 추가가 되었기때문에)
				if( UserDB.instance.GetPvECompletionInfo(check_tutorial_id) == null )
				{
					// Returns true only when the id names a PvE stage and the user has no
					// completion record for it; a completed stage or an unknown id ends in false.
					return true;
				}
			}
		}
		
		// Also returned when tutorialDataSet is null.
		return false;
	}
	
	/// <summary>
	/// All three ClearTutorial overloads are empty, so clearing does nothing here, whatever the
	/// serverSend value.
	/// </summary>
	protected override void ClearTutorial()
	{
	}
	
	protected override void ClearTutorial(int tutorial_id)
	{
	}

	protected override void ClearTutorial(int tutorial_id , bool serverSend)
	{ 
	}

	// 튜토리얼 스킵시 호출
	protected override void SkipTutorial()
	{
		// ShowLetterBox(true) hides the play UI, but UserControllUnlock then calls
		// ShowLetterBox(false), so the net effect is that the play UI is shown with input
		// unlocked.
		ShowLetterBox(true);
		UserControllUnlock();

		BattleController battle = (BattleController)BattleController.instance;
		
		// 초기 나래이션중 스킵..
		if( battle.gameState == BattleController.BattleSceneState.GameFirstDramatic )
		{
			EndFirstDramatic();
		}
		// 보스 대사 튜토리얼 끝...
		else if( battle.gameState == BattleController.BattleSceneState.GameSecondDramatic )
		{
			EndSecondDramatic();
		}
		
		// The base skip runs only after any active dramatic phase has been ended.
		base.SkipTutorial();
	}

	// 유저 터치 락
	protected override void UserControllLock()
	{
		if(tapLock != null)
		{
			// tapLock may be null, in which case only battle control is locked.
			tapLock.ScreenLock(true);			// NGUI 입력락
		}
		BattleController.instance.UserControllLock(true);
		CommonTools.UnlockInputForNGUI();
		// Unlike UserControllLockWithoutLetterBox, this also hides the play UI.
		ShowLetterBox(true);
	}
	
	// 유저 터치 락 해제
	protected override void UserControllUnlock()
	{	
		if(tapLock != null)
		{
			tapLock.ScreenLock(false);			// NGUI 입력락 해제..
		}
		BattleController.instance.UserControllLock(false);
		ShowLetterBox(false);
	}

	// 유저 터치만 락
	protected override void UserControllLockWithoutLetterBox()
	{
		if(tapLock != null)
		{
			tapLock.ScreenLock(true);			// NGUI 입력락
		}
		BattleController.instance.UserControllLock(true);
		CommonTools.UnlockInputForNGUI();
	}
	
	// 유저 터치 락 해제
	protected override void UserControllUnlockWithoutLetterBox()
	{	
		// This passes false, so the NGUI screen lock is released along with battle control.
		if(tapLock != null)
		{
			tapLock.ScreenLock(false);			// NGUI 입력락 해제..
		}
		BattleController.instance.UserControllLock(false);
	}

	// 레터박스 나옴..
	protected override void AppearLetterBox()
	{
		ShowLetterBox(true);
	}

	//레터박스 없어짐..
	protected override void DisppearLetterBox()
	{
		ShowLetterBox(false);
	}

	override public void ShowLetterBox(bool forward)
	{
		// The flag is inverted, so true hides the play UI and false shows it; every letter box
		// path in this class ends here.
		BattleController.instance.ShowPlayUI(!forward);
	}

	/// <summary>
	/// The flag variant is left empty, so calls to it change nothing.
	/// </summary>
	override public void ShowLetterBoxWithFlag(bool forward)
	{
		// do nothing..
	}

	protected void CameraShake()
	{
		BattleController.instance.battleCamera.PlayCriticalShake();
	}

	// 유저대표 캐릭터로 포커싱함.
	protected void FocusFirstUserCharacter()
	{
		// 유닛 잠금을 해제하고 [카메라 잠금]을 하지 않는 FocusFirstUserCharacterNonUnlock()을 호출 후
		// 유닛 잠금과 [카메라 잠금]을 해제함...
		FocusFirstUserCharacterNonUnlock();
		UserControllUnlock();
	}

	protected void FocusFirstUserCharacterNonUnlock()
	{
		// Takes whatever entry the Dictionary enumerator yields first, since Dictionary does not
		// promise insertion order; an empty team gives a default pair with a null Value, which the
		// check below skips.
		Dictionary<long, Character> dictUserTeams = BattleController.instance.userTeam.characters;
		var enumerator = dictUserTeams.GetEnumerator();
		enumerator.MoveNext();
		Character character = enumerator.Current.Value;

		if( character != null )
		{
			BattleController.instance.battleCamera.ChaseTransform(character.transform, true);
		}
	}

	// 보스 캐릭터에 포커싱을 맞춤.
	protected void FocusBossCharacter()
	{
		Character character = BattleController.instance.comTeam.leaderCharacter;
		// Re-reads leaderCharacter instead of the cached local; both refer to the same object
		// here.
		if (BattleController.instance.comTeam.leaderCharacter != null)
		{
			BattleController.instance.battleCamera.ChaseTransform(character.transform, true);
		}
	}

	// MapPoint01에 포커싱을 맞춤.
	protected void FocusMapPoint01()
	{
		FocusObject("MapPoint01");
	}

	// MapPoint02에 포커싱을 맞춤.
	protected void FocusMapPoint02()
	{
		FocusObject("MapPoint02");
	}

	// MapPoint01에 포커싱을 맞추고 카메라 줌아웃을 최대로 함.
	protected void FocusMapPoint01AndMaxZoomOut()
	{
		BattleController.instance.battleCamera.PlayCameraZoom(1.0f,0.3f);
		FocusObject("MapPoint01");
	}

	// MapPoint01에 포커싱을 맞추고 카메라 줌인을 최대로 함.
	protected void FocusMapPoint01AndMaxZoomIn()
	{
		BattleController.instance.battleCamera.PlayCameraZoom(0.3f,0.3f);
		FocusObject("MapPoint01");
	}

	// 오브젝트에 포커싱을 맞추고 카메라 줌인을 최대로 함.
	public void FocusObjectAndMaxZoomIn(string objName)
	{
		BattleController.instance.battleCamera.PlayCameraZoom(0.3f,0.3f);
		FocusObject(objName);
	}

	// 원거리 타워에 포커싱을 맞춤.
	protected void FocusMapObjectRangeAttack()
	{
		// FocusObject ignores names it cannot find, so only the names present in the scene are
		// chased, and the last one found is the final ChaseTransform call.
		FocusObject("MapObject_RangeAttackTower");
		FocusObject("MapObject_RangeAttackTower2_5000");
	}
	
	// 코어사령부에 포커스를 맞춤...
	protected void FocusMapObjectCommandCenter()
	{
		// Tries every command center variant in turn; whichever exists in this map receives the
		// chase, and the last match wins if several exist.
		FocusObject("MapObject_CommandCenter");
		FocusObject("MapObject_CommandCenter_1");
		FocusObject("MapObject_CommandCenter_10000");
		FocusObject("MapObject_CommandCenter_12000");
		FocusObject("MapObject_CommandCenter_15000");
		FocusObject("MapObject_CommandCenter_18000");
		FocusObject("MapObject_CommandCenter_20000");
		FocusObject("MapObject_CommandCenter_25000");
		FocusObject("MapObject_CommandCenter_30000");
		FocusObject("MapObject_CommandCenter_40000");
		FocusObject("MapObject_CommandCenter_50000");
		FocusObject("MapObject_CommandCenter_70000");
		FocusObject("MapObject_CommandCenter_Fire");
		FocusObject("MapObject_CommandCenter_Ice");	
	}
	
	// 폭발함정에 포커싱을 맞춤..
	protected void FocusMapObjectSpring()
	{
		FocusObject("MapObject_Spring_01");
	}
	
	// 근접방어타워에 포커싱을 맞춤..
	protected void FocusMapObjectMeleeTower()
	{
		FocusObject("MapObject_MeleeAttackTower_300");
	}
	
	// 고블린 궁수에 포커싱을 맞춤.
	protected void FocusArcherGobline()
	{
		// Unity appends "(Clone)" to instantiated copies, so this matches a spawned enemy;
		// GameObject.Find returns a single match even if several exist.
		FocusObject("ComTeam_prefab_archer_gobline(Clone)");
	}
	
	// 오크 궁수에 포커싱을 맞춤.
	protected void FocusArcherOrc()
	{
		FocusObject("ComTeam_prefab_archer_orc(Clone)");
	}
	
	// 팔라딘 오크에 포커싱을 맞춤.
	protected void FocusKnightBlueOrc()
	{
		FocusObject("ComTeam_prefab_knight_blueorc(Clone)");
	}
	
	// 팔라딘 픽시에 포커싱을 맞춤.
	protected void FocusKnightBluePixie()
	{
		FocusObject("ComTeam_prefab_healer_bluepixie(Clone)");
	}
	
	// 킹팔라딘 오크에 포커싱을 맞춤.
	protected void FocusKingBlueOrc()
	{
		FocusObject("ComTeam_prefab_knight_kingblueorc(Clone)");
	}
	
	// 벽13 오크에 포커싱을 맞춤.
	protected void FocusHeavyArmorOrc()
	{
		FocusObject("ComTeam_prefab_heavyamor_orc(Clone)");
	}
	
	// 택12 킹오크에 포커싱을 맞춤.
	protected void FocusKingOrc()
	{
		FocusObject("ComTeam_prefab_heavyamor_kingorc(Clone)");
	}
	
	// 위자드 레드슬라임에 포커싱을 맞춤.
	protected void FocusRedSlime()
	{
		FocusObject("ComTeam_prefab_wizard_redslime(Clone)");
	}
	
	// 흑마법사 옐로슬라임에 포커싱을 맞춤.
	protected void FocusYellowSlime()
	{
		FocusObject("ComTeam_prefab_blackwizard_yellowslime(Clone)");
	}

	// 가고아에 포커싱을 맞춤.
	protected void FocusGargoyle()
	{
		FocusObject("ComTeam_prefab_knight_gargoyle(Clone)");
	}
	
	// 벽13 고블린에 포커싱을 맞춤.
	protected void FocusHeavyArmorGobline()
	{
		FocusObject("ComTeam_prefab_heavyamor_gobline(Clone)");
	}
	
	// 화염지대에 포커싱을 맞춤.
	protected void FocusFire()
	{
		FocusObject("SpecialZone_Fire");
	}

	// HP회복지대에 포커싱을 맞춤.
	protected void FocusSpecialZoneHp()
	{
		FocusObject("SpecialZone_HpRecovery");
	}

	// 워프인에 포커싱을 맞춤.
	protected void ForcusSpecialZoneWarpIn()
	{
		FocusObject("SpecialZone_WarpZoneIn");
	}

	// 능력향상 포커스..
	protected void ForcusSpecialZonePowerUp()
	{
		FocusObject("SpecialZone_PowerUp");
	}

	// 방어도감소 포커스
	protected void ForcusSpecialDefenseDown()
	{
		FocusObject("SpecialZone_DefenseDown");
	}

	// 유닛 배치를 건너뜀.
	protected void SkipArrangeUnit()
	{
		BattleController.instance.PlayGame();
	}

	// 공격했는지 체크..
	protected void CheckAttack()
	{
		// The pass flag is overwritten on every call, so a later call without damage clears an
		// earlier pass.
		if( BattleController.instance.GetTurnTeam().teamController.countDamage > 0 )
		{
			// 공격했다..
 			isChapterPass = true;
		}
		else
		{
			// 공격하지 않았음..
			isChapterPass = false;
		}
	}
	
	// 콤보 액션했는거 체크..
	protected void CheckCombo()
	{
		// Passes only when the turn team's combo count is above zero.
		if( BattleController.instance.GetTurnTeam().teamController.GetCountCombo() > 0)
		{
			// 콤보를 했다..
			isChapterPass = true;
		}
		else
		{
			// 콤보를 하지 않았음..
			isChapterPass = false;
		}
	}

	// 오브젝트를 찾아서 포커싱 맞춤..
	protected void FocusObject(string objectName)
	{
		// GameObject.Find sees only active objects, so an inactive or missing name is silently
		// skipped and the camera is left as it was.
		GameObject obj = GameObject.Find(objectName);
		if( obj != null )
		{
			BattleController.instance.battleCamera.ChaseTransform(obj.transform, true);
		}
	}
	
	// 첫번째 나레이션 끝..
	protected void EndFirstDramatic()
	{
		BattleController.instance.EndFirstDramatic();
	}

	// 두번째 나레이션 끝..
	public void EndSecondDramatic()
	{
		BattleController.instance.EndSecondDramatic();
	}

	protected void IntroCharacterAction01()
	{
		IntroActionManager.inst.IntroCharacterAction01();
	}
	public void IntroBeelzebubWarpIn()
	{
		IntroActionManager.inst.IntroBeelzebubWarpIn();
	}
	public void IntroAstarothAction()
	{
		IntroActionManager.inst.IntroAstarothAction();
	}

	private void IntroBattleStart()
	{
		// Controls are unlocked only if the help prefab loads; if the load fails, the earlier lock
		// stays in place.
		GameObject prefab = Resources.Load("Prefabs/UI/Tutorial/TutorialControlHelp") as GameObject;
		if( prefab != null )
		{
			CommonTools.AddChild(UICamera.mainCamera.gameObject, prefab, true);
			
			UserControllUnlock();
			// After the general unlock, user control of the battle camera is locked again while
			// the screen lock stays released.
			BattleController.instance.battleCamera.userControlLock = true;
			tapLock.ScreenLock(false);
		}
	}
	
	public void IntroCallDragon()
	{
		// The coroutine runs on this component, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine(IntroActionManager.inst.IntroCallDragonAction());
	}

	public void IntroHideCharacterDialogue()
	{
		IntroActionManager.inst.IntroHideCharacterDialogue();
	}

	public void AttachFingerGuideToFirstCharacter()
	{
		// The instance is renamed "FingerGuide" so that DetachFingerGuideFromFirstCharacter can
		// find it by name.
		GameObject fingerGuide = Resources.Load("Prefabs/Etc/FingerGuide") as GameObject;
		
		if (fingerGuide != null)
		{
			Character character = BattleController.instance.userTeam.GetFirstCharacter();
			GameObject obj = CommonTools.AddChild(character.gameObject, fingerGuide, true);
			obj.name = "FingerGuide";

		}
	}
	
	public void DetachFingerGuideFromFirstCharacter()
	{
		Character character = BattleController.instance.userTeam.GetFirstCharacter();
		
		// FindChild searches by name under the first character, so a guide is found only while
		// that character is still the first one.
		Transform tr = character.transform.FindChild("FingerGuide");
		if (tr != null)
		{
			GameObject obj = tr.gameObject;
			GameObject.Destroy(obj);
		}
	}

	public void UserTurnStartSprite()
	{
		BattleController.instance.ShowTurnStartSprite(TeamSide.UserTeam);
		// The skip button is turned off once the user's turn banner appears.
		EnableSkipButton(false);
	}
	
	public void MaxLeaderSkillGauge()
	{
		BattleController.instance.userTeam.AddLeaderSkillGague(100, true);
	}

	public void DisableSkipButton()
	{
		EnableSkipButton(false);
	}

	public void StartIntro()
	{
		// Locks input with the letter box shown and turns off skipping for the intro.
		UserControllLock();
		DisableSkipButton();
	}

	public void FurfurWarpIn()
	{
		StartCoroutine(CreateFurfur());
	}

	private IEnumerator CreateFurfur()
	{
		// The model is instantiated, given a Character on the user team, hidden with its HUD off,
		// and the camera chases it before it appears.
		GameObject model = AssetBundleManager.instance.LoadCharacterAsset("prefab_healer_furfur");
		GameObject obj = UnityEngine.Object.Instantiate(model) as GameObject;

		Character charObj = obj.AddComponent<Character>();
		charObj.gameObject.name = "furfur_caster";
		charObj.characterId = 4252;
		charObj.SetTeamSide(BattleController.instance.userTeam);
		charObj.transform.FindChild("ActorHud").gameObject.SetActive(false);
		charObj.gameObject.SetActive(false);

		if (charObj != null)
		{
			// cantchangeChase is set false right before the chase call.
			BattleController.instance.battleCamera.cantchangeChase = false;
			BattleController.instance.battleCamera.ChaseTransform(charObj.transform, true);
		}

		// WaitForSeconds runs on scaled time, so a zero time scale would stall the reveal.
		yield return new WaitForSeconds(1);
		
		charObj.gameObject.SetActive(true);
		// Fades in from alpha 0 to 1 over one second; FurfurWarpOut plays the same tween backward.
		tk2dTweenAlpha alpha = charObj.gameObject.AddComponent<tk2dTweenAlpha>();
		alpha.from = 0;
		alpha.to = 1;
		alpha.duration = 1;
		alpha.Play(true);
		EffectManager.PlayFxEffect("BuffEffect", charObj.transform, Vector3.zero, true, 5.0f);
		
		yield return null;
	}

	public void FurfurWarpOut()
	{
		// Resets the flag so that the leader skill counts as unused for this turn.
		BattleController.instance.userTeam.teamController.isLeaderSkillUsedInTurn = false;
		// Found by name, which works only after CreateFurfur has reactivated the object; otherwise
		// Find returns null and GetComponent throws.
		Character charObj = GameObject.Find("furfur_caster").GetComponent<Character>();
		charObj.GetComponent<tk2dTweenAlpha>().Play(false);
		EffectManager.PlayFxEffect("BuffEffect", charObj.transform, Vector3.zero, true, 5.0f);
		GameObject.Destroy(charObj, 3.0f);

	}
}
