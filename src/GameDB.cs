/*
 * Holds the game's static data tables, read from CSV text assets into in-memory dictionaries and
 * lists, and exposes them through a single persistent Unity component. The instance property
 * creates that component on first use from the "gamedb" asset bundle. LoadGameDB clears every
 * table, then runs each per-table loader in a fixed order, either as nested Unity coroutines or
 * stepped by hand when SyncLoadGameDB drives it. The state field gates loading: a load only starts
 * from Unloaded, ends at Loaded, and ResetLoad is the only way back to Unloaded for a reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class GameDB : MonoBehaviour
{
	#region Information
	public GameInfinityTowerInfoList infinityTowerInfo = new GameInfinityTowerInfoList();

	static GameDB _instance;

	/// <summary>
	/// Moves Unloaded → Loading → Loaded inside LoadGameDB; ResetLoad returns it to Unloaded so
	/// another load can begin.
	/// </summary>
	GameDB.State _state = State.Unloaded;
	/// <summary>
	/// True only while SyncLoadGameDB runs; the loader loop in LoadGameDB reads it to choose
	/// between hand-stepping a loader and yielding to Unity's StartCoroutine.
	/// </summary>
	bool _syncLoading = false;
	Dictionary<int, MapInfo> _mapInfos = new Dictionary<int, MapInfo>();
	Dictionary<int, CharacterInfo> _characterInfos = new Dictionary<int, CharacterInfo>();
	Dictionary<int, CharacterActionInfo> _characterActionInfos = new Dictionary<int, CharacterActionInfo>();
	Dictionary<int, ActionEffectInfo> _actionEffectInfos = new Dictionary<int, ActionEffectInfo>();
	Dictionary<string, CharacterClassInfo> _characterClassInfos = new Dictionary<string, CharacterClassInfo>();
	Dictionary<string, int> _balanceSetting = new Dictionary<string, int>();
	Dictionary<string, string> _balanceSettingStrDic = new Dictionary<string, string>();
	Dictionary<int, GamePvERegion> _pveRegions = new Dictionary<int, GamePvERegion>();
	Dictionary<int, GamePvEBase> _pveBaseInfos = new Dictionary<int, GamePvEBase>();
	Dictionary<int, GameMazeBase> _mazeBases = new Dictionary<int, GameMazeBase>();
	Dictionary<int, GameAICharacter> _aiCharacters = new Dictionary<int, GameAICharacter>();

	List<UserLevelTable> _userLevelDB = new List<UserLevelTable>();
	Dictionary<int, SkillInfo> _skillInfoDB = new Dictionary<int, SkillInfo>();
	Dictionary<int, SkillStrengthCostInfo> _skillStrengthCostDB = new Dictionary<int, SkillStrengthCostInfo>();
	Dictionary<int, LeaderSkillInfo> _leaderSkillInfoDB = new Dictionary<int, LeaderSkillInfo>();
	Dictionary<int, List<int>> _characterSameClassGradeDB = new Dictionary<int, List<int>>();
	Dictionary<int, List<int>> _skillIDSameGradeDB = new Dictionary<int, List<int>>(); 
	Dictionary<int, ItemInfo> _itemInfoDB = new Dictionary<int, ItemInfo>();
	Dictionary<int, PackageItemInfo> _packageItemInfoDB = new Dictionary<int, PackageItemInfo>();

	Dictionary<int, ItemShopProductInfo> _ItemShopProductInfos = new Dictionary<int, ItemShopProductInfo>();
	Dictionary<ITEMSHOPCATEGORY, List<int>> _ItemShopProductIdsByCategory = new Dictionary<ITEMSHOPCATEGORY, List<int>>();

	Dictionary<int, PVPGradeInfo> _PVPGradeInfos = new Dictionary<int, PVPGradeInfo>();
	Dictionary<int, PVPTaxStorageInfo> _PVPTaxStorageInfos = new Dictionary<int, PVPTaxStorageInfo>();
	Dictionary<string, PVPDefenseTowerInfo> _PVPDefenseTowerInfos = new Dictionary<string, PVPDefenseTowerInfo>();
	Dictionary<int, PVPMercenary> _PVPMercenaryInfos = new Dictionary<int, PVPMercenary>();
	Dictionary<int, PVPUserBaseMapInfo> _PVPUserBaseMapInfos = new Dictionary<int, PVPUserBaseMapInfo>();

	Dictionary<int, int> _CharacterExpInfo = new Dictionary<int, int>();
	
	Dictionary<int, Dictionary<int, Dictionary<int, int>>> _FusionInfos = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
	Dictionary<int, FusionChartInfo> _FusionChartInfo = new Dictionary<int, FusionChartInfo>();
	Dictionary<int, WeaponInfo> _WeaponInfo = new Dictionary<int, WeaponInfo>();
	List<int> _ExclusiveWeaponInfoList = new List<int>();

	Dictionary<int, TrainingMaterialExpInfo> _trainingMaterialExpInfo = new Dictionary<int, TrainingMaterialExpInfo>();
	Dictionary<int, DungeonInfo> _dungeonInfo = new Dictionary<int, DungeonInfo>();
	Dictionary<int, Dictionary<int, DungeonFirstReward>> _dungeonFirstReward = new Dictionary<int, Dictionary<int, DungeonFirstReward>>();	//던전 처음 클리어시 보상 db
	Dictionary<int, DungeonStageInfo> _dungeonstageInfo = new Dictionary<int, DungeonStageInfo>();
	Dictionary<string, WeaponSetInfo> _weaponSetInfo = new Dictionary<string, WeaponSetInfo>();
	Dictionary<int, TrainingSettingInfo> _trainingSettingInfo = new Dictionary<int, TrainingSettingInfo>();
	Dictionary<int, List<int>> _weaponStrengthCostInfo = new Dictionary<int, List<int>>();
	Dictionary<int, int> _fusionCostInfo = new Dictionary<int, int>();
	
	Dictionary<string, UnlockMenuInfo> _unlockMenuInfo = new Dictionary<string, UnlockMenuInfo>();
	
	List<LoadingTip> _loadingTips = new List<LoadingTip>();

	Dictionary<int, List<int>> _weaponsellInfo = new Dictionary<int, List<int>>();
	Dictionary<int, List<CharacterSalePrice>> _sellcharacterInfo = new Dictionary<int, List<CharacterSalePrice>>();
	Dictionary<int, List<CharacterSalePrice>> _sellGoldCharacterInfo = new Dictionary<int, List<CharacterSalePrice>>();
	Dictionary<string, DiscoverTbl> _characterDiscoverDic = new Dictionary<string, DiscoverTbl>();
	
	Dictionary<int, DailyQuestInfo> _dailyQuestInfos = new Dictionary<int, DailyQuestInfo>();

	Dictionary<int, BigBossInfo>	_bigBossInfos = new Dictionary<int, BigBossInfo>();
	List<RaidBossPattern>			_raidBossPattern = new List<RaidBossPattern>();
	Dictionary<int, RaidBossSkill>  _raidBossSkills = new Dictionary<int, RaidBossSkill>();
	
	Dictionary<int, BattleSetupInfo> _battleSetupInfo = new Dictionary<int, BattleSetupInfo>();
	
	Dictionary<int, CharacterStrengthInfo> _characterStrengthInfo = new Dictionary<int, CharacterStrengthInfo>();
	Dictionary<int, CharacterEvolutionInfo> _characterEvolutionInfo = new Dictionary<int, CharacterEvolutionInfo>();
	
	Dictionary<int, MapFeatureInfo> _mapFeatureInfo = new Dictionary<int, MapFeatureInfo>();
	
	Dictionary<int, MissionInfo> _missionInfo = new Dictionary<int, MissionInfo>();
	
	Dictionary<int, SkillStrengthInfo> _skillStrengthInfo = new Dictionary<int, SkillStrengthInfo>();
	Dictionary<int, List<WeaponStrengthInfo>> _weaponStrengthInfo = new Dictionary<int, List<WeaponStrengthInfo>>();
	
	Dictionary<string, FreeRewardInfo> _freeRewardInfo = new Dictionary<string, FreeRewardInfo>();
	
	Dictionary<int, MonthlyFixedAmount>	_monthlyFixedAmountInnfo = new Dictionary<int, MonthlyFixedAmount>();
	
	List<IntroDesc> introDescs = new List<IntroDesc>();
	
	List<VipLevelInfo> vipLevelInfoList = new List<VipLevelInfo>();
	
	/// <summary>
	/// After a load, this becomes the sole entry of vipLevelInfoList when vipEnabled is false, and
	/// is set to null when it is true.
	/// </summary>
	VipLevelInfo vipLevelInfoOff;
	Dictionary<int, GuildEmblemInfo> _guildEmblemInfo = new Dictionary<int, GuildEmblemInfo>();
	List<GuildRankRewardInfo> _guildRankRewardList = new List<GuildRankRewardInfo>();
	Dictionary<int, GuildDungeonInfo> _guildDungeonInfo = new Dictionary<int, GuildDungeonInfo>();
	List<GuildHuntingPointReward> _guildHuntingPointReward = new List<GuildHuntingPointReward>();
	
	List<ArenaRewardInfo> _arenaRewardList = new List<ArenaRewardInfo>();

	Dictionary<string, List<GameUIOnOffInfo>>	_gameUIOnOffInfoDic = new Dictionary<string, List<GameUIOnOffInfo>>();

	Dictionary<int, List<int>>	_slotOpenRewardInfoList = new Dictionary<int, List<int>>();

	//Ultimate Skill
	Dictionary<int, List<UltimateSkillInfo>>		_ultimateSkillInfoList = new Dictionary<int, List<UltimateSkillInfo>>();
	Dictionary<int, string>							_ultimateSkillDescList = new Dictionary<int, string>();
	Dictionary<int, UltimateSkillUpgradeInfo>		_ultimateSkillUpgradeInfoList = new Dictionary<int, UltimateSkillUpgradeInfo>();
	Dictionary<global::BattleSetupInfo.GameMode, List<ComboBonusInfo>> _comboBonusInfoList = new Dictionary<global::BattleSetupInfo.GameMode, List<ComboBonusInfo>>();
	Dictionary<int, ComboBonusInfo>					_comboBonusInfoDic = new Dictionary<int, ComboBonusInfo>();

	//길드 레벨
	Dictionary<int, GuildLevelInfo> _guildLevelInfo = new Dictionary<int, GuildLevelInfo>();

	Dictionary<int, MapObjectPresetInfo>			_mapObjectPresetInfo = new Dictionary<int, MapObjectPresetInfo>();

	Dictionary<string, List<TutorialData>>			_tutorialTable = new Dictionary<string, List<TutorialData>>();
	List<int>										_conditionalTutorialList = new List<int>();

	//보스 등장시키기 전 보내는 td 코드 테이블
	Dictionary<int, string>							_bossTextMap = new Dictionary<int, string>();
	
	#endregion

	#region Excel
	public string gameDB_PathDirectory;
	
	public ParsedGameDB[] parsedGameDBs;
	/// <summary>
	/// MakeParsedGameDBLink is called just before the loaders start, so whatever it prepares here
	/// is in place before any table is read.
	/// </summary>
	private Dictionary<string, ParsedGameDB> _mParsedGameDB = new Dictionary<string, ParsedGameDB>();
	#endregion

	/// <summary>
	/// Public delegate field; no code in this class invokes it, so callers must not expect it to
	/// fire when LoadGameDB finishes.
	/// </summary>
	public DBUpdateFinishDelegate dbUpdateFinishDelegate;

	Dictionary<int, CustomEventInfo> customEventInfo = new Dictionary<int, CustomEventInfo>();
	Dictionary<int, CustomEventScoreReward> customEventScoreReward = new Dictionary<int, CustomEventScoreReward>();
	List<CustomEventRankReward> customEventRankReward = new List<CustomEventRankReward>();
	List<string> exceptiondevicelist = new List<string>();

	/// <summary>
	/// Lazily creates the singleton on first access by instantiating the prefab from the bundle
	/// whose name is "gamedb" with "_JAPAN" appended, then takes its GameDB component.
	/// </summary>
	public static GameDB instance
	{
		get
		{
			// If Awake of a scene-placed GameDB already ran, _instance is set and no bundle load
			// happens.
			if (_instance == null)
			{
				string abName = "gamedb";
				abName += "_JAPAN";

				GameObject gameDBObj = Instantiate(AssetBundleManager.instance.LoadAssetBundle("gamedb", abName)) as GameObject;
				_instance = gameDBObj.GetComponent<GameDB>();
				DontDestroyableOnLoad.Join(_instance);
			}

			return _instance;
		}
	}

	/// <summary>
	/// Destroys the singleton's GameObject at once and clears the static, so the next access to
	/// instance loads a fresh copy from the asset bundle.
	/// </summary>
	public static void Destory()
	{
		if(_instance != null)
		{
			DestroyImmediate(_instance.gameObject);
			_instance = null;
		}        
	}

	public State state
	{
		get
		{
			return _state;
		}
	}
	/// <summary>
	/// Counts whatever is in _mazeBases, which LoadGameDB does not clear.
	/// </summary>
	public int mazeTotalCount
	{
		get
		{
			return _mazeBases.Count;
		}
	}
	/// <summary>
	/// The number of rows in _userLevelDB: with 50 rows loaded, the maximum level is 50, so the
	/// table needs exactly one row per level.
	/// </summary>
	public int MaxUserLevel
	{
		get
		{
			return _userLevelDB.Count;
		}
	}

	void Awake()
	{
		// Only the first GameDB to wake becomes the instance; any later one is left in the scene
		// but never returned by instance.
		if(_instance == null)
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Required before calling LoadGameDB again, because LoadGameDB returns at once unless the
	/// state is Unloaded.
	/// </summary>
	public void ResetLoad()
	{
		_state = State.Unloaded;
	}

	/// <summary>
	/// Loads the two tower tables in separate steps, yielding null between them so a Unity
	/// coroutine spreads the work over frames.
	/// </summary>
	System.Collections.IEnumerator LoadInfinityTowerDB()
	{
		// Needs the balance table already filled, which is why LoadBalanceSettingDB appears before
		// LoadInfinityTowerDB in the loader list of LoadGameDB.
		if (_balanceSetting.Count == 0)
		{
			CommonTools.LogError("Balance Setting must be pre-loaded before tower info.");
			yield break;
		}

		// When the tower is disabled neither file is read, and infinityTowerInfo keeps whatever it
		// held before.
		if (!infinityTowerInfo.isEnabled)
		{
			yield break;
		}

		{
			CSVObject csvObj = LoadCSVObject("InfinityTowerInfo.txt");
			if (csvObj == null)
			{
				CommonTools.LogError("InfinityTowerInfo.txt 정보 파일 에셋이 없습니다.");
				yield break;
			}
			// Levels load before rounds; if the levels file is missing the method ends here and
			// rounds are never loaded either.
			infinityTowerInfo.LoadLevels(csvObj);
		}

		// Under SyncLoadGameDB this yield is one hand-stepped MoveNext, not a frame wait.
		yield return null;
		{
			CSVObject csvObj = LoadCSVObject("InfinityTowerRoundInfo.txt");
			if (csvObj == null)
			{
				CommonTools.LogError("InfinityTowerRoundInfo.txt 정보 파일 에셋이 없습니다.");
				yield break;
			}
			infinityTowerInfo.LoadRounds(csvObj);
		}

		yield return null;
	}

	/// <summary>
	/// Optional target receives OnGameDBLoadingProgress messages with a fraction from 0 to 1 as
	/// each loader finishes.
	/// </summary>
	public System.Collections.IEnumerator LoadGameDB(GameObject target = null)
	{
        // A second call while Loading or Loaded does nothing.
        if( state != State.Unloaded)
        {
            yield break;
        }

		// Tables are emptied first because the loaders add entries with Dictionary.Add, which
		// throws on a key already present, so reloading without clearing would fail.
		_characterInfos.Clear();
		_characterActionInfos.Clear();
		_characterClassInfos.Clear();
		_actionEffectInfos.Clear();

		_mapInfos.Clear();

		_pveRegions.Clear();
		_pveBaseInfos.Clear();

		_PVPGradeInfos.Clear();
		_PVPTaxStorageInfos.Clear();
		_PVPDefenseTowerInfos.Clear();
		_PVPMercenaryInfos.Clear();
		_PVPUserBaseMapInfos.Clear();

		_userLevelDB.Clear();
		_skillInfoDB.Clear();
		_skillIDSameGradeDB.Clear();
		_leaderSkillInfoDB.Clear();
		_aiCharacters.Clear();
		_itemInfoDB.Clear();
		_ItemShopProductInfos.Clear();
		_ItemShopProductIdsByCategory.Clear();

		_tutorialTable.Clear();
		_conditionalTutorialList.Clear();

		_CharacterExpInfo.Clear();

		_WeaponInfo.Clear();

		_balanceSetting.Clear();
		_balanceSettingStrDic.Clear();

		_trainingMaterialExpInfo.Clear();
		_dungeonInfo.Clear();
		_dungeonstageInfo.Clear();
		_dungeonFirstReward.Clear();
		_weaponSetInfo.Clear();
		_trainingSettingInfo.Clear();
		_weaponStrengthCostInfo.Clear(); 
		_unlockMenuInfo.Clear();

		_loadingTips.Clear();

		_weaponsellInfo.Clear();
		_sellcharacterInfo.Clear();
		_sellGoldCharacterInfo.Clear();

		_characterDiscoverDic.Clear();

		_dailyQuestInfos.Clear();

		_bigBossInfos.Clear();
		_raidBossPattern.Clear();
		_raidBossSkills.Clear();

		_battleSetupInfo.Clear();

		_characterStrengthInfo.Clear();
		_characterEvolutionInfo.Clear();

		_mapFeatureInfo.Clear();

		_missionInfo.Clear();

		_skillStrengthInfo.Clear();
		_weaponStrengthInfo.Clear();

		_freeRewardInfo.Clear();
		_monthlyFixedAmountInnfo.Clear();

		vipLevelInfoList.Clear();

		_guildEmblemInfo.Clear();
		_guildRankRewardList.Clear();
		_guildDungeonInfo.Clear();
		_guildHuntingPointReward.Clear();
		
		_arenaRewardList.Clear();

		_bossTextMap.Clear();

		customEventScoreReward.Clear();
		customEventRankReward.Clear();
		
		_gameUIOnOffInfoDic.Clear();
		_slotOpenRewardInfoList.Clear();

		_guildLevelInfo.Clear();

		_mapObjectPresetInfo.Clear();

		_ultimateSkillInfoList.Clear();
		_ultimateSkillDescList.Clear();
		_ultimateSkillUpgradeInfoList.Clear();
		_comboBonusInfoList.Clear();
		_comboBonusInfoDic.Clear();

        // Set after clearing and before any loader runs, so a concurrent LoadGameDB call during
        // this load exits at the state check.
        _state = State.Loading;

		MakeParsedGameDBLink();


        // Calling iterator methods only builds enumerators; no loader body runs until it is
        // stepped in the loop below, so this list order is the run order.
        System.Collections.IEnumerator[] loadings = {
			LoadCharacterDB(),
			LoadCharacterActionInfoDB(),
			LoadCharacterClassDB(),
            LoadActionEffectInfo(),
			LoadMapDB(),
			LoadPvERegionDB(),
			LoadPvEBaseDB(),
			
			LoadPVPGradeDB(),
			LoadPVPTaxStorageDB(),
			LoadPVPDefenseTowerDB(),
			LoadPVPMercenaryDB(),
			LoadPVPUserBaseMapDB(),

			LoadUserLevelTableDB(),
			LoadSkillInfoDB(),
			LoadLeaderSkillInfoDB(),
            LoadAICharacterDB(),
			LoadItemInfo(),
			LoadItemShopInfo(),
			
			LoadTutorialTable(),
			
			LoadCharacterExpTable(),
			LoadWeaponInfoDB(),
			LoadBalanceSettingDB(),
			LoadTrainingMaterialExpDB(),
			LoadDungeonInfoDB(),
			LoadDungeonStageInfoDB(),
			LoadDungeonFirstRewardDB(),
			LoadWeaponSetInfoDB(),
			LoadTrainingSettingInfoDB(),
			LoadWeaponStrengthCostDB(),
			LoadUnlockMenuInfoDB(),
			LoadLoadingTipDB(),
			LoadWeaponSellDB(),
			
			LoadCharacterSellDB(),

			LoadCharacterWeaponDiscoverDB(),

			LoadDailyQuestDB(),

			LoadGiantBossInfoDB(),
			LoadRaidBossPatternDB(),
			LoadRaidBossSkillDB(),

			LoadBattleSetupInfoDB(),

			LoadCharacterStrengthInfoDB(),
			LoadCharacterEvolutionInfoDB(),
			
			LoadMapFeatureInfoDB(),
			
			LoadMissionInfoDB(),
			
			LoadSkillStrengthInfoDB(),
			
			LoadWeaponStrengthInfoDB(),
			
			LoadFreeRewardInfoDB(),
			LoadMonthlyFixedAmountInfoDB(),
			
			LoadVipInfoDB(),

			LoadGuildEmblemInfoDB(),
			LoadGuildRankRewardDB(),
			LoadGuildDungeonInfoDB(),
			LoadGuildHuntingPointRewardDB(),
			
			LoadArenaRewardDB(),

			LoadInfinityTowerDB(),

			LoadBossText(),
			
			LoadCustomEventInfo(),
			LoadCustomEventScoreReward(),
			LoadCustomEventRankReward(),	
		
			LoadGameUIOnOffDB(),

			LoadSlotOpenRewardDB(),

			LoadDeviceIDExceptionList(),
			
			LoadGuildLevelInfoDB(),

			LoadMapObjectPreSet(),
		};		

		// Sends 0 before any work; DontRequireReceiver means a target with no handler raises no
		// error.
		if(target != null)
			target.SendMessage("OnGameDBLoadingProgress", 0.0f, SendMessageOptions.DontRequireReceiver);
		
		// Each loader finishes before the next starts, in both modes, since the async branch waits
		// on the nested coroutine.
		for (int n = 0; n < loadings.Length; ++n) {
			if (_syncLoading)
				RunLoaderSync(loadings[n]);
			else
				yield return StartCoroutine(loadings[n]);
			
			if (target != null)
			{
				// After loader n finishes the fraction is (n+1)/Length, e.g. 3 of 60 gives 0.05,
				// and the last loader always sends exactly 1.0.
				float percent = (float)(n + 1) / loadings.Length;
				target.SendMessage("OnGameDBLoadingProgress", percent, SendMessageOptions.DontRequireReceiver);
			}
		}

        // With VIP off, the loaded VIP levels are replaced by the single vipLevelInfoOff entry;
        // with VIP on, the off entry is dropped.
        if (!vipEnabled)
        {
            vipLevelInfoList.Clear();
            vipLevelInfoList.Add(vipLevelInfoOff);
        }
        else
        {
            vipLevelInfoOff = null;
        }

		// A loader that logged an error and stopped early still counts as done, so Loaded does not
		// mean every table was filled.
		_state = State.Loaded;
	}

	public void SyncLoadGameDB()
	{
		// Steps the enumerator by hand with no Unity scheduler, so a "yield return null" only
		// gives up one step. Each per-table loader is run to its end by hand before the next one
		// starts, so the order matches LoadGameDB under Unity.
		_syncLoading = true;
		// The finally block turns sync mode off even if a loader throws, so a later coroutine load
		// does not take the sync path by mistake.
		try
		{
			// In sync mode LoadGameDB never yields inside its loop, so this runs the whole load in
			// one MoveNext; it does nothing if the state is not Unloaded.
			System.Collections.IEnumerator enumerator = LoadGameDB();
			while(enumerator.MoveNext());
		}
		finally
		{
			_syncLoading = false;
		}
	}

	/// <summary>
	/// Emulates Unity's handling of nested coroutines without the scheduler: when a step yields
	/// another IEnumerator, that inner routine is run to its end before the outer one resumes.
	/// </summary>
	private static void RunLoaderSync(System.Collections.IEnumerator routine)
	{
		// A stack rather than recursion, so nesting of any depth is walked in one loop.
		Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
		stack.Push(routine);
		while (stack.Count > 0)
		{
			System.Collections.IEnumerator top = stack.Peek();
			// A finished routine is popped, and the next pass resumes its parent at the step after
			// the one that yielded it.
			if (!top.MoveNext())
			{
				stack.Pop();
				continue;
			}
			// Yielded values that are not IEnumerator, such as null or a wait object, are skipped
			// without any delay. Example: a loader yielding null twice takes three MoveNext calls,
			// the last returning false and popping it.
			System.Collections.IEnumerator nested = top.Current as System.Collections.IEnumerator;
			if (nested != null)
				stack.Push(nested);
		}
	}
	
	/// <summary>
	/// Parses every row in one step with no yield in the loop, so under a coroutine the whole table
	/// is read within a single frame.
	/// </summary>
	System.Collections.IEnumerator LoadCharacterDB()
	{
		CSVObject csvObj = LoadCSVObject("CharacterInfo.txt");
		if (csvObj == null) {
			CommonTools.LogError("can't find character db");
			yield break;
		}
		
		// Convert.ToInt32 and ToSingle throw FormatException on non-numeric text, and ToByte
		// throws OverflowException outside 0 to 255; any throw stops the loader partway through
		// the table.
		foreach(CSVRow row in csvObj)
		{
			CharacterInfo info = new CharacterInfo();

			info.characterID = System.Convert.ToInt32(row["character_id"]);
			info.character_original_id = System.Convert.ToInt32(row["character_original_id"]);
			info.classType = (CharacterClass)System.Convert.ToInt32(row["character_class"]);
			info.class_key_prefix = row["class_key_prefix"];
			info.stats[StatSlot.Hp] = System.Convert.ToInt32(row["hp"]);
			info.stats[StatSlot.Power] = System.Convert.ToInt32(row["power"]);
			info.stats[StatSlot.Defence] = System.Convert.ToInt32(row["defence"]);
			info.stats[StatSlot.Mass] = System.Convert.ToInt32(row["mass"]);
			info.stats[StatSlot.Speed] = System.Convert.ToInt32(row["speed"]);
			info.stats.magicDefenceRatio = System.Convert.ToInt32(row["magic_defense_ratio"]);
			info.turnpoint = System.Convert.ToInt32(row["turnpoint"]);
			info.cost = System.Convert.ToInt32(row["cost"]);
			info.name = row["name"];
			info.prefab[Direction.Front] = row["prefab0"];
			info.prefab[Direction.FrontSide] = row["prefab1"];
			info.prefab[Direction.Side] = row["prefab2"];
			info.prefab[Direction.BackSide] = row["prefab3"];
			info.prefab[Direction.Back] = row["prefab4"];
			info.prefab[Direction.Sit] = row["prefab5"];
			// Down reuses the prefab5 column, the same value as Sit.
			info.prefab[Direction.Down] = row["prefab5"];
			info.grade = System.Convert.ToInt32(row["class_grade"]);
			info.leader_skill_id = System.Convert.ToInt32(row["leader_skill_id"]);
			info.character_skill_id = System.Convert.ToInt32(row["character_skill_id"]);
			info.add_character_skill_id[0] = System.Convert.ToInt32(row["character_skill_id_2"]);
			info.add_character_skill_id[1] = System.Convert.ToInt32(row["character_skill_id_3"]);
			info.growth_factor[StatSlot.Hp] = System.Convert.ToSingle(row["growth_factor_hp"]);
			info.growth_factor[StatSlot.Power] = System.Convert.ToSingle(row["growth_factor_power"]);
			info.growth_factor[StatSlot.Defence] = System.Convert.ToSingle(row["growth_factor_defence"]);
			info.growth_factor[StatSlot.Speed] = System.Convert.ToSingle(row["growth_factor_speed"]);
			info.growth_factor[StatSlot.Mass] = System.Convert.ToSingle(row["growth_factor_mass"]);
			info.illust = row["illust"];
			info.illust_large = row["illust_large"];
			info.illust_r = System.Convert.ToByte(row["illust_r"]);
			info.illust_g = System.Convert.ToByte(row["illust_g"]);
			info.illust_b = System.Convert.ToByte(row["illust_b"]);
			info.illust_a = System.Convert.ToByte(row["illust_a"]);
			info.collision_attack_sound = row["collision_attack_sound"];
			info.story = row["story"];
			info.illust_bg = row["illust_bg"];
			info.get_place = row["get_place"];
			info.material_exp_id = System.Convert.ToInt32(row["material_exp_id"]);
			info.num_skillslot = System.Convert.ToInt32(row["num_skillslot"]);
			// Convert.ToBoolean on a string accepts only "true" or "false" in any case; "1" or "0"
			// throw.
			info.appear_loading = System.Convert.ToBoolean(row["appear_loading"]);
			info.appear = System.Convert.ToBoolean(row["appear"]);
			info.characterType = System.Convert.ToInt32(row["character_type"]);
			info.max_level = System.Convert.ToInt32(row["max_level"]);
			info.effect_id = System.Convert.ToInt32(row["effect_id"]);
			// Enum.Parse is case-sensitive here and throws on a name that is not a CharacterRace
			// member.
			info.race = (CharacterRace)System.Enum.Parse(typeof(CharacterRace), row["race"]);
			info.can_evolve = System.Convert.ToBoolean(row["can_evolve"]);
			info.soulstone_count = System.Convert.ToInt32(row["soulstone_count"]);
			info.is_release = System.Convert.ToBoolean(row["is_release"]);
			info.ext_data = (CharacterExtData)System.Convert.ToInt32(row["ext_data"]);

			// A repeated character_id throws from Dictionary.Add, which skips the remaining rows
			// and the same-class-grade update below.
			_characterInfos.Add(info.characterID, info);
		}

		// Runs only after every character row has been added, so the update sees the complete
		// _characterInfos table.
		UpdateCharacterSameClassGradeDB();
		
		CommonTools.Log("CharacterDB Load Complete: " + _characterInfos.Count.ToString());
	}
}
