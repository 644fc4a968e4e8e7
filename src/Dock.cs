/*
 * Battle dock of character icons, driven by touch. InitCharacterInfo assigns team characters to
 * the child DockIcons, gives the last icon to the friend character or marks it as a friend slot,
 * and then calls Init. Init records each icon's screen position, builds a square hit rect for each
 * active icon and registers a bounding dock area with DockManager. After Init, Update runs each
 * frame: it resets all icons, lets the icon nearest a touch inside the area update its transform,
 * and on touch release sends OnClick to BattleController. Refresh, SetSkillUsable and the
 * selection methods keep icon state and the selected name up to date.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 배틀에서 선택된 Character의 Dock UI.
/// </summary>
public class Dock : MonoBehaviour
{
    /* class member variable */
    public DockIcon[] dockIconArray;
    [SerializeField]
    private GameObject dockEtc;
	/// <summary>
	/// Screen positions of the DockIcon children in child order, inactive ones included;
	/// InitDockArea anchors the dock area on entry 0.
	/// </summary>
	List<Vector2> mDockBtnPosList = new List<Vector2>();	
	/// <summary>
	/// Hit rects keyed by child GameObject name, only for icons that were active during Init;
	/// SendClickMessage uses them to find the clicked icon.
	/// </summary>
	Dictionary<string, Rect> mDockBtnRectDic = new Dictionary<string, Rect>(); 
	/// <summary>
	/// Bounding rect of the dock in screen pixels; a touch outside it leaves every icon in its
	/// reset transform.
	/// </summary>
	Rect mDockArea = new Rect();			
	/// <summary>
	/// Side length in pixels of each square hit rect, also used as the spacing unit for the dock
	/// area.
	/// </summary>
	float mDockBtnOffset = 0.0f;
	/// <summary>
	/// Number of icons active at Init; it sets the dock area's width.
	/// </summary>
	int mActiveChild = 0;
	/// <summary>
	/// Blocks Update, and the click sound in SetSelectedDockIcon, until Init has finished.
	/// </summary>
	bool mInit = false;
	/// <summary>
	/// Name of the child DockIcon whose skill is selected; SetSkillUsable and
	/// GetSelectedDockIconChacter find it with FindChild.
	/// </summary>
	string selectedDock = "DockIcon_0";

    /* member function */
    public void Init()
    {
        // The order matters: positions give the offset, the offset sizes the hit rects and the
        // count of active icons, and both feed the dock area.
        InitDockIconTransInfo();
        InitDockIconRectInfo();
        InitDockArea();
        SetSelectedDockIcon(selectedDock);	// 처음엔 1번 도크 스킬이 선택되도록 한다.
        // Set only after the initial selection, so that selection plays no click sound.
        mInit = true;
        Refresh();
    }

    private void Update()
	{
		if(!mInit)
			return;
		
		bool bFire 	= false;
		Vector2 screenPos;
		// Only the first touch is used, and it is ignored while the battle camera locks user
		// control.
		if( Input.touchCount > 0 && !BattleController.instance.battleCamera.userControlLock)
		{
			screenPos	= Input.touches[0].position;
			bFire		= Input.touches[0].phase == TouchPhase.Ended;
		}
		else{
			screenPos = new Vector2(-1,-1);		// 터치 포지션을 가져오지 못했을 경우 Dock 지역을 벗어났다고 간주한다.
        }
        
		// Runs every frame even with no touch, so icons go back to their reset transform once the
		// finger leaves.
		UpdateChildTransform(screenPos);

        // A click fires only on the frame the first touch ends.
        if (bFire && !BattleController.instance.battleCamera.userControlLock)
			SendClickMessage(screenPos);
	}

	private void OnDestroy()
	{
		// Unregisters the area that InitDockArea added under the same GameObject name.
		Singleton<DockManager>.instance.RemoveDockArea(gameObject.name);
	}

	private void UpdateChildTransform(Vector2 screenPos)
	{
        // Update 전 Dock Button 의 transform을 모두 기본상태로 되돌린다.
        foreach (Transform child in base.transform)
        {
            DockIcon comp = child.GetComponent<DockIcon>();
            if (null != comp)
            {
                comp.ResetTransfrom();
            }
        }

		if(mDockArea.Contains(screenPos))
		{
			// 터치한 스크린 상의 포지션이 전체 영역안에 있을 경우만 처리.
			float		min = float.MaxValue;
			DockIcon	dockIcon = null;
            foreach (Transform child in base.transform)
            {
                DockIcon d = child.GetComponent<DockIcon>();
                if (null != d)
                {
                    float dis = d.GetDistance(screenPos);
                    // Because of >=, a later child at an equal distance wins the tie.
                    if (min >= dis)
                    {
						min = dis;
						dockIcon = d;
					}
                }
			}
			
			if(null != dockIcon)
				dockIcon.UpdateTransform(screenPos);
		}
	}
	
	private void SendClickMessage(Vector2 screenPos)
	{
        // Stops at the first rect that contains the point; a point in no rect sends nothing.
        foreach (KeyValuePair<string, Rect> pair in mDockBtnRectDic)
        {
            if (pair.Value.Contains(screenPos))
            {
                string btnName = pair.Key;
                Transform btnTrans = base.transform.FindChild(btnName);
                if (null != btnTrans)
                {
                    // The icon's GameObject is passed as the argument of OnClick.
                    BattleController.instance.SendMessage("OnClick", btnTrans.gameObject);
                }
                break;
            }
        }
	}

	private void InitDockIconTransInfo()
	{
		// Uses the camera under the first UIRoot to convert icon world positions into screen
		// pixels.
		UIRoot		uiRoot = UIRoot.list[0];
		Camera		uiCamera = uiRoot.GetComponentInChildren<Camera>();
        foreach (Transform child in base.transform)
        {
            DockIcon comp = child.GetComponent<DockIcon>();
            if (null != comp)
            {
                Vector3 screenPos = uiCamera.WorldToScreenPoint(child.position);
                mDockBtnPosList.Add(new Vector2(screenPos.x, screenPos.y));
            }
		}
		
		// The offset is the horizontal gap between the first two icons. With fewer than two icons
		// it scales 80 by screen height over 640, for example 120 at 960 pixels tall.
		if( mDockBtnPosList.Count >= 2)
			mDockBtnOffset = Mathf.Abs(mDockBtnPosList[0].x - mDockBtnPosList[1].x);
		else
			mDockBtnOffset	= 80.0f * Screen.height / 640.0f;
	}

	private void InitDockIconRectInfo()
	{
		mActiveChild = 0;
		UIRoot		uiRoot = UIRoot.list[0];
		Camera		uiCamera = uiRoot.GetComponentInChildren<Camera>();
        foreach (Transform child in base.transform)
        {
            DockIcon comp = child.GetComponent<DockIcon>();
            if (null != comp)
            {
                Vector3 screenPos = uiCamera.WorldToScreenPoint(comp.transform.position);
                // Every icon gets its screen centre and the offset, but only active icons get a
                // hit rect and count toward mActiveChild.
                comp.Init(new Vector2(screenPos.x, screenPos.y), mDockBtnOffset);
                if (comp.gameObject.activeSelf)
                {
                    // Removing an existing key first lets Init run again without Dictionary.Add
                    // throwing on a duplicate name.
                    if (mDockBtnRectDic.ContainsKey(child.gameObject.name))
                    {
                        mDockBtnRectDic.Remove(child.gameObject.name);
                    }
                    mDockBtnRectDic.Add(child.gameObject.name,
                                        new Rect(screenPos.x - mDockBtnOffset / 2, screenPos.y - mDockBtnOffset / 2, mDockBtnOffset, mDockBtnOffset));
                    mActiveChild++;
                }
            }
		}
	}

	private void InitDockArea()
	{
		// With no active icons the area is an empty rect at (-1,-1), which contains no point, so
		// no icon reacts.
		if(mActiveChild <= 0)
			mDockArea = new Rect(-1, -1, 0, 0);
		else
		{
			// The area starts one offset left of the first icon's centre and spans mActiveChild+1
			// offsets. For example, a first centre at x 200, offset 80 and 4 active icons give x
			// 120 and width 400.
			mDockArea.x = mDockBtnPosList[0].x - mDockBtnOffset;
			mDockArea.y = mDockBtnPosList[0].y - mDockBtnOffset / 2;
			mDockArea.width = mDockBtnOffset * (mActiveChild + 1);
			mDockArea.height = mDockBtnOffset;					
		}
		
		Singleton<DockManager>.instance.AddDockArea(gameObject.name, mDockArea);
	}

    public void InitCharacterInfo()
    {
        // Characters go to icons by index, in the value order of userTeam.characters; the friend
        // is skipped here so it lands only in the last icon.
        Character friendCharacter = BattleController.instance.userTeam.friendCharacter;
        List<Character> characterList = new List<Character>(BattleController.instance.userTeam.characters.Values);
        DockIcon[] dockIcons = base.GetComponentsInChildren<DockIcon>(true);
        for (int i = 0; i < dockIcons.Length; i++)
        {
            // Icons beyond the number of characters keep whatever they already had.
            if (i >= characterList.Count || null == characterList[i])
                continue;
            if (null != friendCharacter && friendCharacter.characterSrl == characterList[i].characterSrl)
                continue;
            dockIcons[i].InitCharacter(characterList[i]);
        }

        // Needs at least one DockIcon child, because the last one is indexed directly; without a
        // friend that icon is only flagged as a friend slot.
        if (null != friendCharacter)
            dockIcons[dockIcons.Length - 1].InitCharacter(friendCharacter);
        else
            dockIcons[dockIcons.Length - 1].isFriendSlot = true;

        // Init runs after the characters are assigned, so the Refresh inside it sees the assigned
        // serials.
        base.GetComponent<Dock>().Init();
    }

    public void Refresh()
    {
        List<Character> activeCharacters = new List<Character>();
        List<Team.DeadCharacterInfo> deadCharacters = new List<Team.DeadCharacterInfo>(BattleController.instance.userTeam.deadCharacters.Values);
        // Present characters are read from the Characters child of the object tagged UserTeam;
        // inactive ones there count as absent.
        Transform charactersTransform = GameObject.FindGameObjectWithTag("UserTeam").transform.FindChild("Characters");
        foreach (Transform child in charactersTransform)
        {
            activeCharacters.Add(child.GetComponent<Character>());
        }

        // Expects every child to carry a DockIcon, since this loop, unlike the others, does not
        // skip children without one.
        foreach (Transform child in base.transform)
        {
            DockIcon dockIcon = child.GetComponent<DockIcon>();
            Character character = null;
            long characterSrl = dockIcon.characterSrl;
            bool bDead = false;

            foreach (Character temp in activeCharacters)
            {
                if (temp.gameObject.activeSelf && temp.characterSrl == characterSrl)
                {
                    character = temp;
                    break;
                }
            }

            foreach (Team.DeadCharacterInfo info in deadCharacters)
            {
                if (info.characterSrl == characterSrl)
                {
                    bDead = true;
                    break;
                }
            }

            // A dead entry wins even if the character is still found active. An absent character
            // shows as empty, and one not in the Wait control state shows as turn ended.
            if (bDead)
                dockIcon.state = DockIcon.State.Dead;
            else if (null == character)
                dockIcon.state = DockIcon.State.EmptyIcon;
            else if (character.controlState != Actor.ControlState.Wait)
                dockIcon.state = DockIcon.State.TurnEnd;
            else
                dockIcon.state = DockIcon.State.Normal;

            // The character passed here is null for empty icons.
            dockIcon.SetCharacter(character);
            dockIcon.Refresh();
        }
    }

    public void StopAllChangeDockIcons()
    {
        for (int i = 0; i < dockIconArray.Length; i++)
        {
            dockIconArray[i].StopChangeIcon();
        }
    }

    public void SetSkillUsable(bool state)
	{
		Character character = null;
		List<Character> characters = new List<Character>(BattleController.instance.userTeam.characters.Values);

		if(null != BattleController.instance.userTeam.friendCharacter)
			characters.Add(BattleController.instance.userTeam.friendCharacter);

		// When skills become usable and the selected icon's skill is not available, selection
		// moves to the available icon whose character has the highest leader skill grade. With
		// equal grades, the earlier child keeps the selection.
		if(state)
		{
            DockIcon dockIcon = base.transform.FindChild(selectedDock).GetComponent<DockIcon>();
            // 선택된 스킬이 발동 불가능 일 때.
            if (null != dockIcon && !dockIcon.IsSkillAvailable())
            {
                // 부스터 스킬이 발동 가능하다면 
                // 부스터 스킬이 여러게 발동 가능할 경우 부스터 스킬의 등급에 높은 캐릭터의 Dock Icon을 선택시킨다.
                int grade = -1;
                string btnName = string.Empty;
                foreach (Transform child in base.transform)
                {
                    dockIcon = child.GetComponent<DockIcon>();
                    if (null != dockIcon && dockIcon.IsSkillAvailable())
                    {
                        int index = characters.FindIndex
                            (
                                delegate(Character temp)
                                {
                                    return temp.characterSrl == dockIcon.characterSrl;
                                }
                            );
                        if (0 <= index)
                        {
                            Character tempCharacter = characters[index];
                            // The grade comes from the character's leader_skill_id, looked up in
                            // GameDB.
                            int skillId = GameDB.instance.GetCharacterInfo(tempCharacter.characterId).leader_skill_id;
                            GameDB.LeaderSkillInfo info = GameDB.instance.GetLeaderSkillInfo(skillId);
                            if (info.skill_grade > grade)
                            {
                                character = tempCharacter;
                                grade = info.skill_grade;
                                btnName = dockIcon.name;
                            }
                        }
                    }
                }

                // If no icon is available, the old selection stays and UserTeamController is not
                // told.
                if (false == string.IsNullOrEmpty(btnName))
                {
                    selectedDock = btnName;
                    (BattleController.instance.userTeam.teamController as UserTeamController).SelectDockIcon(character);
                }
            }
        }

        // Every icon gets the usable flag, whether or not the selection changed.
        foreach (Transform child in base.transform)
        {
            DockIcon dockIcon = child.GetComponent<DockIcon>();
            if (null != dockIcon)
                dockIcon.SetSkillUsable(state);
        }
    }

    public void SetSelectedDockIcon(string name)
    {
        // 비활성화 되어있는 경우 Return
        DockIcon dockIcon = base.transform.FindChild(name).GetComponent<DockIcon>();
        // Selecting an icon whose skill is not available is ignored, so the current selection
        // stays.
        if (null == dockIcon || false == dockIcon.IsSkillAvailable())
            return;

        // 사운드 출력
        if (mInit)
            SoundManager.Inst.Play("CLICK");

        // 자식 한정 비교
        foreach (Transform child in base.transform)
        {
            // Among direct children, only the icon with the given name ends up selected; all
            // others are deselected.
            dockIcon = child.GetComponent<DockIcon>();
            if (null != dockIcon)
            {
                if (dockIcon.name == name)
                {
                    dockIcon.SetSkillSelected(true);
                    selectedDock = name;
                }
                else
                {
                    dockIcon.SetSkillSelected(false);
                }
            }
        }
    }

    public Character GetSelectedDockIconChacter()
    {
        List<Character> characters = new List<Character>(BattleController.instance.userTeam.characters.Values);

        if (null != BattleController.instance.userTeam.friendCharacter)
            characters.Add(BattleController.instance.userTeam.friendCharacter);

        // Returns null when the selected icon's skill is unavailable or its serial matches no team
        // or friend character.
        DockIcon dockIcon = base.transform.FindChild(selectedDock).GetComponent<DockIcon>();
        if (null != dockIcon && dockIcon.IsSkillAvailable())
        {
            int index = characters.FindIndex(temp => temp.characterSrl == dockIcon.characterSrl);
            if (0 <= index)
            {
                return characters[index];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by character serial over dockIconArray and, unlike SetSelectedDockIcon, neither
    /// checks skill availability nor plays a sound. With updateToggle, it also changes the matched
    /// icon's ultimate skill toggle.
    /// </summary>
    public void SelectDockIcon(long characterSrl, bool updateToggle = false)
    {
        foreach (DockIcon dockIcon in dockIconArray)
        {
            if (dockIcon)
            {
                if (dockIcon.characterSrl == characterSrl)
                {
                    dockIcon.SetSkillSelected(true);

                    if (updateToggle)
                        dockIcon.ChangeUltimateSkillToggle();

                    selectedDock = dockIcon.name;
                }
                else
                {
                    dockIcon.SetSkillSelected(false);
                }
            }
        }
    }

    /// <summary>
    /// Rebinds the character on every icon in dockIconArray with the same serial, without changing
    /// the icon's state.
    /// </summary>
    public void RestoreCharacterInfo(Character character)
    {
        foreach (DockIcon dockIcon in dockIconArray)
        {
            if (dockIcon && dockIcon.characterSrl == character.characterSrl)
            {
                dockIcon.SetCharacter(character);
            }
        }
    }
}
