/*
 * Fills the detail screen for UserDB.selectedDungeonId with backgrounds, title, stage count, team
 * and enemy grades, up to five enemy slots, a marker shown when the dungeon was cleared at any
 * time or today, and the reward grade range. Start wires the back button and calls Init. The start
 * button leads through a Yes/No confirm to an enter request, and its reply stores the returned
 * progress in UserDB before the DungeonStage scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DungeonInfo : MonoBehaviour
{
    public UITexture bg;
    public UITexture bg2;
    public GameObject backButton;
    private GameObject dungeoninfo = null;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;
        bg2.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("Dungeon_BG_1") as Texture;

        // UIButtonMessage calls the method by this name string, so renaming Back breaks the back
        // button.
        UIButtonMessage backbtn = backButton.GetComponent<UIButtonMessage>();
        backbtn.target = gameObject;
        backbtn.functionName = "Back";

        Init();

        FETutorial.TutorialStart();
    }

    public void Init()
    {
        GameObject UI_ROOT = GameObject.Find("UI Root (2D)");
        dungeoninfo = UI_ROOT.transform.Find("Camera/Anchor/DungeonInfo").gameObject;

        int dungeon_id = UserDB.instance.selectedDungeonId;

        GameDB.DungeonInfo dinfo = GameDB.instance.GetDungeonInfo(dungeon_id);

        UILabel title = dungeoninfo.transform.Find("BaseTitle").GetComponent<UILabel>();
        title.text = dinfo.name;

        UILabel stage_num = dungeoninfo.transform.Find("DungeonStageNum").GetComponent<UILabel>();
        stage_num.text = string.Format("{0}", GameDB.instance.GetStageNumber(dungeon_id));

        UILabel enemyGrade = dungeoninfo.transform.Find("EnemyTeamGrade").GetComponent<UILabel>();
        UILabel myGrade = dungeoninfo.transform.Find("MyTeamGrade").GetComponent<UILabel>();
        UILabel enemyGradeInf = dungeoninfo.transform.Find("EnemyTeamGradeInfinity").GetComponent<UILabel>();

        myGrade.text = CharacterHelper.GetTeamGrade( CharacterHelper.GetMyTeamAndSkillPower());

        int gradeValue = dinfo.recommend_grade;
        // A negative recommend_grade means there is no numeric grade, so recommend_text is shown
        // in place of the number.
        if (gradeValue < 0) { 
            enemyGradeInf.gameObject.SetActive(true); 
            enemyGrade.gameObject.SetActive(false); 
            enemyGradeInf.text = dinfo.recommend_text; 
        
        }else{
            enemyGradeInf.gameObject.SetActive(false); 
            enemyGrade.gameObject.SetActive(true); 
            enemyGrade.text = CharacterHelper.GetTeamGradeColor(gradeValue) + gradeValue.ToString() + "[-]";     
        }

        int count = 0;
        List<int> ailist= GameDB.instance.GetFinalStageEmenylist(dungeon_id);
        // All five slots are switched on first. Only enemies with a positive id are placed, in
        // list order into consecutive slots, stopping after five, so {0, 12, 0, 7} puts 12 in slot
        // 1 and 7 in slot 2.
        for (int i = 0; i < 5; i++)
        {
            GameObject iTem = dungeoninfo.transform.Find("EnemySlotPanel/UnitArrangeSlotItem_" + (i + 1)).gameObject;
            iTem.SetActive(true);
        }
        foreach (int id in ailist)
        {
            if (count > 4) break;

            if (id > 0)
            {
                GameObject iTem = dungeoninfo.transform.Find("EnemySlotPanel/UnitArrangeSlotItem_" + (count + 1)).gameObject;
                GameDB.GameAICharacter aicharInfo = GameDB.instance.GetAICharacter(id);

                UnitArrangeSlotItem script = iTem.GetComponent<UnitArrangeSlotItem>();
                script.SetCharacter(aicharInfo);
                UIEventListener.Get(script.gameObject).onClick += OnSlotClick;

                count++;
            }
        }

        GameObject ad_dungeon = dungeoninfo.transform.Find("NoAPDungeon").gameObject;
        // Reads bit dungeon_id - 1 from both the all-time and the daily clear masks; either set
        // bit shows the marker.
        uint ad_cleared_dungeon = (UserDB.instance.dungeonInfo.cleared_dungeon & (uint)(1 << (dungeon_id - 1))) >> (dungeon_id - 1);
        uint ad_today_clear_dungeon = (UserDB.instance.dungeonInfo.today_clear_dungeon & (uint)(1 << (dungeon_id - 1))) >> (dungeon_id - 1);
        ad_dungeon.SetActive(ad_cleared_dungeon == 1 || ad_today_clear_dungeon == 1 ? true : false);

        UILabel reward_grade = dungeoninfo.transform.Find("DungeonRewardGrade").GetComponent<UILabel>();
        UILabel reward_type_label = dungeoninfo.transform.Find("DungeonRewardType").GetComponent<UILabel>();

        // Grades are stored 0-based and shown 1-based, so grade_min 0 and grade_max 2 display as 1
        // ~ 3.
        reward_grade.text = string.Format("{0} ~ {1}",(dinfo.grade_min + 1),(dinfo.grade_max + 1));
        reward_type_label.text = dinfo.text_string;
    }

    void OnOpenDungeonStage()
    {
        string msg =Localization.Localize("DUNGEON_START_CONFIRM");
        CommonTools.MessageBox(msg, UIPopupType.YN, OpenDungeonStage, null);
        
        // Runs on the tap itself, before the player answers the confirm.
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickOpenDungeonMain);
    }

    void OpenDungeonStage(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            int dungeon_id = UserDB.instance.selectedDungeonId;

            StartCoroutine(NetworkManager.instance.RequestEnterUserDungeon(dungeon_id, OnEnterDungeonResult));

            FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.StartDungeonMain);
        }
    }

    void Back()
    {
        CommonTools.LoadLevel("DungeonList");
    }

    /// <summary>
    /// Each progress key is optional and is stored only when present. When both are present,
    /// SetDungeonProgress receives the cleared progress last. Any reply without an error loads
    /// DungeonStage.
    /// </summary>
    void OnEnterDungeonResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error)) return;

        if (result.ContainsKey("DUNGEON_PROGRESS"))
        {
            int dungeon_progress = Convert.ToInt32(result["DUNGEON_PROGRESS"]);
            UserDB.instance.dungeonInfo.dungeon_progress = dungeon_progress;
            UserDB.instance.SetDungeonProgress(UserDB.instance.dungeonInfo.dungeon_progress);
        }

        if (result.ContainsKey("CLR_DUNGEON_PROGRESS"))
        {
            int clr_dungeon_progress = Convert.ToInt32(result["CLR_DUNGEON_PROGRESS"]);
            UserDB.instance.dungeonInfo.clr_dungeon_progress = clr_dungeon_progress;
            UserDB.instance.SetDungeonProgress(UserDB.instance.dungeonInfo.clr_dungeon_progress);
        }
 
        CommonTools.LoadLevel("DungeonStage");
    }

    public void OnSlotClick(GameObject sender)
    {
        UnitArrangeSlotItem script = sender.GetComponent<UnitArrangeSlotItem>();
        // A slot without an AI character shows a short warning at the pointer position instead of
        // the character panel.
        if (script.aicharacter != null)
        {
            CharacterInfoUI.Show(script.aicharacter, false, null, null, null);
        }
        else
        {
            CommonTools.ShortWarningMsg(Localization.instance.Get("UNITMANAGERSCENE_MSG02"), Input.mousePosition);
        }
    }
}
