/*
 * Drives the screen for the guild dungeon now in progress. Init fills the title, the win and entry
 * conditions, the team power, up to five distinct enemy portraits with the leader type marked, and
 * up to three rewards. A submit on the arrange panel runs OnStartBattle, which refreshes team
 * power and asks for a new arrangement if the whole party is dead. Otherwise it checks entry
 * features and invade state, asks the server to start and loads the battle scene on success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildDungeonInfo : MonoBehaviour {
    public UITexture bg;
    public UILabel winCondition; // 승리조건
    public UILabel enterCondition; // 입장조건
    public UILabel teamPower;
    public UILabel title;
    public EnterRewardSlot [] rewardList; // 보상
    public UnitArrangeSlotItem [] unitArrangneSlotItem;
    public UILabel remainTime;

    private int dungeonId;
    private GameDB.GuildDungeonInfo dungeonInfo;

    public void Start() {
        this.bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;
        Init();
    }

    public void Init() {
        this.dungeonId = UserDB.instance.userGuildDungeonInfo.progressDungeonId;
        this.dungeonInfo = GameDB.instance.GetGuildDungeonInfo(this.dungeonId);

        this.title.text = this.dungeonInfo.name;
        // The [turn] placeholder takes the turn limit, so with a limit of 20, "Win in [turn]
        // turns" becomes "Win in 20 turns".
        this.winCondition.text = this.dungeonInfo.win_condition_text.Replace("[turn]", this.dungeonInfo.turn_limit.ToString());
        var mapFetureInfo = GameDB.instance.GetMapFeatureInfo(this.dungeonInfo.map_feature_id);
        this.enterCondition.text = mapFetureInfo.desc;
        UpdateTeamPower();

        List<int> allSpawnObjectList = dungeonInfo.GetAllSpawnObjects();
        int leaderSpawnCharacterId = 0;

        int unitIndex = 0;

        // Counts how often each spawn id occurs. Only the keys are used below, so each enemy type
        // gets one portrait however many times it spawns.
        Dictionary<int, int> displayCharacterList = new Dictionary<int, int>();
        foreach (var spawnObjectId in allSpawnObjectList) {
            if(displayCharacterList.ContainsKey(spawnObjectId)) {
                displayCharacterList[spawnObjectId] = displayCharacterList[spawnObjectId] + 1;
            } else {
                displayCharacterList[spawnObjectId] = 1;
            }

            // leader_index is a position in the full spawn list, so the leader is kept by id. If
            // the index lies past the list, the id stays 0 and no portrait is marked, because ids
            // of 0 are never shown.
            if(this.dungeonInfo.leader_index == unitIndex) {
                leaderSpawnCharacterId = spawnObjectId;
            }

            unitIndex++;
        }

        for(var index = 0; index < 5; index++) {
            this.unitArrangneSlotItem[index].Reset();
        }

        int displaySlotIndex = 0;
        // Dictionary enumeration order decides which types fill the slots. Ids of 0 or below are
        // skipped without using a slot, and types after the fifth shown one are dropped.
        foreach(var displayCharacterPair in displayCharacterList) {
            if(displaySlotIndex > 4) {
                break;
            }
            if(displayCharacterPair.Key > 0) {
                var character = GameDB.instance.GetAICharacter(displayCharacterPair.Key);
                this.unitArrangneSlotItem[displaySlotIndex].SetCharacter(character);
                this.unitArrangneSlotItem[displaySlotIndex].EnableLeader(displayCharacterPair.Key == leaderSpawnCharacterId);
                if(this.unitArrangneSlotItem[displaySlotIndex].charAniSprite.strengthEffect) {
                    this.unitArrangneSlotItem[displaySlotIndex].charAniSprite.strengthEffect.transform.localPosition = new Vector3(0, -15, 0.5f);
                }
                UIEventListener.Get(this.unitArrangneSlotItem[displaySlotIndex].gameObject).onClick += OnSlotClick;
                displaySlotIndex++;
            }
        }

        int rewardIndex = 0;
        // Rewards of type 0 are skipped without using a slot. The first three others fill the
        // three slots, which start hidden, and any further rewards are not shown.
        var orgRewardList = new List<RandomRewardMgr.RandomRewardBox>(this.dungeonInfo.GetDisplayRewardList());

        rewardList[0].gameObject.SetActive(false);
        rewardList[1].gameObject.SetActive(false);
        rewardList[2].gameObject.SetActive(false);

        foreach(var reward in orgRewardList) {
            if(reward.rewardType == 0) {
            } else if(rewardIndex < 3) {
                rewardList[rewardIndex].gameObject.SetActive(true);
                this.rewardList[rewardIndex].UpdateRewardSlot((GiftType)reward.rewardType, reward.rewardValue, 1, false, 0, false, false, false);
                rewardIndex++;
            }
        }

    }

    /// <summary>
    /// Skips empty slot entries (gsn 0 or below) and serials the user does not own. With no valid
    /// slots an empty list is still passed and its power is shown.
    /// </summary>
    public void UpdateTeamPower() {
        List<UserDB.UserOwnedCharacter> teamList = new List<UserDB.UserOwnedCharacter>();
        foreach(var gsn in UserDB.instance.guildDungeonCharacterSlot) {
            if(gsn > 0) {
                var userCharacter = UserDB.instance.GetUserOwnedCharacter(gsn);
                if(userCharacter != null) {
                    teamList.Add(userCharacter);
                }
            }
        }
        
        this.teamPower.text = CharacterHelper.GetTeamAndSkillPower(teamList).ToString();
    }
    public void OnSlotClick(GameObject sender) {
        var unitSlot = sender.GetComponent<UnitArrangeSlotItem>();
        if (unitSlot.aicharacter != null) {
            CharacterInfoUI.Show(unitSlot.aicharacter);
        } else {
            CommonTools.ShortWarningMsg(Localization.instance.Get("UNITMANAGERSCENE_MSG02"), Input.mousePosition);
        }
        
    }

    private void OnOpenDungeonStage()
    {
        var panel = GuildDungeonArrangeUnitPanel.Show();
        panel.SetCloseDelegate(OnStartBattle);
    }

    /// <summary>
    /// Any close state other than SUBMIT does nothing. Team power is refreshed first because the
    /// arrangement may have just changed.
    /// </summary>
    void OnStartBattle(UIPopupState state) {
        if(state == UIPopupState.SUBMIT) {
            
            UpdateTeamPower();

            // 만약 파티가 모두 죽어있으면 다시 설정하라는 팝업을 보여줍니다.
            if(CheckAllCharacterDead()) {
                CommonTools.MessageBox(Localization.instance.Get("GUILD_DUNGEON_ALL_CHARACTER_DEAD_MSG"), UIPopupType.OK, OnArrangePopup, null, null, false);
            } else {
                StartDungeon();
            }

        }
    }

    /// <summary>
    /// Confirming reopens the arrange panel, but its close only refreshes team power and does not
    /// start the battle.
    /// </summary>
    void OnArrangePopup(UIPopupState state) {
        if(state == UIPopupState.SUBMIT) {
            var panel = GuildDungeonArrangeUnitPanel.Show();
            panel.SetCloseDelegate(OnArrangePanelClosed);
        }
    }

    /// <summary>
    /// The game mode is set before the entry check and is left in place if the check fails, which
    /// shows the map feature text plus the troop hint. The dungeon id is stored as selectedBaseID
    /// only when InvadeHelper also allows entry.
    /// </summary>
    void StartDungeon () {
        UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.GuildDungeon;
        var inTroopItemResult = UserDB.instance.CheckStartFeature(this.dungeonId, 0, BattleSetupInfo.GameMode.GuildDungeon);
        if (!inTroopItemResult) {
            var mapFeatureInfo = GameDB.instance.GetMapFeatureInfo(this.dungeonInfo.map_feature_id);
            string description  = mapFeatureInfo.desc + "\n" + Localization.instance.Get("CHECK_TROOP_PARTY");
            CommonTools.MessageBox(description, UIPopupType.OK, null, null, null);
            return;
        }


        if (InvadeHelper.IsInvadableState(0, 3, 3, BattleSetupInfo.GameMode.GuildDungeon)) {
            MemPlayerPrefs.instance.SetInt("selectedBaseID", this.dungeonId);
            BattleStart();
        }
    }

    /// <summary>
    /// Locks NGUI input for the request; the callback unlocks it after a reply without error has
    /// asked for the battle scene.
    /// </summary>
    public void BattleStart () {
        CommonTools.LockInputForNGUI();
        // BattleStart로 이동한다.
        StartCoroutine(NetworkManager.instance.RequestStartUserGuildDungeon(this.dungeonId, OnStartUserGuildDungeonResult));
    }

    void OnStartUserGuildDungeonResult(Dictionary<string, object> result, string error) {
        if (!string.IsNullOrEmpty (error) ) {
            return;
        } 

        CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.GuildDungeon);
        CommonTools.UnlockInputForNGUI();
    }

    void ChangeTeamButton() {
        var panel = GuildDungeonArrangeUnitPanel.Show();
        panel.SetCloseDelegate(OnArrangePanelClosed);
    }

    void OnArrangePanelClosed(UIPopupState state) {
        UpdateTeamPower();
    }

    /// <summary>
    /// Returns true when the party counts as wiped out. If the progress list has as many entries as
    /// owned characters at or above the enhancement setting, any living entry returns false.
    /// Otherwise the dead count stays 0. So the result is true only when the counts match and every
    /// entry is dead, or when the progress list is empty. For example, 3 entries with 2 dead
    /// returns false.
    /// </summary>
    bool CheckAllCharacterDead() {

        Dictionary<long, long> orgTroopList = new Dictionary<long, long>();

        var allCharacterList = UserDB.instance.GetAllUserOwnedCharacters();
        foreach(var unit in allCharacterList) {
            // 필터 1 : 강화 레벨
            var mercenaryDungeon_condition_charenchant = GameDB.instance.GetBalanceSettingValue("mercenarydungeon_condition_charenchant");
            if(unit.strengthGrade < mercenaryDungeon_condition_charenchant) {
                continue;
            }

            // Dictionary.Add throws on a duplicate key, so each characterSerial must appear only
            // once.
            orgTroopList.Add(unit.characterSerial, unit.characterSerial);
        }

        int deadCharacterAmount = 0;
        if(UserDB.instance.guildDungeonProgressCharacterList.Count == orgTroopList.Count) {
            foreach(var character in UserDB.instance.guildDungeonProgressCharacterList) {
                if(character.Value.isDead) {
                    deadCharacterAmount++;
                } else {
                    return false;
                }
            }
        }

        if(UserDB.instance.guildDungeonProgressCharacterList.Count != deadCharacterAmount) {
            return false;
        }

        return true;
    }

    // 배치가 안된 상태이면서 모두 죽은경우 재배치.
    void CheckNotArrangeUnit () {
        // Opens the arrange panel when every progress entry is dead, including an empty list.
        // Unlike CheckAllCharacterDead, it does not compare against the owned characters.
        int deadCharacterAmount = 0;
        foreach(var character in UserDB.instance.guildDungeonProgressCharacterList) {
            if(character.Value.isDead) {
                deadCharacterAmount++;
            } else {
                return;
            }
        }

        if(UserDB.instance.guildDungeonProgressCharacterList.Count == deadCharacterAmount) {
            ChangeTeamButton();
        }
    }
}
