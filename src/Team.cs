/*
 * Keeps the roster of one battle side (big bosses, characters and map objects) and runs that
 * side's turn cycle. SetSide must run first, because it fixes the side and attaches the user or AI
 * controller that TurnStart, TurnEnd and RemoveMapObject call into. One of the two Init methods
 * then fills the roster, either by adopting actors already placed under the team in the scene or
 * by spawning prefabs chosen by the BattleSetupInfo and its game mode. Registered actors go
 * through AddBigBoss, AddCharacter or AddMapObject, which key them by game object instance ID and
 * reparent them under this team. RemoveCharacter writes death records that the Revival methods
 * later use to respawn a character near where it fell, with CheckCollisionAllObjects finding free
 * room, and MakeOverCharacter swaps a character for another one, optionally for a counted number
 * of turns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Team : MonoBehaviour
{
    public AIAggression aiAggression = AIAggression.Offensive;

    /// <summary>
    /// Ceiling for CurTurnPoint: TurnStart refills CurTurnPoint to this value, and AddTurnPoint
    /// never lets it go above it.
    /// </summary>
    public int MaxTurnPoint = 3;
    public int CurTurnPoint { get; set; }
    /// <summary>
    /// Written only by SetSide; it picks the controller type, the spawn branch in
    /// InitFromBattleSetupInfo and how RemoveCharacter builds death records.
    /// </summary>
    public TeamSide side { get; private set; }

    /// <summary>
    /// Null until SetSide runs, so TurnStart, TurnEnd, RemoveMapObject, MakeOverCharacter and the
    /// coroutine starters all need SetSide to have been called first.
    /// </summary>
    public TeamController teamController { get; private set; }

    /// <summary>
    /// Keyed by the boss game object's instance ID; the bosses property hands out this same
    /// dictionary, so callers see and can change the live roster.
    /// </summary>
    private Dictionary<int, BigBoss> bigbossMap = new Dictionary<int, BigBoss>();
    public Dictionary<int, BigBoss> bosses { get { return bigbossMap; } }
    /// <summary>
    /// Keyed by gameObject.GetInstanceID(), the same value TransformedCharacterInfo.instanceID
    /// stores, which is how TurnStart finds a transformed character again.
    /// </summary>
    private Dictionary<long, Character> characterMap = new Dictionary<long, Character>();
    public Dictionary<long, Character> characters { get { return characterMap; } }
    /// <summary>
    /// The key depends on side and mode: the user team uses characterSrl, the com team uses the
    /// Character component's instance ID, except in PvP, FriendBattle and InfinityTower_PvP where
    /// it also uses characterSrl; each Revival method must look up with the matching key.
    /// </summary>
    public Dictionary<long, DeadCharacterInfo> deadCharacters = new Dictionary<long, DeadCharacterInfo>();

    /// <summary>
    /// Transformations with a turn limit; TurnStart counts them down and restores the original
    /// character when one runs out.
    /// </summary>
    private List<TransformedCharacterInfo> transformedCharacters = new List<TransformedCharacterInfo>();

    /// <summary>
    /// Keyed by game object instance ID; AddMapObject ignores a second add of the same object.
    /// </summary>
    private Dictionary<int, MapObject> mapObjectMap = new Dictionary<int, MapObject>();
    public Dictionary<int, MapObject> mapObjects { get { return mapObjectMap; } }

    /// <summary>
    /// Set during initialization (slot 0 for the user team and PvP com teams, the configured leader
    /// index for PvE-like com teams) and cleared by RemoveCharacter when that character leaves.
    /// </summary>
    public Character leaderCharacter;
    /// <summary>
    /// The borrowed character on the user team; when it dies RemoveCharacter deletes its death
    /// record, so RevivalAllCharacter will not bring it back.
    /// </summary>
    public Character friendCharacter { get; set; }

    /// <summary>
    /// Cap for leaderSkillGauge, and also the 100 percent denominator that the revival methods
    /// divide hpRatio by.
    /// </summary>
    public const int leaderSkillGagueMax = 100;
    /// <summary>
    /// Starts at 0 in Awake, gains 35 on each TurnStart after the first turn, and is capped at
    /// leaderSkillGagueMax by AddLeaderSkillGague.
    /// </summary>
    public int leaderSkillGauge { get; private set; }
    public int score { get; set; }
    public int teamTotalDamage { get; set; }
    /// <summary>
    /// Running maxima kept by UpdateMaxCombo, UpdateMaxDamage and UpdateMaxCrash; they only ever
    /// grow.
    /// </summary>
    public int maxCombo;
    public int maxDamage;
    public int maxCrash;

    /// <summary>
    /// The command center found during initialization; RemoveMapObject ends the battle when this
    /// object is removed.
    /// </summary>
    public MapObject mainMapObject = null;

    void Awake()
    {
        // A new team begins with a full turn budget and an empty leader skill gauge.
        CurTurnPoint = MaxTurnPoint;
        leaderSkillGauge = 0;
    }

    /// <summary>
    /// Attaches a new controller component on every call, UserTeamController for the user side and
    /// AITeamController for anything else, and stores it as teamController.
    /// </summary>
    public void SetSide( TeamSide side )
    {
        this.side = side;
        if (side == TeamSide.UserTeam)
        {
            teamController = gameObject.AddComponent<UserTeamController>();
        }
        else
        {
            teamController = gameObject.AddComponent<AITeamController>();
        }
    }

    /// <summary>
    /// Adopts bosses and characters that already sit under this team's "Characters" child, plus the
    /// map objects under ActObjects/&lt;side&gt;, instead of spawning prefabs. Bosses are
    /// initialized with no spawn slot and registered before the characters.
    /// </summary>
    public void InitFromSceneHierarchyWithBsi( Map map, BattleSetupInfo bsi )
    {
        // 보스 초기화.
        BigBoss[] bigBosses = transform.FindChild("Characters").GetComponentsInChildren<BigBoss>();
        // Each boss is initialized with its own bossId and this team before AddBigBoss reparents
        // and renames it.
        foreach( BigBoss boss in bigBosses )
        {
            boss.Initialize(boss.bossId, this, null);
            AddBigBoss( boss );
        }

        // 캐릭터 초기화
        Character[] characters = transform.FindChild("Characters").GetComponentsInChildren<Character>();
        foreach (Character ch in characters)
        {
            // A character with both IDs at -1 only gets its side set; it is not added to
            // characterMap, so turn callbacks, counts and removals never see it.
            if (ch.characterId == -1 && ch.aiCharacterSrl == -1)
            {
                ch.SetTeamSide(this);
            }
            else
            {

                // A positive AI serial marks a scripted AI character, which takes its stats from
                // the GameDB AI record; otherwise it is built from characterId alone.
                if (ch.aiCharacterSrl > 0)
                {
                    // On the com side the character whose AI serial equals the configured leader
                    // serial becomes the leader and gets the enemy leader HP bar, shown according
                    // to the leader-kill win condition.
                    if(side == TeamSide.ComTeam && bsi.comTeamLeaderCharacterSrl == ch.aiCharacterSrl)
                    {
                        leaderCharacter = ch;
                        leaderCharacter.ChangeEnemyLeaderHPBar(bsi.winCondition.userWinLeaderkill);
                    }

                    GameDB.GameAICharacter aiCharacter = GameDB.instance.GetAICharacter(ch.aiCharacterSrl);

                    // When the GameDB has no AI record the character is still registered, only
                    // without AI initialization.
                    if (aiCharacter != null)
                        ch.Initialize(aiCharacter);
                }
                else
                {
                    // Basic setup with serial 0, grade 0, level 1, no experience and leader skill
                    // level 0, the same argument order MakeOverCharacter uses.
                    ch.InitializeCharacterBasicInfo(ch.characterId, 0, ch.side, 0, 1, 0, 0,  0, false, 0);
                }

                // User-side death records are keyed by characterSrl, so scene-placed user
                // characters take their game object instance ID as a unique serial.
                if(side == TeamSide.UserTeam)
                    ch.characterSrl = ch.gameObject.GetInstanceID();

                AddCharacter(ch);
            }        
        }

        // 맵 오브젝트 초기화
        MapObject[] mapObjects = map.transform.FindChild("ActObjects").FindChild("" + side).GetComponentsInChildren<MapObject>();
        // Map objects come from the map's ActObjects/<side name> node; only an exact name match on
        // "MapObject_CommandCenter" makes one the main map object here.
        foreach (MapObject mapObject in mapObjects)
        {
            AddMapObject(mapObject );
            if (mapObject.name == "MapObject_CommandCenter")
            {
                mainMapObject = mapObject;
            }
        }
    }

    /// <summary>
    /// Builds the team from the BattleSetupInfo: the user side spawns owned characters per spawn
    /// slot plus an optional borrowed character, or in preview modes mirrors a PvP lineup; the com
    /// side loads AI, boss or opponent lineups by game mode. Map objects are adopted from the scene
    /// at the end for both sides.
    /// </summary>
    public void InitFromBattleSetupInfo(Map map, BattleSetupInfo bsi)
    {
        // 캐릭터 초기화
        Character[] characters = transform.FindChild("Characters").GetComponentsInChildren<Character>();
        foreach (Character ch in characters)
        {
            // DestroyImmediate removes placeholder characters at once rather than at frame end, so
            // the "Characters" node holds only the characters spawned below.
            DestroyImmediate(ch.gameObject);
        }

        if (side == TeamSide.UserTeam)
        {
            // Normal user lineup: every map spawn slot gets a registration with the spawn slot
            // manager, with or without a character.
            if (bsi.gameMode != BattleSetupInfo.GameMode.PvP_Preview && bsi.gameMode != BattleSetupInfo.GameMode.PvP_Rank_Event_Preview)
            {
                int count = map.userTeamSpawnSlotCount; // 유저의 팀 구성은 맵 스폰 설정에 따름.
                for (int i = 0; i < count; i++)
                {
                    // Slots past the end of the serial list, or with serial -1, stay empty; with
                    // three slots and serials [s0, -1], slot 0 spawns s0 as leader and slots 1 and
                    // 2 are registered with null.
                    if (i < bsi.userTeamCharacterSerials.Count && bsi.userTeamCharacterSerials[i] != -1)
                    {
                        UserDB.UserOwnedCharacter userCharacterInfo = UserDB.instance.GetUserOwnedCharacter(bsi.userTeamCharacterSerials[i]);
                        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(userCharacterInfo.characterID);

                        GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(userCharacterInfo.strengthGrade));
                        Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                        character.transform.position = map.GetUserTeamRespawn(i);
                        
                        character.Initialize(userCharacterInfo, TeamSide.UserTeam);
                        // In a guild dungeon a character already in progress keeps the HP it had
                        // when the dungeon was last left.
                        if (bsi.gameMode == BattleSetupInfo.GameMode.GuildDungeon && UserDB.instance.guildDungeonProgressCharacterList.ContainsKey(character.characterSrl))
                        {
							character.hp = UserDB.instance.guildDungeonProgressCharacterList[character.characterSrl].currentHp;
						}
                        AddCharacter(character);
                        // Slot 0 always holds the user team's leader.
                        if (i == 0)
                        {
                            leaderCharacter = character;
                        }
                        BattleController.instance.spawnSlotManager.AddUserTeamSpawnSlot(map.GetUserTeamSpawnSlot(i), character);
                    }
                    else
                    {
                        // An empty slot is still registered, with null, so the spawn slot manager
                        // sees every slot of the map.
                        BattleController.instance.spawnSlotManager.AddUserTeamSpawnSlot(map.GetUserTeamSpawnSlot(i), null);
                    }
                } //end for

                // Only PvE, Dungeon and EventDungeon allow a borrowed character.
                if (bsi.gameMode == BattleSetupInfo.GameMode.PvE || bsi.gameMode == BattleSetupInfo.GameMode.Dungeon || bsi.gameMode == BattleSetupInfo.GameMode.EventDungeon)
                {
                    UserDB.UserOwnedCharacter rentalCharacter = null;
                    // Sources are checked in order rental friend, adventurer, mercenary, and the
                    // first key present wins; only the rental friend key is deleted after reading,
                    // so that choice is used once while the other two stay stored.
                    if (MemPlayerPrefs.instance.HasKey("RentalFriendInfo"))
                    {
                        UserDB.UserFriendInfo Friend = MemPlayerPrefs.instance.GetObject("RentalFriendInfo") as UserDB.UserFriendInfo;
                        rentalCharacter = Friend.leaderCharacter;
                        MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
                    }
                    else if (MemPlayerPrefs.instance.HasKey("AdventurerInfo"))
                    {
                        UserDB.RecommendFrindInfo Adventurer = MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo;
                        rentalCharacter = Adventurer.leaderCharacter;
                    }
                    else if (MemPlayerPrefs.instance.HasKey("RentalMercenaryInfo"))
                    {
                        Guild.MercenaryInfo mercenary = MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") as Guild.MercenaryInfo;
                        rentalCharacter = mercenary.leaderCharacter;
                    }

                    // The borrowed character takes the last respawn point and spawn slot, index
                    // count - 1, and becomes friendCharacter.
                    if (rentalCharacter != null)
                    {
                        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(rentalCharacter.characterID);
                        GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(rentalCharacter.strengthGrade));
                        Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                        character.transform.position = map.GetUserTeamRespawn(count - 1);
                        character.Initialize(rentalCharacter, TeamSide.UserTeam);
                        
                        AddCharacter(character);
                        friendCharacter = character;
                        BattleController.instance.spawnSlotManager.AddUserTeamSpawnSlot(map.GetUserTeamSpawnSlot(count - 1), character);
                    }

                }
            }
            else
            {
				// Preview modes place the user's lineup on the com side's respawn points and set
				// no leader.
				if (bsi.gameMode == BattleSetupInfo.GameMode.PvP_Preview || bsi.gameMode == BattleSetupInfo.GameMode.PvP_Rank_Event_Preview)
				{
					int count = map.userTeamSpawnSlotCount; // 유저의 팀 구성은 맵 스폰 설정에 따름.
                    for (int i = 0; i < count; i++)
                    {
                        if (i < bsi.userTeamCharacterSerials.Count && bsi.userTeamCharacterSerials[i] != -1)
                        {
                            UserDB.UserOwnedCharacter userCharacterInfo = UserDB.instance.GetUserOwnedCharacter(bsi.userTeamCharacterSerials[i]);
                            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(userCharacterInfo.characterID);

                            GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(userCharacterInfo.strengthGrade));
                            Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                            character.transform.position = map.GetComTeamRespawn(i);

                            character.Initialize(userCharacterInfo, TeamSide.UserTeam);
                            AddCharacter(character);
                            BattleController.instance.spawnSlotManager.AddUserTeamSpawnSlot(map.GetUserTeamSpawnSlot(i), character);
                        }
                        else
                        {
                            BattleController.instance.spawnSlotManager.AddUserTeamSpawnSlot(map.GetUserTeamSpawnSlot(i), null);
                        }
                    }

                    // The mercenary is placed at the last com respawn point and is not given a
                    // spawn slot.
                    if (bsi.mercenary != null)
                    {
						
						GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(bsi.mercenary.character_id);
						GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(bsi.mercenary.character_strength_grade));
						Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
						character.transform.position = map.GetComTeamRespawn(map.userTeamSpawnSlotCount - 1);
						character.InitializeCharacterBasicInfo(bsi.mercenary.character_id, 0, TeamSide.UserTeam, bsi.mercenary.character_strength_grade, bsi.mercenary.level, 0, 0, 0, false, 0);
						
						AddCharacter(character);

					}

					// The loop runs over the level list and reads the durability list at the same
					// index, so both lists must be at least that long; a tower spawns only when
					// its level is not -1 and its durability is above 30.
					for (int i = 0, length = bsi.comTeam_defensetower_level_list.Count; i < length; i++)
                    {
                        int dt_hp = bsi.comTeam_defensetower_durability_list[i];
                        int dt_level = bsi.comTeam_defensetower_level_list[i];
                        if (dt_level != -1 && dt_hp > 30)
                        {
                            GameDB.PVPDefenseTowerInfo data = GameDB.instance.GetPVPDefenseTowerInfo(i, dt_level);
                            if (data != null)
                            {
                                GameObject objectPrefab = AssetBundleManager.instance.LoadMapObjectAsset(data.prefab_name) as GameObject;
                                MapObjectLongAttack defense_tower = (Instantiate(objectPrefab) as GameObject).GetComponent<MapObjectLongAttack>();

                                Vector3 column_tower_pos = map.GetComTeamTowerSpawnPoint(i);
                                defense_tower.transform.position = column_tower_pos;

                                // The stored durability is passed along with the table stats, and
                                // the tower is built for the user side in preview.
                                defense_tower.Initialize(data.hp, data.power, data.cannon_power, data.defense, data.missile_prefab_name, dt_hp, data.fire_count, TeamSide.UserTeam);


                                AddMapObject(defense_tower);
                            }
                        }
                    }

                }
            }
        }
        else if (side == TeamSide.ComTeam)
        {
            // These modes load the com side as AI characters, with an optional giant boss.
            BattleSetupInfo.GameMode[] aiGameMode = { BattleSetupInfo.GameMode.PvE, BattleSetupInfo.GameMode.Dungeon,
                                                      BattleSetupInfo.GameMode.RaidBossBattle, BattleSetupInfo.GameMode.EventDungeon, BattleSetupInfo.GameMode.GuildDungeon,
                                                      BattleSetupInfo.GameMode.InfinityTower };

            if ( aiGameMode.Contains(bsi.gameMode) ){
                LoadPveLikeComTeam(map, bsi);
            }
            else if (bsi.gameMode == BattleSetupInfo.GameMode.PvP || bsi.gameMode == BattleSetupInfo.GameMode.FriendBattle || bsi.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
            {
                 // The opponent characters come from a dictionary stored in MemPlayerPrefs and
                 // keyed by serial; every non-empty com serial must be present, or the indexer
                 // throws.
                 int count = map.comTeamSpawnSlotCount;
                 Dictionary<long, UserDB.UserOwnedCharacter> oppCharacters = MemPlayerPrefs.instance.GetObject("PvPOppUserCharacterInfo") as Dictionary<long, UserDB.UserOwnedCharacter>;
                            for (int i = 0; i < count; i++)
                            {
                                // Empty com slots are skipped and, unlike on the user side, are
                                // not registered with any spawn slot.
                                if (i < bsi.comTeamCharacterSerials.Count && bsi.comTeamCharacterSerials[i] != -1)
                                {
                                    UserDB.UserOwnedCharacter othersCharacterInfo = oppCharacters[bsi.comTeamCharacterSerials[i]];
                                    GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(othersCharacterInfo.characterID);

                                    GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(othersCharacterInfo.strengthGrade));
                                    Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                                    character.transform.position = map.GetComTeamRespawn(i);

                                    character.Initialize(othersCharacterInfo, TeamSide.ComTeam);
                                    AddCharacter(character);
                                    // As on the user side, slot 0 is the opponent's leader.
                                    if (i == 0)
                                    {
                                        leaderCharacter = character;
                                    }
                                }
                            }

                // The opponent's mercenary goes to the last com respawn point.
                if (bsi.mercenary != null)
                {
                    GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(bsi.mercenary.character_id);
                    GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(bsi.mercenary.character_strength_grade));
                    Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                    character.transform.position = map.GetComTeamRespawn(map.comTeamSpawnSlotCount - 1);
                    character.InitializeCharacterBasicInfo(bsi.mercenary.character_id, 0, TeamSide.ComTeam,
                        bsi.mercenary.character_strength_grade, bsi.mercenary.character_level, 0, 0, 0, false, 0);

                    AddCharacter(character);
                }

                // Same tower rules as the preview branch, but the towers take this team's side.
                for (int i = 0, length = bsi.comTeam_defensetower_level_list.Count; i < length; i++)
                {
                    int dtHp = bsi.comTeam_defensetower_durability_list[i];
                    int dtLevel = bsi.comTeam_defensetower_level_list[i];
                    if (dtLevel != -1 && dtHp > 30)
                    {
                        GameDB.PVPDefenseTowerInfo data = GameDB.instance.GetPVPDefenseTowerInfo(i, dtLevel);
                        if (data != null)
                        {
                            GameObject objectPrefab = AssetBundleManager.instance.LoadMapObjectAsset(data.prefab_name) as GameObject;
                            MapObjectLongAttack defense_tower = (Instantiate(objectPrefab) as GameObject).GetComponent<MapObjectLongAttack>();
                            Vector3 column_tower_pos = map.GetComTeamTowerSpawnPoint(i);
                            defense_tower.transform.position = column_tower_pos;

                            defense_tower.Initialize(data.hp, data.power, data.cannon_power, data.defense, data.missile_prefab_name, dtHp, data.fire_count, side);
                            AddMapObject(defense_tower);
                        }
                    }
                }
            }
            else if ( bsi.gameMode == BattleSetupInfo.GameMode.Maze){
			}
        }

        // 맵 오브젝트 초기화
        MapObject[] mapObjects = map.transform.FindChild("ActObjects").FindChild("" + side).GetComponentsInChildren<MapObject>();
        // Matching here uses Contains, so any map object whose name includes
        // "MapObject_CommandCenter" becomes the main object, and the last such match wins.
        foreach (MapObject mapObject in mapObjects)
        {
            AddMapObject(mapObject);
            if (mapObject.name.Contains("MapObject_CommandCenter"))
            {
                mainMapObject = mapObject;

                // Each command center match also gets the arrow UI prefab attached as a child.
                CommonTools.AddChild(mainMapObject.gameObject, Resources.Load("Prefabs/UI/Battle/CommandCenterArrow") as GameObject, true);
			}
        }
    }


    public void ClearRoundData()
    {
        // Clears the character roster, death records and transformation timers; bosses, map
        // objects, leader and friend references, gauge and score are kept.
        transformedCharacters.Clear();
        characterMap.Clear();
        this.deadCharacters.Clear();
        transformedCharacters.Clear();
    }



    /// <summary>
    /// Spawns the com side for PvE-like modes: an optional giant boss at the map's boss spawn, then
    /// one AI character per non-empty serial, with per-mode changes for event dungeon bosses, guild
    /// dungeon progress and drop boxes.
    /// </summary>
    private void LoadPveLikeComTeam(Map map, BattleSetupInfo bsi)
    {
        // A giant boss is spawned only for a positive ID and is placed at the map's giant boss
        // spawn slot, which is also passed to Initialize.
        if (bsi.giantBossId > 0)
        {
            GameDB.BigBossInfo bigBoss = GameDB.instance.GetGiantBossInfo(bsi.giantBossId);

            GameObject bossObjectPrefab = AssetBundleManager.instance.LoadBossAsset(bigBoss.prefab) as GameObject;
            BigBoss boss = (Instantiate(bossObjectPrefab) as GameObject).GetComponent<BigBoss>();

            BossSpawnSlot bossSpawnSlot = map.GetGiantBossSpawn();
            boss.transform.position = bossSpawnSlot.gameObject.transform.position;
            boss.Initialize(bsi.giantBossId, this, bossSpawnSlot);

            AddBigBoss(boss);
        }


        for (int i = 0; i < bsi.comTeamCharacterSerials.Count; i++)
        {
			// When the guild dungeon has saved enemy info for this base, slots with no saved entry
			// or a dead entry are skipped, so defeated enemies stay gone.
			if ( bsi.gameMode == BattleSetupInfo.GameMode.GuildDungeon && UserDB.instance.IstGuildDungeonEnemyCharacterInfo(bsi.baseID) )
			{
				Guild.GuildDungeonEnemyCharacterInfo deadInfo = UserDB.instance.GetGuildDungeonEnemyCharacterInfo(bsi.baseID, i);
				if (deadInfo == null)
					continue;

				if (deadInfo.isDead == true)
					continue;
			}
				

            // Non-positive serials leave a slot empty, but index i still chooses the respawn
            // point, so remaining characters keep their own positions.
            if (bsi.comTeamCharacterSerials[i] > 0)
            {
                GameDB.GameAICharacter aiCharacter = new GameDB.GameAICharacter();
                GameDB.CharacterInfo characterInfo = null;

                // comTeamLeaderCharacterSrl is used as a slot index here; in an event dungeon the
                // leader slot's serial is a plain character ID, and its AI record is built from
                // that character plus the event dungeon data.
                if (bsi.gameMode == BattleSetupInfo.GameMode.EventDungeon && i == bsi.comTeamLeaderCharacterSrl)
                {
                    characterInfo = GameDB.instance.GetCharacterInfo((int)bsi.comTeamCharacterSerials[i]);
                    aiCharacter.aiCharacterId = 0;
                    aiCharacter.characterID = characterInfo.characterID;
                    aiCharacter.skill_id[0] = characterInfo.add_character_skill_id[0];
                    aiCharacter.skill_id[1] = characterInfo.add_character_skill_id[1];
                    // Only two skills come from the character table; the third skill slot and its
                    // level stay 0.
                    aiCharacter.skill_id[2] = 0;

                    long eventDungeonSrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
                    UserDB.EventDungeonInfo eventDungeonData = UserDB.instance.GetEventDungeon(eventDungeonSrl);

                    aiCharacter.skill_lv[0] = eventDungeonData.bossmonster_skill_level;
                    aiCharacter.skill_lv[1] = eventDungeonData.bossmonster_skill_level;
                    aiCharacter.skill_lv[2] = 0;

                    aiCharacter.level = eventDungeonData.bossmonster_level;
                    aiCharacter.strengthGrade = eventDungeonData.bossmonster_strength_grade;
                    aiCharacter.scale = eventDungeonData.bossmonster_scale;
                    aiCharacter.hp = eventDungeonData.bossmonster_hp;
                }
                else
                {
                    // Other slots look up a prepared AI record by serial and take their character
                    // table entry from it.
                    aiCharacter = GameDB.instance.GetAICharacter((int)bsi.comTeamCharacterSerials[i]);
                    characterInfo = GameDB.instance.GetCharacterInfo(aiCharacter.characterID);
                }
                
                GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(aiCharacter.strengthGrade));
                Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
                character.Initialize(aiCharacter);
                character.transform.position = map.GetComTeamRespawn(i);
                // The AI scale multiplies the prefab's own scale, so 1.5 on a prefab scaled 2
                // gives 3.
                character.transform.localScale *= aiCharacter.scale;

                // The event boss takes its HP and max HP from the event data, then is initialized
                // again with that data on top of the plain AI setup.
                if (bsi.gameMode == BattleSetupInfo.GameMode.EventDungeon && i == bsi.comTeamLeaderCharacterSrl)
                {
                    long eventDungeonSrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
                    UserDB.EventDungeonInfo eventDungeonData = UserDB.instance.GetEventDungeon(eventDungeonSrl);
                    
                    character.hp = eventDungeonData.bossmonster_hp;
                    character.maxHp = eventDungeonData.bossmonster_hp;

                    character.Initialize( aiCharacter , eventDungeonData);
                }

				// A guild dungeon enemy resumes at its saved HP and remembers its slot in
				// teamIndex, which RemoveCharacter copies into its death record.
				if (bsi.gameMode == BattleSetupInfo.GameMode.GuildDungeon )
				{
					Guild.GuildDungeonEnemyCharacterInfo deadInfo = UserDB.instance.GetGuildDungeonEnemyCharacterInfo(bsi.baseID, i);

					if ( deadInfo != null )
					{
						character.hp = deadInfo.currentHp;
					}

                    character.teamIndex = i;
				}


                AddCharacter(character);
                // The leader slot hides its actionable mark and shows the enemy leader HP bar
                // according to the leader-kill win condition.
                if (i == bsi.comTeamLeaderCharacterSrl)
                {
                    leaderCharacter = character;
                    leaderCharacter.EnableActionableMark(false);
                    leaderCharacter.ChangeEnemyLeaderHPBar(bsi.winCondition.userWinLeaderkill);
                }

                // Only PvE and EventDungeon enemies can carry drop boxes.
                if (bsi.gameMode == BattleSetupInfo.GameMode.PvE || bsi.gameMode == BattleSetupInfo.GameMode.EventDungeon)
                {
                    SetDropBox(character);
                }
            }
        } //end for
    }

    /// <summary>
    /// Gives a com-side character the first pending drop box entry whose characterId matches,
    /// taking it out of the shared list so each entry goes to one character only.
    /// </summary>
    private void SetDropBox( Character characterObj )
    {
        if (characterObj.side != TeamSide.ComTeam)
            return;

        // Nothing happens unless both the general drop box list and the per-character list exist
        // and are non-empty.
        if (UserDB.instance.dropBoxInfo != null)
        {
            if (UserDB.instance.dropBoxInfo.Count > 0)
            {
                if (UserDB.instance.setCharacterDropBoxInfo != null)
                {
                    if (UserDB.instance.setCharacterDropBoxInfo.Count > 0)
                    {
                        List<DropBoxItem.DropBoxInfo> setCharacterList = UserDB.instance.setCharacterDropBoxInfo;
                        foreach (DropBoxItem.DropBoxInfo info in setCharacterList)
                        {
                            // The break right after Remove is needed: the foreach would throw on
                            // its next step once the list it enumerates has changed.
                            if (characterObj.characterId == info.characterId)
                            {
                                UserDB.instance.setCharacterDropBoxInfo.Remove(info);
                                characterObj.SetDropBoxInfo(info);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the start of this team's turn: buffs are flushed and the PvP buff event is started
    /// before the logged scope, then turn points, gauge, actor callbacks and timed transformations
    /// are handled, and control is handed to the controller last.
    /// </summary>
    public void TurnStart()
    {
        FlushBuff("start");
        applyBuffEvent();

        using (BattleLogger.Scope(this, "Turn Start", side))
        {
            CurTurnPoint = MaxTurnPoint;
            // No gauge is granted on the first turn; each later turn adds 35, so 80 becomes 100
            // after the cap.
            if (BattleController.instance.curTurn > 1)
                AddLeaderSkillGague(35);

            // Bosses get OnTurnStart first, then characters, then map objects.
            foreach (KeyValuePair<int, BigBoss> pair in bosses)
            {
                pair.Value.OnTurnStart();
            }
            foreach (KeyValuePair<long, Character> pair in characters)
            {
                pair.Value.OnTurnStart();
            }

            foreach (KeyValuePair<int, MapObject> pair in mapObjects)
            {
                pair.Value.OnTurnStart();
            }

            // Each pass decrements timers in order; the first expired entry whose character is
            // still on the roster is restored and removed, and the loop stops there, so at most
            // one restore happens per TurnStart and entries after it are not decremented on that
            // call.
            for (int i = 0; i < transformedCharacters.Count; ++i)
            {
                transformedCharacters[i].remainTurn--;
                if (transformedCharacters[i].remainTurn <= 0 && characters.ContainsKey(transformedCharacters[i].instanceID))
                {
                    RestoreMakeOver(characters[transformedCharacters[i].instanceID]);
                    transformedCharacters.RemoveAt(i);
                    break;
                }
            }


            // Handing control over last means the controller starts with refilled points and the
            // updated roster.
            teamController.StartControl();
        }
    }

    /// <summary>
    /// Passes the flag to every character and map object; bosses are not included.
    /// </summary>
    public void ShowControlWaitSkillEffect(bool doShowSkill)
    {
        foreach (KeyValuePair<long, Character> pair in characters)
        {
            pair.Value.ShowControlWaitSkillEffect(doShowSkill);
        }
        foreach (KeyValuePair<int, MapObject> pair in mapObjects)
        {
            pair.Value.ShowControlWaitSkillEffect(doShowSkill);
        }
    }

    /// <summary>
    /// Ends this team's turn: buffs are flushed for the end phase, every actor gets its end-of-turn
    /// callback, the controller is released and the battle is checked for a finish, in that order.
    /// </summary>
    public void TurnEnd()
    {
        FlushBuff("end");

        using (BattleLogger.Scope("Turn End", side))
        {
            // TurnStart에서 호출시 버프 계산 정확하지 않음!
            TurnEndOnly();

            teamController.EndControl();

            // The end check runs only after the controller has stopped, so a finished game is
            // never left with control active.
            BattleController.instance.CheckGameEnd();
        }
    }

    /// <summary>
    /// Runs the end-of-turn callbacks on bosses, characters and map objects without touching the
    /// controller or checking for game end.
    /// </summary>
    public void TurnEndOnly()
    {
        foreach (KeyValuePair<int, BigBoss> pair in bosses)
        {
            pair.Value.OnTurnEnd();
        }
        foreach (KeyValuePair<long, Character> pair in characters)
        {
            pair.Value.OnTurnEnd();
        }

        foreach (KeyValuePair<int, MapObject> pair in mapObjects)
        {
            pair.Value.OnTurnEnd();
        }

    }

    /// <summary>
    /// Forwards the phase label ("start" or "end") to each character's own buff flush.
    /// </summary>
    private void FlushBuff(string startorend)
    {
        foreach (KeyValuePair<long, Character> pair in characters)
        {
            pair.Value.FlushBuff(startorend);
        }
    }
    /// <summary>
    /// Adds or removes points and clamps to [0, MaxTurnPoint]: with a maximum of 3, 2 + 5 gives 3
    /// and 1 - 3 gives 0.
    /// </summary>
    public void AddTurnPoint(int point)
    {
        CurTurnPoint = Math.Min(MaxTurnPoint, Math.Max(0, CurTurnPoint + point));
    }

    /// <summary>
    /// Registers a boss once per game object, moves it under "Characters" and prefixes its name
    /// with the side, such as "UserTeam_".
    /// </summary>
    public void AddBigBoss(BigBoss boss)
    {
        if (!bigbossMap.ContainsKey(boss.gameObject.GetInstanceID()))
        {
            bigbossMap.Add(boss.gameObject.GetInstanceID(), boss);
            boss.transform.parent = transform.FindChild("Characters");
            boss.gameObject.name = this.side.ToString() + "_" + boss.gameObject.name;
        }
    }

    /// <summary>
    /// Returns false when there are no bosses at all, so a team without bosses never counts as
    /// having lost them all; otherwise true only if every boss reports isDead.
    /// </summary>
    public bool CheckAllBossDead()
    {
        bool ret = true;

        if(bigbossMap.Count == 0)
            return false;

        foreach (KeyValuePair<int, BigBoss> pair in bigbossMap)
        {
            ret = ret && pair.Value.isDead();
        }

        return ret;
    }

    /// <summary>
    /// Registers a character once per game object, reparents it under "Characters", gives it this
    /// team's side and prefixes its name with the side; a second call for the same object changes
    /// nothing.
    /// </summary>
    public void AddCharacter(Character character)
    {
        if (!characterMap.ContainsKey(character.gameObject.GetInstanceID()))
        {
            characterMap.Add(character.gameObject.GetInstanceID(), character);
            character.transform.parent = transform.FindChild("Characters");
            character.SetTeamSide(this);
            character.gameObject.name = this.side.ToString() + "_" + character.gameObject.name;
        }
    }
    /// <summary>
    /// Snapshot kept per dead character so it can be respawned later: IDs for the lookup, the place
    /// to respawn and its team slot.
    /// </summary>
    public struct DeadCharacterInfo
    {
        public int aiCharacterID;
        public long characterSrl;
        public Vector3 lastPosition;
        public int characterID;
        public int teamIndex;
    }
    /// <summary>
    /// Takes a character off the roster. With saveDeadList it writes a death record keyed as
    /// deadCharacters describes; then it updates leader and friend references and, for a com leader
    /// under the leader-kill rule, ends the battle.
    /// </summary>
    public void RemoveCharacter(Character character, bool saveDeadList = true)
    {
        // The battle camera stops following a character that is leaving.
        if (BattleController.instance.battleCamera.targetTransform != null
            && BattleController.instance.battleCamera.targetTransform.gameObject == character.gameObject)
        {
            BattleController.instance.battleCamera.ChaseTransform(null, true);
        }
        if (side == TeamSide.UserTeam)
        {
            DeadCharacterInfo info;
            info = new DeadCharacterInfo();
            info.characterSrl = character.characterSrl;
            info.teamIndex = character.teamIndex;

            // 추락사일경우 마지막 위치 무시.
            if (character.die_deathzone == false)
            {
                // A zero lastposition is treated as unset, and the current local position is used
                // instead.
                if (character.lastposition == Vector3.zero)
                    info.lastPosition = character.transform.localPosition;
                else
                    info.lastPosition = character.lastposition;
            }
            else
            {
                //만약 추락한곳이 slot위치에서 너무 멀어질 경우 문제  생김 // 죽입위치랑 리스폰 위치 거리가 너무 멀일 수 있다.
                List<Vector3> spotList = new List<Vector3>(BattleController.instance.spawnSlotManager.GetSpawnSlot());

                // After a fall into the death zone, a random spawn slot position is used;
                // Random.Range with int bounds excludes the upper bound, so the index is always in
                // [0, Count) and at least one spawn slot must exist.
                int randomIndex = UnityEngine.Random.Range(0, spotList.Count);

                info.lastPosition = spotList[randomIndex];
            }

            // MakeOverCharacter passes false so a swapped-out character leaves no death record; an
            // existing record for the same serial is overwritten.
            if (saveDeadList)
            {
                if (deadCharacters.ContainsKey(info.characterSrl) == false)
                {
                    deadCharacters.Add(info.characterSrl, info);
                }
                else
                {
                    deadCharacters[info.characterSrl] = info;
                }
            }
        }
        else if (side == TeamSide.ComTeam)
        {
            DeadCharacterInfo info = new DeadCharacterInfo();
            info.characterSrl = character.characterSrl;
            info.teamIndex = character.teamIndex;
            // The AI serial is kept so RevivalCharacterComTeam can rebuild the same AI character.
            info.aiCharacterID = character.aiCharacterSrl;

            // Only the event dungeon's leader records its character ID; every other com death
            // stores 0.
            if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon && leaderCharacter == character)
            {
                info.characterID = character.characterId;
            }
            else
            {
                info.characterID = 0;
            }

            if (character.die_deathzone == false)
            {
                if (character.lastposition == Vector3.zero)
                    info.lastPosition = character.transform.localPosition;
                else
                    info.lastPosition = character.lastposition;
            }
            else
            {
                List<Vector3> spotList = new List<Vector3>(BattleController.instance.spawnSlotManager.GetSpawnSlot());

                int randomIndex = UnityEngine.Random.Range(0, spotList.Count);

                info.lastPosition = spotList[randomIndex];
            }

            if (saveDeadList)
            {

                // The key is the component's instance ID by default; in the PvP-style modes the
                // serial is used instead.
                long pk_id = character.GetInstanceID();

                if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP
                    || BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle
                    || BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
                {
                    pk_id = info.characterSrl;
                }


                if (deadCharacters.ContainsKey(pk_id) == false)
                {
                    deadCharacters.Add(pk_id, info);
                }
                else
                {
                    deadCharacters[pk_id] = info;
                }
            }
        }

        // The roster entry goes only after the death record has been written from the live
        // character.
        characterMap.Remove(character.gameObject.GetInstanceID());

        if (side == TeamSide.UserTeam)
        {
            if (leaderCharacter == character)
            {
                // The gauge UI is refreshed when the user leader or the borrowed character leaves.
                BattleController.instance.leaderSkillUI.UpdateLeaderSkillGague(leaderSkillGauge);
                leaderCharacter = null;
            }
            if (friendCharacter == character)
            {
                BattleController.instance.leaderSkillUI.UpdateLeaderSkillGague(leaderSkillGauge);
                // The borrowed character's death record is deleted at once, so it can never be
                // revived.
                deadCharacters.Remove(friendCharacter.characterSrl);
                friendCharacter = null;
            }
        }
        else if (side == TeamSide.ComTeam)
        {
            if (leaderCharacter == character)
            {
                leaderCharacter = null;
                // Under the leader-kill win condition, losing the com leader ends the battle as a
                // user win.
                if (BattleController.instance.battleSetupInfo.winCondition.userWinLeaderkill)
                {
                    BattleController.instance.EndGame(TeamSide.UserTeam, BattleController.BattleDefeatReason.KillLeaderCharacter);
                }
            }
        }
    }

    /// <summary>
    /// Registers a map object once, initializing a switch component with this side before
    /// registration, then reparents it under "MapObjects" and sets its team.
    /// </summary>
    public void AddMapObject(MapObject mapObject)
    {
        if (!mapObjectMap.ContainsKey(mapObject.gameObject.GetInstanceID()))
        {
            if (mapObject.towerType == TowerType.Switch)
            {
                if (mapObject.mapObjectSwitchComponent != null)
                {
                    mapObject.mapObjectSwitchComponent.Init(mapObject.towerType, side);
                }
            }

            mapObjectMap.Add(mapObject.gameObject.GetInstanceID(), mapObject);
            mapObject.transform.parent = transform.FindChild("MapObjects");
            mapObject.SetTeamSide(this);
        }
    }

    public void RemoveMapObject(MapObject mapObject)
    {
        // Removing the main map object stops this team's control and ends the battle for the side
        // opposite the object's own side; the object is then taken off the roster either way.
        if (mainMapObject && mainMapObject.gameObject.GetInstanceID() == mapObject.gameObject.GetInstanceID())
        {
            teamController.EndControl();
            if (mapObject.side == TeamSide.ComTeam)
                BattleController.instance.EndGame(TeamSide.UserTeam, BattleController.BattleDefeatReason.DestroyMainMapObject);
            else
                BattleController.instance.EndGame(TeamSide.ComTeam, BattleController.BattleDefeatReason.DestroyMainMapObject);
        }
        mapObjectMap.Remove(mapObject.gameObject.GetInstanceID());
    }

    /// <summary>
    /// Dispatches by the actor's tag; tags other than "Character" and "MapObject" are ignored.
    /// </summary>
    public void AddActor(Actor actor)
    {
        if (actor.tag == "Character")
        {
            AddCharacter(actor as Character);
        }
        else if (actor.tag == "MapObject")
        {
            AddMapObject(actor as MapObject);
        }
    }

    /// <summary>
    /// Characters removed through here always keep a death record, since the default saveDeadList
    /// is used.
    /// </summary>
    public void RemoveActor(Actor actor)
    {
        if (actor.tag == "Character")
        {
            RemoveCharacter(actor as Character);
        }
        else if (actor.tag == "MapObject")
        {
            RemoveMapObject(actor as MapObject);
        }
    }

    public int GetCharacterCount()
    {
        return characterMap.Count;
    }

    /// <summary>
    /// True only when every boss has finished its action and no character with a Rigidbody is
    /// moving faster than 1 unit per second; map objects are not checked.
    /// </summary>
    public bool IsAllSleeping()
    {
        foreach (KeyValuePair<int, BigBoss> pair in bigbossMap)
        {
            if( pair.Value.action_finish == false )
                return false;
        }

        foreach (KeyValuePair<long, Character> pair in characterMap)
        {
            if(pair.Value.GetComponent<Rigidbody>() != null )
            {
                if (pair.Value.GetComponent<Rigidbody>().velocity.magnitude > 1f)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 팀 내의 모든 캐릭터를 부활시킨다.
    /// </summary>
    public void RevivalAllCharacter()
    {
        // The com side only tells its bosses about the revival; the user side revives every
        // recorded dead character at full HP and returns the controller to waiting for character
        // control.
        if (side == TeamSide.ComTeam)
        {
            foreach (KeyValuePair<int, BigBoss> iter in bigbossMap)
            {
                iter.Value.OnRevivalUser();            
            }
        }
        else if (side == TeamSide.UserTeam)
        {
            // The keys are copied first because RevivalCharacter removes entries from
            // deadCharacters, and changing a dictionary while enumerating it throws.
            List<long> deadInstanceIDs = new List<long>();
            foreach (KeyValuePair<long, DeadCharacterInfo> iter in deadCharacters)
            {
                deadInstanceIDs.Add(iter.Key);
            }

            foreach (long instanceID in deadInstanceIDs)
            {
                // Passing leaderSkillGagueMax as the ratio gives 100/100, that is full HP.
                RevivalCharacter(instanceID, Team.leaderSkillGagueMax);
            }

            teamController.ChangeState(TeamController.ControlState.CharacterControlWait);
        }
    }

    /// <summary>
    /// Spawns a character from owned character data at a free spot near its death record, registers
    /// it, removes the record and scales its HP by hpRatio percent.
    /// </summary>
    private void Revival(UserDB.UserOwnedCharacter userCharacterInfo, GameDB.CharacterInfo characterInfo, long characterSrl, int hpRatio)
    {
        GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(userCharacterInfo.strengthGrade));
        Character character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
        SphereCollider sphereCollider = character.GetComponent<SphereCollider>();
        // Half the collider's width serves as the radius when searching for free space around the
        // recorded position.
        Vector3 returnvector = CheckCollisionAllObjects(-1, deadCharacters[characterSrl].lastPosition, sphereCollider.bounds.size.x / 2);

        if (returnvector != Vector3.zero)
        {
            // The search finds a spot for the collider's center, so the collider's local center
            // offset is subtracted to place the transform; without a free spot the recorded
            // position is used unchanged.
            character.transform.position = returnvector - (sphereCollider.center);
        }
        else
        {


            character.transform.position = deadCharacters[characterSrl].lastPosition;
        }
        character.Initialize(userCharacterInfo, TeamSide.UserTeam);
        AddCharacter(character);
        // The record is deleted after use, so the same death cannot be revived twice.
        deadCharacters.Remove(characterSrl);

        // Integer math on a 0-100 ratio: 1200 HP at 50 gives 600, and 999 HP at 50 gives 499.
        character.hp = (character.hp * hpRatio) / Team.leaderSkillGagueMax;

        // The revived character becomes leader again if its serial is the one in the user's slot
        // 0.
        long leaderSrl = UserDB.instance.GetCharacterSrlBySlotID(0);
        if (leaderSrl == userCharacterInfo.characterSerial)
        {
            leaderCharacter = character;
        }
        BattleController.instance.battleEffect.PlayEffectRevival(character.transform.localPosition);
    }

    /// <summary>
    /// Revives a user-side character by serial; it does nothing on the com side, without a death
    /// record, or when the user does not own that character.
    /// </summary>
    public void RevivalCharacter(long characterSrl, int hpRatio = 100)
    {
        if (side != TeamSide.UserTeam)
            return;

        if (!deadCharacters.ContainsKey(characterSrl)) // 죽은 기록이 남아있지 않으면 부활 불가
            return;

        if (UserDB.instance.GetUserOwnedCharacter(characterSrl) == null)
            return;

        UserDB.UserOwnedCharacter userCharacterInfo = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(userCharacterInfo.characterID);

        Revival(userCharacterInfo, characterInfo, characterSrl, hpRatio);
    }
    /// <summary>
    /// Com-side counterpart that looks the character up with UserDB.GetUserCharacter and then uses
    /// the same Revival path.
    /// </summary>
    public void RevivalOtherCharacter(long characterSrl,int hpRatio =100)
    {
        if (side == TeamSide.ComTeam)
        {
            if (!deadCharacters.ContainsKey(characterSrl)) // 죽은 기록이 남아있지 않으면 부활 불가
                return;

            if (UserDB.instance.GetUserCharacter(characterSrl) == null)
                return;

            UserDB.UserOwnedCharacter userCharacterInfo = UserDB.instance.GetUserCharacter(characterSrl);
            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(userCharacterInfo.characterID);

            Revival(userCharacterInfo, characterInfo, characterSrl, hpRatio);
        }
    }
    
    /// <summary>
    /// Rebuilds a dead com-side character from its AI ID at a free spot near its death record;
    /// instanceID must be the key RemoveCharacter used. Missing table data makes it return before
    /// anything is spawned.
    /// </summary>
    public void RevivalCharacterComTeam(long instanceID, int aiCharacterID, int hpRatio = 100 , int teamIndex = 0)
    {
        if (side != TeamSide.ComTeam)
            return;

        GameDB.GameAICharacter aiCharacter = new GameDB.GameAICharacter();
        UserDB.EventDungeonInfo eventDungeonData = null;
        Character character = null;
        // In an event dungeon, an ID equal to the first com serial is treated as the event boss
        // and built from character and event dungeon data instead of an AI record.
        if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon && aiCharacterID == BattleController.instance.battleSetupInfo.comTeamCharacterSerials[0])
        {
            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(aiCharacterID);
            if (characterInfo == null)
                return;
            aiCharacter.aiCharacterId = 0;
            aiCharacter.characterID = characterInfo.characterID;

            long eventDungeonSrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
            eventDungeonData = UserDB.instance.GetEventDungeon(eventDungeonSrl);
            aiCharacter.scale = eventDungeonData.bossmonster_scale;

            GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(eventDungeonData.bossmonster_strength_grade));
            character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
        }
        else
        {
            aiCharacter = GameDB.instance.GetAICharacter(aiCharacterID);

            if (aiCharacter == null)
                return;

            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(aiCharacter.characterID);
            
            if (characterInfo == null)
                return;

            GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(aiCharacter.strengthGrade));
            character = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
        }

        SphereCollider sphereCollider = character.GetComponent<SphereCollider>();

        // The indexer requires a death record under instanceID and throws if none exists.
        Vector3 returnvector = CheckCollisionAllObjects(-1, deadCharacters[instanceID].lastPosition, sphereCollider.bounds.size.x / 2);
        if (returnvector != Vector3.zero)
        {
            character.transform.position = returnvector - (sphereCollider.center);
        }
        else
        {
            character.transform.position = deadCharacters[instanceID].lastPosition;
        }
        // The AI scale is applied on top of the prefab's scale, as in the initial spawn.
        character.transform.localScale *= aiCharacter.scale;

        // The event boss path initializes with the event data and makes the revived boss the
        // leader again.
        if (eventDungeonData != null)
        {
            character.Initialize(aiCharacter, eventDungeonData);
            leaderCharacter = character;
        }
        else
        {
            character.Initialize(aiCharacter);
        }
        // Same 0-100 HP scaling as Revival; the slot index is restored so a later death records it
        // again.
        character.hp = (character.hp * hpRatio) / Team.leaderSkillGagueMax;
        character.teamIndex = teamIndex;
        BattleController.instance.battleEffect.PlayEffectRevival(character.transform.localPosition);
        AddCharacter(character);
        deadCharacters.Remove(instanceID);
    }

    /// <summary>
    /// Searches outward from center on the XY plane for a point where nothing is within radius *
    /// 1.2 according to BattleController, ignoring the object with instance ID id. Returns the
    /// first free point found, or Vector3.zero when none is found, which callers read as no free
    /// spot.
    /// </summary>
    public Vector3 CheckCollisionAllObjects(int id, Vector3 center, float radius)
    {
        int divfactor = 5;
        float mod = 1.2f;
        int i_cnt = 5;
        int j_cnt = 5;


        // i and j bound the vertical and horizontal reach at 2 to 4 radii; each widening rescans
        // from the center, so nearer steps are tried before farther ones.
        for (int i = 2; i < i_cnt; ++i)
        {
            for (int j = 2; j < j_cnt; ++j)
            {
                // 시작은 center 로 고정이고  y 가 계속 움직여야함⋅ . .

                for (float y = 0; y < i * radius; y += radius / divfactor)
                {
                    // Steps are a fifth of the radius: with radius 1 the offsets go 0, 0.2, 0.4
                    // and so on up to j radii.
                    for (float x = 0; x < j * radius; x += radius / divfactor)
                    {
                        Vector3 returnpos = Vector3.zero;

                        bool check = false;

                        // Four mirrored candidates, with z forced to 0; at offset (0,0) all four
                        // are the center itself, so a free center is returned at once.
                        Vector3 a = new Vector3(center.x - x, center.y - y, 0);
                        Vector3 b = new Vector3(center.x + x, center.y - y, 0);
                        Vector3 c = new Vector3(center.x - x, center.y + y, 0);
                        Vector3 d = new Vector3(center.x + x, center.y + y, 0);

                        // The contact test uses 1.2 times the radius, which leaves some room
                        // between the placed object and its neighbors.
                        if (!BattleController.instance.IsContectObjects(id, a, radius * mod))
                        {
                            returnpos = a;
                            check = true;
                        }

                        if (!BattleController.instance.IsContectObjects(id, b, radius * mod))
                        {
                            if (check == true)
                            {
                                // When several candidates at one step are free, the one closest to
                                // center is kept.
                                Vector3 percent = center - returnpos;

                                if (percent.magnitude > (center - b).magnitude)
                                {
                                    returnpos = b;
                                }
                            }
                            else
                            {
                                returnpos = b;
                                check = true;
                            }
                        }

                        if (!BattleController.instance.IsContectObjects(id, c, radius * mod))
                        {
                            if (check == true)
                            {
                                Vector3 percent = center - returnpos;

                                if (percent.magnitude > (center - c).magnitude)
                                {
                                    returnpos = c;
                                }
                            }
                            else
                            {
                                returnpos = c;
                                check = true;
                            }
                        }

                        if (!BattleController.instance.IsContectObjects(id, d, radius * mod))
                        {
                            if (check == true)
                            {
                                Vector3 percent = center - returnpos;

                                if (percent.magnitude > (center - d).magnitude)
                                {
                                    returnpos = d;
                                }
                            }
                            else
                            {
                                returnpos = d;
                                check = true;
                            }
                        }

                        // The first step with any free candidate ends the search.
                        if (check == true) { return returnpos; }
                    }
                }
            }
        }
        // Vector3.zero is the "nothing free" signal, so a real free point at the exact origin
        // reads the same as no result.
        return Vector3.zero;
    }

    /// <summary>
    /// Hides the actionable mark on each character that has one.
    /// </summary>
    public void OnAllCharacterControlEnd()
    {
        foreach( KeyValuePair<long, Character> i in characters )
        {
            if (i.Value.actionableMark != null)
                i.Value.EnableActionableMark(false);
        }
    }

    /// <summary>
    /// Returns the value of the first dictionary entry; Dictionary does not promise any particular
    /// order, and the roster should not be empty when this is called.
    /// </summary>
    public Character GetFirstCharacter()
    {
        Dictionary<long, Character>.Enumerator iter = characters.GetEnumerator();
        iter.MoveNext();
        return iter.Current.Value;
    }

    /// <summary>
    /// Score grows by the value BattleHelper.ScoreByDamage returns for the damage, while
    /// teamTotalDamage grows by the raw damage.
    /// </summary>
    public void AddScore(int combo, int totalDamage)
    {
        int damagescore = BattleHelper.ScoreByDamage(totalDamage);

        score += damagescore;

        teamTotalDamage += totalDamage;
    }
    /// <summary>
    /// The three Update methods each keep the larger of the stored and the given value.
    /// </summary>
    public void UpdateMaxCrash(int crash)
    {
        if (crash > maxCrash)
        {
            maxCrash = crash;
        }
    }
    public void UpdateMaxDamage(int damage)
    {
        if (damage > maxDamage)
        {
            maxDamage = damage;
        }
    }
    public void UpdateMaxCombo(int combo)
    {
        if (combo > maxCombo)
        {
            maxCombo = combo;
        }
    }

    /// <summary>
    /// Adds to the gauge and caps it at 100, so 80 + 35 gives 100; only the upper end is clamped,
    /// and only the user side refreshes the gauge UI when asked to.
    /// </summary>
    public void AddLeaderSkillGague(int gauge, bool updateUserSkillGaque = true)
    {
        leaderSkillGauge += gauge;
        leaderSkillGauge = Math.Min(leaderSkillGagueMax, leaderSkillGauge);

        if (side == TeamSide.UserTeam)
        {
            if(updateUserSkillGaque)
                BattleController.instance.leaderSkillUI.UpdateLeaderSkillGague(leaderSkillGauge);
        }
    }

    /// <summary>
    /// Empties the gauge, refreshing the UI for the user side.
    /// </summary>
    public void ResetLeaderSkillGague()
    {
        leaderSkillGauge = 0;
        if (side == TeamSide.UserTeam)
        {
            BattleController.instance.leaderSkillUI.UpdateLeaderSkillGague(leaderSkillGauge);
        }
    }

    /// <summary>
    /// Unity's ContextMenu attribute puts this logging helper in the component's inspector menu.
    /// </summary>
    [ContextMenu("Show leader skill gauge")]
    void _ShowLeaderSkillGauge()
    {
        CommonTools.Log("[Leader Skill]" + leaderSkillGauge.ToString());
    }

    /// <summary>
    /// Replaces caster with a freshly spawned character of newCharacterID that keeps the caster's
    /// serial, side, grade, level, experience, leader skill level, HP ratio, buffs, scale, facing,
    /// control state and original character ID; with turn above 0 the change is timed.
    /// </summary>
    public Character MakeOverCharacter(Character caster, int newCharacterID, int turn)
    {
        Character casterCh = (Character)caster;
        Character newCharacter = null;
        // The trail effect is detached before the caster's object is deactivated and later
        // destroyed.
        teamController.DetachTrailEffectFromCharacter(casterCh);
        casterCh.gameObject.SetActive(false);
        GameDB.CharacterInfo newcharacterInfo = GameDB.instance.GetCharacterInfo(newCharacterID);

        GameObject characterPrefab = AssetBundleManager.instance.LoadCharacterAsset(newcharacterInfo.GetCharacterPrefabName(casterCh.strengthGrade));
        newCharacter = (Instantiate(characterPrefab) as GameObject).AddComponent<Character>();
        newCharacter.InitializeCharacterBasicInfo(newCharacterID, casterCh.characterSrl, casterCh.side, casterCh.strengthGrade, casterCh.level, casterCh.exp, 0, 0, false, casterCh.leader_skill_level);
        newCharacter.transform.position = casterCh.transform.localPosition;

        // HP keeps the same fraction: a caster at 300/600 is at 0.5, so a new maxHp of 1000 gives
        // 500.
        float percent = (float)casterCh.hp / (float)casterCh.maxHp;
        newCharacter.hp = (int)(newCharacter.maxHp * percent);

        // Each buff on the caster is attached to the new character as well.
        foreach (Buff buff in casterCh.buffList.Values)
        {
            newCharacter.AttachBuff(buff);
        }
        newCharacter.transform.localScale = caster.transform.localScale;
        // On the com side the new character always becomes the leader and shows the enemy leader
        // HP bar.
        if (side == TeamSide.ComTeam)
        {
            leaderCharacter = newCharacter;
            leaderCharacter.ChangeEnemyLeaderHPBar(true);
        }
        AddCharacter(newCharacter);
        newCharacter.SetCharacterHDirection(casterCh.GetHDirection());
        newCharacter.controlState = casterCh.controlState;
        newCharacter.originalCharacterId = casterCh.originalCharacterId;

        // Leader and friend references move to the new character before RemoveCharacter runs;
        // otherwise RemoveCharacter would clear them and, for a com leader under the leader-kill
        // rule, end the battle.
        if (caster == leaderCharacter)
            leaderCharacter = newCharacter;
		else if(caster == friendCharacter)
			friendCharacter = newCharacter;
        // A timed swap is keyed by the new game object's instance ID, matching characterMap, so
        // TurnStart can find it again.
        if (turn > 0)
        {
            transformedCharacters.Add(new TransformedCharacterInfo(newCharacter.gameObject.GetInstanceID(), turn));
        }
        // The caster leaves the roster without a death record and its object is destroyed.
        RemoveCharacter(casterCh, false);
        Destroy(casterCh.gameObject);

        return newCharacter;
    }

    /// <summary>
    /// Turns a transformed character back into its original character, untimed, and plays the
    /// debuff-clear effect where it stood.
    /// </summary>
    public void RestoreMakeOver(Character character)
    {
        if (character == null)
            return;
        Character restored = MakeOverCharacter(character, character.originalCharacterId, 0);
        // The restored character first inherits the transformed scale from MakeOverCharacter, then
        // is divided by 1.5, so a scale of 1.5 returns to 1.
        restored.transform.localScale = restored.transform.localScale / 1.5f;
        BattleController.instance.battleEffect.PlayEffectDebuffClear(character.transform.localPosition);
    }

    public void ResetCollisionSpring()
    {
        foreach (KeyValuePair<long, Character> item in characters)
        {
            item.Value.ResetCollisionSpring();
        }
    }

    /// <summary>
    /// Reports whether any registered character's sphere collider comes within radius of point v,
    /// ignoring the character whose component instance ID equals id.
    /// </summary>
    public bool IsContectObjects(int id, Vector3 v, float radius)
    {
        foreach (KeyValuePair<long, Character> iter in characterMap)
        {
            SphereCollider sphereCollider = iter.Value.GetComponent<SphereCollider>();
            if (sphereCollider)
            {
                Vector3 CC = sphereCollider.bounds.center;
                // The collider center's z is zeroed so only XY distance counts, matching the z = 0
                // points from CheckCollisionAllObjects.
                CC.z = 0;
                Vector3 offset = v - CC;

                float distance = offset.magnitude;
                // Contact means the distance is at most radius plus half the collider width:
                // radius 1.2 and width 2 give a limit of 2.2.
                if (distance <= radius + sphereCollider.bounds.size.x / 2)
                {
                    if (iter.Value.GetInstanceID() != id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 맵 오브젝트 위에 캐릭터가 절벽에 끼는 현상때문에 캐릭터와 겹쳐진 맵 오브젝트를 파괴함
    /// </summary>
    public void CheckOverlapActor()
    {
        // For each character, any overlapping map object that has both a sphere collider and a
        // Rigidbody is moved to free space near the character, or destroyed if no free space is
        // found.
        foreach (KeyValuePair<long, Character> iter in characterMap)
        {
            SphereCollider sphereCollider = iter.Value.GetComponent<SphereCollider>();
            if (sphereCollider)
            {
                GameObject otherGameObj = null;
                var Cnter = sphereCollider.bounds.center;
                // BattleController is asked with the character's collider center and half its
                // width, and returns the overlapping object through otherGameObj.
                bool returnvecter = BattleController.instance.IsOverlapMapObjects(iter.Value.GetInstanceID(), Cnter, sphereCollider.bounds.size.x / 2, out otherGameObj);
                if (returnvecter == true)
                {
                    if (otherGameObj != null)
                    {
                        SphereCollider othersphereCollider = otherGameObj.GetComponent<SphereCollider>();
                        Rigidbody otherrigidbody = otherGameObj.GetComponent<Rigidbody>();
                        if (othersphereCollider && otherrigidbody)
                        {
                            //밀어낼수가 없으면 없애버리는거 이런빡대가리가떠오르지않았다...^_ㅜ
                            Vector3 endvec = CheckCollisionAllObjects(otherGameObj.GetInstanceID(), iter.Value.GetComponent<SphereCollider>().bounds.center, othersphereCollider.bounds.size.x / 2);
                            // The search starts at the character's center with the other object's
                            // radius and ignores the object itself, so the object can land on its
                            // own current spot.
                            if (endvec != Vector3.zero)
                            {
                                // As in Revival, the collider's local center is subtracted so the
                                // collider, not the transform, ends up on the free point.
                                otherGameObj.transform.position = endvec - (othersphereCollider.center);
                                Debug.Log("혹시 여기는 어뗘?");
                            }
                            else
                            {
                                Destroy(otherGameObj);
                            }
                        }
                    }
                }


            }
        }
    }

    //맵 애니메이션이 끝나면 play를 시켜줌
    public void OnPlayGame()
    {
        // Only bosses are told that play has started.
        foreach (KeyValuePair<int, BigBoss> pair in bigbossMap)
        {
            pair.Value.OnPlayGame();
        }
    }

    public void applyMapfeature()
    {
        // The PvE map feature info is cleared before the controller coroutine starts.
        UserDB.instance.pveMapFeatureInfo = null;
        StartCoroutine(teamController.DoStartFeature());
    }

    public void applyBuffEvent()
    {
        // Only the user team in PvP runs the buff event, and only when PvP map feature info is
        // present.
        if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP && side == TeamSide.UserTeam)
        {
            if (UserDB.instance.pvpMapFeatureInfo != null)
            {
                StartCoroutine(teamController.DoStartBuffEvent());
            }
        }
    }

    /// <summary>
    /// A timed transformation: the transformed character's game object instance ID and the number
    /// of TurnStart calls left before it is restored.
    /// </summary>
    private class TransformedCharacterInfo
    {
        public int instanceID;
        public int remainTurn;

        public TransformedCharacterInfo(int instanceID, int remainTurn)
        {
            this.instanceID = instanceID;
            this.remainTurn = remainTurn;
        }
    }
}
