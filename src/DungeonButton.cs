/*
 * Drives one map button for a dungeon in a list. Init stores the dungeon id and calls RefreshUI,
 * which decodes the shared UserDB dungeon progress into a DungeonState and then picks the
 * background sprite, the cooldown overlay and the free-count label from that state. OnOpenDungeon
 * later reads the same state to decide whether a tap loads the DungeonInfo or DungeonStage scene
 * or opens a crystal-cost popup whose answer goes to a network request. The result handlers write
 * crystals and progress back into UserDB and reload a scene. CooltimeTimer and IsCooltime share
 * one rule: the wait ends a configured number of minutes after dungeonInfo.lastTime.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DungeonButton : MonoBehaviour
{
    /// <summary>
    /// Set by Init. It is compared with the dungeon ids decoded from progress, and it is also used
    /// as a 1-based bit index into the per-dungeon clear masks.
    /// </summary>
    private int dungeonID;
    
    public GameObject cooltimeObj;
    public GameObject freecountObj;
    public GameObject characteSpr;
    public GameObject discoverArrow;
    
    public enum DungeonState
    {
        OPEN_NEW_DUNEON = 0,
        LAST_PLAYING,
        NOW_PLAYING,
        UNLOCK_CLEARED,
        LOCK_NOTOPEN_YET,
        LOCK_OTHER_PLAYING,
        LOCK_ALREADY_PLAYED,
    }
    
    /// <summary>
    /// RefreshUI overwrites this on every call, because both of its top-level branches assign it,
    /// so this initial value never reaches Init.
    /// </summary>
    private DungeonState state = DungeonState.NOW_PLAYING;

    void Awake()
    {
    }

    void Start()
    {
    }
    
    /// <summary>
    /// Has to run before RefreshUI or OnOpenDungeon, because both depend on dungeonID.
    /// showopendungeon only matters when this is the main dungeon and no cleared dungeon is in
    /// progress.
    /// </summary>
    public void Init(int id, bool showopendungeon)
    {
        dungeonID = id;

        GameDB.DungeonInfo dinfo = GameDB.instance.GetDungeonInfo(id);
        
        UISprite bgspr = transform.Find("MainBG").GetComponent<UISprite>();
        UILabel title = transform.Find("Title").GetComponent<UILabel>();
        UISprite hardSpr = transform.Find("Hard").GetComponent<UISprite>();
        
        title.text = dinfo.name;

        int my_power = CharacterHelper.MyTeamPower();
        // The difficulty marker stays visible when team power equals last_stage_ai_power; only
        // strictly greater power hides it.
        if (my_power > dinfo.last_stage_ai_power)
        {
            hardSpr.gameObject.SetActive(false);
        }
        else
        {
            hardSpr.gameObject.SetActive(true);
        }

        RefreshUI(showopendungeon);

        // RefreshUI sets no sprite for OPEN_NEW_DUNEON, so the locked sprite and the gate shine
        // are set here, and StartOpenEffect swaps in the open sprite later.
        if (state == DungeonState.OPEN_NEW_DUNEON)
        {
            bgspr.spriteName = "dungeon_map_lock_0";
            GameObject fxgateshine = transform.Find("FX_GateShine").gameObject;
            fxgateshine.SetActive(true);
            StartCoroutine(StartOpenEffect());
        }
    }
    
    /// <summary>
    /// Waits two seconds, then shows the open sprite and moves state to NOW_PLAYING. Until then a
    /// tap only reaches the empty OPEN_NEW_DUNEON case in OnOpenDungeon.
    /// </summary>
    public IEnumerator StartOpenEffect()
    {
        yield return new WaitForSeconds(2.0f);
        
        UISprite mainspr = transform.Find("MainBG").GetComponent<UISprite>();
        mainspr.spriteName = "dungeon_map_open_0";

        state = DungeonState.NOW_PLAYING;
    }

    public void RefreshUI(bool showopendungeon)
    {
        UISprite bgspr = transform.Find("MainBG").GetComponent<UISprite>();

        // Progress packs dungeon and stage as dungeon * 100 + stage, so 305 gives dungeon 3 here
        // and stage 5 through % 100 in OnOpenDungeon.
        int main_dungeon_id = UserDB.instance.dungeonInfo.dungeon_progress / 100;
        int clr_dungeon_id = UserDB.instance.dungeonInfo.clr_dungeon_progress / 100;
        // Extracts this dungeon's bit from the daily clear mask as 0 or 1. For dungeonID 3 the
        // mask is 1 << 2 = 4, and a stored value of 5 (binary 101) gives (5 & 4) >> 2 = 1.
        uint today_clear_dungeon = (UserDB.instance.dungeonInfo.today_clear_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);

        // With a cleared dungeon in progress, that dungeon is LAST_PLAYING and the others are
        // LOCK_OTHER_PLAYING, but a nonzero main id overrides this. With clr 2 and main 4, button
        // 4 becomes NOW_PLAYING, button 5 LOCK_NOTOPEN_YET, button 2 LAST_PLAYING and button 3
        // LOCK_OTHER_PLAYING.
        if (clr_dungeon_id > 0)
        {
            if(main_dungeon_id == 0)
            {
                if (clr_dungeon_id == dungeonID)
                    state = DungeonState.LAST_PLAYING;
                else
                    state = DungeonState.LOCK_OTHER_PLAYING;
            }
            else
            {
                if (clr_dungeon_id == dungeonID)
                    state = DungeonState.LAST_PLAYING;
                else
                    state = DungeonState.LOCK_OTHER_PLAYING;

                if (main_dungeon_id < dungeonID)
                {
                    state = DungeonState.LOCK_NOTOPEN_YET;
                }
                else if (main_dungeon_id == dungeonID)
                {
                    state = DungeonState.NOW_PLAYING;
                }
            }
        }
        else
        {
            // With no cleared dungeon in progress, the daily bit first splits already played from
            // replayable, and then the main id can override that. An equal id gives the opening or
            // current state, and a smaller nonzero id locks this dungeon as not yet open; a main
            // id of 0 keeps the daily-bit result.
            if (today_clear_dungeon == 1)
            {
                state = DungeonState.LOCK_ALREADY_PLAYED;
            }
            else
            {
                state = DungeonState.UNLOCK_CLEARED;
            }

            if (main_dungeon_id == dungeonID)
            {
                if (showopendungeon)
                {
                    state = DungeonState.OPEN_NEW_DUNEON;
                }
                else
                {
                    state = DungeonState.NOW_PLAYING;
                }
            }
            else if(main_dungeon_id> 0 && main_dungeon_id < dungeonID)
            {
                state = DungeonState.LOCK_NOTOPEN_YET;
            }
        }

        if (state == DungeonState.LOCK_NOTOPEN_YET)
        {
            bgspr.spriteName = "dungeon_map_lock_0";
        }
        else if (state == DungeonState.LOCK_OTHER_PLAYING)
        {
            bgspr.spriteName = "dungeon_map_lock_1";
        }
        else if (state == DungeonState.UNLOCK_CLEARED || state == DungeonState.LOCK_ALREADY_PLAYED)
        {
            bgspr.spriteName = "dungeon_map_open_0";
        }
        else if (state == DungeonState.NOW_PLAYING)
        {
            // Shown locked while a cleared dungeon is in progress, because a tap then opens the
            // give-up popup instead of entering.
            if (clr_dungeon_id>0)
                bgspr.spriteName = "dungeon_map_lock_1";
            else
                bgspr.spriteName = "dungeon_map_open_0";
        }
        else if (state == DungeonState.LAST_PLAYING)
        {
            bgspr.spriteName = "dungeon_map_open_1";

            ShowPlaying();

            // The give-up popups and OnResetClearedDungeon read selectedDungeonId to name and
            // abandon the dungeon in progress, so they depend on this assignment.
            UserDB.instance.selectedDungeonId = dungeonID;
        }

        bool isCooltimeDungeon = IsCooltime();
        if (isCooltimeDungeon)
        {
            // Only replayable or already played dungeons show the countdown. The locked sprite
            // replaces the open one chosen above, and CooltimeTimer restores it when the wait
            // ends.
            if (state == DungeonState.UNLOCK_CLEARED || state == DungeonState.LOCK_ALREADY_PLAYED)
            {
                bgspr.spriteName = "dungeon_map_lock_1";
                cooltimeObj.SetActive(true);
                StartCoroutine(CooltimeTimer());
            }
            else
            {
                cooltimeObj.SetActive(false);
            }
        }
        else
        {
            cooltimeObj.SetActive(false);
        }

        // Runs after the state and the cooldown are settled, because for LOCK_NOTOPEN_YET it also
        // hides cooltimeObj.
        InitFreeCount();
    }

    /// <summary>
    /// The label text depends only on the daily clear bit: a set bit shows DUNGEONRETRY_COUNT_0 and
    /// a clear bit shows DUNGEONRETRY_COUNT_1. Visibility depends only on state, and the label is
    /// shown for LOCK_OTHER_PLAYING, LOCK_ALREADY_PLAYED and UNLOCK_CLEARED.
    /// </summary>
    private void InitFreeCount()
    {
        uint today_clear_dungeon = (UserDB.instance.dungeonInfo.today_clear_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);

        UILabel count = freecountObj.transform.Find("FreeCount").GetComponent<UILabel>();

        count.text = today_clear_dungeon != 0 ? Localization.instance.Get("DUNGEONRETRY_COUNT_0") : Localization.instance.Get("DUNGEONRETRY_COUNT_1");

        if (state == DungeonState.LOCK_NOTOPEN_YET)
        {
            cooltimeObj.SetActive(false);
            freecountObj.SetActive(false);
        }
        else if (state == DungeonState.LOCK_OTHER_PLAYING)
        {
            freecountObj.SetActive(true);
        }
        else if (state == DungeonState.LOCK_ALREADY_PLAYED)
        {
            freecountObj.SetActive(true);
        }
        else if (state == DungeonState.UNLOCK_CLEARED)
        {
            freecountObj.SetActive(true);
        }
        else if (state == DungeonState.NOW_PLAYING)
        {
            freecountObj.SetActive(false);
        }
        else if (state == DungeonState.LAST_PLAYING)
        {
            freecountObj.SetActive(false);
        }
        else if (state == DungeonState.OPEN_NEW_DUNEON)
        {
            freecountObj.SetActive(false);
        }

    }

    /// <summary>
    /// Routes a tap by the state left by the last RefreshUI or StartOpenEffect. The tutorial check
    /// at the end runs for every state.
    /// </summary>
    public void OnOpenDungeon()
    {
        int main_dungeon_id = UserDB.instance.dungeonInfo.dungeon_progress / 100;
        int clr_dungeon_id = UserDB.instance.dungeonInfo.clr_dungeon_progress / 100;

        switch (state)
        {
            case DungeonState.OPEN_NEW_DUNEON:
                break;
            case DungeonState.LAST_PLAYING:
                if (clr_dungeon_id == dungeonID)
                {
                    UserDB.instance.selectedDungeonId = dungeonID;
                    int clr_dungeon_mod_id = UserDB.instance.dungeonInfo.clr_dungeon_progress % 100;

                    // Stage 0 means no stage is under way, so the DungeonInfo overview opens.
                    // Otherwise the stage number goes into currentDungeonStage and the stage scene
                    // resumes it.
                    if (clr_dungeon_mod_id == 0)
                    {
                        CommonTools.LoadLevel("DungeonInfo");
                    }
                    else
                    {
                        UserDB.instance.currentDungeonStage = clr_dungeon_mod_id;
                        CommonTools.LoadLevel("DungeonStage");
                    }
                }
                break;
            case DungeonState.NOW_PLAYING:
                // This is the main dungeon. If a cleared dungeon is also in progress, the player
                // must pay crystals to give that one up first, and the popup names it through
                // selectedDungeonId.
                if (main_dungeon_id == dungeonID)
                {
                    int curr_clr_dungeon = UserDB.instance.dungeonInfo.clr_dungeon_progress / 100;
                    if (curr_clr_dungeon > 0)
                    {
                        GameDB.DungeonInfo prev_dinfo = GameDB.instance.GetDungeonInfo(UserDB.instance.selectedDungeonId);
                        string msg = string.Format(Localization.instance.Get("ANCIENTDUNGEON_NEEDCLEAR"), prev_dinfo.name);

                        UIPopup popup = null;
                        
                        popup = CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal"), UIPopupType.YN, OnResetClearedDungeon, null);
                        popup.costPanel.transform.localPosition = new Vector3(popup.costPanel.transform.localPosition.x, popup.costPanel.transform.localPosition.y, popup.costPanel.transform.localPosition.z);
                        popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("ANCIENTDUNGEON_UNLOCK"));
                    }
                    else
                    {
                        UserDB.instance.selectedDungeonId = dungeonID;
                        int dungeon_mod_id = UserDB.instance.dungeonInfo.dungeon_progress % 100;
                        if (dungeon_mod_id == 0)
                        {
                            CommonTools.LoadLevel("DungeonInfo");
                        }
                        else
                        {
                            UserDB.instance.currentDungeonStage = dungeon_mod_id;
                            CommonTools.LoadLevel("DungeonStage");
                        }
                    }
                }
                else if (clr_dungeon_id == dungeonID)
                {
                    UserDB.instance.selectedDungeonId = dungeonID;
                    int clr_dungeon_mod_id = UserDB.instance.dungeonInfo.clr_dungeon_progress % 100;

                    if (clr_dungeon_mod_id == 0)
                    {
                        CommonTools.LoadLevel("DungeonInfo");
                    }
                    else
                    {
                        UserDB.instance.currentDungeonStage = clr_dungeon_mod_id;
                        CommonTools.LoadLevel("DungeonStage");
                    }
                }
                break;
            case DungeonState.UNLOCK_CLEARED:
                // During the cooldown a replay costs dungeon_count_crystal, through a popup whose
                // Yes starts the crystal re-entry request.
                if (IsCooltime() == true)
                {
                    GameDB.DungeonInfo dinfo = GameDB.instance.GetDungeonInfo(dungeonID);
                    string msg = string.Format(Localization.instance.Get("ANCIENTDUNGEON_LIMIT"), dinfo.name);

                    UIPopup popup = CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("dungeon_count_crystal"), UIPopupType.YN, OnReTryClearedDungeon, null);
                    popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("ANCIENTDUNGEON_UNLOCK"));
                }
                else
                {
                    UserDB.instance.selectedDungeonId = dungeonID;
                    CommonTools.LoadLevel("DungeonInfo");
                }
                break;
            case DungeonState.LOCK_NOTOPEN_YET:
                {
                    // The message names this dungeon itself, whereas LOCK_OTHER_PLAYING names the
                    // in-progress dungeon from selectedDungeonId.
                    GameDB.DungeonInfo prev_dinfo = GameDB.instance.GetDungeonInfo(dungeonID);
                    string msg = string.Format(Localization.instance.Get("ANCIENTDUNGEON_NEEDCLEAR2"), prev_dinfo.name);
                    CommonTools.MessageBox(msg);
                }
                break;
            case DungeonState.LOCK_OTHER_PLAYING:
                {
                    GameDB.DungeonInfo prev_dinfo = GameDB.instance.GetDungeonInfo(UserDB.instance.selectedDungeonId);
                    string msg = string.Format(Localization.instance.Get("ANCIENTDUNGEON_NEEDCLEAR"), prev_dinfo.name);

                    UIPopup popup = null;

                    popup = CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal"), UIPopupType.YN, OnResetClearedDungeon, null);
                    popup.costPanel.transform.localPosition = new Vector3(popup.costPanel.transform.localPosition.x, popup.costPanel.transform.localPosition.y, popup.costPanel.transform.localPosition.z);
                    popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("ANCIENTDUNGEON_UNLOCK"));
                }
                break;
            case DungeonState.LOCK_ALREADY_PLAYED:
                if (IsCooltime() == true)
                {
                    GameDB.DungeonInfo dinfo = GameDB.instance.GetDungeonInfo(dungeonID);
                    string msg = string.Format(Localization.instance.Get("ANCIENTDUNGEON_LIMIT"), dinfo.name);

                    UIPopup popup = CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("dungeon_count_crystal"), UIPopupType.YN, OnReTryClearedDungeon, null);
                    popup.costPanel.transform.localPosition = new Vector3(popup.costPanel.transform.localPosition.x, popup.costPanel.transform.localPosition.y, popup.costPanel.transform.localPosition.z);
                    popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("ANCIENTDUNGEON_UNLOCK"));
                }
                else
                {
                    // When no cooldown is running, an already played dungeon cannot be entered.
                    CommonTools.MessageBox(Localization.instance.Get("DUNGEON_CANNOT_ENTER"));
                }
                break;
        }

        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickDungeon);
    }

    /// <summary>
    /// Yes sends the paid re-entry request for this button's dungeon, and OnEnterDungeonResult
    /// handles the reply.
    /// </summary>
    void OnReTryClearedDungeon(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestReEnterUserDungeonByCrystal(dungeonID, OnEnterDungeonResult));
        }
    }

    void OnResetClearedDungeon(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            // The crystal balance is checked locally before the give-up request is sent. The
            // request targets selectedDungeonId, not this button's dungeon.
            if (CommonTools.CheckMoney(MoneyType.Crystal, GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal")) == true)
            {
                StartCoroutine(NetworkManager.instance.RequestGiveupDungeon(UserDB.instance.selectedDungeonId, OnGiveupDungeonResult));
            }
        }
    }

    /// <summary>
    /// On success the cleared progress is zeroed locally and DungeonList reloads, so the buttons
    /// are rebuilt and recompute their state. The reply must contain CRYSTAL_COUNT, because it is
    /// indexed directly.
    /// </summary>
    void OnGiveupDungeonResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error)) return;

        int crystal = Convert.ToInt32(result["CRYSTAL_COUNT"]);
        UserDB.instance.crystal = crystal;

        UserDB.instance.dungeonInfo.clr_dungeon_progress= 0;

        CommonTools.LoadLevel("DungeonList");
    }

    void OnEnterDungeonResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error)) return;

        if (result.ContainsKey("CRYSTAL_COUNT"))
        {
            int crystal = Convert.ToInt32(result["CRYSTAL_COUNT"]);
            UserDB.instance.crystal = crystal;
        }

        // The stage scene loads only when the reply carries the new cleared progress. A reply with
        // only CRYSTAL_COUNT updates crystals and stays on this screen.
        if (result.ContainsKey("CLR_DUNGEON_PROGRESS"))
        {
            int clr_dungeon_progress = Convert.ToInt32(result["CLR_DUNGEON_PROGRESS"]);
            UserDB.instance.dungeonInfo.clr_dungeon_progress = clr_dungeon_progress;
            UserDB.instance.SetDungeonProgress(UserDB.instance.dungeonInfo.clr_dungeon_progress);

            CommonTools.LoadLevel("DungeonStage");
        }
    }

    /// <summary>
    /// The period is looked up once, from cooltime_count capped at 4, so a count of 7 reads
    /// dungeon_cooltime_period_min_04. The loop then ticks every second until the wait has passed.
    /// </summary>
    private IEnumerator CooltimeTimer()
    {
        int cooltime_count = UserDB.instance.dungeonInfo.cooltime_count <= 4 ? UserDB.instance.dungeonInfo.cooltime_count : 4;
        string key = string.Format("dungeon_cooltime_period_min_{0:D2}", cooltime_count);
        int ctime = GameDB.instance.GetBalanceSettingValue(key);
        while (true)
        {
            // If the cooldown conditions stop holding, the overlay hides but the loop keeps
            // running; it ends only through the break below.
            if (UserDB.instance.dungeonInfo.cooltime_count > 0 && UserDB.instance.dungeonInfo.clr_dungeon_progress == 0)
            {
                DateTime nextTime = UserDB.instance.dungeonInfo.lastTime;
                nextTime = nextTime.AddMinutes(ctime);
                if (DateTime.Compare(System.DateTime.Now, nextTime) > 0)
                {
                    cooltimeObj.SetActive(false);
                    UISprite bgspr = transform.Find("MainBG").GetComponent<UISprite>();

                    // Restores the open sprite and the free-count label only for the two states
                    // whose sprite the cooldown replaced.
                    if (state == DungeonButton.DungeonState.UNLOCK_CLEARED || state == DungeonButton.DungeonState.LOCK_ALREADY_PLAYED)
                    {
                        bgspr.spriteName = "dungeon_map_open_0";
                        InitFreeCount();
                    }
                    break;
                }

                System.TimeSpan ts = nextTime - System.DateTime.Now;
                UILabel label = cooltimeObj.transform.Find("CoolTime").GetComponent<UILabel>();
                // Shows only the minutes and seconds parts of the TimeSpan, so 1 h 5 min 30 s
                // remaining displays as 05:30.
                label.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            }
            else
            {
                cooltimeObj.SetActive(false);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// True only when the dungeon_cooltime_open setting is 1, cooltime_count is positive, no
    /// cleared dungeon is in progress, and the current time is before lastTime plus the period for
    /// the capped count.
    /// </summary>
    private bool IsCooltime()
    {
        int isopen = GameDB.instance.GetBalanceSettingValue("dungeon_cooltime_open");
        if (isopen == 1)
        {
            int cooltime_count = UserDB.instance.dungeonInfo.cooltime_count <= 4 ? UserDB.instance.dungeonInfo.cooltime_count : 4;
            if (UserDB.instance.dungeonInfo.cooltime_count > 0 && UserDB.instance.dungeonInfo.clr_dungeon_progress == 0)
            {
                string key = string.Format("dungeon_cooltime_period_min_{0:D2}", cooltime_count);
                int ctime = GameDB.instance.GetBalanceSettingValue(key);

                DateTime nextTime = UserDB.instance.dungeonInfo.lastTime;
                nextTime = nextTime.AddMinutes(ctime);
                if (DateTime.Compare(System.DateTime.Now, nextTime) < 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void ShowPlaying()
    {
        characteSpr.SetActive(true);

        // Copies the animation library and tint from the loaded prefab's animated sprite onto this
        // button's character, plays the go clip, and then shows the gate glow.
        tk2dAnimatedSprite aniSpr = characteSpr.GetComponent<tk2dAnimatedSprite>();
        GameObject playCharObj = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_boy");
        aniSpr.anim = playCharObj.GetComponent<tk2dAnimatedSprite>().anim;
        aniSpr.color = playCharObj.GetComponent<tk2dAnimatedSprite>().color;
        aniSpr.Play("go");

        GameObject fxgateglow = transform.Find("FX_GateGlow").gameObject;
        fxgateglow.SetActive(true);
    }
}
