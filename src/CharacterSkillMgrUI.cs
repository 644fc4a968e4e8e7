/*
 * Lists a character's skills in a popup that keeps at most one instance through a static field.
 * Each Show overload closes any existing instance, instantiates the prefab under the first UI root
 * camera and calls the matching SetInfo. The owned-character path lists the leader skill, the
 * character skill and always three added slots, with lock and open state and the next strength
 * requirement. The AI and catalog paths list only added skills with a positive id. AdjustUISize
 * then shrinks a five-row layout to the rows actually shown. Closing also refreshes
 * CharacterInfoUI's skill view.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSKillMgrUI : MonoBehaviour
{

    // public
    public UIGrid SkillListView_addType;
    public UIGrid SkillListView_noAddType;
    public GameObject SkillListItemTemplate;
 
	/// <summary>
	/// Read by CharacterSkillChangeConfirmUI to address the server. Only the owned-character
	/// SetInfo sets it, so it stays 0 for AI and catalog views.
	/// </summary>
	public long characterSrl;
	
	/// <summary>
	/// Defaults to View, the first enum member. The AI and catalog SetInfo overloads never assign
	/// it, so their rows are always built in View mode.
	/// </summary>
	private ShowMode mShowMode;
	
	public enum ShowMode{ View, Manager };
		

    // single
    private static CharacterSKillMgrUI _instance;
    public static CharacterSKillMgrUI instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Every new instance takes the static slot. Show closes the previous one first, so only
        // one exists when created through Show.
        _instance = this;
    }

    void Start()
    {
        //튜토리얼이 켜져있다면
        if (FETutorial.IsActive() == true)
        {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.OpenSkillPopup);
        }
    }

    //------------------ Static 함수들 ----------------------
    public static void Show(UserDB.UserOwnedCharacter userCharacter, ShowMode mode = ShowMode.Manager)
    {
        // 기존 것이 있으면 우선 파괴한다.
        if (instance != null)
        {
            // The old popup is destroyed before the new one is built, so two lists never share the
            // static instance.
            Close();
        }

        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject obj = CommonTools.AddChild(camT.gameObject, Resources.Load("Prefabs/CharacterSkillMgrUI") as GameObject, true);

        CharacterSKillMgrUI script = obj.GetComponent<CharacterSKillMgrUI>();
		script.SetInfo(userCharacter, mode);
    }
	
	public static void Show(GameDB.GameAICharacter aiCharacter)
	{
		// 기존 것이 있으면 우선 파괴한다.
        if (instance != null)
        {
            Close();
        }

        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject obj = CommonTools.AddChild(camT.gameObject, Resources.Load("Prefabs/CharacterSkillMgrUI") as GameObject, true);

        CharacterSKillMgrUI script = obj.GetComponent<CharacterSKillMgrUI>();
		script.SetInfo(aiCharacter);
	}
	
	public static void Show(GameDB.CharacterInfo characterInfo, int leader_skill_lv = 0, int character_skill_lv = 0, int[] added_skill_id = null, int[] added_skill_lv = null)
	{
		// 기존 것이 있으면 우선 파괴한다.
        if (instance != null)
        {
            Close();
        }

        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject obj = CommonTools.AddChild(camT.gameObject, Resources.Load("Prefabs/CharacterSkillMgrUI") as GameObject, true);

        CharacterSKillMgrUI script = obj.GetComponent<CharacterSKillMgrUI>();
		script.SetInfo(characterInfo, leader_skill_lv, character_skill_lv, added_skill_id, added_skill_lv);
	}

	
    public static void Close()
    {
        // 팝업창 지운다.
        if (instance)
        {
            // Uses Unity's object truth test, which is also false for an instance that has already
            // been destroyed.
            instance.OnClose();
        }

        // 인스턴스는 초기화.
        instance = null;
    }
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the CharacterInfoUI refresh below still
	/// runs while this popup exists.
	/// </summary>
	public void OnClose()
	{
		// 팝업창 지운다.
        Destroy(gameObject);
		
		if(CharacterInfoUI.instance != null){
			CharacterInfoUI.instance.RefreshSkillInfoUI();
		}
	}
	

    public void SetInfo(UserDB.UserOwnedCharacter userCharacter, ShowMode showMode)
    {
		characterSrl = userCharacter.characterSerial;
		mShowMode = showMode;

		// 리더 스킬
		GameDB.SkillStrengthInfo skillStrengthInfo = GameDB.instance.GetSkillStrengthInfo(userCharacter.leader_skill_lv+1); 
		AddSkillItem(SkillSlotType.LeaderSkill, 
			userCharacter.characterInfo.leader_skill_id, 
			userCharacter.leader_skill_lv,
			0, true, false, 
			skillStrengthInfo.leader_skill_strength_condition
		);

		// 실제 스킬 
		skillStrengthInfo = GameDB.instance.GetSkillStrengthInfo(userCharacter.character_skill_lv+1); 
		AddSkillItem(SkillSlotType.CharacterSkill, 
			userCharacter.characterInfo.character_skill_id, 
			userCharacter.character_skill_lv, 
			0, true, false, 
			skillStrengthInfo.character_skill_strength_condition
		);
		
		int addSkillCount = 0;
		for( int i=0; i < 3; ++i)
		{			
			// Each added slot reads its own requirement from index i of
			// add_skill_strength_condition, taken from the entry for that slot's next level.
			skillStrengthInfo = GameDB.instance.GetSkillStrengthInfo(userCharacter.added_skill_lv[i]+1); 
			
			// 4성 스킬 슬롯부터 강화게이지 있어야 해금됨.
			bool isUnlockAddedSkill = userCharacter.IsUsableAddSkill(userCharacter.strengthGrade, skillStrengthInfo.add_skill_strength_condition[i]);
            
			// 스킬이 열렸는지 열려있지 않은지 판단
			bool isOpendAddedSkill = userCharacter.added_skill_lv[i] > 0 ? true : false;
			
            // 스킬이 비었으면 그냥 보여준다
			AddSkillItem(SkillSlotType.AddedSkill, 
				userCharacter.added_skill_id[i], 
				userCharacter.added_skill_lv[i], 
				i,
				isOpendAddedSkill,
				isUnlockAddedSkill,
				skillStrengthInfo.add_skill_strength_condition[i]
			);
			addSkillCount ++;
		}
		
		// The owned-character view always shows all three added slots, including locked or empty
		// ones, so the layout is sized for five rows.
		AdjustUISize(3, showMode);
    }
	
	public void SetInfo(GameDB.GameAICharacter aiCharacter)
	{
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(aiCharacter.characterID);
		
		// leader skill
		AddSkillItem(SkillSlotType.LeaderSkill, charInfo.leader_skill_id, aiCharacter.skill_level);
		
		// character skill
		AddSkillItem(SkillSlotType.CharacterSkill, charInfo.character_skill_id, aiCharacter.skill_level);
		
		// add skill
		int addSkillCount = 0;
		for( int i=0; i < 3; ++i)
		{		
			// AI characters show only slots with a positive skill id, and every skill uses the one
			// shared skill_level.
			if(aiCharacter.skill_id[i] > 0)
			{
				AddSkillItem(SkillSlotType.AddedSkill, aiCharacter.skill_id[i], aiCharacter.skill_level, i);	
				addSkillCount++;
			}
		}
		
		AdjustUISize(addSkillCount, ShowMode.View);
	}
	
	public void SetInfo(GameDB.CharacterInfo characterInfo, int leader_skill_lv = 0, int character_skill_lv = 0, int[] added_skill_id = null, int[] added_skill_lv = null)
	{
		AddSkillItem(SkillSlotType.LeaderSkill, characterInfo.leader_skill_id, leader_skill_lv);
		AddSkillItem(SkillSlotType.CharacterSkill, characterInfo.character_skill_id, character_skill_lv);
		
		int addSkillCount = 0;
		// A null id array shows no added rows. For each positive id, added_skill_lv must also have
		// an entry at the same index.
		if( added_skill_id != null )
		{
			for( int i=0; i < 3; ++i)
			{
				if(added_skill_id[i] > 0)
				{
					AddSkillItem(SkillSlotType.AddedSkill, added_skill_id[i], added_skill_lv[i], i);
					addSkillCount++;
				}
			}
		}
		
		AdjustUISize(addSkillCount, ShowMode.View);
	}

	void AdjustUISize(int skillSlotNum, ShowMode showMode)
	{
		// The prefab is laid out for five rows. Each missing row shrinks heights by 80 and moves
		// the title, close button and list by half that. With one added skill there are 3 rows, so
		// the difference of 2 gives -160 scale and 80-unit shifts. With three added skills there
		// is no change.
		int normalSlotCount = 5;
		int myListSlotCount = 2 + skillSlotNum; //SkillSlotType.LeaderSkill, SkillSlotType.CharacterSkill + 추가되는 스킬수
			
		// These adjustments are relative to the current values, so this method must run only once
		// per instance or the shrink is applied twice.
		transform.FindChild("BG_ContentsPanel").localScale -= new Vector3(0, (normalSlotCount-myListSlotCount)*80, 0);
		transform.FindChild("ContentsPanel/BG").localScale -= new Vector3(0, (normalSlotCount-myListSlotCount)*80, 0);
		
		UIPanel panel = transform.FindChild("ContentsPanel/ListPanel").GetComponent<UIPanel>();
		panel.clipRange -= new Vector4(0,0,0, (normalSlotCount-myListSlotCount)*80);
		
		transform.FindChild("TitlePanel").localPosition -= new Vector3(0, (normalSlotCount-myListSlotCount)*40, 0);
		transform.FindChild("BtnClose").localPosition += new Vector3(0, (normalSlotCount-myListSlotCount)*40, 0);
		transform.FindChild("ContentsPanel/ListPanel/List").localPosition -= new Vector3(0, (normalSlotCount-myListSlotCount)*40, 0);
		
		transform.FindChild("TitlePanel/NameLabel").GetComponent<UILabel>().text = Localization.instance.Get("SKILL_POPUP_TITLE_0");
			
		// View mode also narrows the window by 200 and moves the help button 100 right, half the
		// width change. It switches the title to the view variant.
		if(showMode == ShowMode.View)
		{
			transform.FindChild("BG_ContentsPanel").localScale  -= new Vector3(200f, 0, 0);
			transform.FindChild("ContentsPanel/BG").localScale  -= new Vector3(200f, 0, 0);
			transform.FindChild("TitlePanel/BG").localScale  -= new Vector3(200f, 0, 0);
			transform.FindChild("TitlePanel/HelpButton").localPosition  += new Vector3(100f, 0, 0);
			
			panel = transform.FindChild("ContentsPanel/ListPanel").GetComponent<UIPanel>();
			panel.clipRange -= new Vector4(0,0,200,0);
			transform.FindChild("TitlePanel/NameLabel").GetComponent<UILabel>().text = Localization.instance.Get("SKILL_POPUP_TITLE_1");
		}
	}

    private void AddSkillItem(SkillSlotType sst, int id , int level, int slotIdx = 0, bool isOpened = true, bool isLock = false, int RequireStrengthGrade = 0)
    {
        // 일단 오브젝트 생성을 한다.
		CharacterSkillListItem listItem = null;

        // Leader skills go into one grid, and character and added skills go into the other.
        if (sst == SkillSlotType.LeaderSkill)
        {
            listItem = CommonTools.AddChild(SkillListView_addType.gameObject, SkillListItemTemplate).GetComponent<CharacterSkillListItem>();
        }
        else
        {
            listItem = CommonTools.AddChild(SkillListView_noAddType.gameObject, SkillListItemTemplate).GetComponent<CharacterSkillListItem>();
        }

        // 만들어진것에 스킬 데이터를 셋팅한다.
		if(mShowMode == ShowMode.Manager)
		{
        	listItem.SetSkillInfo_ManagerMode(sst, id, level, slotIdx, isOpened, isLock, RequireStrengthGrade);
		}
		else if(mShowMode == ShowMode.View)
		{
			listItem.SetSkillInfo_ViewMode(sst, id, level, slotIdx);
		}
    }

    private void OnSkillDocumentOpen()
    {

        var popup = CommonTools.MessageBox(Localization.instance.Get("SKILL_HELP_MSG"), UIPopupType.OK, null, null, null, false);
        // The help text box has its content moved and left-aligned, but only when the message box
        // has a child named Content.
        if (popup._messageBox.transform.FindChild("Content"))
        {
            popup._messageBox.transform.FindChild("Content").transform.localPosition = new Vector3(9.0f, 18.0f, -4.0f);
        }
        popup.SetContentsPivot(UIWidget.Pivot.Left);
    }
}
