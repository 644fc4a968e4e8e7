/*
 * Drives one team-arrangement slot that shows an owned character (by serial), an AI character, an
 * empty state or a locked state. Awake hides the panels and caches the alarm badge and the
 * "BG_deco" background. SetSlotIdx has to run before either SetCharacter overload, because it sets
 * IsLock from the user's level table and both overloads return at once on a locked slot. The
 * owned-character path also creates a max-level widget and a rarity icon from Resources prefabs on
 * first need, and refreshes alarm badges both in this slot and under the scene object named "Tab".
 * Reset returns the slot to a blank state.
 */
using System;

using UnityEngine;

public class UnitArrangeSlotItem : MonoBehaviour
{
    public GameObject characterInfoPanel;
    public GameObject emptyPanel; // 비어있을때, 또는 반듯이 출진될 캐릭터가 아닌경우

    public GameObject selectCursor;
    public GameObject lockPanel;
    public UITexture illust;
    public ClassGrade gradeUI;
    public UIAnimationCharacter charAniSprite;
    public UILabel charNameLabel;
    public UILabel levelLabel;
    public UILabel strengthLabel;
    public UILabel lockReleaseLabel;
    public UISprite classIcon;
    public UISprite leaderIcon;
    public GameObject canGet; 			//이번에 출진가능한 캐릭터여부(반듯이 출진하라는 이팩트가 출력되네.)
    public HeroRarityIcon heroRarityIcon; //캐릭터 Rare icon - UI 표시

    /// <summary>
    /// Zero-based position, compared against the user level's maxTeamCharacter to decide whether
    /// the slot is locked.
    /// </summary>
    public int slotIdx { get; private set; }

    private GameObject decoBg;
    private GameObject strengthObj;    // 강화 이펙트 오브젝트

    public bool IsLock { get; private set; }
    /// <summary>
    /// A negative serial means the slot shows the empty panel; Reset sets it to 0.
    /// </summary>
    public long characterSrl { get; private set; }
    public int strengthGrade { get; private set; }
    public int level { get; private set; }
    public int grade { get; private set; }

    public CharacterClass classType { get; private set; }

    /// <summary>
    /// Set only by the AI overload of SetCharacter and cleared by Reset; the owned-character
    /// overload leaves it as it was.
    /// </summary>
    public GameDB.GameAICharacter aicharacter;
    UserDBAlarm userDBAlarm;
    /// <summary>
    /// Created on the first max-level character and then only shown or hidden on later calls.
    /// </summary>
    UnitMaxLevel unitMaxLevel = null;

    /// <summary>
    /// transform.Find without a path looks only at direct children, so "BG_deco" must sit directly
    /// under this object. The alarm may be on this object or a child; it can be null, which
    /// UpdateAlarm checks.
    /// </summary>
    void Awake()
    {
        characterInfoPanel.SetActive(false);
        selectCursor.SetActive(false);
        emptyPanel.SetActive(false);
        canGet.SetActive(false);

        userDBAlarm = gameObject.GetComponentInChildren<UserDBAlarm>();
        decoBg = transform.Find("BG_deco").gameObject;
    }

    /// <summary>
    /// Example: if maxTeamCharacter is 3, indexes 0 to 2 are open and index 3 and up are locked,
    /// with the lock label showing GetUnlockLevel for that index.
    /// </summary>
    public void SetSlotIdx(int idx)
    {
        slotIdx = idx;

        // 활성화 된 슬롯체크
        GameDB.UserLevelTable userLevelTable = GameDB.instance.GetUserLevelTable(UserDB.instance.level);
        int maxTeamCharacter = userLevelTable.maxTeamCharacter;

        // 레벨이 높아졌는데 저장은 안하는 경우가 있음 - team편성은 PrepareBattlePanel, TeamArrangePanel
        if (maxTeamCharacter <= slotIdx)
        {
            IsLock = true;
            lockPanel.SetActive(true);
            lockReleaseLabel.text = GameDB.instance.GetUnlockLevel(slotIdx).ToString();
        }
        else
        {
            IsLock = false;
        }

        // 새로 추가된 슬롯 체크
        int slotIndex = UserDB.instance.openNewSlotIndex;

        // openNewSlotIndex is compared as one-based with 0 meaning none, so a value of 4 marks
        // slot index 3. The new-slot effect is skipped while the current tutorial is active and
        // playing.
        if (slotIndex != 0 && slotIdx == slotIndex - 1)
        {
            if (FETutorial.IsActiveAndPlaying(UserDB.instance.GetCurrentTutorialID()) == false)
				UnitOpenNewSlot.Show(transform.position);
        }
    }


    /// <summary>
    /// The alarm refresh runs before the lock check, so it happens even on a locked slot. A
    /// negative serial shows the empty panel; any other value is looked up and used without a null
    /// check, so it must belong to an owned character.
    /// </summary>
    public void SetCharacter(long charSrl)
    {
        UpdateAlarm(UserDBAlarm.AlarmType.ONE_CHARACTER_ALL_TYPE, charSrl);

        if (IsLock) return;

        characterSrl = charSrl;

        if (charSrl < 0)
        {
            emptyPanel.SetActive(true);
            characterInfoPanel.SetActive(false);
        }
        else
        {
            emptyPanel.SetActive(false);
            characterInfoPanel.SetActive(true);

            UserDB.UserOwnedCharacter userChar = UserDB.instance.GetUserOwnedCharacter(charSrl);

            // 캐릭터 상태는 항상 업데이트한다 (변경될 수 있기 때문)
            strengthGrade = userChar.strengthGrade;
            classType = userChar.characterInfo.classType;

            level = userChar.level;
            grade = userChar.grade;

            // The illustration is tinted mid-grey (128, 128, 128) at full alpha.
            SetCharacterIllust(userChar.characterInfo.illust, new Color32(128, 128, 128, 255));
            gradeUI.UpdateGrade(grade);

            charNameLabel.text = userChar.characterInfo.name;
            classIcon.spriteName = userChar.characterInfo.GetClassIcon(false);
            levelLabel.text = String.Format("Lv {0}", userChar.level);

            // Only an exact match with max_level switches to the max-level widget, which is
            // created under the info panel's "Info" child and placed at a fixed local position.
            if (userChar.level == userChar.characterInfo.max_level)
            {
                if (unitMaxLevel == null)
                {
                    GameObject gobj = NGUITools.AddChild(characterInfoPanel.transform.FindChild("Info").gameObject, Resources.Load("Prefabs/UnitMaxLevel") as GameObject);
                    unitMaxLevel = gobj.GetComponent<UnitMaxLevel>();
                }

                levelLabel.gameObject.SetActive(false);
                unitMaxLevel.gameObject.SetActive(true);
                unitMaxLevel.transform.localPosition = new Vector3(58.0f, 91.5f, 0);
                unitMaxLevel.SetMaxLevel(userChar.level);
            }
            else if (unitMaxLevel != null)
            {
                levelLabel.gameObject.SetActive(true);
                unitMaxLevel.gameObject.SetActive(false);
            }

            strengthLabel.text = userChar.strengthGrade.ToString();

            if (strengthObj != null)
            {
                Destroy(strengthObj);
                strengthObj = null;
            }

            // Example: grade 3 shows "+3" with the deco background, grade 10 or more hides the
            // deco, and 0 or below shows "0" with the deco.
            if (strengthGrade > 0)
            {
                strengthLabel.text = String.Format("+{0}", strengthGrade);

                if (strengthGrade >= 10)
                    decoBg.SetActive(false);
                else
                    decoBg.SetActive(true);
            }
            else
            {
                strengthLabel.text = "0";
                decoBg.SetActive(true);
            }

            // Created once under the class icon's parent with a fixed position and medium size,
            // then reused for later characters.
            if (heroRarityIcon == null)
            {
                GameObject obj = CommonTools.AddChild(classIcon.transform.parent.gameObject, Resources.Load("Prefabs/UI/HeroRarityIcon") as GameObject, false); //CommonTools.AddChild()에 두번째param으로 단순 경로문자열만 넣으면 실패함
                if (obj != null)
                {
                    heroRarityIcon = obj.GetComponent<HeroRarityIcon>();
                    heroRarityIcon.transform.localPosition = new Vector3(-64.0f, 42.5f, 0.0f);
                    heroRarityIcon.size = HeroRarityIcon.IconSize.Medium;
                }
            }
            heroRarityIcon.SetHeroRarityUI(userChar.characterInfo);

            charAniSprite.SetCharacter(userChar.characterID, userChar.strengthGrade, 0.55f);
        }
    }

    /// <summary>
    /// A null AI character hides both the info and empty panels, so the slot shows neither. Grade
    /// comes from the character info rather than the AI record, and this overload does not touch
    /// characterSrl or the alarms.
    /// </summary>
    public void SetCharacter(GameDB.GameAICharacter aicharacter)
    {
        if (IsLock) return;

        if (aicharacter == null)
        {
            characterInfoPanel.SetActive(false);
            emptyPanel.SetActive(false);
        }
        else
        {
            this.aicharacter = aicharacter;
            characterInfoPanel.SetActive(true);

            GameDB.CharacterInfo chaarcterInfo = GameDB.instance.GetCharacterInfo(aicharacter.characterID);

            // 캐릭터 상태는 항상 업데이트한다 (변경될 수 있기 때문)
            strengthGrade = aicharacter.strengthGrade;
            classType = chaarcterInfo.classType;

            this.level = aicharacter.level;
            this.grade = chaarcterInfo.grade;

            SetCharacterIllust(chaarcterInfo.illust, new Color32(128, 128, 128, 255));
            gradeUI.UpdateGrade(grade);

            charNameLabel.text = chaarcterInfo.name;
            classIcon.spriteName = chaarcterInfo.GetClassIcon(false);
            // A level of 0 or below is shown as "Lv 1".
            levelLabel.text = String.Format("Lv {0}", aicharacter.level > 0 ? aicharacter.level : 1);

            if (strengthObj != null)
            {
                Destroy(strengthObj);
                strengthObj = null;
            }

            strengthLabel.text = aicharacter.strengthGrade.ToString();

            if (strengthGrade > 0)
            {
                strengthLabel.text = String.Format("+{0}", strengthGrade);

                if (strengthGrade >= 10)
                    decoBg.SetActive(false);
                else
                    decoBg.SetActive(true);
            }
            else
            {
                strengthLabel.text = "0";
                decoBg.SetActive(true);
            }

            charAniSprite.SetCharacter(aicharacter.characterID, aicharacter.strengthGrade, 0.55f);
            canGet.SetActive(false); //출진가능 캐릭터 표시(끔)
        }
    }

    public void EnableCanget(bool enable)
    {
        canGet.SetActive(enable);
    }

    public void EnableLeader(bool enable)
    {
        leaderIcon.gameObject.SetActive(enable);
    }

    /// <summary>
    /// A null name disables the texture; otherwise the icon is loaded through the asset bundle
    /// manager and cast to Texture.
    /// </summary>
    void SetCharacterIllust(string illustName, Color32 color)
    {
        if (illustName == null)
            illust.enabled = false;
        else
        {
            illust.enabled = true;
            illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
            illust.color = color;
        }
    }

    /// <summary>
    /// characterSrl is zeroed before the alarm refresh, so the alarms are updated for serial 0.
    /// IsLock and the lock panel are left as they are, so a locked slot stays locked after Reset.
    /// </summary>
    public void Reset()
    {
        aicharacter = null;
        characterSrl = 0;
        characterInfoPanel.SetActive(false);
        selectCursor.SetActive(false);
        emptyPanel.SetActive(false);
        canGet.SetActive(false);

        decoBg.SetActive(true);

        EnableLeader(false);

        if (strengthObj != null)
        {
            Destroy(strengthObj);
            strengthObj = null;
        }

        UpdateAlarm(UserDBAlarm.AlarmType.ONE_CHARACTER_ALL_TYPE , characterSrl);
    }

    /// <summary>
    /// Switches the empty-panel label between the two localization keys. It returns early if the
    /// panel or its "Label" child is missing, or if the current key is neither of the two, so a
    /// label with any other key is left untouched. It re-localizes only when the key actually
    /// changes.
    /// </summary>
    public void MarkRearrangeable(bool isArrangeable)
    {
        if (emptyPanel == null) return;

        Transform labelTr = emptyPanel.transform.FindChild("Label");
        if (labelTr == null) return;

        UILocalize locString = labelTr.GetComponent<UILocalize>();

        string arrangeableString = "UNIT_ARRANGE_MSG";
        string emptyString = "UNIT_ARRANGE_EMPTY_MSG";

        if (locString.key != arrangeableString && locString.key != emptyString) return;

        UILabel label = labelTr.GetComponent<UILabel>();
        // A line width of 0 is replaced with 150.
        if (label != null && label.lineWidth == 0)
            label.lineWidth = 150;

        string newKey = isArrangeable ? arrangeableString : emptyString;

        if (newKey == locString.key) return;

        locString.key = newKey;
        locString.Localize();
    }

    /// <summary>
    /// The local alarm gets the requested type. Every UserDBAlarm under the active object named
    /// "Tab" is then updated with UNIT_CHARACTER_ALL_TYPE, whatever type was passed in.
    /// </summary>
    void UpdateAlarm(UserDBAlarm.AlarmType alramType, long charSrl)
    {
        UserDB.UserOwnedCharacter userChar = UserDB.instance.GetUserOwnedCharacter(charSrl);

        if (userDBAlarm != null)
        {
            userDBAlarm.UpdateAlarm(alramType, userChar);
        }

        GameObject tabObj = GameObject.Find("Tab");

        if (tabObj)
        {
            UserDBAlarm[] Alarms = tabObj.GetComponentsInChildren<UserDBAlarm>();

            if (Alarms != null)
            {
                foreach (UserDBAlarm alram in Alarms)
                {
                    alram.UpdateAlarm(UserDBAlarm.AlarmType.UNIT_CHARACTER_ALL_TYPE, userChar);
                }
            }
        }
    }
}
