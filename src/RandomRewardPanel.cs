/*
 * Runs the random-reward result screen. UpdateInfo stores the battle mode and stage ids, locks
 * input, hides the buttons and has the grid view build the boxes, which then triggers ArrangeBox.
 * When the first box has opened it calls DisplayButton, which picks the close, retry, next-stage
 * and recording buttons by mode and stage data. Close, retry and next stage each stop any
 * recording and go through AddFriendPopup before leaving. The close and next-stage paths may first
 * show a tutorial message box whose background click returns to the last level or jumps to a
 * shortcut scene.
 */
using System.Linq;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class RandomRewardPanel : MonoBehaviour
{
    public RandomRewardGridView gridView;
    public GameObject objCloseButton;
    public GameObject objRetryButton;
    public GameObject objNextStageButton;
    public GameObject openRecButton;

    TweenPosition twPositionBox_0;
    TweenPosition twPositionBox_1;
    TweenPosition twPositionBox_2;

    int baseId;

    public List<RandomRewardBoxItem> randomRewardBoxItemList = new List<RandomRewardBoxItem>();

    int regionId;
    bool doGoLastScene;

    BattleSetupInfo.GameMode gamemode;

    System.Action closeCallback;

    public GameObject moneyFeverInfo;

    public uialigner resultButton;

    void Start()
    {
        BGMPlayer.PlayBGM("BGM_GAME_RESULT");
    }

    /// <summary>
    /// Set by ExistNextStage when a following PvE stage exists and stays -1 otherwise; OnNextStage
    /// stores it for the next scene.
    /// </summary>
    int nextBaseid = -1;

    public void DisplayButton()
    {
        // ExistNextStage also records nextBaseid, which the next-stage button later relies on.
        bool exist = ExistNextStage();

        objNextStageButton.SetActive(exist);
        if(gamemode == BattleSetupInfo.GameMode.PvE ||
            gamemode == BattleSetupInfo.GameMode.EventDungeon ||
            gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            bool finshed = OpenRecInstance.instance.hasfinshedvideo;
            bool record = OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
            // The recording button appears only in PvE, event and guild dungeon modes, and only
            // when a finished video exists in automatic record mode.
            bool needshow = finshed && record;
            openRecButton.SetActive(needshow);
        }
        else
        {
            openRecButton.SetActive(false);            
        }

        // Both the loaded scene name and the mode are checked; in the "PvE" scene or a guild
        // dungeon only the close button remains.
        if (Application.loadedLevelName == "PvE" || gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            objRetryButton.SetActive(false);
            objNextStageButton.SetActive(false);
            objCloseButton.SetActive(true);
        }
        else
        {
            objCloseButton.SetActive(true);

            if (gamemode == BattleSetupInfo.GameMode.InfinityTower || gamemode == BattleSetupInfo.GameMode.InfinityTower_PvP)
            {
                objCloseButton.SetActive(true);
                objRetryButton.SetActive(false);
                objNextStageButton.SetActive(false);
            }
            else
            {
                // A stored ClearRegion above zero hides the retry button; zero or a missing key
                // shows it.
                int clearRegion = MemPlayerPrefs.instance.GetInt("ClearRegion");
                if (clearRegion > 0)
                {
                    objRetryButton.SetActive(false);
                }
                else
                {
                    objRetryButton.SetActive(true);
                }
                GameDB.GamePvEBase pvpBaseInfo = GameDB.instance.GetPvEBaseInfo(baseId);
                // The retry label fills the localized format with the stage's ap value.
                objRetryButton.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("RANDOM_REWARD_RETRY_BUTTON"), pvpBaseInfo.ap);
            }
        }
        // Applied last, so event and guild dungeons always end with only the close button,
        // whatever the branches above set.
        if (gamemode == BattleSetupInfo.GameMode.EventDungeon || gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            objCloseButton.SetActive(true);
            objRetryButton.SetActive(false);
            objNextStageButton.SetActive(false);
        }

        // Re-aligns the buttons after their visibility changed.
        resultButton.Refresh();
    }

    /// <summary>
    /// In the PvE case it finds baseId's index in the region's list. For ids [101, 102, 103] and
    /// baseId 102, count is 1, and 2 &lt; 3 gives a next stage of 103. If baseId is last or absent,
    /// count + 1 is not below Count and the result is false. Infinity tower modes only test whether
    /// the entry at baseId + 1 is non-null.
    /// </summary>
    bool ExistNextStage()
    {
        int count = 0;

        if(gamemode == BattleSetupInfo.GameMode.EventDungeon || gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            return false;
        }

        if(gamemode == BattleSetupInfo.GameMode.InfinityTower || gamemode == BattleSetupInfo.GameMode.InfinityTower_PvP)
        {
            return (GameDB.instance.infinityTowerInfo[baseId + 1] != null);
        }
        else
        {
            var baseIdList = GameDB.instance.GetPveBaseIdsByRegionId(regionId);
            foreach (var id in baseIdList)
            {
                if (id == baseId)
                    break;
                count++;
            }

            if (count + 1 < baseIdList.Count)
            {
                nextBaseid = baseIdList[count + 1];
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Entry point from PopupRandomRewardPanel; input stays locked until a box's DisplayEffect
    /// releases it.
    /// </summary>
    public void UpdateInfo(BattleSetupInfo.GameMode gamemode, List<RandomRewardMgr.RandomRewardBox> list, int regionId, int baseid, bool doGoLastScene, System.Action closeCallback = null)
    {
        this.gamemode = gamemode;
        baseId = baseid;

        this.regionId = regionId;
        this.doGoLastScene = doGoLastScene;

        CommonTools.LockInputForNGUI();

        // Cleared before the grid view adds the new boxes so ArrangeBox moves only this panel's
        // items.
        randomRewardBoxItemList.Clear();

        objCloseButton.SetActive(false);
        objRetryButton.SetActive(false);
        objNextStageButton.SetActive(false);
        gridView.UpdateRewardList(list, this);

        this.closeCallback = closeCallback;
    }

    /// <summary>
    /// Stops any recording, then shows the friend popup, which continues with implClosePopup.
    /// </summary>
    void OnClosePopup()
    {
        StopOpenrec();
        AddFriendPopup.Show(implClosePopup, transform);
    }

    /// <summary>
    /// Runs the caller's callback first. For the current tutorial's unlock record, a non-empty
    /// message plus at least one listed PvE base already completed opens a Secretary box instead of
    /// leaving at once. Otherwise the panel leaves through _GoLastLevel.
    /// </summary>
    void implClosePopup()
    {
        if(closeCallback != null)
        {
            closeCallback();
        }

        int currentTutorialID = UserDB.instance.GetCurrentTutorialID();
        GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockMenuInfoByTutorialID(currentTutorialID);
        if (info != null)
        {
            bool bClearPveBase = false;

            if (info.pve_base_id_list.Count >= 1)
            {
                foreach (var baseId in info.pve_base_id_list)
                {
                    var placeInfo = UserDB.instance.GetPvECompletionInfo(baseId);
                    if (placeInfo != null)
                    {
                        bClearPveBase = true;
                        break;
                    }
                }
            }

            if ((!string.IsNullOrEmpty(info.message_box_text)) && 
                (bClearPveBase == true) &&
                (UserDB.instance.GetCurrentTutorialID() == info.tutorial_id))
            {
                var secretary = Secretary.CreateWithFade(this.gameObject).GetComponent<Secretary>();
                secretary.ChangeDesc(Localization.instance.Get("TUTORIALCONTROL_MSG01"), info.message_box_text);
                secretary.EnableCharacter(-1, true);
                secretary.EnableCharacter(1, false);
                secretary.ChangeIllust(-1, "player_girl");
                secretary.SetFocus(-1);
                secretary.EnableBlackBg(true);
                secretary.SetLocalPosZ(-50);
                if (string.IsNullOrEmpty(info.shortcut_scene))
                {
                    // The background click sends this method name to the panel, so it has to match
                    // BackToLastLevel and GotoShortcut below, which take the sender GameObject.
                    secretary.SetClickBlackBgMessage(this.gameObject, "BackToLastLevel");
                }
                else
                {
                    secretary.SetClickBlackBgMessage(this.gameObject, "GotoShortcut");
                }
            }
            else
            {
                _GoLastLevel();
            }
        }
        else
        {
            _GoLastLevel();
        }
    }

    void BackToLastLevel(GameObject sender)
    {
        _GoLastLevel();
    }

    /// <summary>
    /// With doGoLastScene the previous level is loaded; otherwise only this panel is detached and
    /// destroyed and the current scene stays.
    /// </summary>
    void _GoLastLevel()
    {
        if (doGoLastScene == true)
        {
            CommonTools.BackToLastLevel();
        }
        else
        {
            transform.parent = null;
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Clears LastBattleRegion and looks up the unlock record again to read the shortcut scene to
    /// load.
    /// </summary>
    void GotoShortcut(GameObject sender)
    {
        MemPlayerPrefs.instance.DeleteKey("LastBattleRegion");
        int currentTutorialID = UserDB.instance.GetCurrentTutorialID();
        GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockMenuInfoByTutorialID(currentTutorialID);
        CommonTools.LoadLevel(info.shortcut_scene);
    }

    /// <summary>
    /// Stores the battle's base id under OpenMap with the ReTry flag and goes straight back, so
    /// neither closeCallback nor the tutorial check runs.
    /// </summary>
    void OnRetry()
    {
        StopOpenrec();
        MemPlayerPrefs.instance.SetInt("OpenMap", BattleController.instance.baseID);
        MemPlayerPrefs.instance.SetInt("ReTry", 1);
        AddFriendPopup.Show(CommonTools.BackToLastLevel, transform);
    }

    /// <summary>
    /// Waits 0.5 seconds, then restarts each box's spin and light and plays all position tweens
    /// together. Each tween sends OnArrangeBoxFinished to its own box when it ends.
    /// </summary>
    public IEnumerator ArrangeBox()
    {
        yield return new WaitForSeconds(0.5f);

        foreach (var item in randomRewardBoxItemList)
        {
            item.transform.FindChild("Box/Background").gameObject.GetComponent<Spin>().enabled = true;
            item.transform.FindChild("Box/Light").gameObject.SetActive(true);
            item.twPosion.enabled = true;
            item.twPosion.callWhenFinished = "OnArrangeBoxFinished";
            item.twPosion.Play(true);
        }
        yield return null;
    }

    public void StartArrangeBox()
    {
        StartCoroutine(ArrangeBox());
    }

    /// <summary>
    /// Saves nextBaseid under OpenBaseID, then leaves by the same path as the close button; the
    /// button is shown only when ExistNextStage found a following stage.
    /// </summary>
    void OnNextStage()
    {
        StopOpenrec();
        MemPlayerPrefs.instance.SetInt("OpenBaseID", nextBaseid);
        AddFriendPopup.Show(implClosePopup, transform);
    }

    /// <summary>
    /// Shows the fever info block and passes the message to it.
    /// </summary>
    public void UpdateMoneyFever(string msg)
    {
        moneyFeverInfo.SetActive(true);
        FeverInfoRandomReward info = moneyFeverInfo.GetComponent<FeverInfoRandomReward>();
        info.UpdateInfo(msg);
    }

    /// <summary>
    /// Acts only while recording is enabled and running; after the stop, OnStopedRecording opens
    /// the upload popup.
    /// </summary>
    public void OnOpenRec()
    {
        if (OpenRecInstance.instance.enableRecord && OpenRecInstance.instance.IsRecording())
        {
            OpenRecInstance.instance.AutoStopRecording(OnStopedRecording);
        }        
    }

    void OnStopedRecording()
    {
        OpenRecInstance.instance.ShowPopupUpload(null);
    }

    /// <summary>
    /// Stops a running recording without a callback, so no upload popup follows.
    /// </summary>
    void StopOpenrec()
    {
        if (OpenRecInstance.instance.IsRecording())
        {
            OpenRecInstance.instance.AutoStopRecording(null);
        }
    }
}
