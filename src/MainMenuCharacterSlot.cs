/*
 * Drives one team slot on the main menu, choosing among a character panel, an empty panel and a
 * locked panel from the user's slot data and level table. Start picks the state, and SetCharacter
 * fills the panel from the owned character and its game info. A background click opens the
 * character's info, the unlock rewards popup, or the unit management scene, depending on the
 * slot's state. The nested UIChararacterLevel styles the level label and icon and must be given
 * the panel through Init before any level is shown.
 */
using System;
using UnityEngine;

public class MainMenuCharacterSlot : MonoBehaviour {

  //캐릭터 패널 
	public GameObject characterPanel = null;
	public GameObject unSetCharacterPanel = null;
	public GameObject lockPanel = null;

	/// <summary>
	/// Zero-based team slot; slot 0 is the leader, and OnBGClick passes slotIndex + 1 to the unlock
	/// rewards popup.
	/// </summary>
	public int slotIndex;
    public BoxCollider bgBoxCollider;
    public GameObject descBG;
    public UIChararacterLevel uiCharLevel;


	/// <summary>
	/// Drag feedback state: lastTouchTime limits reactions to one per 0.5 seconds of level time,
	/// and touchCount counts the accepted ones.
	/// </summary>
	private int touchCount = 0;
	private float lastTouchTime = 0.0f;

	/// <summary>
	/// Assigned only in SetCharacter; PlayDeadAnimationAndStay and PlayAttackAnimation call it only
	/// while the character panel is active.
	/// </summary>
	private UIAnimationCharacter	aniCharacter	= null;
	
	private UserDBAlarm alarm;

	void Start () {
        // Init caches the level label and icon, and it has to run before SetCharacter calls
        // SetUILevel.
        uiCharLevel.Init(characterPanel);

		var characterSrl = UserDB.instance.GetCharacterSrlBySlotID(slotIndex);
		// A serial of -1 means no character is assigned to this slot.
		if(characterSrl != -1L) {
			//캐릭터 세팅
			bool isLeader = (slotIndex == 0);
			SetCharacter(isLeader, characterSrl);

		}else {
			//캐릭터 셋팅 없음
			var maxCharSlot = GameDB.instance.GetUserLevelTable(UserDB.instance.level).maxTeamCharacter;
			// Slots from maxTeamCharacter upward are locked; with maxTeamCharacter 3, slots 0 to 2
			// are open and slot 3 shows its unlock level.
			if(maxCharSlot <= slotIndex) {
				//캐릭터 슬롯 잠금
				LockCharacter( GameDB.instance.GetUnlockLevel(slotIndex) );
				
			}else {
				//캐릭터 슬롯 언락
				UnSetCharacter();
			}
		}
		
		UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;
		
	}
	
	void OnCharacterSlotDrag(GameObject go, Vector2 delta) {
		if(Time.timeSinceLevelLoad - lastTouchTime > 0.5f) {
			lastTouchTime = Time.timeSinceLevelLoad;
			// The pre-increment makes every fifth accepted drag (5, 10, ...) play the dead
			// animation, and the others play damage.
			if(++touchCount % 5 == 0) {
				aniCharacter.PlayAnimationOnce("dead");
			}else {
				aniCharacter.PlayAnimationOnce("damage");	
			}
		}
	}
	void OnCharacterSlotPress(GameObject go, bool state) {
		aniCharacter.PlayAttackAnimation();
	}
	
	public void SetCharacter(bool isLeader, long characterSrl) {
		//캐릭터 셋팅 있음	
		characterPanel.SetActive(true);
		unSetCharacterPanel.SetActive(false);
		lockPanel.SetActive(false);
        descBG.SetActive(true);

		//여기서 실제 캐릭터관련 셋팅
		var userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		var characterInfo = GameDB.instance.GetCharacterInfo(userOwnedCharacter.characterID);
		
		aniCharacter = characterPanel.transform.FindChild("CharSprite").GetComponent<UIAnimationCharacter>();
		aniCharacter.SetCharacter(userOwnedCharacter.characterID, userOwnedCharacter.strengthGrade);
		
		characterPanel.transform.FindChild("ClassGrade").GetComponent<ClassGrade>().UpdateGrade(characterInfo.grade);
		// The grade's child sprite is pivoted right only while the alarm updates, then set back to
		// center.
		var classGradeLeftChildUISprite = characterPanel.transform.FindChild("ClassGrade").GetComponentInChildren<UISprite>();
		classGradeLeftChildUISprite.pivot = UIWidget.Pivot.Right;
		
		alarm = GetComponentInChildren<UserDBAlarm>();
		alarm.UpdateAlarm(UserDBAlarm.AlarmType.ONE_CHARACTER_ALL_TYPE, userOwnedCharacter);
		
		classGradeLeftChildUISprite.pivot = UIWidget.Pivot.Center;

		characterPanel.transform.FindChild("NameLabel").GetComponent<HeroRarityName>().SetHeroRarityUI(characterInfo);
		
		characterPanel.transform.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = characterInfo.GetClassIcon();
		
		characterPanel.transform.FindChild("LeaderIcon").gameObject.SetActive(isLeader);

        // The max-level check uses the character info attached to the owned character; true
        // selects preset 0 in UIChararacterLevel.
        uiCharLevel.SetUILevel(userOwnedCharacter.level, userOwnedCharacter.level == userOwnedCharacter.characterInfo.max_level);

		// The strength label shows "+N" only for a positive grade and is blank otherwise.
		if(userOwnedCharacter.strengthGrade > 0) {
			characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = "+" + userOwnedCharacter.strengthGrade.ToString();
		}else {
			characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = string.Empty;
		}
	}
	
	public void UnSetCharacter () {
        descBG.SetActive(false);
		characterPanel.SetActive(false);
		unSetCharacterPanel.SetActive(true);
		lockPanel.SetActive(false);
	}
	
	public void LockCharacter(int unlockLevel) {
        // Locking hides only the Bg_01 child of descBG, whereas UnSetCharacter hides descBG
        // itself.
        descBG.transform.FindChild("Bg_01").gameObject.SetActive(false);
		characterPanel.SetActive(false);
		unSetCharacterPanel.SetActive(false);
		lockPanel.SetActive(true);
		
		lockPanel.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = unlockLevel.ToString();
	}
	
	public void PlayDeadAnimationAndStay() {
		if(characterPanel.activeSelf == true) {
			aniCharacter.PlayDeadAnimationAndStay();
		}
	}
	
	public void PlayAttackAnimation() {
		if(characterPanel.activeSelf == true) {
			aniCharacter.PlayAttackAnimation();
		}
	}

	void OnBGClick(GameObject sender) {
		// The slot's character is looked up again at click time rather than reused from Start.
		var characterSrl = UserDB.instance.GetCharacterSrlBySlotID(slotIndex);
		if(characterSrl != -1L) {
			CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(characterSrl));
			CharacterInfoUI.ShowButton("arrange", false);
			CharacterInfoUI.ShowButton("release", false);

			MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", characterSrl);

		}else {
			//튜토리얼 중이라면 지정 버튼을 눌렀을 시, 다음 튜토리얼로 넘어가도록 체크
			if (FETutorial.IsActive())
			{
				FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickUnitMgrMenu);
			}

			// An empty slot branches on the lock panel: a locked slot shows the reward popup for
			// its 1-based slot number, and an open one loads the unit management scene.
			if(lockPanel.activeSelf == true) {
				UnitOpenNewSlotRewards.Show(slotIndex + 1);
			}else {
                CommonTools.LoadLevel("UnitMgrScene");
			}
		}
	}

    [Serializable]
    public class UIChararacterLevel
    {
        UILabel levelLabel;
        UISprite levelIcon;

        /// <summary>
        /// Baseline captured in Init; SetUILevel resets to it before adding the preset offset, so
        /// repeated calls do not accumulate the offset.
        /// </summary>
        Vector3 labelOriginalPosition;

        [Serializable]
        public class UICharacterLevelPreset
        {
            public Color32      labelColor;
            public UILabel.Effect labelEffect;
            public Vector3      labelPositionOffset;
            public string       iconName;
            public Vector2      iconScale;

            public UICharacterLevelPreset(Color32 _labelColor, UILabel.Effect _labelEffect, Vector3 _labelPositionOffset, string _iconName, Vector2 _iconScale)
            {
                labelColor          = _labelColor;
                labelEffect         = _labelEffect;
                labelPositionOffset = _labelPositionOffset;
                iconName            = _iconName;
                iconScale           = _iconScale;
            }
        }

        /// <summary>
        /// Index 0 is used for max level and index 1 otherwise, as chosen in SetUILevel.
        /// </summary>
        public UICharacterLevelPreset[] uiPreset = 
        {
            new UICharacterLevelPreset(     //Max Level
                new Color32(215, 95, 0, 255),   //labelColor
                UILabel.Effect.None,            //labelEffect
                new Vector3(0,-2f,0),            //labelPositionOffset
                "i_lv_hero_max",                //icon
                new Vector2(60,62)),            //iconScale
            new UICharacterLevelPreset(     //Normal Level
                new Color32(255, 255, 255, 255), //labelColor
                UILabel.Effect.Outline,         //labelEffect
                new Vector3(0,0,0),             //labelPositionOffset
                "i_lv_hero",                    //icon
                new Vector2(36,38)),            //iconScale
        };

        public void Init(GameObject _characterPanel)
        {
            levelLabel = _characterPanel.transform.FindChild("LevelLabel").GetComponent<UILabel>();
            levelIcon = _characterPanel.transform.FindChild("LevelIcon").GetComponent<UISprite>();

            labelOriginalPosition = levelLabel.transform.localPosition;
        }

        public void SetUILevel(int level, bool isMaxLevel)
        {
            int preset_index = isMaxLevel ? 0 : 1;

            var preset = uiPreset[preset_index];

            levelLabel.text = level.ToString();
            levelLabel.transform.localPosition = labelOriginalPosition;
            levelLabel.transform.localPosition += preset.labelPositionOffset;
            levelLabel.color = preset.labelColor;
            levelLabel.effectStyle = preset.labelEffect;


            levelIcon.spriteName = preset.iconName;
            levelIcon.transform.localScale = preset.iconScale;
        }
    }
}
