/*
 * Runs a scripted, chapter-by-chapter tutorial on a Unity MonoBehaviour, driven by rows from
 * GameDB for the loaded scene. StartTutorial loads the chapter list, builds the tutorial UI,
 * secretary dialog and tap-lock overlay in Init, then starts the NextChapter coroutine. Each
 * NextChapter call runs the finishing chapter's clear function, removes its spawned objects, loads
 * the next row, optionally waits, sets up the secretary, calls the row's start function, spawns
 * objects and sets the tap hole. Update then waits for the row's clear timing and ClearCheck
 * advances again, until running out of rows calls EndTutorial(true). Rows name methods of this
 * class as strings, so the public helpers here are reached by Invoke, SendMessage or reflection,
 * while subclasses supply letterbox display and the start and clear rules.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;

/// abstract class for tutorial control system.
public abstract class TutorialController : MonoBehaviour
{
	// tutorial state
	public enum State
	{
		Playing,            // playing.
		End,				// Terminated
	}

	/// delegate for tutorial
	public delegate void TutorialActionDelegate();

	// Secretary Prefab
	public GameObject prefabSecretary = null;

	/// <summary>
	/// Chapters of the running tutorial, indexed by currentChapterIndex; null when GameDB had no
	/// set for this scene and id.
	/// </summary>
	protected List<TutorialData> tutorialDataSet = null;
	/// <summary>
	/// Row of the chapter being shown; null before the first chapter and after EndTutorial or
	/// RestartTutorial, which is how those methods, ClearCheck and IsPlaying tell whether a run is
	/// active.
	/// </summary>
	protected TutorialData data = null;
	/// <summary>
	/// StartTutorial sets this to -1 so the pre-increment in NextChapter lands on 0.
	/// </summary>
	protected int currentChapterIndex = 0;
	/// <summary>
	/// ClearCheck sets this true before calling the chapter's clear-check function, which can set
	/// it false to keep the chapter from advancing.
	/// </summary>
	protected bool isChapterPass = false;
	/// <summary>
	/// Parent for animation objects; NextChapter spawns them only when this is set.
	/// </summary>
	GameObject tutorialPanel = null;
 
	// animation objects
	protected GameObject[] animationObj = new GameObject[3];
	/// <summary>
	/// NextChapter clears and fills animation slots 0 and 1 and nonNgui slot 0; SkipTutorial
	/// destroys all three slots of each.
	/// </summary>
	protected GameObject[] nonNguiObj = new GameObject[3];

	/// <summary>
	/// Keeps Init from building the UI twice; reset by EndTutorial and RestartTutorial so the next
	/// StartTutorial rebuilds it.
	/// </summary>
	protected bool isInitialized = false;
	/// <summary>
	/// End makes IsPlaying false and leaves Update idle.
	/// </summary>
	protected TutorialController.State state = State.End;

	/// <summary>
	/// True for a chapter whose clearCheckTiming is x, so Update calls ClearCheck every frame and
	/// the chapter advances on its own.
	/// </summary>
	private bool isNextChapter = false;
	/// <summary>
	/// True while NextChapter waits out a chapter delay; ClearCheck ignores clears meanwhile so a
	/// click during the wait cannot skip the chapter.
	/// </summary>
	private bool isCurrentDelayed = false;

	GameObject skipButton = null;
	UILabel debugInfo = null;

	/// <summary>
	/// When true, the next NextChapter call skips the finishing chapter's clear function; it is
	/// reset to false as soon as the following row is loaded.
	/// </summary>
	protected bool skipClearFunction = false;

	/// <summary>
	/// Invoked in StartTutorial before Init; added to by SetDelegate.
	/// </summary>
	public TutorialActionDelegate tutorialStartActionDelegate { get; set; }
	/// <summary>
	/// Invoked at the end of every EndTutorial call, whether the run was cleared or skipped.
	/// </summary>
	public TutorialActionDelegate tutorialEndActionDelegate { get; set; }

	/// <summary>
	/// Full-screen overlay that blocks taps except inside an optional rectangular hole; created in
	/// Init or in UserControllLock.
	/// </summary>
	public TutorialTapLock tapLock { get; private set; }
	protected Secretary secretary { get; set; }
	protected Camera uiCamera { get; set; }
	public GameObject tutorialUI { get; set; }

	public abstract void ShowLetterBox(bool forward);
	public abstract void ShowLetterBoxWithFlag(bool forward);
	protected abstract bool CanStartTutorial(int tutorial_id);
	protected abstract void ClearTutorial();
	protected abstract void ClearTutorial(int tutorial_id);
	protected abstract void ClearTutorial(int tutorial_id, bool serverSend);

	/// <summary>
	/// The camera is refreshed on every call, but the UI objects are built only once per run; the
	/// skip button is hidden each time and chapter functions can turn it on.
	/// </summary>
	protected virtual void Init()
	{
		uiCamera = UICamera.mainCamera;

		// instantiate tutorial objects
		if (!isInitialized)
		{
			tutorialUI = null;
			// The TutorialUI prefab goes under the UI camera and its anchor is bound to that
			// camera.
			tutorialUI = CommonTools.AddChild(uiCamera.gameObject, Resources.Load("Prefabs/Common/TutorialUI") as GameObject);
			tutorialUI.GetComponent<UIAnchor>().uiCamera = uiCamera;
			tutorialUI.name = "TutorialUI";

			skipButton = tutorialUI.transform.FindChild("TutorialPanel/Top Right/SkipButton").gameObject;

			tutorialPanel = tutorialUI.transform.FindChild("TutorialPanel").gameObject;

			// Clicking the skip button sends SkipTutorial to this GameObject through NGUI's
			// UIButtonMessage.
			UIButtonMessage skipButtonMessage = skipButton.GetComponent<UIButtonMessage>();
            skipButtonMessage.target = gameObject;
            skipButtonMessage.functionName = "SkipTutorial";

			// The secretary starts hidden at z -20 with the default title on the left side (-1);
			// NextChapter and EndTutorial use it directly.
			if (prefabSecretary != null)
			{
                secretary = CommonTools.AddChild(uiCamera.gameObject, prefabSecretary).GetComponent<Secretary>();
				secretary.transform.localPosition = new Vector3(0, 0, -20);
				secretary.ChangeTitle(-1, Localization.instance.Get("TUTORIALCONTROL_MSG01"));
				secretary.gameObject.SetActive(false);
			}

			isInitialized = true;

            // The tap lock starts with no hole and is given OpenSkipTutorialPopup to open the skip
            // confirmation.
            tapLock = CommonTools.AddChild(uiCamera.gameObject, Resources.Load("Prefabs/Common/TapLockObject") as GameObject).GetComponent<TutorialTapLock>();
			tapLock.LockHoleEnabled(false);
			tapLock.SetSkipTutorialPopupDelegate(OpenSkipTutorialPopup);
        }

		EnableSkipButton(false);
	}

	// Update is called once per frame
	private void Update()
	{
		// A chapter with timing x advances on the frame it becomes ready; otherwise only a release
		// of mouse button 0 triggers a Click check, which does nothing unless the chapter's timing
		// is Click.
		switch (state)
		{
			case State.Playing:
				
				if (isNextChapter)
				{
					ClearCheck(TutorialData.ClearCheckTiming.x);
				}
				else if (Input.GetMouseButtonUp(0))
				{
					ClearCheck(TutorialData.ClearCheckTiming.Click);
				}
				break;

			case State.End:
				break;
		}
	}

	/// <summary>
	/// Returns false without building any UI when no chapter set exists or CanStartTutorial
	/// refuses, though enabled has already been set true. Init must run before NextChapter because
	/// the coroutine uses the secretary, tap lock and panel it creates.
	/// </summary>
	public bool StartTutorial(int tutorial_id)
	{
		string scene_name = Application.loadedLevelName;
		enabled = true;
		
		tutorialDataSet = GameDB.instance.GetTutorialSet(scene_name, tutorial_id);

        if (tutorialDataSet == null)
		{
			state = TutorialController.State.End;
			return false;
		}

		// On refusal the state is left as it was.
		if (CanStartTutorial(tutorial_id) == false)
			return false;

		if(tutorialStartActionDelegate != null)
			tutorialStartActionDelegate();

		Init();

		sendTrackEvent(scene_name, tutorial_id);

		// data is null here after a previous EndTutorial, so the first NextChapter call runs no
		// clear function.
		currentChapterIndex = -1; // End previous chapter or nothing 
		StartCoroutine(NextChapter());
		

		return true;
	}

	/// <summary>
	/// Example: a Click chapter whose clear-check function leaves isChapterPass true advances on
	/// the next release; one that sets it false keeps the chapter until a later check passes.
	/// </summary>
	public void ClearCheck(TutorialData.ClearCheckTiming checkTiming)
	{
		if (null != data)
		{
			if (data.clearCheckTiming == checkTiming && isCurrentDelayed == false)
			{
				isChapterPass = true; // setting

				// function call
				if (data.clearCheckFunction != null && data.clearCheckFunction != "x")
				{
					SendMessage(data.clearCheckFunction);
				}

				// Each pass starts a fresh NextChapter coroutine; isCurrentDelayed keeps clicks
				// during its wait from starting another.
				if (isChapterPass)
				{
					StartCoroutine(NextChapter());
				}
			}
		}
	}

	/// <summary>
	/// Reached from the skip button, from the confirmation popup and when the character tutorial
	/// finds no target. Ends without ClearTutorial, stops every coroutine including a pending
	/// chapter delay, then destroys all spawned objects.
	/// </summary>
	protected virtual void SkipTutorial()
	{
		int event_val = 5570;

		if(UserDB.instance.current_tutorial == 90)
		{
			FoxPlugin.sendLtv(event_val);
		}

		// The skip event carries the tutorial id of the first chapter row.
		if (tutorialDataSet != null && tutorialDataSet.Count > 0)
			GameApp.UniqueInstance.events.tutorialSkip.Fire(tutorialDataSet[0].tutorialId);

		EndTutorial(false); // clear skip (no more clear)

		StopAllCoroutines();

		for (int i = 0; i < animationObj.Length; ++i)
		{
			if (animationObj[i] != null)
				Destroy(animationObj[i]);
		}

		for (int i = 0; i < nonNguiObj.Length; ++i)
		{
			if (nonNguiObj[i] != null)
				Destroy(nonNguiObj[i]);
		}

	}

	/// <summary>
	/// Teardown runs only while a chapter is loaded, so a repeat call only runs ClearTutorial and
	/// the end delegate. isClear is true when NextChapter runs out of chapters and false on skip.
	/// </summary>
	public void EndTutorial(bool isClear)
	{
		if (null != data)
		{
			state = TutorialController.State.End;
			data = null;
			enabled = false;

            secretary.Disappear();
            // The UI and tap lock are destroyed after five seconds, giving the secretary time to
            // play Disappear.
            Destroy(tutorialUI.gameObject, 5f);

			isInitialized = false;

			skipButton.SetActive(false);
          

			if (null != tapLock)
			{
                tapLock.LockHoleEnabled(false);
				tapLock.ScreenLock(false);
                Destroy(tapLock.gameObject, 5f);
			}
		}

		if (isClear)
			ClearTutorial();

		if (tutorialEndActionDelegate != null)
			tutorialEndActionDelegate();
	}

	/// <summary>
	/// Same teardown as EndTutorial but without the end delegate; the tutorial is then cleared with
	/// false as its third argument and started again, so Init rebuilds the UI and the start
	/// delegate runs again.
	/// </summary>
	public void RestartTutorial(int tutorialId)
	{
		if (null != data)
		{
			state = TutorialController.State.End;
			data = null;
			enabled = false;

			secretary.Disappear();
			Destroy(tutorialUI.gameObject, 5f);
            
			isInitialized = false;

			skipButton.SetActive(false);
          
			if (null != tapLock)
			{
                tapLock.LockHoleEnabled(false);
				tapLock.ScreenLock(false);
				Destroy(tapLock.gameObject, 5f);
			}
		}

		ClearTutorial(tutorialId, false);
		StartTutorial(tutorialId);
	}

	public bool IsPlaying()
	{
		// Any state other than End counts as playing.
		return (state == State.End) ? false : true;
	}

	public bool IsPlaying(int tutorial_id)
	{
		// Also requires the loaded chapter to belong to the given tutorial id.
		if (IsPlaying() && data != null && tutorial_id == data.tutorialId)
			return true;

		return false;
	}

    /// <summary>
    /// Calls a chapter function by name: without a parameter it is scheduled through Invoke with no
    /// delay; with one it is found by reflection and called with the parameter string. x or empty
    /// means none, and failures are logged.
    /// </summary>
    void InvokeFunction(string functionString, string paramString)
    {
        if (functionString != null && functionString != "x")
        {
            try
            {
                if (string.IsNullOrEmpty(paramString) || paramString == "x")
                {
                    Invoke(functionString, 0);
                }
                else
                {
                    MethodInfo methodInfo = (this.GetType().GetMethod(functionString));
                    object[] parametersArray = new object[] { paramString };
                    methodInfo.Invoke(this, parametersArray);
                }
            }
            catch
            {
                CommonTools.LogError("종료함수 호출 실패 : functionName/paramString = " + functionString +"/"+ paramString);
            }
        }
    }

    IEnumerator NextChapter()
    {
        // A TapLockWithoutButton helper may have moved the tap lock under a button; it goes back
        // under the UI camera before that chapter's objects are torn down.
        ResetLockHoleParent();

        if (secretary.isShaking)
        {
            secretary.StopShaking();
        }

        #region ClearFunction
        // Runs the finishing chapter's clear function with the same x and parameter rules as
        // InvokeFunction, logging scene, id and name on failure.
        if (data != null && !skipClearFunction)
        {
            if (data.clearFunction != null && data.clearFunction != "x")
            {
                try
                {
                    if (string.IsNullOrEmpty(data.clearFunctionParam1) || data.clearFunctionParam1 == "x")
                    {
                        Invoke(data.clearFunction, 0);
                    }
                    else
                    {
                        MethodInfo methodInfo = (this.GetType().GetMethod(data.clearFunction));
                        object[] parametersArray = new object[] { data.clearFunctionParam1 };
                        methodInfo.Invoke(this, parametersArray);
                    }
                }
                catch
                {
                    CommonTools.LogError("종료함수 호출 실패 : Scene/ID/ClearFunction= " + data.sceneName + "/" + data.tutorialId + "/" + data.clearFunction);
                }
            }
        }
        #endregion

        // terminate animation object
        for (int i = 0; i < 2; ++i)
        {
            // Only the slots NextChapter fills are cleared here, and each is set to null so a
            // later pass does not destroy it again.
            if (animationObj[i] != null)
            {
                NGUITools.Destroy(animationObj[i]);
                animationObj[i] = null;
            }
        }

        for (int i = 0; i < 1; ++i)
        {
            if (nonNguiObj[i] != null)
            {
                NGUITools.Destroy(nonNguiObj[i]);
                nonNguiObj[i] = null;
            }
        }

        // Example: with three chapters the index runs 0, 1, 2; the fourth call reaches 3, which is
        // not below the count, so EndTutorial(true) clears the tutorial.
        ++currentChapterIndex;
        if (currentChapterIndex >= tutorialDataSet.Count)
        {
            EndTutorial(true);
            yield break;
        }
        skipClearFunction = false;
        data = tutorialDataSet[currentChapterIndex];

        // During the wait data already points at the new row, but ClearCheck ignores it because
        // isCurrentDelayed is set.
        if (data.delayTime > 0)
        {
            isCurrentDelayed = true;
            yield return new WaitForSeconds(data.delayTime);
        }

        isCurrentDelayed = false;

        #region Secretary
        // A chapter without secretary text hides the dialog; otherwise it is shown and filled from
        // the row.
        if (data.secretaryContents == null || data.secretaryContents == "x")
        {
            if (secretary.gameObject.activeSelf)
            {
                secretary.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!secretary.gameObject.activeSelf)
            {
                secretary.gameObject.SetActive(true);
            }

            secretary.EnableIllust(data.showScretaryIllust);

            ChangeIllust(data.secretaryDir, data.illustCharacterId_L, data.illustCharacterId_R, data.isEnemy);

            secretary.ChangeDesc(data.secretaryContents);

            secretary.ChangeDirection(data.secretaryDir);

            // z position
            secretary.transform.localPosition = new Vector3(secretary.transform.localPosition.x, secretary.transform.localPosition.y, data.secretaryZ);

            // shake
            if (data.secretaryShake)
            {
                secretary.Shake();
            }
            
                        
        }
        #endregion 

        // Set on every chapter, so Update starts polling even after the tutorial began in End.
        state = TutorialController.State.Playing; // forcing

		// if exist, execute starting function
		if (data.startFunction != null && data.startFunction != "x")
        {
            // The start function follows the same x and parameter rules as the clear function.
            if (string.IsNullOrEmpty(data.startFunctionParam1) || data.startFunctionParam1 == "x")
            {
                Invoke(data.startFunction, 0);
            }
            else
            {
                MethodInfo methodInfo = (this.GetType().GetMethod(data.startFunction));
                object[] parametersArray = new object[] { data.startFunctionParam1 };
                methodInfo.Invoke(this, parametersArray);
            }
		}

		// A start function called by reflection runs at once and may end the tutorial, leaving
		// data null, so the rest of the setup is skipped.
		if (data == null)
		{
			yield break;
		}

		// showing animation objects.
		for (int i = 0; i < 2; ++i)
		{
			// Each animation starts at the world position of the object named by posTag (z
			// flattened to 0), then gets the row's local offset, a scale multiplied into the
			// prefab's own, and a rotation in degrees about Vector3.back.
			if (data.animationInfo[i].name != null && data.animationInfo[i].name != "x")
			{
				GameObject prefab = Resources.Load(data.animationInfo[i].name) as GameObject;
				if (tutorialPanel != null)
				{
					Vector3 pos = AnimationPosTag(data.animationInfo[i].posTag);
					animationObj[i] = CommonTools.AddChild(tutorialPanel, prefab);
					animationObj[i].transform.position = pos;
					animationObj[i].transform.localPosition += data.animationInfo[i].pos;
					animationObj[i].transform.localScale = Vector3.Scale(animationObj[i].transform.localScale, data.animationInfo[i].scale);
					animationObj[i].transform.localRotation = Quaternion.AngleAxis(data.animationInfo[i].rotation, Vector3.back);
				}
			}
		}

        for (int i = 0; i < 1; ++i)
        {
            // A non-NGUI object is parented under the object found by posTag and skipped when no
            // such object exists.
            if (data.nonNguiObjInfo[i].name != null && data.nonNguiObjInfo[i].name != "x")
            {
                GameObject prefab = Resources.Load(data.nonNguiObjInfo[i].name) as GameObject;

                if (tutorialPanel != null)
                {
                    GameObject parentObj = NonNGUIObjPosTag(data.nonNguiObjInfo[i].posTag);

                    if (parentObj)
                    {
                        nonNguiObj[i] = CommonTools.AddChild(parentObj, prefab, true);
                        nonNguiObj[i].transform.localPosition += data.nonNguiObjInfo[i].pos;
                        nonNguiObj[i].transform.localScale = Vector3.Scale(nonNguiObj[i].transform.localScale, data.nonNguiObjInfo[i].scale);
                        nonNguiObj[i].transform.localRotation = Quaternion.AngleAxis(data.nonNguiObjInfo[i].rotation, Vector3.back);
                    }
                }
            }
        }

        // Timing x means the chapter clears itself through Update without waiting for input.
        if (data.clearCheckTiming == TutorialData.ClearCheckTiming.x)
        {
            isNextChapter = true;
        }
        else
        {
            isNextChapter = false;
        }

        // lock hole data is valid
        if (data.lockhole.width > 0)
        {
            // Width above zero punches a hole at the given rectangle, width exactly zero removes
            // the hole, and a negative width keeps whatever hole the previous chapter left.
            LockHole(data.lockhole.xMin, data.lockhole.yMin, data.lockhole.width, data.lockhole.height);
        }
        else if(data.lockhole.width == 0f)
        {
            UnlockHole();
        }
    }

	/// <summary>
	/// Coordinates are left, top, width and height in the tap lock's local space, passed through
	/// unchanged.
	/// </summary>
	void LockHole(float l, float t, float w, float h)
	{
		tapLock.LockHoleEnabled(true);
		tapLock.SetHoleRect(l, t, w, h);
	}

	void UnlockHole()
	{
		if (tapLock != null)
			tapLock.LockHoleEnabled(false);
	}

	void ResetLockHoleParent()
	{
		if (tapLock != null)
			tapLock.transform.parent = uiCamera.gameObject.transform;
	}

	/// <summary>
	/// Side -1 is the left illustration and 1 the right; each side is shown or hidden before its
	/// picture changes, then focus moves to secretary_dir.
	/// </summary>
	protected virtual void ChangeIllust(int secretary_dir, int illust_character_id_L, int illust_character_id_R, bool isEnemy)
	{
		if (EnableCharacter(-1, illust_character_id_L))
			ChangeIllust(-1, illust_character_id_L);
		if (EnableCharacter(1, illust_character_id_R))
			ChangeIllust(1, illust_character_id_R);
		secretary.SetFocus(secretary_dir);
	}

	/// <summary>
	/// -3 hides that side and stops its illustration from changing.
	/// </summary>
	protected virtual bool EnableCharacter(int dir, int illust_character_id)
	{
		// -3 is not showing character.
		if (illust_character_id == -3)
		{
			secretary.EnableCharacter(dir, false);
			return false;
		}
		
		secretary.EnableCharacter(dir, true);
		return true;
	}

	/// <summary>
	/// -2 shows the boy player art with the user's nickname, -1 the first character in the user's
	/// slots, 0 the girl art with the default title, and a positive id that character with its name
	/// or an error title; other negative ids change nothing.
	/// </summary>
	protected virtual void ChangeIllust(int dir, int illust_character_id)
	{
		if (illust_character_id == -2)
		{
			secretary.ChangeIllust(dir, "player_boy");
			secretary.ChangeTitle(dir, UserDB.instance.nick);
		}
		else if (illust_character_id == -1)
		{
			UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetFirstCharacterInSlots();
			int characterId = userOwnedCharacter.characterInfo.characterID;
			secretary.ChangeIllust(dir, characterId);
			secretary.ChangeTitle(dir, GameDB.instance.GetCharacterInfo(characterId).name);
		}
		else if (illust_character_id == 0)
		{
			secretary.ChangeIllust(dir, "player_girl");
			secretary.ChangeTitle(dir, Localization.instance.Get("TUTORIALCONTROL_MSG01"));
		}
		else if (illust_character_id > 0)
		{
			secretary.ChangeIllust(dir, illust_character_id);
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(illust_character_id);
			if (characterInfo == null)
			{
				secretary.ChangeTitle(dir, "illust_character_id (" + illust_character_id + ") is null.");
			}
			else
			{
				secretary.ChangeTitle(dir, GameDB.instance.GetCharacterInfo(illust_character_id).name);
			}
		}
	}

	protected virtual Vector3 AnimationPosTag(string posTag)
	{
		// Returns the origin when no object carries that name.
		Vector3 position = Vector3.zero;
		GameObject obj = GameObject.Find(posTag);
		if (obj != null)
		{
			position = obj.transform.position;
			position.z = 0;
		}

		return position;
	}

	protected virtual GameObject NonNGUIObjPosTag(string posTag)
	{
		return GameObject.Find(posTag);
	}

	/// <summary>
	/// Recreates the tap lock if EndTutorial destroyed it, first removing any leftover clone found
	/// by name, then locks the screen and shows the letterbox.
	/// </summary>
	protected virtual void UserControllLock()
	{
		if (tapLock == null)
		{
			// duplication prevention on tap lock
			GameObject overlapObj = GameObject.Find("TapLockObject(Clone)");
			if (null != overlapObj) GameObject.Destroy(overlapObj);

			tapLock =  CommonTools.AddChild(uiCamera.gameObject, Resources.Load("Prefabs/Common/TapLockObject") as GameObject).GetComponent<TutorialTapLock>();
			tapLock.LockHoleEnabled(false);
			tapLock.SetSkipTutorialPopupDelegate(OpenSkipTutorialPopup);
		}

		tapLock.ScreenLock(true);
		ShowLetterBox(true);
	}

	protected virtual void UserControllUnlock()
	{
		if (tapLock != null)
			tapLock.ScreenLock(false);

		ShowLetterBox(false);
	}

    protected virtual void UserControllUnlockFlag()
    {
        if (tapLock != null)
            tapLock.ScreenLock(false);

        // Same as UserControllUnlock but hides the letterbox through the subclass's flag variant.
        ShowLetterBoxWithFlag(false);
    }

    protected virtual void UserControllLockWithoutLetterBox()
	{
		if (tapLock != null)
			tapLock.ScreenLock(true);
	}
	
	protected virtual void UserControllUnlockWithoutLetterBox()
	{
		if (tapLock != null)
			tapLock.ScreenLock(false);
	}

	protected virtual void AppearLetterBox()
	{
		ShowLetterBox(true);
	}

	protected virtual void DisppearLetterBox()
	{
		ShowLetterBox(false);
	}

	protected void MoveSecretaryToCenter()
	{
		// Tweens the secretary over 0.3 seconds to the horizontal middle of the NGUI screen,
		// keeping its y and z.
		Rect nguiScr = CommonTools.GetNGUIScreenRect();
		float centerX = nguiScr.width / 2;

		if (secretary)
		{
			TweenPosition.Begin(secretary.gameObject, 0.3f,
				new Vector3(centerX, secretary.transform.localPosition.y, secretary.transform.localPosition.z));
		}
	} 

	//*********************************************************
	// 
	// tutorial helper (such as. Hole by button)
	//
	//*********************************************************
	public void TapLockWithoutButton(string buttonName)
    {
		// Cuts a hole over a named button. Scale is reset to one so the hole rectangle is in
		// unscaled local units. Example: a button target centred at (100, 50) with scale (80, 40)
		// gives LockHole(60, 70, 80, 40), since left is x minus half the width and top is y plus
		// half the height. The tap lock is then parented to the button so the hole follows it.
		GameObject obj = GameObject.Find(buttonName);

		UIImageButton imgButton = null;
        if(obj)
        {
            tapLock.transform.localScale = Vector3.one;
            // Target hole can be NGUI button or box-collider 
            imgButton = obj.GetComponent<UIImageButton>();

			if (imgButton)
			{
				Transform parent = imgButton.target.transform;
				Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position);
				LockHole(holePos.x - (parent.localScale.x / 2), holePos.y + (parent.localScale.y / 2), parent.localScale.x, parent.localScale.y);
				tapLock.transform.parent = imgButton.transform;
			}
			else
			{
                BoxCollider bc = obj.GetComponent<BoxCollider>();
                if (null != bc)
                {
                    Transform parent = obj.transform;
                    Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position) + bc.center;
                    LockHole(holePos.x - (bc.size.x / 2), holePos.y + (bc.size.y / 2), bc.size.x, bc.size.y);
                    tapLock.transform.parent = obj.transform;
                }
			}
        }
    }
    public void TapLockWithoutButton2(string buttonName)
    {
        // Same hole math as TapLockWithoutButton, but an image button keeps the tap lock's current
        // parent and a collider target moves it under the UI camera.
        GameObject obj = GameObject.Find(buttonName);

        UIImageButton imgButton = null;
        if (obj)
        {
            tapLock.transform.localScale = Vector3.one;
            // Target hole can be NGUI button or box-collider 
            imgButton = obj.GetComponent<UIImageButton>();

            if (imgButton)
            {
                Transform parent = imgButton.target.transform;
                Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position);
                LockHole(holePos.x - (parent.localScale.x / 2), holePos.y + (parent.localScale.y / 2), parent.localScale.x, parent.localScale.y);
            }
            else
            {
                BoxCollider bc = obj.GetComponent<BoxCollider>();
                if (null != bc)
                {
                    Transform parent = obj.transform;
                    Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position) + bc.center;
                    LockHole(holePos.x - (bc.size.x / 2), holePos.y + (bc.size.y / 2), bc.size.x, bc.size.y);
                    tapLock.transform.parent = UICamera.mainCamera.transform;
                }
            }
        }
    }

    /// <summary>
    /// Same as TapLockWithoutButton but takes the button object instead of a name.
    /// </summary>
    public void TapLockWithoutButtonObj(GameObject buttonObj)
    {
        UIImageButton imgButton = null;

        if (buttonObj)
        {
            tapLock.transform.localScale = Vector3.one;
            // Target hole can be NGUI button or box-collider 
            imgButton = buttonObj.GetComponent<UIImageButton>();

            if (imgButton)
            {
                Transform parent = imgButton.target.transform;
                Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position);
                LockHole(holePos.x - (parent.localScale.x / 2), holePos.y + (parent.localScale.y / 2), parent.localScale.x, parent.localScale.y);
                tapLock.transform.parent = imgButton.transform;
            }
            else
            {
                BoxCollider bc = buttonObj.GetComponent<BoxCollider>();
                if (null != bc)
                {
                    Transform parent = buttonObj.transform;
                    Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position) + bc.center;
                    LockHole(holePos.x - (bc.size.x / 2), holePos.y + (bc.size.y / 2), bc.size.x, bc.size.y);
                    tapLock.transform.parent = buttonObj.transform;
                }
            }
        }
    }



    // 튜토리얼 90
    public void TapLockWithoutMainMenuCharacterAndShowArrow(GameObject target)
	{
        // With no target the tutorial is skipped rather than left waiting.
        if (null != target)
        {            
            TapLockWithoutMainMenuCharacter(target);
            ShowArrow(target);
        }
        else
        {
            SkipTutorial();
        }
	}

    /// <summary>
    /// 대기실의 캐릭터 입력 막기
    /// </summary>
    /// <param name="characterObj">캐릭터 오브젝트</param>
    public void TapLockWithoutMainMenuCharacter(GameObject characterObj)
	{
		if (null != characterObj)
		{			
			// The hole size comes from the CharacterPanel child's collider, while its position and
			// the new parent come from the character object itself.
			Transform characterPanel = characterObj.transform.FindChild("CharacterPanel");

			if (null != characterPanel)
			{

				BoxCollider bc = characterPanel.GetComponent<BoxCollider>();
				if (null != bc)
				{

					Transform parent = characterObj.transform;
					Vector3 holePos = tapLock.transform.InverseTransformPoint(parent.position) + bc.center;
					LockHole(holePos.x - (bc.size.x / 2), holePos.y + (bc.size.y / 2), bc.size.x, bc.size.y);
					tapLock.transform.parent = characterObj.transform;
				}
			}			
		}
	}

	/// <summary>
    /// 화살표 표시
    /// </summary>
    /// <param name="name">타겟 이름</param> 
	public void ShowArrow(string name)
	{
		GameObject targetObject = GameObject.Find(name);
		ShowArrow(targetObject);
	}

    public void ShowArrow(GameObject target)
    {
        // A missing target is logged and nothing is shown.
        if (null == target)
        {
            CommonTools.LogError("targetObject is null.");
            return;
        }

        Vector3 pos = target.transform.position;

        GameObject prefab = Resources.Load("Prefabs/Etc/ArrowUp2") as GameObject;

        // The arrow sits in slot 0 so the next NextChapter destroys it; its offset of (-50, 100,
        // -5) is added to the current chapter's offset, which needs a loaded chapter.
        nonNguiObj[0] = CommonTools.AddChild(UICamera.mainCamera.gameObject, prefab, true);

        nonNguiObj[0].transform.position = pos;
        nonNguiObj[0].transform.localPosition += new Vector3(-50, 100, -5) + data.nonNguiObjInfo[0].pos;

		tapLock.transform.parent = UICamera.mainCamera.transform;
    }

    public void LoadMainMenu()
	{
		CommonTools.LoadLevel("MainMenu", true, false, false);
	}

	public void LoadPvEScene(string str_region_id)
	{
        // Convert.ToInt32 throws on a non-numeric string; a region id of zero or less leaves the
        // stored values alone.
        if (Convert.ToInt32(str_region_id) > 0)
        {
            MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", 0);
            MemPlayerPrefs.instance.SetInt("LastBattleRegion", Convert.ToInt32(str_region_id));
        }
		// The level stack is reset to MainMenu before PvE loads.
		CommonTools.ClearLevelStackAndPush("MainMenu");
        CommonTools.LoadLevel("PvE", false, false, false);
	}

	public void EnableSkipButton(bool enabled)
	{
		// Uses skipButton directly, so it needs Init to have run; SkipButtonOn and SkipButtonOff
		// check for null instead.
		skipButton.SetActive(enabled);
	}

	public void SetDelegate(TutorialActionDelegate startAction = null, TutorialActionDelegate endAction = null)
	{
		// Handlers are combined with +=, so each call adds to earlier ones and null arguments are
		// ignored.
		if (startAction != null)
			tutorialStartActionDelegate += startAction;

		if (endAction != null)
			tutorialEndActionDelegate += endAction;
	}

	public void SkipButtonOn()
	{
		SkipButtonSetActive(true) ;
	}

	public void SkipButtonOff()
	{
        SkipButtonSetActive(false);
	}

    private void SkipButtonSetActive(bool value)
    {
        if (null != skipButton)
        {
            skipButton.SetActive(value);
        }
    }

	/**
	*    Mission 튜토리얼 전용
	*/
	public void TapLockMission()
	{
		// Targets the reward button of the first Completed quest item in the list; with none,
		// nothing changes.
		GameObject btnRewardObj = null;

		GameObject questList = GameObject.Find("QuestListPanel/Panel (Clip view)/Grid");

		DailyQuestListItem[] dqlItems = questList.GetComponentsInChildren<DailyQuestListItem>();

		foreach (DailyQuestListItem item in dqlItems)
		{
			if (item.state == DailyQuestListItem.MissionState.Completed)
			{
				btnRewardObj = item.transform.FindChild("RewardButton").gameObject;
				break;
			}
		}

		if (btnRewardObj)
		{
			TapLockWithoutButtonObj(btnRewardObj);
			
			Vector3 pos = btnRewardObj.transform.position;

			GameObject prefab = Resources.Load("Prefabs/Etc/ArrowUp2") as GameObject;

			nonNguiObj[0] = CommonTools.AddChild(UICamera.mainCamera.gameObject, prefab, true);

			nonNguiObj[0].transform.position = pos;
			// Placed and offset like the ShowArrow marker, in slot 0 so the next chapter removes
			// it.
			nonNguiObj[0].transform.localPosition += new Vector3(-50, 100, -5) + data.nonNguiObjInfo[0].pos;

			tapLock.transform.parent = UICamera.mainCamera.transform;
		}
	}

	public UIPopup OpenSkipTutorialPopup()
	{
		// The hole is closed while the popup is open; CloseResult reopens it on cancel or skips on
		// submit.
		tapLock.LockHoleEnabled(false);
		
		return CommonTools.TutorialSkipMessageBox(Localization.instance.Get("SKIP_TUTORIAL"), UIPopupType.YN, CloseResult);
	}

    private void CloseResult(UIPopupState state)
	{
        // Any result other than SUBMIT or CANCEL leaves the hole closed.
        if (state == UIPopupState.SUBMIT)
        {
            SkipTutorial(); // 스킵
        }
        else if (state == UIPopupState.CANCEL)
        {
            tapLock.LockHoleEnabled(true);
        }
    }

	private void sendTrackEvent(string sceneName, int tutorial_id)
	{
		// A tracking event is sent only for these two scene and tutorial id pairs.
		if (sceneName == "BattleTestScene" && tutorial_id == 1101) //fighting
		{
			ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Player", "Tutorial Start firstbattle", 1L);
		}
		else if (sceneName == "OpenCharacterResultOne" && tutorial_id == 95) //free gacya.
		{
			ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Player", "Tutorial Free Gacya", 1L);
		}
	}
}
