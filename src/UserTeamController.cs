/*
 * Drives the player's side of a battle turn. While the wait coroutine runs, it reads mouse or
 * single-touch input each frame as a Touch_Push, Touch_Pushed, Touch_Release cycle, and
 * GetAimDirection turns the drag into an aim vector and launch strength. Each held frame previews
 * the shot with a straight guide that can bounce once, an archer fan of up to eight lines, or a
 * black wizard beam. These previews share the guide objects built once in Awake, a scrolling
 * texture clock, and a list of actors whose collision marks must be cleared before the next
 * frame's marks. A release past the cancel threshold launches the selected character through
 * MoveStartCharacter and ends the loop; AI takeover hands the loop to the base class.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 유저가 조종하는 컨트롤러 입니다.
public class UserTeamController : AITeamController
{

	// 자동조종일때 캐릭터를 순회하기 위한 카운터
	private int autoSelectIndex;

	//가이드 라인
	private GameObject guideLine = null;       // 방향 가이드 라인
	private GameObject guideLineRemain = null; // (반사) 나머지 가이드 라인
	private GameObject guideArrow = null;      // 가이드 화살표
	private GameObject guideArrowHalo = null;  // 가이드 화살표 할로 이펙트
	private UserControlGuide guide = new UserControlGuide();
	/// <summary>
	/// Eight pooled slots per archer line kind. ShowArcherGuideLine turns on the first fire_count
	/// of them and UpdateArcherGuideLine indexes them by shot number, so a go action's fire_count
	/// has to stay within 8.
	/// </summary>
	private GameObject[] archerGuideLine = new GameObject[8];
	private GameObject[] archerGuideArrow = new GameObject[8];
	GameObject[] archerGuideLinePierce = new GameObject[8];
	private GameObject archerGuideLineSet = null;

	private GameObject blackWizardGuideLine = null;
	private GameObject blackWizardGuideArrow = null;
	private tk2dSlicedSprite blackWizardGuideLineSprite = null;

	//가이드 라인용
	private Vector2 guideLineTexOffset = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Shared clock for the straight guide and the archer pierce lines; each draw adds
	/// Time.deltaTime. The texture offset is this value over 1 in DrawGuideLine and over 4 for
	/// pierce lines, so after 2 seconds the offsets are 2 and 0.5, which makes the dash pattern
	/// appear to flow.
	/// </summary>
	private float guideLineAccumTime = 0f;

	//AI 제어중인지 판단
	public bool isAiEnabled = false;

	//유저 컨트롤 상태 정의
	private UserTouch userTouch = UserTouch.Touch_None;

	//충돌 효과 설정
	private List<Actor> collisionMarkEnabledActors = new List<Actor>();

	//오버 드래그 영역 체크
	private bool[] overload = new bool[4];
	/// <summary>
	/// Never changed in this class; while true, pressing zooms the camera in and cancelling
	/// restores the saved zoom.
	/// </summary>
	private bool autozoom = true;
	/// <summary>
	/// Screen position where the current touch began. It is set only on Touch_Push, and in touch
	/// control mode both GetAimDirection and the touch tracer measure the drag from it.
	/// </summary>
	private Vector3 firstTouchpos;
	/// <summary>
	/// Aim vector from the last non-cancelled held frame; an "ANGLE" sound plays whenever the new
	/// aim differs from it.
	/// </summary>
	private Vector3 preDirVector = Vector3.zero;

    /// <summary>
    /// Found once in Awake by a fixed path under the first UIRoot; used to highlight the dock icon
    /// of a character picked by serial.
    /// </summary>
    Dock dock;

	private GameObject touchSprObject;
	private UISprite touchTracer;

    // 조준선 반사 처리
    public Vector3 reflectDir { get; private set; }
    /// <summary>
    /// Written by DrawGuideLine when the preview bounces: the obstacle hit, the body's centre at
    /// contact, and the unit reflected direction. They keep their last values after that, so
    /// isRefelct tells whether they belong to the current aim.
    /// </summary>
    public Vector3 reflectCenterPos { get; private set; }
    public GameObject reflectObject { get; private set; }
    public bool isRefelct { get; protected set; }

	/// <summary>
	/// Clears only the bounce flag; the stored bounce point, direction and object are left as they
	/// were.
	/// </summary>
	public void InitReflect()
	{
		isRefelct = false;
	}

	/// <summary>
	/// Builds every guide object once and leaves them hidden, so the preview methods only toggle,
	/// move and scale them. It also caches the dock and the optional touch indicator from the first
	/// UIRoot.
	/// </summary>
	void Awake()
	{
		isRefelct = false;

		//조준선 생성
		archerGuideLineSet = new GameObject();
		archerGuideLineSet.name = "ArcherGuideLineSet";
		UnityEngine.Object lineObj = Resources.Load("Prefabs/Etc/GuideLinePrefab");
		UnityEngine.Object arrowObj = Resources.Load("Prefabs/Etc/GuideArrow");
		guideLine = (GameObject)GameObject.Instantiate(lineObj, Vector3.zero, Quaternion.identity);
		guideLineRemain = (GameObject)GameObject.Instantiate(lineObj, Vector3.zero, Quaternion.identity);
		guideArrow = (GameObject)GameObject.Instantiate(arrowObj, Vector3.zero, Quaternion.identity);
        guideArrowHalo = guideArrow.transform.Find("OffSet/ArrowTopHalo").gameObject;
		guideLine.SetActive(false);
		guideLineRemain.SetActive(false);
		guideArrow.SetActive(false);

		UnityEngine.Object archerGuideLineObj = Resources.Load("Prefabs/Etc/ArcherGuideLinePrefab");
		UnityEngine.Object archerGuideArrowObj = Resources.Load("Prefabs/Etc/ArcherGuideArrow");
		UnityEngine.Object archerGuidePierceLine = Resources.Load("Prefabs/Etc/ArcherGuideLinePiercePrefab");
		// Each slot gets a plain line, an arrow and a pierce line, all parented to
		// archerGuideLineSet, so rotating the set turns the whole fan at once.
		for( int i = 0; i < 8; ++i )
		{
			archerGuideLine[i] = (GameObject)GameObject.Instantiate(archerGuideLineObj, Vector3.zero, Quaternion.identity);
			archerGuideArrow[i] = (GameObject)GameObject.Instantiate(archerGuideArrowObj, Vector3.zero, Quaternion.identity);
			archerGuideLinePierce[i] = (GameObject)GameObject.Instantiate(archerGuidePierceLine, Vector3.zero, Quaternion.identity);
			archerGuideLine[i].transform.parent = archerGuideLineSet.transform;
			archerGuideArrow[i].transform.parent = archerGuideLineSet.transform;
			archerGuideLinePierce[i].transform.parent = archerGuideLineSet.transform;
		}
		// A freshly created GameObject is active, so this call gets past its activeSelf check and
		// actually hides the fan.
		HideArcherGuideLine();

		UnityEngine.Object blackWizardGuideLineObj = Resources.Load("Prefabs/Etc/BlackWizardGuideLine");
		UnityEngine.Object blackWizardGuideArrowObj = Resources.Load("Prefabs/Etc/BlackWizardGuideArrow");
		blackWizardGuideLine = (GameObject)GameObject.Instantiate(blackWizardGuideLineObj, Vector3.zero, Quaternion.identity);
		blackWizardGuideArrow = (GameObject)GameObject.Instantiate(blackWizardGuideArrowObj, Vector3.zero, Quaternion.identity);
		blackWizardGuideLineSprite = blackWizardGuideLine.GetComponentInChildren<tk2dSlicedSprite>();
		HideBlackWizardGuideLine();

		dock = UIRoot.list[0].transform.FindChild("UI Camera/PlayUI/AnchorBottomCenter/BottomCenterPanel/Dock").GetComponent<Dock>();
		touchSprObject = UIRoot.list[0].transform.FindChild("UI Camera/PlayUI/TouchPos").gameObject;
		// The touch indicator may be missing; every later use checks touchSprObject for null
		// first.
		if (touchSprObject)
		{
			touchTracer = touchSprObject.transform.Find("Tracer").GetComponent<UISprite>();
			touchSprObject.SetActive(false);
		}
    }

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Runs while the team waits for the player. It first may auto-select a waiting character, then
	/// loops once per frame on input until a release launches a character (break) or AI takes over.
	/// The team's control-wait skill effect is switched off after the loop only on the launch path;
	/// the AI path ends the coroutine before that.
	/// </summary>
	protected override IEnumerator CharacterControlWaitState()
	{
		userTouch = UserTouch.Touch_None;

		isRefelct = false;
		Character prevActingCharacter = null;
		// prevActingCharacterInstanceId is used as the dictionary key. A missing key leaves
		// prevActingCharacter null and falls through to the other branches.
		team.characters.TryGetValue(prevActingCharacterInstanceId, out prevActingCharacter);
		if(!BattleController.instance.isEndGame)
		{
			Character autoSelectingCharacter = null;

			if(prevActingCharacter)
			{
				//전에 선택했던 캐릭터 주변의 대기중인 캐릭터를 선택한다.
				float nearDist = 10000f;
				// Picks the waiting character closest to the one that acted last, measured between
				// localPositions; anything 10000 units or farther is never picked. Example: with
				// waiting allies 300 and 120 units away, the one at 120 is chosen.
				foreach(KeyValuePair<long, Character> character in team.characters)
				{
					if(character.Value != prevActingCharacter && character.Value.controlState == Actor.ControlState.Wait)
					{
						float dist = (character.Value.transform.localPosition - prevActingCharacter.transform.localPosition).magnitude;
						if(dist < nearDist)
						{
							autoSelectingCharacter = character.Value;
							nearDist = dist;
						}
					}
				}
			}
			else if(prevActingCharacterInstanceId != -1)
			{
				//처음에 대기중인 캐릭터를 선택한다.
				foreach(KeyValuePair<long, Character> character in team.characters)
				{
					// Reached when an earlier actor was recorded but is not in team.characters;
					// takes the first waiting character in dictionary enumeration order.
					if(character.Value.controlState == Actor.ControlState.Wait)
					{
						autoSelectingCharacter = character.Value;
						break;
					}
				}
			}
			else if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
			{
				// 컨트롤상태의 모든 캐릭터 선택
				foreach(KeyValuePair<long, Character> character in team.characters)
				{
					// With no actor recorded (-1), only Type1 control auto-selects, again taking
					// the first waiting character; other control types start with nothing
					// selected.
					if(character.Value.controlState == Actor.ControlState.Wait)
					{
						autoSelectingCharacter = character.Value;
						break;
					}
				}
			}

			// 자동 선택
			if(autoSelectingCharacter)
			{
				battleCamera.ChaseTransform(autoSelectingCharacter.transform, true);
				BattleController.instance.battleEffect.PlayEffectAutoSelecting(autoSelectingCharacter.transform);
				UserTeamController tc = (UserTeamController)BattleController.instance.userTeam.teamController;
				// Goes through SelectingState with updateToggle false, so its turn point check
				// still applies and may leave nothing selected.
				tc.SelectingState(autoSelectingCharacter.characterSrl, false);
			}
		}

		//컨트롤 상태 표시
		battleCamera.userControlLock = false;
		// Sends the unlocked state so the character selecter shows while the player picks; the
		// yield below delays NotifyUserControlWait by one frame.
		BattleController.instance.ShowCharacterSelecter(battleCamera.userControlLock);
		yield return null;

		BattleController.instance.SendMessage("NotifyUserControlWait");
		while(true)
		{
			// Refreshes userTouch before anything reads it, so every branch below acts on this
			// frame's input.
			UpdateUserTouch();
			if(isAiEnabled)
			{
				// Once AI is enabled mid-wait, the base wait state runs to completion and this
				// coroutine ends.
				yield return StartCoroutine(base.CharacterControlWaitState());
				yield break;
			}
			if( selectedCharacter != null && !BattleController.instance.userControllLock)
			{
				// Only on Android and iOS players: exactly two touches abort aiming. Type1 drops
				// the selection; other types keep the character but cancel the preview and restore
				// the saved zoom.
				if(UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
				{
					if(Input.touchCount == 2)
					{
						if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
						{
							if(guideLine != null)
								guideLine.SetActive(false);
							if(guideLineRemain != null)
								guideLineRemain.SetActive(false);
							if(guideArrow != null)
								guideArrow.SetActive(false);
							HideArcherGuideLine();
							HideBlackWizardGuideLine();

							selectedCharacter.PlayAnimation("idle");
							UnselectCharacter();
							battleCamera.userControlLock = false;
							team.ShowControlWaitSkillEffect(false);
							BattleController.instance.ShowCharacterSelecter(battleCamera.userControlLock);
							BattleController.instance.battleEffect.actionCharacterCircle.Detach();
							// Goes straight to the next pass without running this pass's Push,
							// Release or Pushed handling, so nothing redraws the guides just
							// hidden.
							continue;
						}
						else
						{
							userTouch = UserTouch.Touch_None;
							selectedCharacter.PlayAnimation("idle");
							battleCamera.userControlLock = false;
							team.ShowControlWaitSkillEffect(false);
							if(autozoom)
								battleCamera.PlaySavedCameraSizeZoom(0.3f);
							CancelCharacterControl();
						}
					}
				}

				// Happens on the one frame a press starts. It locks the camera, shows the wait
				// skill effect and zooms in, and the archer fan or black wizard beam is switched
				// on here.
				if (userTouch == UserTouch.Touch_Push)
				{
					battleCamera.userControlLock = true;
					team.ShowControlWaitSkillEffect(true);
					BattleController.instance.ShowCharacterSelecter(battleCamera.userControlLock);
					if (autozoom)
						battleCamera.PlayCameraZoom(1, 0.3f);

					switch(selectedCharacter.classType)
					{
					case CharacterClass.Archer:
						ShowArcherGuideLine();
						break;
					case CharacterClass.BlackWizard:
						ShowBlackWizardGuideLine();
						break;
				    }
				}
				else if (userTouch == UserTouch.Touch_Release)
				{
					// Release decides the turn. The aim is read one last time, every guide is
					// hidden and the edge-scroll flags are reset for the next aim; a Cancel result
					// restores the idle state, and any other result launches.
					Character.CharacterGoState guide_state = Character.CharacterGoState.Cancel;
					Vector3 dirVector = GetAimDirection(selectedCharacter.classType, out guide_state);
					overload[0] = overload[1] = overload[2] = overload[3] = false;


					if (guideLine != null)
						guideLine.SetActive(false);
					if (guideLineRemain != null)
						guideLineRemain.SetActive(false);
					if (guideArrow != null)
						guideArrow.SetActive(false);
					HideArcherGuideLine();
					HideBlackWizardGuideLine();

					// Strength is the aim length clipped to maxThrowerPower; it feeds both the
					// cancel-free launch and, in the held branch, the preview.
					float throwerPower = Mathf.Min(dirVector.magnitude, maxThrowerPower);
					if (guide_state == Character.CharacterGoState.Cancel)
					{
						// On cancel Type1 also unselects, so the player must pick again, while
						// touch control keeps the character selected.
						selectedCharacter.PlayAnimation("idle");
						if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
							UnselectCharacter();
						battleCamera.userControlLock = false;
						team.ShowControlWaitSkillEffect(false);
						BattleController.instance.ShowCharacterSelecter(battleCamera.userControlLock);
						if (autozoom)
							battleCamera.PlaySavedCameraSizeZoom(0.3f);
						BattleController.instance.battleEffect.actionCharacterCircle.Detach();
					}
					else
					{
						MoveStartCharacter(dirVector, throwerPower, guide_state);
						BattleController.instance.ShowCharacterSelecter(false);
						// Leaves the while loop, so the sound stop below runs only on the cancel
						// path.
						break;
					}

                    SoundManager.Inst.audio.Stop();
				}
				else if( userTouch == UserTouch.Touch_Pushed)
				{
					// Each held frame recomputes the aim from the current pointer, so the preview
					// and the edge scroll follow the drag.
					Character.CharacterGoState guide_state = Character.CharacterGoState.Cancel;
					Vector3 dirVector = GetAimDirection(selectedCharacter.classType, out guide_state);
					float throwerPower = Mathf.Min(dirVector.magnitude, maxThrowerPower);
					//시전을 취소했을 땐 가이드 라인을 그리지 않음
					if(guide_state == Character.CharacterGoState.Cancel)
					{
						BattleController.instance.battleEffect.actionCharacterCircle.ShowMaxRange(false);
						if(guideLine != null)
							guideLine.SetActive(false);
						if(guideLineRemain != null)
							guideLineRemain.SetActive(false);
						if(guideArrow != null)
							guideArrow.SetActive(false);
						HideArcherGuideLine();
						HideBlackWizardGuideLine();
					}
					else
					{
						switch(selectedCharacter.classType)
						{
						case CharacterClass.Archer:
							// An archer attack (Go) shows the fan and passes 0 to DrawGuideLine,
							// which hides the straight guide. ArcherMove hides the fan and shows
							// the straight movement guide instead.
							if(guide_state == Character.CharacterGoState.Go)
							{
								ShowArcherGuideLine();
								UpdateArcherGuideLine(dirVector);
								DrawGuideLine(0f, dirVector);
							}
							else
							{
								HideArcherGuideLine();
								DrawGuideLine(throwerPower, dirVector);
							}
							break;
						case CharacterClass.BlackWizard:
							DrawGuideLine(throwerPower, dirVector);
							ShowBlackWizardGuideLine();
							UpdateBlackWizardGuideLine(dirVector);
							break;
						default:
							DrawGuideLine(throwerPower, dirVector);
							break;
						}

						//캐릭터 범위 효과 표시
						BattleController.instance.battleEffect.actionCharacterCircle.ShowMaxRange(true);
						// 캐릭터 타겟팅 위치 설정
						selectedCharacter.SetCharacterHDirection((int)dirVector.x);
						// The x component is truncated to int before it is passed on: 150.7
						// becomes 150 and -0.4 becomes 0.
						BattleController.instance.battleEffect.actionCharacterCircle.Attach(selectedCharacter);
						// The range circle scale is strength over 100, so a strength of 320 gives
						// 3.2.
						BattleController.instance.battleEffect.actionCharacterCircle.UpdateTransform(throwerPower / 100f, dirVector);
						
						// This check runs on held frames that are not cancelled.
						if (preDirVector != dirVector) {
							SoundManager.Inst.Play("ANGLE");
						}
						//preDirVector 갱신
						preDirVector = dirVector;
					}

					// Edge scrolling: while the pointer is in the outer tenth of the viewport, the
					// camera is pushed along the aim, edge by edge, until that edge's overload
					// flag is set.
					Vector3 viewpos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
					if(viewpos.x < 0.1f || viewpos.x > 0.9f || viewpos.y < 0.1f || viewpos.y > 0.9f)
					{
						Vector3 retv = new Vector3(0f, 0f, 0f);
						// overload index per edge: 0 left, 2 right, 3 bottom, 1 top. An edge
						// contributes only while the aim points away from it (positive dot). It
						// stops for the rest of the drag once the world distance from the
						// character to that edge reaches maxThrowerPower.
						if(viewpos.x < 0.1f && overload[0] == false)
						{
							float dot = Vector2.Dot(dirVector.normalized, new Vector3(1f, 0f, 0f));
							if(dot > 0)
								retv += new Vector3(1f, 0f, 0f);

							// The distance check uses the point on the 10% boundary at the
							// pointer's height, converted to world space with z dropped.
							Vector3 pos = new Vector3(Camera.main.pixelWidth * 0.1f, Input.mousePosition.y, 0f);
							Vector3 distanceVector = selectedCharacter.centerPos - Camera.main.ScreenToWorldPoint(pos);
							distanceVector.z = 0f;

							if(distanceVector.magnitude >= maxThrowerPower)
							{
								overload[0] = true;
							}
						}
						// Right edge: an aim pointing left enables scrolling. Both horizontal
						// edges add +1 to retv.x, because the sign comes from the aim itself
						// below.
						if(viewpos.x > 0.9f && overload[2] == false)
						{
							float dot = Vector2.Dot(dirVector.normalized, new Vector3(-1f, 0f, 0f));
							if(dot > 0)
								retv += new Vector3(1f, 0f, 0f);

							Vector3 pos = new Vector3(Camera.main.pixelWidth * 0.9f, Input.mousePosition.y, 0f);
							Vector3 distanceVector = selectedCharacter.centerPos - Camera.main.ScreenToWorldPoint(pos);
							distanceVector.z = 0f;

							if(distanceVector.magnitude >= maxThrowerPower)
							{
								overload[2] = true;
							}
						}
						if(viewpos.y < 0.1f && overload[3] == false)
						{
							float dot = Vector2.Dot(dirVector.normalized, new Vector3(0f, 1f, 0f));
							if(dot > 0)
								retv += new Vector3(0f, 1f, 0f);

							Vector3 pos = new Vector3(Input.mousePosition.x, Camera.main.pixelHeight * 0.1f, 0f);
							Vector3 distanceVector = selectedCharacter.centerPos - Camera.main.ScreenToWorldPoint(pos);
							distanceVector.z = 0f;

							if(distanceVector.magnitude >= maxThrowerPower)
							{
								overload[3] = true;
							}
						}
						if(viewpos.y > 0.9f && overload[1] == false)
						{
							float dot = Vector2.Dot(dirVector.normalized, new Vector3(0f, -1f, 0f));
							if(dot > 0)
								retv += new Vector3(0f, 1f, 0f);

							Vector3 pos = new Vector3(Input.mousePosition.x, Camera.main.pixelHeight * 0.9f, 0f);
							Vector3 distanceVector = selectedCharacter.centerPos - Camera.main.ScreenToWorldPoint(pos);
							distanceVector.z = 0f;

							if(distanceVector.magnitude >= maxThrowerPower)
							{
								overload[1] = true;
							}
						}

						Vector3 dirn = dirVector.normalized;
						// retv works as a per-axis mask on the normalised aim. Example: pointer at
						// the left edge with aim (0.8, 0.6) gives retv (1, 0) and finalVector
						// (0.8, 0), so ForceScroll receives (-0.8, 0) and 30.
						Vector3 finalVector = new Vector3(dirn.x * retv.x, dirVector.normalized.y * retv.y, 0f);
						Vector2 moveto = new Vector2(finalVector.x, finalVector.y);
						BattleController.instance.battleCamera.ForceScroll(-moveto , 30);
					}
				}
			}
			yield return null;
		}
		// Reached only after the launch break.
		team.ShowControlWaitSkillEffect(false);
	}

	/// <summary>
	/// Does nothing while the fan is already shown, so it is positioned once per aim, at the
	/// character's centerPos at that moment.
	/// </summary>
	private void ShowArcherGuideLine()
	{
		if(archerGuideLineSet.activeSelf)
			return;

		bool isPierced = BattleHelper.CanPiercingArrow(selectedCharacter);
		var goAction = selectedCharacter.GetGoAction();
		float range = selectedCharacter.GetGoAction().range;
		archerGuideLineSet.SetActive(true);
		archerGuideLineSet.transform.position = selectedCharacter.centerPos;
		for( int i = 0; i < 8; ++i )
		{
			if( i < goAction.fire_count )
			{
				archerGuideArrow[i].SetActive(true);
				// Pierce capability picks which line kind each active shot uses. Lines start at
				// the full go action range until UpdateArcherGuideLine shortens them.
				archerGuideLine[i].SetActive(!isPierced);
				archerGuideLinePierce[i].SetActive(isPierced);
				archerGuideLine[i].transform.localScale = new Vector2(180f, range);
			}
			else
			{
				archerGuideArrow[i].SetActive(false);
				archerGuideLine[i].SetActive(false);
				archerGuideLinePierce[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Redraws each active archer shot. The fan is turned to the aim and each shot gets a spread
	/// rotation. A missile_radius sphere cast along it finds the nearest enemy actor or
	/// user-destroyable map object within range, and the line is cut there. Marks from the previous
	/// frame are cleared first.
	/// </summary>
	private void UpdateArcherGuideLine(Vector3 dirVectorNotNormailzed)
	{
        bool isPierced = BattleHelper.CanPiercingArrow(selectedCharacter);

		archerGuideLineSet.transform.up = dirVectorNotNormailzed.normalized;
		var goAction = selectedCharacter.GetGoAction();
		float angle;
		Quaternion rot;
		float rayMaxDist;
		// Casts only consider the Default and 3DObject layers.
		int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("3DObject");
		DisableCollisionMark();

		// The spread angle depends on the aim length, so it follows drag strength.
		angle = BattleHelper.GetArrowAngle(dirVectorNotNormailzed.magnitude);

		for( int i=0; i < goAction.fire_count; ++i)
		{
			if(archerGuideArrow[i].activeSelf == false)
				continue;
			rayMaxDist = goAction.range;
			// initVec is the shot's direction in the fan's local space, used to place its
			// children; dirVec applies the same rotation to the fan's world up and is used for the
			// world-space cast.
			rot = BattleHelper.GetRangeAttackAngle(i, goAction.fire_count, angle);
			Vector3 initVec = rot * Vector3.up;
			Vector3 dirVec = rot * archerGuideLineSet.transform.up;
			RaycastHit[] hits = Physics.SphereCastAll(selectedCharacter.centerPos, goAction.missile_radius, dirVec.normalized, goAction.range, layerMask);
			Actor closestActor = null;
			float compareDist;

			// 캐스팅을 시도하여 충돌시 발생
			for(int j = 0; j < hits.Length; j++)
			{
				compareDist = (selectedCharacter.centerPos - hits[j].point).magnitude;
				GameObject collisionTarget = hits[j].transform.gameObject;

				// 검출물의 레이어 이름이 Enemy인 경우 Actor 스크립트 참조
				Actor targetActor = collisionTarget.GetComponent<Actor>();
				MapObject mapObject = collisionTarget.GetComponent<MapObject>();
				// With piercing, map objects never stop the line; only enemy actors can shorten
				// it.
				if(isPierced && mapObject != null) continue; // 궁병 패시브 : 관통
				// A destroyable map object can be the nearest hit. Then closestActor is null and
				// no mark appears, but the line still ends there.
				if((targetActor != null && targetActor.side == TeamSide.ComTeam) || (mapObject != null && mapObject.destroyByUserTeam))
				{
					compareDist = (selectedCharacter.centerPos - hits[j].point).magnitude;
					if(rayMaxDist > compareDist)
					{
						closestActor = targetActor;
						rayMaxDist = compareDist;
					}
				}
			}
			if(closestActor != null)
			{
				// The mark follows the hit distance: at least 2000 gives Critical, above 700 gives
				// Normal, and 700 or less gives none.
				if(rayMaxDist >= 2000)
					EnableCollisionMark(closestActor, ActorHud.CollisionMarkType.Critical);
				else if(rayMaxDist > 700)
					EnableCollisionMark(closestActor, ActorHud.CollisionMarkType.Normal);
			}
			if(!isPierced)
			{
				archerGuideLine[i].transform.localScale = new Vector2(180f, rayMaxDist);
				// The line is scaled to the stop distance and placed at its midpoint along
				// initVec. Texture tiling is distance over 360, so a 720-unit line repeats twice.
				archerGuideLine[i].transform.localPosition = initVec * rayMaxDist / 2;
				archerGuideLine[i].transform.localRotation = rot;
				archerGuideLine[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1, rayMaxDist / 360));
			}
			else
			{
				// The clock advances once per pierced shot each frame; with three shots it gains 3
				// × deltaTime.
				guideLineAccumTime = guideLineAccumTime + Time.deltaTime;
				guideLineTexOffset.y = guideLineAccumTime / 4f;

				archerGuideLinePierce[i].transform.localScale = new Vector2(180f, rayMaxDist);
				archerGuideLinePierce[i].transform.localPosition = initVec * rayMaxDist / 2;
				archerGuideLinePierce[i].transform.localRotation = rot;
				archerGuideLinePierce[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1, rayMaxDist / 360));
				archerGuideLinePierce[i].renderer.material.SetTextureOffset("_MainTex", guideLineTexOffset);
			}
			archerGuideArrow[i].transform.localPosition = initVec * rayMaxDist;
			// The arrow sits at the stop point, and its world rotation is reset so it stays
			// unrotated whatever the fan's direction.
			archerGuideArrow[i].transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Returns early when already hidden; otherwise it also clears collision marks, which the other
	/// previews share.
	/// </summary>
	private void HideArcherGuideLine()
	{
		if(!archerGuideLineSet.activeSelf)
			return;

		archerGuideLineSet.SetActive(false);
		DisableCollisionMark();
	}

	/// <summary>
	/// Like the archer fan, the beam is positioned only when it is first shown during an aim.
	/// </summary>
	private void ShowBlackWizardGuideLine()
	{
		if(blackWizardGuideLine.activeSelf)
			return;

		blackWizardGuideLine.SetActive(true);
		blackWizardGuideArrow.SetActive(true);
		blackWizardGuideLine.transform.localPosition = selectedCharacter.centerPos;
	}

	/// <summary>
	/// Previews the black wizard beam. Every qualifying hit along a missile_radius sphere cast over
	/// the full range is sorted by distance, and the nearest max_enemy_pass + 1 get a Normal mark.
	/// The beam itself always spans the full range.
	/// </summary>
	private void UpdateBlackWizardGuideLine(Vector3 dirVectorNotNormailzed)
	{
		var goAction = selectedCharacter.GetGoAction();

		int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("3DObject");
		DisableCollisionMark();

		float lineLength = goAction.range;

		// 캐스팅을 시도하여 충돌시 발생
		RaycastHit[] hits = Physics.SphereCastAll(selectedCharacter.centerPos, goAction.missile_radius, dirVectorNotNormailzed.normalized, goAction.range, layerMask);
		SortedList<float, Actor> hitActors = new SortedList<float, Actor>();
		float compareDist = 0f;
		for(int j = 0; j < hits.Length; j++)
		{
			var collisionTarget = hits[j].transform.gameObject;

			// 검출물의 레이어 이름이 Enemy인 경우 Actor 스크립트 참조
			Actor targetActor = collisionTarget.GetComponent<Actor>();
			MapObject mapObject = collisionTarget.GetComponent<MapObject>();
			if((targetActor != null && targetActor.side == TeamSide.ComTeam) || (mapObject != null && mapObject.destroyByUserTeam))
			{
				// Adds j × 1e-8 so two hits at the same distance still get different keys; the
				// ContainsKey check skips any key that still collides.
				compareDist = (selectedCharacter.centerPos - hits[j].point).magnitude + 0.00000001f * j;	// key 중복을 피하기 위함
				if(!hitActors.ContainsKey(compareDist))
				{
					hitActors.Add(compareDist, targetActor);
				}
			}
		}

		// Example: max_enemy_pass 2 with five hits marks the three nearest; with two hits, both
		// are marked.
		int enemyPass = Mathf.Min(goAction.max_enemy_pass + 1, hitActors.Count);
		for(int i = 0; i < enemyPass; i++)
		{
			EnableCollisionMark(hitActors.Values[i], ActorHud.CollisionMarkType.Normal);
		}

		Vector3 initVec = selectedCharacter.centerPos;
		// The sliced sprite's height is half of (range minus the sprite's own local y offset).
		blackWizardGuideLineSprite.dimensions = new Vector2(140, (lineLength - blackWizardGuideLineSprite.transform.localPosition.y) / 2);
		blackWizardGuideLine.transform.up = dirVectorNotNormailzed.normalized;
		blackWizardGuideArrow.transform.up = dirVectorNotNormailzed.normalized;
		// The arrow goes to the beam's far end, range units from the character's centre along the
		// aim.
		blackWizardGuideArrow.transform.localPosition = initVec + dirVectorNotNormailzed.normalized * lineLength;
	}

	private void HideBlackWizardGuideLine()
	{
		if(!blackWizardGuideLine.activeSelf)
			return;

		blackWizardGuideLine.SetActive(false);
		blackWizardGuideArrow.SetActive(false);
		DisableCollisionMark();
	}

	//가이드 라인을 그려준다 캐릭터의 가용 최대 이동 거리와 3각형 예상 거리.
	private void DrawGuideLine(float throwerPower, Vector2 dirVector)
	{
		// Zero or negative strength hides the straight guide; the archer attack preview relies on
		// this by passing 0.
		if (throwerPower <= 0)
		{
			if (guideLine != null)
				guideLine.SetActive(false);
			if (guideArrow != null)
				guideArrow.SetActive(false);
			if (guideLineRemain != null)
				guideLineRemain.SetActive(false);
			return;
		}

		int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("3DObject");

		Vector2 guidedirVector = Vector2.zero;
		Vector3 guidearroePos = Vector3.zero;

		guideLine.SetActive(true);
		guideArrow.SetActive(true);
		// Predicted travel for this strength, kept at least 1 so the cast and the line never have
		// zero length.
		float expectDist = Mathf.Max(1f, selectedCharacter.ExpectedDistByMove(throwerPower));
		float remainDist = 0f;

		guideLineAccumTime += Time.deltaTime;
		guideLineTexOffset.y = guideLineAccumTime/1f;

		isRefelct = false;

		var blockGuideLine = false;
		var showArrowHalo = false;

        // The cast uses the character's own sphere collider radius, so the preview traces the
        // body's path rather than a thin ray.
        var boundRadius = selectedCharacter.GetComponent<SphereCollider>().radius;
		float nextCharDist = expectDist;

		//조준선 캐스팅

		RaycastHit hit;
		// The trailing transform arguments are the character, plus the first obstacle in the
		// bounce cast.
		if (CommonTools.SphereCastFirst(selectedCharacter.centerPos, boundRadius, dirVector.normalized, out hit, expectDist, layerMask, selectedCharacter.transform))
		{
			// 장애물 체크
			var mapObject = hit.transform.gameObject.GetComponent<MapObject>();
			if (mapObject)
			{
				// A map object blocks the bounce only if its blockcguideline flag is set; hitting
				// any character always blocks it.
				blockGuideLine = mapObject.blockcguideline;
			}

			// 캐릭터 체크
			var hitChar = hit.transform.gameObject.GetComponent<Character>();
			if (hitChar)
			{
				blockGuideLine = true;
			}

			// 다음 캐릭터까지의 거리
			var targetPoint = hit.point + hit.normal * boundRadius;
			// targetPoint backs off from the contact by one radius along the normal, which gives
			// the body's centre at contact. nextCharDist is the length of the first segment.
			var collisionVec = targetPoint - selectedCharacter.centerPos;
			nextCharDist = collisionVec.magnitude;

			// 남은 거리 계산
			remainDist = expectDist - nextCharDist;
			// The halo is on whenever something is hit; a bounce that then hits nothing turns it
			// off.
			showArrowHalo = true;

			// A bounce is drawn only when more than 10 units of travel remain. Example: with
			// expectDist 500 and first contact 300 away, 200 remain, so a 200-unit bounce segment
			// is drawn unless the second cast stops it sooner.
			if (remainDist > 10f && blockGuideLine == false)
			{
				//남은 가이드 라인이 0보다 크고 충돌체와 떨어져있는경우 반사하도록 한다.
				guideLineRemain.SetActive(true);
				//반사 벡터 구하기. (입사벡터 입사점 충돌면 법선벡터 반사벡터)
				Vector3 reflectV = Vector3.Reflect(dirVector.normalized, hit.normal);
				RaycastHit reflectHit;
				if(CommonTools.SphereCastFirst(targetPoint, boundRadius, reflectV, out reflectHit, remainDist, layerMask, hit.transform, selectedCharacter.transform))
				{
					// The second cast shortens the bounce segment to the body's centre at the
					// second contact; no further bounce is drawn.
					remainDist = (reflectHit.point + reflectHit.normal * boundRadius - targetPoint).magnitude;
				}
				else
				{
					showArrowHalo = false;
				}
				var centerReflectVector = targetPoint + reflectV * remainDist / 2;
				guideLineRemain.transform.localPosition = centerReflectVector;
				guideLineRemain.transform.localScale = new Vector2(90, remainDist);
				guideLineRemain.transform.up = reflectV;
				// Tiling is segment length over 50, truncated to an int: 230 gives 4, and anything
				// under 50 gives 0.
				guideLineRemain.renderer.material.SetTextureScale("_MainTex", new Vector2(1, (int)(remainDist / 50f)));
				guideLineRemain.renderer.material.SetTextureOffset("_MainTex", guideLineTexOffset);
				guidedirVector = reflectV;
				guidearroePos = targetPoint + reflectV * remainDist;

				// Exposes this bounce to other code through the reflect properties.
				isRefelct = true;
				this.reflectObject = hit.transform.gameObject;
				this.reflectCenterPos = targetPoint;
				this.reflectDir = reflectV;
			}
			else
			{
				//더이상 남은 가이드 라인이 없거나 충돌체와 떨어져 있지 않은 경우엔 캐릭터와 충돌체까지만 가이드라인을 보여준다.
				guideLineRemain.SetActive(false);
				guidedirVector = dirVector.normalized;
				guidearroePos = targetPoint;
			}
		}
		else
		{
			//아무것도 충돌되지 않을경우 보통 캐릭터 이동도로 가이드 라인을 끊어준다.
			guideLineRemain.SetActive(false);
			guidedirVector = dirVector.normalized;
			// Nothing was hit, so the line and arrow run the full expected distance.
			guidearroePos = selectedCharacter.centerPos + (Vector3)dirVector.normalized * expectDist;
		}

		guideArrowHalo.SetActive(showArrowHalo);

		// The first segment always follows the aim up to nextCharDist, which stays equal to
		// expectDist when nothing is hit.
		var centerVector = selectedCharacter.centerPos + (Vector3)dirVector.normalized * nextCharDist / 2;
		guideLine.transform.localPosition = centerVector;
		guideLine.transform.localScale = new Vector2(90, nextCharDist);
		guideLine.transform.up = dirVector.normalized;
		guideLine.renderer.material.SetTextureScale("_MainTex", new Vector2(1, (int)(nextCharDist / 50f)));
		guideLine.renderer.material.SetTextureOffset("_MainTex", guideLineTexOffset);

		DrawGuideArrow(guidedirVector, guidearroePos);
	}

	//가이드 라인 끝에 화살표를 만들고 지정된 방향으로 회전한다.
	private void DrawGuideArrow(Vector2 dirVector, Vector3 arrowPos)
	{
		// The arrow points along the last segment: the bounce direction when bouncing, otherwise
		// the aim.
		guideArrow.transform.localPosition = arrowPos;
		guideArrow.transform.up = dirVector;
	}

	// 충돌 가이드 표시 비활성화
	void DisableCollisionMark()
	{
		// Turns off every mark this controller turned on, then forgets them.
		for(int i = 0; i < collisionMarkEnabledActors.Count; i++)
		{
			collisionMarkEnabledActors[i].EnableCollisionMark(false, ActorHud.CollisionMarkType.Normal);
		}
		if(collisionMarkEnabledActors.Count > 0)
			collisionMarkEnabledActors.Clear();
	}

	// 충돌 가이드 표시 활성화
	void EnableCollisionMark(Actor actor, ActorHud.CollisionMarkType markType)
	{
		// Records the actor so the next DisableCollisionMark can turn its mark off; an actor hit
		// by several archer shots is added once per shot.
		collisionMarkEnabledActors.Add(actor);
		actor.EnableCollisionMark(true, markType);
	}

	/// <summary>
	/// Runs the tutorial's after-user-control check before the shared action-end logic.
	/// </summary>
	protected override IEnumerator CharacterActionEndState()
	{
		if (BattleController.instance.tutorialController != null)
		{
			BattleController.instance.tutorialController.ClearCheck(TutorialData.ClearCheckTiming.BattleAfterUserControllEnd);
		}

		yield return StartCoroutine(base.CharacterActionEndState());
	}
    // 하단 캐릭터 자동 선택
    public void AutoSelectingState()
    {
        // Cycles camera focus through the characters that are waiting and affordable with the
        // team's current turn points. Example: with three such characters and autoSelectIndex 2,
        // the next index is 0. It plays the effect and moves the camera but does not select
        // anyone.
        Character character;
        List<Character> availableCharacters = new List<Character>();

        foreach (KeyValuePair<long, Character> item in team.characters)
        {
            if (team.CurTurnPoint >= item.Value.turnPoint && item.Value.controlState == Actor.ControlState.Wait)
            {
                availableCharacters.Add(item.Value);
            }
        }

        autoSelectIndex = (autoSelectIndex + 1) % availableCharacters.Count;
        character = availableCharacters[autoSelectIndex];

        // The effect spawns at the character's x and y, with z fixed at -10.
        BattleController.instance.battleEffect.PlayEffectAutoSelecting(new Vector3(character.transform.position.x, character.transform.position.y, -10f));
        battleCamera.ChaseTransform(character.transform, true);

        if (BattleController.instance.isCharacterInfoShowMode)
            character.UpdateCharacterInfo();
    }
        
    // 특정 캐릭터 선택 처리( 인원 구조 변경시 적당히 처리)
	public void SelectingState(long characterSrl, bool updateToggle = false)
	{
		Character character = null;
		foreach(Character item in team.characters.Values)
		{
			// Matches by serial and requires enough turn points; if nothing matches, the method
			// does nothing.
			if(characterSrl == item.characterSrl && team.CurTurnPoint >= item.turnPoint)
			{
				character = item;
				break;
			}
		}

		if(null == character)
		{
			return;
		}

        BattleController.instance.battleEffect.PlayEffectAutoSelecting(new Vector3(character.transform.position.x, character.transform.position.y, -10f));
        battleCamera.ChaseTransform(character.transform, true);

		if(BattleController.instance.isCharacterInfoShowMode)
			character.UpdateCharacterInfo();

		// Only Type1 control selects the character here, and it flags cant-move when the character
		// isn't waiting. Both modes highlight the dock icon.
		if( UserDB.instance.characterControlType == CharacterContolType.Type1_Control )
		{
			SelectedCharacter(character);
			BattleController.instance.EnableCantMove(character.controlState != Actor.ControlState.Wait);
			dock.SelectDockIcon(character.characterSrl, updateToggle);
		}
		else
		{
			dock.SelectDockIcon(character.characterSrl, updateToggle);
		}
	}

	/// <summary>
	/// Launches the selected character and hands control to the action state. The actor is copied
	/// into actingCharacter and its instance ID stored before UnselectCharacter. Both are read
	/// afterwards: the turn cost below uses actingCharacter, and the next wait state's
	/// nearest-character choice uses the instance ID.
	/// </summary>
	private void MoveStartCharacter(Vector3 dirVectorNotNormalized, float throwerPower, Character.CharacterGoState goState = Character.CharacterGoState.Go)
	{
		selectedCharacter.MoveByForce(dirVectorNotNormalized, throwerPower, goState);

		actingCharacter = selectedCharacter;
		prevActingCharacterInstanceId = selectedCharacter.gameObject.GetInstanceID();
		UnselectCharacter();
		battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
		if (BattleController.instance.battleEffect.actionCharacterCircle != null)
		{
			BattleController.instance.battleEffect.actionCharacterCircle.CharacterMoveStart();
		}

		// Deducts the acting character's turn cost from the team pool.
		team.AddTurnPoint(-actingCharacter.turnPoint);
        BattleController.instance.OnUnitMoveStart();
		ChangeState(ControlState.CharacterAction);
		if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control )
		{
			BattleController.instance.battleEffect.StopEffectAutoSelecting();
		}
	}

	protected override void _OnAddComoboIcon(ComboType comboType, int addLeaderSkillGauge, Actor attacker, Actor defender)
	{
		BattleController.instance.comboIconMgr.AddIcon(comboType, addLeaderSkillGauge, attacker, defender);
	}

	protected override void _OnEndComboIcon()
	{
		BattleController.instance.comboIconMgr.ReleaseIcons();
	}

	/// <summary>
	/// Tints the straight line, the bounce line and the arrow, inactive children included; each
	/// Renderer.material access works on that renderer's own material instance.
	/// </summary>
	public void SetGuideColor(Color linecolor, Color arrowColor)
	{
        GameObject[] guidList = new GameObject[] {guideLine, guideLineRemain, guideArrow};
		Color[] colorList = new Color[] {linecolor, linecolor, arrowColor};

        for (int guide_num = 0; guide_num < guidList.Length; ++guide_num)
        {
            Renderer[] ren_list = guidList[guide_num].GetComponentsInChildren<Renderer>(true);

            foreach (Renderer ren in ren_list)
            {
                ren.material.SetColor("_TintColor", colorList[guide_num]);
            }
        }
	}

    // 터치 입력 처리
	private void UpdateUserTouch()
	{
		// While info mode, the battle menu or the control lock is active, userTouch keeps its
		// previous value.
		if(BattleController.instance.isCharacterInfoShowMode || BattleController.instance.isOpenBattleMenu || BattleController.instance.userControllLock)
		{
			return;
		}

		// Type1 uses the mouse button anywhere. Down gives Push; held after Push or Pushed gives
		// Pushed; up after those gives Release; anything else gives None. A press, two held frames
		// and a release read Push, Pushed, Pushed, Release.
		if( UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{
			if (Input.GetMouseButtonDown(0) == true)
			{
				userTouch = UserTouch.Touch_Push;
			}
			else if (Input.GetMouseButtonUp(0) == true)
			{
				userTouch = (userTouch == UserTouch.Touch_Push || userTouch == UserTouch.Touch_Pushed) ? UserTouch.Touch_Release : UserTouch.Touch_None;
			}
			else
			{
				userTouch = (userTouch == UserTouch.Touch_Push || userTouch == UserTouch.Touch_Pushed) ? UserTouch.Touch_Pushed : UserTouch.Touch_None;
			}

			if (touchSprObject != null)
				touchSprObject.SetActive(false);
		}
		else
		{
			// Touch control needs a selected character and exactly one touch; otherwise each frame
			// resets to None and cancels the preview.
			if(selectedCharacter == null || Input.touchCount != 1)
			{
				userTouch = UserTouch.Touch_None;
				CancelCharacterControl();
			}
			else
			{
                if (selectedCharacter.controlState == Actor.ControlState.Wait)
				{
					// A press starts aiming only for a waiting character and only outside the UI
					// exception rect and the dock; it records the start point and plays "ready".
					if (Input.GetMouseButtonDown(0) == true && BattleController.instance.UIExceptRectContains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)) == false && Singleton<DockManager>.instance.Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)) == false )
					{
                        userTouch = UserTouch.Touch_Push;
						firstTouchpos = UnityEngine.Input.mousePosition;
						selectedCharacter.PlayAnimation("ready");
					}					
					else if (Input.GetMouseButtonUp(0) == true)
					{
						userTouch = (userTouch == UserTouch.Touch_Push || userTouch == UserTouch.Touch_Pushed) ? UserTouch.Touch_Release : UserTouch.Touch_None;
					}
					else
					{
						userTouch = (userTouch == UserTouch.Touch_Push || userTouch == UserTouch.Touch_Pushed) ? UserTouch.Touch_Pushed : UserTouch.Touch_None;
					}
				}
			}

			// The indicator follows the touch: it is placed at the press point on Push, then
			// rotated and stretched on each held frame.
			bool isTouching = userTouch == UserTouch.Touch_Push || userTouch == UserTouch.Touch_Pushed;
            if (touchSprObject != null)
			{
				touchSprObject.SetActive(isTouching);
                if (isTouching)
				{
                    if (userTouch == UserTouch.Touch_Push)
					{
                        // 터치 초기 활성화시 화면상의 특정 위치차 특정 레이어 위를 지정.
                        UIRoot uiRoot = UIRoot.list[0];
                        Camera cam = uiRoot.GetComponentInChildren<Camera>();
                        
                        // The screen position is clamped to 0..1 viewport coordinates before it is
                        // mapped through the UI camera, so presses beyond the screen edge land on
                        // the edge.
                        Vector3 targetPos = cam.ViewportToWorldPoint(new Vector3( Mathf.Clamp01(Input.mousePosition.x / Screen.width), Mathf.Clamp01(Input.mousePosition.y / Screen.height), 0f));
                        touchSprObject.transform.position = targetPos;
					}
                    else if (userTouch == UserTouch.Touch_Pushed)
					{
                        // 터치 유지될 경우 지정한 방향을 바라보도록 회전
                        Vector3 touchVector = firstTouchpos - Input.mousePosition;

                        float dist = touchVector.magnitude;
						
						touchVector.z = 0f;
						touchVector.Normalize();
						// Rotating the drag direction by -90 degrees about z makes the sprite's up
						// perpendicular to the drag, so its local x axis lies along the drag. The
						// tracer's x scale is then the drag length in pixels.
						touchVector = Quaternion.Euler(0, 0, -90) * touchVector;
                        
                        // 단순히 회전
                        touchSprObject.transform.up = touchVector;
						
						touchTracer.transform.localScale = new Vector3(dist, touchTracer.transform.localScale.y, 1);
					}
				}
			}
		}
	}

	// 조준 취소 : 컨트롤 요청 중 캐릭터를 클릭했을 경우 입력 초기화
	private void CancelCharacterControl()
	{
		// Hides every preview object directly, whatever its state, clears marks, returns the
		// character to idle and unlocks the camera; the selection is left in place.
		if (guideLine != null)
			guideLine.SetActive(false);
		if (guideLineRemain != null)
			guideLineRemain.SetActive(false);
		if (guideArrow != null)
			guideArrow.SetActive(false);
		archerGuideLineSet.SetActive(false);
		blackWizardGuideLine.SetActive(false);
		blackWizardGuideArrow.SetActive(false);
		DisableCollisionMark();

		if (selectedCharacter)
		{
			selectedCharacter.PlayAnimation("idle");
		}
		battleCamera.userControlLock = false;
		BattleController.instance.ShowCharacterSelecter(battleCamera.userControlLock);
		BattleController.instance.battleEffect.actionCharacterCircle.Detach();
	}

	// 조준선 방향 설정( 드래그 )
	private Vector3 GetAimDirection(CharacterClass characterClass, out Character.CharacterGoState state)
	{
		Vector3 retVec;
		Vector3 distVec;

		// Thresholds scale with screen height. At 1080 pixels, drags below 180 cancel, archer
		// moves end at 216, and drags cap at 270. Type1 archers use 270 and 360 instead, and touch
		// control caps at 540.
		float maxDragDistance = (Screen.height / 4.0f);
		float drag_distance = Screen.height / 5.0f;
		float drag_min = Screen.height / 6.0f;

		if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{
			var mousePosition = Input.mousePosition;
			// Type1 measures from the pointer to the character's screen position, so the result
			// points away from the pointer, slingshot style. Touch control measures from the
			// current point back to the start point.
			distVec = Camera.main.WorldToScreenPoint(selectedCharacter.centerPos) - mousePosition;

			if (characterClass == CharacterClass.Archer)
			{
				maxDragDistance = (Screen.height / 3.0f);
				drag_distance = Screen.height / 4.0f;
			}
		}
		else
		{
			var mousePos = Input.mousePosition;
			distVec = firstTouchpos - mousePos;
			maxDragDistance = Screen.height / 2.0f;
		}

		distVec.z = 0f;
		var dist = 1f;

		if (distVec.magnitude < drag_min)
		{
			state = Character.CharacterGoState.Cancel;			//캔슬
		}
		else if(characterClass == CharacterClass.Archer)
		{
			// Archer drags between the cancel threshold and drag_distance are a move with a fixed
			// length of 320; longer drags attack.
			if (distVec.magnitude < drag_distance)
			{//이동
				state = Character.CharacterGoState.ArcherMove;
				dist = 320;
			}
			else
			{//공격
				state = Character.CharacterGoState.Go;
				dist = Mathf.Min(distVec.magnitude, maxDragDistance);
				// Drag length is clamped to the cap, then given to CommonTools.RangeScale with
				// input bounds drag_distance..maxDragDistance and output bounds 100..320.
				dist = CommonTools.RangeScale(dist, drag_distance, maxDragDistance, 100f, 320f);
			}
		}
		else
		{//일반 캐릭터 처리 공격만 있음
			state = Character.CharacterGoState.Go;			// 고우
			dist = Mathf.Min(distVec.magnitude, maxDragDistance);
			// Other classes always attack; here RangeScale's input range starts at drag_min.
			dist = CommonTools.RangeScale(dist, drag_min, maxDragDistance, 100f, 320f);
		}

		// The returned vector keeps the drag direction with length dist; on Cancel dist stays 1.
		retVec = distVec.normalized * dist;

		return retVec;
	}
    //도크에서 선택 되었을 때 지정된 캐릭터하단 도크 아이콘 선택
    public void SelectDockIcon(Character character)
    {
        dock.SelectDockIcon(character.characterSrl);
    }

	//전투 시작 시 콤보 보너스 획득 처리
	public void AttachComboBonusEffect(GameDB.ComboBonusInfo info)
	{
		// Skips when the bonus can't attach to actors; otherwise every team character gets the
		// effect.
		if (info.CanAttachToActor() == false)
			return;

		foreach (var kv in team.characters)
		{
			var character = kv.Value;
			ComboBonusEffect.Attach(character, info);
		}
	}

    /// <summary>
    /// Only defers to the base behaviour.
    /// </summary>
    public override void ActionEndTeamCharacters()
    {
        base.ActionEndTeamCharacters();
    }
}
