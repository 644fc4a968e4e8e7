/*
 * Drives the screen where one owned character is strengthened by consuming up to three groups of
 * material characters. Awake reads the target serial saved by the previous screen and looks up the
 * strength table row for the target's current strength grade. From that row it fills materialIds,
 * one requirement per slot, which InitInventory uses to hide unusable characters and to list
 * auto-pick candidates. Taps in the shared UnitInventory go through OnUnitItemClick into
 * SelectMaterial, which files each pick into material_1, material_2 or material_3, and the slot
 * widgets and strength button are redrawn from those dictionaries. Confirming sends the target and
 * the three serial lists to the server; OnCharacterStrengthResult applies the reply to UserDB, and
 * OnCloseResult clears the picks and rebuilds every list for the new grade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A Unity component whose Awake runs before Start, so materialIds and the inventory exist before
/// Start draws the slots and stat panels.
/// </summary>
public class UnitStrengthScene : MonoBehaviour
{
    public UITexture bg;
    public UILabel NameLabel;
    public UILabel StrengthLabel_1;
    public UILabel StrengthLabel_2;
    public UILabel PowerLabel_1;
    public UILabel PowerLabel_2;
    public UILabel DefenceLabel_1;
    public UILabel DefenceLabel_2;
    public UILabel SpeedLabel_1;
    public UILabel SpeedLabel_2;
    public UILabel WeightLabel_1;
    public UILabel WeightLabel_2;

    public UISprite StrengthDescClassIcon;
    public UILabel StrengthDescLabel_1;
    public UILabel StrengthDescLabel_2;
    public UILabel StrengthDescLabel_3;
    public UILabel StrengthGradeLabel_1;
    public UILabel StrengthGradeLabel_2;
    public UILabel StrengthGradeLabel_0;
    public UISprite ClassIcon;
    public UILabel CostLabel;
    /// <summary>
    /// ClassGrade component host; UpdateInfo passes it the target's characterInfo.grade.
    /// </summary>
    public GameObject targetGrade;
    /// <summary>
    /// Holds the UIAnimationCharacter that UpdateInfo points at the target's character id and
    /// strength grade.
    /// </summary>
    public GameObject targetSprite;
    /// <summary>
    /// Shared list of owned characters; its multi-select clicks are routed to OnUnitItemClick, and
    /// InitInventory empties and reinitializes it whenever the requirements change.
    /// </summary>
    public UnitInventory unitInventory;

    public GameObject unitdisplayobj;
    public GameObject unitdisplayobj2;
    public GameObject unitdisplayobj3;

    /// <summary>
    /// Cached in Awake from unitdisplayobj, unitdisplayobj2 and unitdisplayobj3; each slot widget
    /// is drawn from the entry of materialIds with the same index.
    /// </summary>
    private UnitDisplaySlot unitDisplaySlot_1;
    private UnitDisplaySlot unitDisplaySlot_2;
    private UnitDisplaySlot unitDisplaySlot_3;

    /// <summary>
    /// Notice object, shown by Start only when the inventory holds no items once UpdateInfo has
    /// taken the target out of it.
    /// </summary>
    public GameObject NoStrength;

    /// <summary>
    /// Serial of the character being strengthened; zero until Awake reads it, and UpdateInfo,
    /// CheckStrengthMax and OnTargetDetailButton act on it only when it is positive.
    /// </summary>
    long targetSerial = 0;
    UserDB.UserOwnedCharacter targetCharacter = null;
    /// <summary>
    /// Table row for the target's current strength grade; it supplies the per-class material ids
    /// and the required count per slot, and InitMaterialCharacter reloads it after each
    /// strengthening.
    /// </summary>
    GameDB.CharacterStrengthInfo strengthInfo = null;
        
    /// <summary>
    /// Serials the server reported as consumed, kept until OnCloseResult removes them from the
    /// inventory list and clears this list.
    /// </summary>
    List<long> materialSerials = new List<long>();
    /// <summary>
    /// Holds three entries after Awake, one per material slot: a positive value is an exact
    /// character id, a negative value -n asks for any character of grade n - 1 (for example -4
    /// means grade 3), and zero marks the slot as unused.
    /// </summary>
    List<int> materialIds = new List<int>();

    public GameObject titleCaptionn;
    public GameObject titleMovePos;

    /// <summary>
    /// The need_ labels show each slot's required count and the current_ labels the number picked
    /// so far.
    /// </summary>
    public UILabel need_material_1_count;
    public UILabel need_material_2_count;
    public UILabel need_material_3_count;

    public UILabel current_material_1_count;
    public UILabel current_material_2_count;
    public UILabel current_material_3_count;

    /// <summary>
    /// Picks per slot, keyed by character serial and holding the inventory item so it can be
    /// unselected later; the key sets are what OnConfirmStrength sends to the server.
    /// </summary>
    Dictionary<long, UnitInventory.ItemData> material_1 = new Dictionary<long, UnitInventory.ItemData>();
    Dictionary<long, UnitInventory.ItemData> material_2 = new Dictionary<long, UnitInventory.ItemData>();
    Dictionary<long, UnitInventory.ItemData> material_3 = new Dictionary<long, UnitInventory.ItemData>();

    /// <summary>
    /// Each remove button is shown only while its slot holds at least one pick.
    /// </summary>
    public GameObject removeMaterialButton_1;
    public GameObject removeMaterialButton_2;
    public GameObject removeMaterialButton_3;
    public GameObject TopUI;
    public GameObject LeftUI;
    public GameObject RightUI;

    /// <summary>
    /// Plus icons and count widgets are shown or hidden by DisplayMaterialInfo according to how
    /// many slots are in use.
    /// </summary>
    public GameObject plusIcon_0;
    public GameObject plusIcon_1;

    public GameObject materialCount_0;
    public GameObject materialCount_1;
    public GameObject materialCount_2;
    public GameObject sourceObj;
    
    /// <summary>
    /// Number of slots in use; zero entries are skipped, so ids {5, -3, 0} give 2.
    /// DisplayMaterialInfo picks the layout from this count.
    /// </summary>
    public int materialTypeCount
    {
        get
        {
            int count = 0;
            foreach (int id in materialIds)
            {
                if (id != 0)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Serials the inventory must not show; rebuilt by InitInventory, and the same serial can
    /// appear more than once when several exclusion rules hit it.
    /// </summary>
    List<long> exceptionlist = new List<long>();
    /// <summary>
    /// Per-slot auto-pick candidates, sorted best-first by CompareMaterialByLevel and read by
    /// OnAutoArrange.
    /// </summary>
    List<long>[] listAutoArrange = new List<long>[3];

    /// <summary>
    /// Enabled only when CanStartStrength returns an empty string; both slot-drawing methods set it
    /// as their last step.
    /// </summary>
    public UIImageButton strengthButton;

	// Use this for initialization
	void Awake ()
    {
        // The inner lists must exist before InitInventory calls Clear on them a few lines below.
        listAutoArrange[0] = new List<long>();
        listAutoArrange[1] = new List<long>();
        listAutoArrange[2] = new List<long>();

        // A missing key yields 0, and the next lines read targetCharacter's fields directly, so
        // the key must name a character that UserDB holds.
        targetSerial = MemPlayerPrefs.instance.GetInt64("UnitTrainingScene.TrainingCharacterSrl", 0);
        targetCharacter = UserDB.instance.GetUserOwnedCharacter(targetSerial);
        strengthInfo = GameDB.instance.GetCharacterStrengthInfo(targetCharacter.strengthGrade);

        // The class type is used as an index into each per-class material array of the row, so one
        // strength grade can demand different materials for each class.
        int classType = (int)targetCharacter.characterInfo.classType;
        // Awake adds to a list that starts empty; InitMaterialCharacter clears it before
        // re-adding, which keeps it at three entries.
        materialIds.Add(strengthInfo.material_1[classType]);
        materialIds.Add(strengthInfo.material_2[classType]);
        materialIds.Add(strengthInfo.material_3[classType]);

        // Has to follow the filling of materialIds, since InitInventory filters the roster by
        // these requirements.
        InitInventory();

        unitDisplaySlot_1 = unitdisplayobj.GetComponent<UnitDisplaySlot>();
        unitDisplaySlot_2 = unitdisplayobj2.GetComponent<UnitDisplaySlot>();
        unitDisplaySlot_3 = unitdisplayobj3.GetComponent<UnitDisplaySlot>();

        // Remove buttons start hidden; InitMaterialCharacter, called from Start, shows them for
        // slots that hold picks.
        removeMaterialButton_1.SetActive(false);
        removeMaterialButton_2.SetActive(false);
        removeMaterialButton_3.SetActive(false);
    }

    void Start ()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

        // Draws the slots from materialIds first; UpdateInfo then fills the stat panels and drops
        // the target itself from the inventory list.
        InitMaterialCharacter();
        UpdateInfo();

        // Checked after UpdateInfo has taken the target out of the list, so a roster with nothing
        // usable as material shows the notice.
        if (unitInventory.GetInvenItemCount() == 0)
        {
            NoStrength.SetActive(true);
        }

        FETutorial.TutorialStart();
    }

    /// <summary>
    /// Rebuilds the exclusion list and the auto-pick candidate lists from materialIds, then
    /// reinitializes unitInventory. A character stays visible only when it matches some slot's id
    /// or grade and no exclusion rule hits it; each visible match is also filed into
    /// listAutoArrange under one slot index.
    /// </summary>
    void InitInventory()
    {
        //***************************** 제외할 캐릭터입니다 *******************************//
        exceptionlist.Clear();
        listAutoArrange[0].Clear();
        listAutoArrange[1].Clear();
        listAutoArrange[2].Clear();
        
        // Used only as a set of serials that match some slot; any owned character missing from it
        // at the end of its loop pass is hidden.
        Dictionary<long, long> useItemSerials = new Dictionary<long, long>();
        // Becomes true when at least one slot id resolves to a non-null character info whose race
        // is StrengthMaterial; setInfo collects those entries so owned strength materials can be
        // matched by grade.
        bool issetStrengthMaterial = false;
        List<GameDB.CharacterInfo> setInfo = new List<GameDB.CharacterInfo>();

        foreach (int id in materialIds)
        {
            GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(id);
            if (info != null &&
                info.race == CharacterRace.StrengthMaterial)
            {
                issetStrengthMaterial = true;
                setInfo.Add(info);
            }
        }

        List<UserDB.UserOwnedCharacter> characters = UserDB.instance.GetAllUserOwnedCharacters();
        foreach (UserDB.UserOwnedCharacter charaData in characters)
        {
            bool exception = false;
            bool isAutoSelcted = false;
            int autoIndex = -1;
            
            // Looked up again by serial; race, grade and id for the rules below are read from this
            // record.
            UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(charaData.characterSerial);

            // Exp, evolution and gold materials are never offered on this screen.
            if (userData.characterInfo.race == CharacterRace.ExpMaterial ||
                userData.characterInfo.race == CharacterRace.EvolutionMaterial ||
                userData.characterInfo.race == CharacterRace.GoldMaterial)
            {   
                //경험치, 진화 재료 리스트에서 빼기
                exceptionlist.Add(charaData.characterSerial);
                exception = true;
            }

            // Strength materials are hidden outright when no slot asks for one.
            if (userData.characterInfo.race == CharacterRace.StrengthMaterial && issetStrengthMaterial == false)
            {
                //강화 재료는 선택 재료에 setting되어있지 않는다면 리스트에서 빼기 
                exceptionlist.Add(charaData.characterSerial);
                exception = true;
            }

            // Characters that have guild mercenary info are hidden as well.
            Guild.MercenaryInfo gmi = UserDB.instance.GetGuildMercenaryInfo(charaData.characterSerial);
            if (gmi != null)
            {
                exceptionlist.Add(charaData.characterSerial);
                exception = true;
            }

            // When strength materials are required, an owned one stays only if its
            // characterInfo.grade equals the grade of some required strength material; for
            // example, a required one of grade 2 hides owned strength materials of grade 3.
            if (userData.characterInfo.race == CharacterRace.StrengthMaterial)
            {
                if (issetStrengthMaterial)
                { 
                    bool find = false;
                    foreach (GameDB.CharacterInfo info in setInfo)
                    {
                        if (userData.characterInfo.grade == info.grade)
                        {
                            find = true;
                            break;
                        }
                    }

                    if (find == false)
                    {
                        exceptionlist.Add(charaData.characterSerial);
                        exception = true;
                    }
                }
            }

            // 자동선택용 
            if (materialIds[0] > 0)
            {
                // Exact-id matches set isAutoSelcted so a later grade-only slot cannot take the
                // character, while a later exact-id slot still can, because each later match
                // overwrites autoIndex. Excluded characters still enter useItemSerials, but they
                // are already in exceptionlist.
                if (userData.characterID == materialIds[0])
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    if (exception == false)
                    {
                        autoIndex = 0;
                        isAutoSelcted = true;
                    }
                }
            }
            else if (materialIds[0] < 0)
            {
                // Grade slots compare userData.grade with |id| - 1, so id -3 accepts grade 2. A
                // grade match sets autoIndex but not isAutoSelcted, which lets a later grade slot
                // take the character over.
                if (userData.grade == Math.Abs(materialIds[0]) - 1)
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    if (exception == false)
                    {
                        autoIndex = 0;
                    }
                }
            }

            if (materialIds[1] > 0)
            {
                if (userData.characterID == materialIds[1])
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    if (exception == false)
                    {
                        autoIndex = 1;
                        isAutoSelcted = true;
                    }
                }
            }
            else if (materialIds[1] < 0)
            {
                if (userData.grade == Math.Abs(materialIds[1]) - 1)
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    // Skipped when an earlier exact-id slot already claimed the character; for
                    // example, a character matching id slot 0 and grade slot 1 stays under index
                    // 0.
                    if (exception == false && isAutoSelcted == false)
                    {
                        autoIndex = 1;
                    }
                }
            }

            if (materialIds[2] > 0)
            {
                if (userData.characterID == materialIds[2])
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    if (exception == false)
                    {
                        // Checked last, so a character whose id matches both slot 0 and slot 2
                        // ends up as a candidate for slot 2 only.
                        autoIndex = 2;
                        isAutoSelcted = true;
                    }
                }
            }
            else if (materialIds[2] < 0)
            {
                if (userData.grade == Math.Abs(materialIds[2]) - 1)
                {
                    if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
                    {
                        useItemSerials.Add(charaData.characterSerial, charaData.characterSerial);
                    }
                    if (exception == false && isAutoSelcted == false)
                    {
                        autoIndex = 2;
                    }
                }
            }

            // Characters matching no slot are hidden. The target itself can pass this test;
            // UpdateInfo removes it from the list separately.
            if (useItemSerials.ContainsKey(charaData.characterSerial) == false)
            {
                exceptionlist.Add(charaData.characterSerial);
            }

            // autoIndex stays -1 for excluded or unmatched characters, so only visible matches
            // become auto-pick candidates, each under exactly one slot.
            if (autoIndex >= 0)
            {
                AddSortedListAutoArrange(autoIndex, charaData.characterSerial);
            }
        }

        // Sorted once after the loop, because AddSortedListAutoArrange only appends.
        listAutoArrange[0].Sort(CompareMaterialByLevel);
        listAutoArrange[1].Sort(CompareMaterialByLevel);
        listAutoArrange[2].Sort(CompareMaterialByLevel);

        UnitInventory.ActivationOption type = UnitInventory.ActivationOption.MultiSelect;
        // A zero value is cast straight to the filter enum.
        UnitInventory.UnitFilter filter = (UnitInventory.UnitFilter)0;
        // Emptied first so that Initialize repopulates the list from scratch with the new
        // exclusions when this runs again after a strengthening.
        unitInventory.RemoveAllItem();
        unitInventory.Initialize(type, filter, exceptionlist);
        unitInventory.SetMultiClickDelegate(OnUnitItemClick);
    }

    /// <summary>
    /// Fills the target's stat panel: the left labels use the stats for the current grade (argument
    /// -1), the right labels those for strength grade + 1. OnCloseResult passes max true when the
    /// target has reached its maximum strength grade, which blanks the right column and the cost.
    /// </summary>
    void UpdateInfo(bool max = false)
    {
        if (targetSerial > 0)
        {
            // Keeps the target out of its own material list; this runs on every refresh because
            // InitInventory repopulates the list.
            unitInventory.RemoveItem(targetSerial);
            unitInventory.Refresh();

            // When the screen was opened from UnitMgrScene, the serial is stored for that screen;
            // OnCloseResult resets the same key to 0.
            if (CommonTools.LastLevelName == "UnitMgrScene")
            {
                MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", targetSerial);
            }
        }

        // Read again from UserDB instead of using targetCharacter, so after a strengthening the
        // record stored by OnCharacterStrengthResult is what gets shown.
        UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(targetSerial);
        UIAnimationCharacter anim = targetSprite.GetComponent<UIAnimationCharacter>();
        anim.isAlwaysIdle = false;
        anim.SetCharacter(userData.characterID, userData.strengthGrade, 0.55f);

        NameLabel.text = string.Empty;
        StrengthLabel_1.text = userData.GetHPStat(-1).ToString();
        PowerLabel_1.text = userData.GetPowerStat(-1).ToString();
        DefenceLabel_1.text = userData.GetDefenseStat(-1).ToString();
        SpeedLabel_1.text = userData.GetSpeedStat(-1).ToString();
        WeightLabel_1.text = userData.GetMassStat(-1).ToString();

        GameDB.CharacterClassInfo classInfo = userData.GetClassInfo();
        if (classInfo != null)
        {
            StrengthDescClassIcon.spriteName = CharacterHelper.GetClassIcon(userData.characterInfo.classType);
            StrengthDescLabel_1.text = classInfo.strength_desc;
            StrengthDescLabel_2.text = classInfo.strength_desc_before;
            StrengthDescLabel_3.text = classInfo.strength_desc_after;
        }

        StrengthGradeLabel_0.text = string.Format("+{0}", userData.strengthGrade);
        StrengthGradeLabel_1.text = string.Format("+{0}", userData.strengthGrade);
        // The level label is found by name among the children of NameLabel's parent, so that
        // parent must keep a child called Level.
        NameLabel.transform.parent.FindChild("Level").GetComponent<UILabel>().text = "Lv " + userData.level.ToString();

        ClassGrade go = targetGrade.GetComponent<ClassGrade>();
        go.UpdateGrade(userData.characterInfo.grade);

        // Example: at strength grade 4 the right column reads +5 and shows each stat getter's
        // value for 5.
        if (false == max)
        {
            StrengthGradeLabel_2.text = string.Format("+{0}", userData.strengthGrade + 1);
            StrengthLabel_2.text = userData.GetHPStat(userData.strengthGrade + 1).ToString();
            PowerLabel_2.text = userData.GetPowerStat(userData.strengthGrade + 1).ToString();
            DefenceLabel_2.text = userData.GetDefenseStat(userData.strengthGrade + 1).ToString();
            SpeedLabel_2.text = userData.GetSpeedStat(userData.strengthGrade + 1).ToString();
            WeightLabel_2.text = userData.GetMassStat(userData.strengthGrade + 1).ToString();

            CostLabel.text = UnitSlotHelper.GetStrengthCost(targetSerial).ToString();
		}
		else
		{
            StrengthGradeLabel_2.text = string.Empty;
            StrengthLabel_2.text = string.Empty;
            PowerLabel_2.text = string.Empty;
            DefenceLabel_2.text = string.Empty;
            SpeedLabel_2.text = string.Empty;
            WeightLabel_2.text = string.Empty;

            CostLabel.text = string.Empty;
        }

        ClassIcon.spriteName = CharacterHelper.GetClassIcon(userData.characterInfo.classType);
    }

    /// <summary>
    /// SelectMaterial updates the dictionaries before the redraw, so the slots and the strength
    /// button reflect this click.
    /// </summary>
    public void OnUnitItemClick(UnitInventory.ItemData item, bool select)
    {
        SelectMaterial(item.characterSerial, select, item);
        UpdateMaterialCharacter();
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ArrangeStrengthMaterial);
    }

    /// <summary>
    /// Checks run in order: max grade first, then silver, then the material rules. Only when
    /// CanStartStrength returns an empty string does the Y/N popup appear, whose submit leads to
    /// OnConfirmStrength; otherwise its message is shown with OK.
    /// </summary>
    void OnStartStrength()
    {
        if (CheckStrengthMax())
        {
            CommonTools.MessageBox(Localization.instance.Get("GAMEERR_122")
                , UIPopupType.OK
                , null
                , null
                , null);

            return;
        }

        bool canstrengh = CommonTools.CheckMoney(MoneyType.Silver, UnitSlotHelper.GetStrengthCost(targetSerial));
        if (canstrengh == false)
        {
            return;
        }

        string available = CanStartStrength();
        if (available == string.Empty)
        {
            CommonTools.MessageBox(Localization.instance.Get("STRENGTH_READY")
                , UIPopupType.YN
                , OnConfirmStrength
                , null
                , null);

            FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickStartStrength);
        }
        else
        {
            CommonTools.MessageBox(available
                , UIPopupType.OK
                , null
                , null
                , null);
        }
    }

    /// <summary>
    /// Same checks as OnStartStrength without the max-grade check, run only when the popup state is
    /// SUBMIT.
    /// </summary>
    public void OnPopupStrength(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            bool canstrengh = CommonTools.CheckMoney(MoneyType.Silver, UnitSlotHelper.GetStrengthCost(targetSerial));
            if (canstrengh == false)
            {
                return;
            }

            string available = CanStartStrength();
            if (available == string.Empty)
            {
                CommonTools.MessageBox(Localization.instance.Get("STRENGTH_READY")
                    , UIPopupType.YN
                    , OnConfirmStrength
                    , null
                    , null);

                FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickStartStrength);
            }
            else
            {
                CommonTools.MessageBox(available
                    , UIPopupType.OK
                    , null
                    , null
                    , null);
            }
        }
    }

    /// <summary>
    /// Input is locked before the request and unlocked first thing in OnCharacterStrengthResult, so
    /// both its error and success paths release it. Each slot's keys are copied into a new list; an
    /// unused slot sends an empty list.
    /// </summary>
    public void OnConfirmStrength(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            CommonTools.LockInputForNGUI();

            StartCoroutine(NetworkManager.instance.RequestCharacterStrength(
                targetSerial,
                new List<long>(material_1.Keys),
                new List<long>(material_2.Keys),
                new List<long>(material_3.Keys),
                OnCharacterStrengthResult));

            FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.StartStrength);
        }
    }

    /// <summary>
    /// Reads SUCCESS, DEST_CHARACTER (the target's full new record), MAT_CHARACTER (consumed
    /// serials), COST and the optional DAILY_QUEST from the reply. SUCCESS only reaches the result
    /// UI: the target record, the removed materials and the silver are applied either way.
    /// </summary>
    void OnCharacterStrengthResult(Dictionary<string, object> result, string error)
    {
        CommonTools.UnlockInputForNGUI();

        if (false == string.IsNullOrEmpty(error))
        {
            // On error nothing in UserDB or on screen changes, and the current picks stay in
            // place.
            return;
        }

        bool success = Convert.ToBoolean(result["SUCCESS"]);

        // The server's record replaces the local one, so UpdateInfo and CheckStrengthMax later see
        // the new strength grade.
        UserDB.UserOwnedCharacter userData = new UserDB.UserOwnedCharacter(result["DEST_CHARACTER"] as Dictionary<string, object>);
        UserDB.instance.SetUserOwnedCharacter(userData);

        // Consumed serials leave UserDB now but stay in the inventory list until OnCloseResult
        // removes them using materialSerials.
        List<object> materialData = result["MAT_CHARACTER"] as List<object>;
        foreach (object item in materialData)
        {
            long serial = Convert.ToInt64(item);
            UserDB.instance.RemoveUserOwnedCharacter(serial);
            materialSerials.Add(serial);
        }

        int cost = Convert.ToInt32(result["COST"]);
        // Silver is reduced locally by the cost the server reports.
        UserDB.instance.silver -= cost;

        if (result.ContainsKey("DAILY_QUEST"))
        {
            Dictionary<string, object> daily = result["DAILY_QUEST"] as Dictionary<string, object>;
            NetworkCommonHandler.instance.OnDailyQuestComplete(daily);
        }

        // Slides the panels away while the result UI is shown; OnCloseResult plays the same tweens
        // back.
        StartCoroutine(MovePosition());
        // OnCloseResult runs when the result UI is closed and prepares the screen for another
        // round.
        CharacterResultUINew.SetCloseDelegate(OnCloseResult);
        CharacterResultUINew.ShowStrengthUI(targetSerial, userData.exp, success);
        ExternalSDKManager.UniqueInstance.sendTapjoyEvent
            ("Player",
            "Strength",
            userData.characterID.ToString(),
            "Strength",
            1);



        /*
		 * Strength_Group
		  "1 : 1~10, 
		   2 : 11~20, 
		   3 : 21~30, 
		   4 : 31~40, 
		   5 : 41~50"
		 * */

        if (userData != null)
        {
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
            int group = 0;

            // Buckets run 1–10 → 1 (grade 0 also lands in 1), 11–20 → 2, up to above 40 → 5. For
            // example, strength grade 25 fails the >40 and >30 tests and passes >20, giving group
            // 3.
            if (userData.strengthGrade > 40)
            {
                group = 5;
            }
            else if (userData.strengthGrade > 30)
            {
                group = 4;
            }
            else if (userData.strengthGrade > 20)
            {
                group = 3;
            }
            else if (userData.strengthGrade > 10)
            {
                group = 2;
            }
            else
            {
                group = 1;
            }

            data.Add(new KeyValuePair<string, string>("Strength_Group", group.ToString()));
            data.Add(new KeyValuePair<string, string>("Character_ID", userData.characterID.ToString()));
            data.Add(new KeyValuePair<string, string>("Strength_Grade", userData.strengthGrade.ToString()));

            ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("CharacterStrength", data);
        }
    }

    /// <summary>
    /// Slides LeftUI and RightUI off-screen horizontally and plays the top panel's tween forward. A
    /// TweenPosition is added on first use, and from and to are set each time so a replay starts at
    /// the docked x positions (-214 and 263) and ends at -1300 and 1300. All the work happens
    /// before the single yield.
    /// </summary>
    IEnumerator MovePosition()
    {		
		TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play(true);
		
		if (LeftUI.GetComponent<TweenPosition>())
        {
            LeftUI.GetComponent<TweenPosition>().from = new Vector3(-214, -33, -1);
		}
		else
		{
			LeftUI.AddComponent<TweenPosition>().from = new Vector3(-214, -33, -1);
		}
         LeftUI.GetComponent<TweenPosition>().to = new Vector3(-1300, -33, -1);

        if (RightUI.GetComponent<TweenPosition>())
        {
            RightUI.GetComponent<TweenPosition>().from = new Vector3(263, -33, -1);
        }
        else
        {
            RightUI.AddComponent<TweenPosition>().from = new Vector3(263, -33, -1);
        }
        RightUI.GetComponent<TweenPosition>().to = new Vector3(1300, -33, -1);

        CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), true);
        CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), true);

        yield return null;
	}

    /// <summary>
    /// Returns to the previous scene whatever the popup state is.
    /// </summary>
    public void OnConfirmAwakeningDone(UIPopupState state)
    {
        CommonTools.BackToLastLevel();
    }

    /// <summary>
    /// Restores the screen after the result UI closes. Consumed materials leave the list and the
    /// picks are cleared; then InitMaterialCharacter reloads strengthInfo and materialIds for the
    /// new grade before InitInventory rebuilds exclusions and candidates from them. The target is
    /// removed last because Initialize repopulates the list.
    /// </summary>
    public void OnCloseResult()
    {
        // Clears the serial that UpdateInfo may have stored for UnitMgrScene.
        MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", 0);

		TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play(false);
		// Plays backward the TweenPosition components that MovePosition added or set up.
		CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), false);
        CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), false);

        foreach (long serial in materialSerials)
        {
            unitInventory.RemoveItem(serial);
        }
        unitInventory.Refresh(true);
		unitInventory.ResetPosition();
		
        materialSerials.Clear();
        material_1.Clear();
        material_2.Clear();
        material_3.Clear();

        // At the maximum grade the next-grade column is blanked instead of being computed for a
        // grade beyond the limit.
        if(false == CheckStrengthMax())
        {
            UpdateInfo();
        }
        else
        {
            UpdateInfo(max: true);
		}

        InitMaterialCharacter();
        UpdateMaterialCharacter();
        InitInventory();
        unitInventory.RemoveItem(targetSerial);
        unitInventory.Refresh();
    }

    /// <summary>
    /// Writes the target serial back under the key Awake reads, so that Awake finds the same target
    /// if this scene is loaded again.
    /// </summary>
    public void OnOpenRandomCharacter()
    {
        MemPlayerPrefs.instance.SetInt64("UnitTrainingScene.TrainingCharacterSrl", targetSerial);
        CommonTools.LoadLevel("RandomCharacter");
    }

    void OnHelp()
    {
        UIPopup popup = CommonTools.MessageBox
            (Localization.instance.Get("STRENGTH_HELP")
            , UIPopupType.OK
            , null
            , null
            , null);

        // Left pivot for the multi-line help text.
        popup.SetContentsPivot(UIWidget.Pivot.Left);
    }

    /// <summary>
    /// Opens the detail view only when there is a target serial and UserDB still has its record.
    /// </summary>
    void OnTargetDetailButton()
    {
        if (targetSerial > 0)
        {
            UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(targetSerial);
            if (character != null)
            {
                CharacterInfoUI.Show(character);
            }
        }
    }

    /// <summary>
    /// Returns false when there is no target serial or UserDB has no record for it; otherwise
    /// returns the record's own max-grade check.
    /// </summary>
    bool CheckStrengthMax()
    {
        bool strengthMax = false;

        if(targetSerial > 0)
        {
            UserDB.UserOwnedCharacter changeCharacter = UserDB.instance.GetUserOwnedCharacter(targetSerial);

            if(null != changeCharacter)
            {
                return changeCharacter.IsMaxStrengthGrade();
            }
        }
        return strengthMax;
    }

    /// <summary>
    /// Reloads the target's table row and materialIds, lays the slots out and draws each one from
    /// scratch. An id slot shows the required character, dimmed while empty; a grade slot shows a
    /// random-material placeholder for grade |id| - 1 and is never dimmed. Zero slots are left as
    /// they are, and the strength button is set last.
    /// </summary>
    private void InitMaterialCharacter()
    {
        targetCharacter = UserDB.instance.GetUserOwnedCharacter(targetSerial);
        strengthInfo = GameDB.instance.GetCharacterStrengthInfo(targetCharacter.strengthGrade);

        int classType = (int)targetCharacter.characterInfo.classType;
        // Cleared first so the list keeps exactly three entries when this runs again after a
        // strengthening.
        materialIds.Clear();
        materialIds.Add(strengthInfo.material_1[classType]);
        materialIds.Add(strengthInfo.material_2[classType]);
        materialIds.Add(strengthInfo.material_3[classType]);

        // The layout is chosen before the slots are drawn, since it shows or hides the slot
        // objects.
        DisplayMaterialInfo();

        if (materialIds[0] > 0)
        {
            unitDisplaySlot_1.SetCharacterID(materialIds[0], UnitDisplaySlot.Option.Material);
            if (material_1.Count == 0)
            {
                unitDisplaySlot_1.SetBlackAlpha(true);
                removeMaterialButton_1.SetActive(false);
            }
            else
            {
                unitDisplaySlot_1.SetBlackAlpha(false);
                removeMaterialButton_1.SetActive(true);

                // The frame marks a full slot, for example 3 required and 3 picked; SelectMaterial
                // never files more than the required count.
                if (material_1.Count >= strengthInfo.material_1_count)
                {
                    unitDisplaySlot_1.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_1.SetSelectFrame(false);
                }
            }

            need_material_1_count.text = strengthInfo.material_1_count.ToString();
            current_material_1_count.text = material_1.Count.ToString();
        }
        else if (materialIds[0] < 0)
        {
            // Only the first grade slot is reset before it becomes a placeholder; the other two
            // call SetRandomMaterialSlot directly.
            unitDisplaySlot_1.ResetSlotItem();

            int grade = Math.Abs(materialIds[0]) - 1;
            unitDisplaySlot_1.SetRandomMaterialSlot(grade);
            if (material_1.Count == 0)
            {
                unitDisplaySlot_1.SetBlackAlpha(false);
                removeMaterialButton_1.SetActive(false);
            }
            else
            {
                unitDisplaySlot_1.SetBlackAlpha(false);
                removeMaterialButton_1.SetActive(true);

                if (material_1.Count >= strengthInfo.material_1_count)
                {
                    unitDisplaySlot_1.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_1.SetSelectFrame(false);
                }
            }
        
        need_material_1_count.text = strengthInfo.material_1_count.ToString();
            current_material_1_count.text = material_1.Count.ToString();
        }

        if (materialIds[1] > 0)
        {
            unitDisplaySlot_2.SetCharacterID(materialIds[1], UnitDisplaySlot.Option.Material);
            if (material_2.Count == 0)
            {
                unitDisplaySlot_2.SetBlackAlpha(true);
                removeMaterialButton_2.SetActive(false);
            }
            else
            {
                unitDisplaySlot_2.SetBlackAlpha(false);
                removeMaterialButton_2.SetActive(true);

                if (material_2.Count >= strengthInfo.material_2_count)
                {
                    unitDisplaySlot_2.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_2.SetSelectFrame(false);
                }
            }

            need_material_2_count.text = strengthInfo.material_2_count.ToString();
            current_material_2_count.text = material_2.Count.ToString();
        }

        else if (materialIds[1] < 0)
        {
            int grade = Math.Abs(materialIds[1]) - 1;
            unitDisplaySlot_2.SetRandomMaterialSlot(grade);
            if (material_2.Count == 0)
            {
                unitDisplaySlot_2.SetBlackAlpha(false);
                removeMaterialButton_2.SetActive(false);
            }
            else
            {
                unitDisplaySlot_2.SetBlackAlpha(false);
                removeMaterialButton_2.SetActive(true);

                if (material_2.Count >= strengthInfo.material_2_count)
                {
                    unitDisplaySlot_2.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_2.SetSelectFrame(false);
                }
            }

            need_material_2_count.text = strengthInfo.material_2_count.ToString();
            current_material_2_count.text = material_2.Count.ToString();
        }

        if (materialIds[2] > 0)
        {
            unitDisplaySlot_3.SetCharacterID(materialIds[2], UnitDisplaySlot.Option.Material);            
            if (material_3.Count == 0)
            {
                unitDisplaySlot_3.SetBlackAlpha(true);
                removeMaterialButton_3.SetActive(false);
            }
            else
            {
                unitDisplaySlot_3.SetBlackAlpha(false);
                removeMaterialButton_3.SetActive(true);

                if (material_3.Count >= strengthInfo.material_3_count)
                {
                    unitDisplaySlot_3.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_3.SetSelectFrame(false);
                }
            }

            need_material_3_count.text = strengthInfo.material_3_count.ToString();
            current_material_3_count.text = material_3.Count.ToString();
        }

        else if (materialIds[2] < 0)
        {
            int grade = Math.Abs(materialIds[2]) - 1;
            unitDisplaySlot_3.SetRandomMaterialSlot(grade);
            if (material_3.Count == 0)
            {
                unitDisplaySlot_3.SetBlackAlpha(false);
                removeMaterialButton_3.SetActive(false);
            }
            else
            {
                unitDisplaySlot_3.SetBlackAlpha(false);
                removeMaterialButton_3.SetActive(true);

                if (material_3.Count >= strengthInfo.material_3_count)
                {
                    unitDisplaySlot_3.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_3.SetSelectFrame(false);
                }
            }

            need_material_3_count.text = strengthInfo.material_3_count.ToString();
            current_material_3_count.text = material_3.Count.ToString();
        }
        
        //강화 버튼 활성화
        if (CanStartStrength() != string.Empty)
        {
            // Enabled exactly when CanStartStrength would let OnStartStrength go on to the
            // confirmation popup.
            strengthButton.isEnabled = false;
        }
        else
        {
            strengthButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Redraws the slots after a pick changes, without reloading the table row. A filled slot shows
    /// the character of the last key in its dictionary's enumeration order, so a grade slot shows a
    /// real pick in place of its placeholder; an emptied grade slot gets its placeholder back,
    /// undimmed.
    /// </summary>
    private void UpdateMaterialCharacter()
    {
        if (materialIds[0] == 0)
        { 
            //사용 하지 않습니다.
        }
        else
        { 
            //있습니다.
            if (material_1.Count == 0)
            {
                unitDisplaySlot_1.SetSelectFrame(false);
                unitDisplaySlot_1.SetBlackAlpha(true);
                removeMaterialButton_1.SetActive(false);

                if (materialIds[0] < 0)
                {
                    int grade = Math.Abs(materialIds[0]) - 1;
                    unitDisplaySlot_1.SetRandomMaterialSlot(grade);
                    unitDisplaySlot_1.SetBlackAlpha(false);
                }
            }
            else
            {
                // The keys are copied into a list so the last one can be indexed.
                List<long> keys = new List<long>(material_1.Keys);
                long lastserial = keys[keys.Count - 1];
                int characterID = UserDB.instance.GetUserOwnedCharacter(lastserial).characterID;
                unitDisplaySlot_1.SetCharacterID(characterID, UnitDisplaySlot.Option.Material);
                unitDisplaySlot_1.SetBlackAlpha(false);
                removeMaterialButton_1.SetActive(true);

                if (material_1.Count >= strengthInfo.material_1_count)
                {
                    unitDisplaySlot_1.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_1.SetSelectFrame(false);
                }
            }

            need_material_1_count.text = strengthInfo.material_1_count.ToString();
            current_material_1_count.text = material_1.Count.ToString();
        }

        if (materialIds[1] == 0)
        {
            //사용 하지 않습니다.
        }
        else
        {
            //있습니다.
            if (material_2.Count == 0)
            {
                unitDisplaySlot_2.SetSelectFrame(false);
                unitDisplaySlot_2.SetBlackAlpha(true);
                removeMaterialButton_2.SetActive(false);

                if (materialIds[1] < 0)
                {
                    int grade = Math.Abs(materialIds[1]) - 1;
                    unitDisplaySlot_2.SetRandomMaterialSlot(grade);
                    unitDisplaySlot_2.SetBlackAlpha(false);
                }
            }
            else
            {
                List<long> keys = new List<long>(material_2.Keys);
                long lastserial = keys[keys.Count - 1];
                int characterID = UserDB.instance.GetUserOwnedCharacter(lastserial).characterID;
                unitDisplaySlot_2.SetCharacterID(characterID, UnitDisplaySlot.Option.Material);
                unitDisplaySlot_2.SetBlackAlpha(false);
                removeMaterialButton_2.SetActive(true);

                if (material_2.Count >= strengthInfo.material_2_count)
                {
                    unitDisplaySlot_2.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_2.SetSelectFrame(false);
                }
            }

            need_material_2_count.text = strengthInfo.material_2_count.ToString();
            current_material_2_count.text = material_2.Count.ToString();            
        }

        if (materialIds[2] == 0)
        {
            //사용 하지 않습니다.
        }
        else
        {
            //있습니다.
            if (material_3.Count == 0)
            {
                unitDisplaySlot_3.SetSelectFrame(false);
                unitDisplaySlot_3.SetBlackAlpha(true);
                removeMaterialButton_3.SetActive(false);

                if (materialIds[2] < 0)
                {
                    int grade = Math.Abs(materialIds[2]) - 1;
                    unitDisplaySlot_3.SetRandomMaterialSlot(grade);
                    unitDisplaySlot_3.SetBlackAlpha(false);
                }

            }
            else
            {
                List<long> keys = new List<long>(material_3.Keys);
                long lastserial = keys[keys.Count - 1];
                int characterID = UserDB.instance.GetUserOwnedCharacter(lastserial).characterID;
                unitDisplaySlot_3.SetCharacterID(characterID, UnitDisplaySlot.Option.Material);
                unitDisplaySlot_3.SetBlackAlpha(false);
                removeMaterialButton_3.SetActive(true);

                if (material_3.Count >= strengthInfo.material_3_count)
                {
                    unitDisplaySlot_3.SetSelectFrame(true);
                }
                else
                {
                    unitDisplaySlot_3.SetSelectFrame(false);
                }
            }

            need_material_3_count.text = strengthInfo.material_3_count.ToString();
            current_material_3_count.text = material_3.Count.ToString();
        }

        //강화 버튼 활성화
        if (CanStartStrength() != string.Empty)
        {
            strengthButton.isEnabled = false;
        }
        else
        {
            strengthButton.isEnabled = true;
        }
    }
    
    /// <summary>
    /// Chooses the layout from materialTypeCount alone. With 3 every slot shows and sourceObj sits
    /// at x 0. With 2 the third slot, its remove button, the second plus icon and its counter are
    /// hidden and sourceObj moves to x 94. With 1 the second slot's widgets are hidden too and
    /// sourceObj moves to x 163. A count of 0 changes nothing, and y and z are kept.
    /// </summary>
    private void DisplayMaterialInfo()
    {
        if(materialTypeCount == 3)
        {
            unitDisplaySlot_3.gameObject.SetActive(true);
            plusIcon_1.SetActive(true);
            materialCount_2.SetActive(true);

            unitDisplaySlot_2.gameObject.SetActive(true);
            plusIcon_0.SetActive(true);
            materialCount_1.SetActive(true);

            unitDisplaySlot_1.gameObject.SetActive(true);
            materialCount_0.SetActive(true);

            sourceObj.transform.localPosition = new Vector3(0, sourceObj.transform.localPosition.y, sourceObj.transform.localPosition.z);
        }

        if (materialTypeCount == 2)
        {
            unitDisplaySlot_3.gameObject.SetActive(false);
            removeMaterialButton_3.SetActive(false);
            plusIcon_1.SetActive(false);
            materialCount_2.SetActive(false);

            unitDisplaySlot_2.gameObject.SetActive(true);
            plusIcon_0.SetActive(true);
            materialCount_1.SetActive(true);

            unitDisplaySlot_1.gameObject.SetActive(true);
            materialCount_0.SetActive(true);

            sourceObj.transform.localPosition = new Vector3(94, sourceObj.transform.localPosition.y, sourceObj.transform.localPosition.z);
        }
        else if (materialTypeCount == 1)
        {
            unitDisplaySlot_3.gameObject.SetActive(false);
            removeMaterialButton_3.SetActive(false);
            plusIcon_1.SetActive(false);
            materialCount_2.SetActive(false);

            unitDisplaySlot_2.gameObject.SetActive(false);
            removeMaterialButton_2.SetActive(false);
            plusIcon_0.SetActive(false);
            materialCount_1.SetActive(false);

            unitDisplaySlot_1.gameObject.SetActive(true);
            materialCount_0.SetActive(true);

            sourceObj.transform.localPosition = new Vector3(163, sourceObj.transform.localPosition.y, sourceObj.transform.localPosition.z);

        }
    }

    /// <summary>
    /// Files a tapped inventory item into a slot or takes it back out. Exact-id slots come first,
    /// but through the else-if chain only the first slot whose id equals the character's id is
    /// considered; if that slot is full, the grade slots are tried in order and the first one with
    /// room takes the item.
    /// </summary>
    void SelectMaterial(long characterSrl, bool selected, UnitInventory.ItemData itemData)
    {
        UserDB.UserOwnedCharacter charaData = UserDB.instance.GetUserOwnedCharacter(characterSrl);

        if (selected == true)
        {
            if (charaData.characterID == materialIds[0] && materialIds[0] > 0)
            {
                if (material_1.Count < strengthInfo.material_1_count)
                {
                    material_1.Add(characterSrl, itemData);
                    return;
                }
            }
            else if (charaData.characterID == materialIds[1] && materialIds[1] > 0)
            {
                if (material_2.Count < strengthInfo.material_2_count)
                { 
                    material_2.Add(characterSrl, itemData);
                    return;   
                }
            }
            else if (charaData.characterID == materialIds[2] && materialIds[2] > 0)
            {
                if (material_3.Count < strengthInfo.material_3_count)
                { 
                    material_3.Add(characterSrl, itemData);
                    return;
                }
            }

            // Each grade slot is tested in turn, so a character that fits grade slots 0 and 1
            // fills slot 0 first and goes to slot 1 once slot 0 holds its required count.
            if (charaData.grade == Math.Abs(materialIds[0]) - 1 && materialIds[0] < 0)
            {
                if (material_1.Count < strengthInfo.material_1_count)
                {
                    material_1.Add(characterSrl, itemData);
                    return;
                }
            }
            if (charaData.grade == Math.Abs(materialIds[1]) - 1 && materialIds[1] < 0)
            {
                if (material_2.Count < strengthInfo.material_2_count)
                { 
                    material_2.Add(characterSrl, itemData);
                    return;
                }
            }
            if (charaData.grade == Math.Abs(materialIds[2]) - 1 && materialIds[2] < 0)
            {
                if (material_3.Count < strengthInfo.material_3_count)
                { 
                    material_3.Add(characterSrl, itemData);
                    return;
                }
            }

            // Reached when no slot accepted the item, for example when the matching slot already
            // holds its required count; the inventory selection is reverted so the list and the
            // dictionaries agree.
            itemData.SetSelectedForceWithUi(false);
        }
        else
        {   
            //강화 재료 비었는지 체크 후 빈칸 없애주기
            if(0 < material_1.Count)
            {
                // On deselection each slot is searched in turn and the search stops at the first
                // hit, so a serial held nowhere changes nothing. removeKey stays 0 when nothing is
                // found, so this relies on serials being positive.
                long removeKey = 0;
                foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_1)
                {
                    if (pair.Key == characterSrl)
                    {
                        removeKey = pair.Key;
                        break;
                    }
                }

                if (removeKey > 0)
                {
                    // Unselected in the inventory while the dictionary still holds the item, then
                    // removed.
                    material_1[removeKey].SetSelectedForceWithUi(false);
                    material_1.Remove(removeKey);
                    return;
                }
            }

            if(0 < material_2.Count)
            {
                long removeKey = 0;
                foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_2)
                {
                    if (pair.Key == characterSrl)
                    {
                        removeKey = pair.Key;
                        break;
                    }
                }

                if (removeKey > 0)
                {
                    material_2[removeKey].SetSelectedForceWithUi(false);
                    material_2.Remove(removeKey);
                    return;
                }
            }

            if(0 < material_3.Count)
            {
                long removeKey = 0;
                foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_3)
                {
                    if (pair.Key == characterSrl)
                    {
                        removeKey = pair.Key;
                        break;
                    }
                }

                if (removeKey > 0)
                {
                    material_3[removeKey].SetSelectedForceWithUi(false);
                    material_3.Remove(removeKey);
                    return;
                }
            }
        }
    }
       
    /// <summary>
    /// Returns an empty string when the picks are valid, otherwise a localized message for the
    /// popup. With nothing picked it gives the choose-material message. Otherwise every used slot
    /// must hold exactly its required count (2 picked of 3 fails), and each pick must match the
    /// slot's id or, for a grade slot, have a characterInfo.grade equal to |id| - 1.
    /// </summary>
    string CanStartStrength()
    {
        string need = Localization.instance.Get("STRENGTH_CHOOSEMATERIAL");
        string less = Localization.instance.Get("STRENGTH_LESS_MATERIAL");

        if(0 == material_1.Count && 0 == material_2.Count && 0 == material_3.Count)
        {
            return need;
        }

        // Unused slots (id 0) skip the count check; their dictionaries stay empty, since
        // SelectMaterial files nothing into a slot whose id is zero.
        if (materialIds[0] != 0)
        {
            if (strengthInfo.material_1_count != material_1.Count)
            {
                return less;
            }
        }

        if (materialIds[1] != 0)
        {
            if (strengthInfo.material_2_count != material_2.Count)
            {
                return less;
            }
        }

        if (materialIds[2] != 0)
        {
            if (strengthInfo.material_3_count != material_3.Count)
            {
                return less;
            }
        }

        // Each pick is checked again against its current UserDB record, by id for id slots and by
        // characterInfo.grade for grade slots.
        foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_1)
        {
            UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(pair.Key);

            if (materialIds[0] > 0)
            {
                if (materialIds[0] != userData.characterID)
                {
                    return less;
                }
            }
            else if (materialIds[0] < 0)
            {
                int grade = Math.Abs(materialIds[0]) - 1;
                if (grade != userData.characterInfo.grade)
                {
                    return less;
                }
            }
        }

        foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_2)
        {
            UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(pair.Key);

            if (materialIds[1] > 0)
            {
                if (materialIds[1] != userData.characterID)
                {
                    return less;
                }
            }
            else if (materialIds[1] < 0)
            {
                int grade = Math.Abs(materialIds[1]) - 1;
                if (grade != userData.characterInfo.grade)
                {
                    return less;
                }
            }
        }

        foreach (KeyValuePair<long, UnitInventory.ItemData> pair in material_3)
        {
            UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(pair.Key);

            if (materialIds[2] > 0)
            {
                if (materialIds[2] != userData.characterID)
                {
                    return less;
                }
            }
            else if (materialIds[2] < 0)
            {
                int grade = Math.Abs(materialIds[2]) - 1;
                if (grade != userData.characterInfo.grade)
                {
                    return less;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Removes one pick, the last key in enumeration order, and unselects it in the inventory; does
    /// nothing when the slot is empty. The buttons for slots 2 and 3 work the same way on their own
    /// dictionaries.
    /// </summary>
    void OnRemoveMaterialButton_1()
    {
        if (0 < material_1.Count)
        {
            List<long> keys = new List<long>(material_1.Keys);
            long lastserial = keys[keys.Count - 1];
            material_1[lastserial].SetSelectedForceWithUi(false);
            material_1.Remove(lastserial);

            UpdateMaterialCharacter();
        }
    }

    void OnRemoveMaterialButton_2()
    {
        if (0 < material_2.Count)
        {
            List<long> keys = new List<long>(material_2.Keys);
            long lastserial = keys[keys.Count - 1];
            material_2[lastserial].SetSelectedForceWithUi(false);
            material_2.Remove(lastserial);
            
            UpdateMaterialCharacter();
        }
    }

    void OnRemoveMaterialButton_3()
    {
        if (0 < material_3.Count)
        {
            List<long> keys = new List<long>(material_3.Keys);
            long lastserial = keys[keys.Count - 1];
            material_3[lastserial].SetSelectedForceWithUi(false);
            material_3.Remove(lastserial);

            UpdateMaterialCharacter();
        }
    }

    /// <summary>
    /// Clicks top candidates per slot through unitInventory.OnUnitItemClicked instead of writing to
    /// the dictionaries itself. Only the first min(candidates, required) entries are looked at:
    /// with 5 candidates and 3 required, entries 0 to 2 are tried, and one that is already selected
    /// or missing from the inventory is skipped without moving on to entry 3.
    /// </summary>
    void OnAutoArrange()
    {
        int[] needList = { strengthInfo.material_1_count, strengthInfo.material_2_count, strengthInfo.material_3_count };

        for (int i = 0; i < materialIds.Count; i++)
        {
            int end = Mathf.Min(listAutoArrange[i].Count, needList[i]);
            for (int j = 0; j < end; j++)
            {
                UnitInventory.ItemData itemData = unitInventory.GetInvenItemData(listAutoArrange[i][j]);
                if (itemData != null && itemData.selected == false)
                {
                    unitInventory.OnUnitItemClicked(itemData);
                }
            }
        }
    }

    /// <summary>
    /// Only appends; the order comes from the sorts at the end of InitInventory.
    /// </summary>
    void AddSortedListAutoArrange(int mat_index, long characterSerial)
    {
        listAutoArrange[mat_index].Add(characterSerial);
    }

    /// <summary>
    /// Orders candidates by descending priority point, so the highest-scoring material comes first;
    /// a serial with no UserDB record sorts after every serial that has one.
    /// </summary>
    int CompareMaterialByLevel(long srl_l, long srl_r)
    {
        UserDB.UserOwnedCharacter l = UserDB.instance.GetUserOwnedCharacter(srl_l); ;
        UserDB.UserOwnedCharacter r = UserDB.instance.GetUserOwnedCharacter(srl_r); ;

        if (l == null || r == null)
        {
            if (l == null && r == null)
                return 0;
            else if (l == null)
                return 1;
            else if (r == null)
                return -1;
        }

        double l_point = 0;
        double r_point = 0;

        // Mask for the low two bits of ext_data, tested in CalcPriorityPoint.
        byte isMaterial = 3; // 1 + 2;

        l_point = CalcPriorityPoint(l, isMaterial);
        r_point = CalcPriorityPoint(r, isMaterial);

        if (r_point > l_point)
            return 1;
        else if (r_point < l_point)
            return -1;
        return 0;
    }

    /// <summary>
    /// Scores a candidate, with the three reciprocals favouring low grade, level and strength
    /// grade. Grade 2, level 1, strength grade 0 gives 1/3 + 1 + 1 ≈ 2.33, while grade 4, level 10,
    /// strength grade 5 gives 0.2 + 0.1 + 0.167 ≈ 0.47. With non-negative grades and a level of at
    /// least 1 these terms total at most 3, so the bonuses below decide the order first. A level of
    /// 0 makes 1d / level positive infinity instead of throwing.
    /// </summary>
    double CalcPriorityPoint(UserDB.UserOwnedCharacter character, byte isMaterial)
    {
        double point = 0d;
        // grade
        point += 1d / (character.grade + 1d);
        // level
        point += 1d / character.level;
        // strengthGrade
        point += 1d / (character.strengthGrade + 1d);

        // special material
        if (character.characterInfo.race == CharacterRace.StrengthMaterial)
        {
            // This bonus puts strength-material characters ahead of every other candidate.
            point += 256;
        }

        // except
        if (((byte)(int)character.characterInfo.ext_data & isMaterial) == 0)
        {
            // The bonus applies when ext_data has neither of the two low bits set: a value of 4
            // gets it, 2 does not.
            point += 128;
        }

        return point;
    }

    /// <summary>
    /// Loads the IllustBook scene.
    /// </summary>
    public void OnOpenIllustBookScene()
    {
        CommonTools.LoadLevel("IllustBook");
    }
}
