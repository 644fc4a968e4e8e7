/*
 * Loads game tables from CSV text assets into GameDB's dictionaries and answers lookups on them:
 * items, packages, shop products, tutorials, character experience, weapons, balance settings,
 * training material experience, dungeons and dungeon stages, plus queries over maze base and
 * fusion tables that these methods only read. Each Load coroutine gets a CSVObject from
 * LoadCSVObject, logs and stops if it is null, then turns each row's named columns into an info
 * object stored under a key taken from the row. The getters read those shared dictionaries, so
 * they return data only after the matching loader has run. Some tables use composite integer keys:
 * level * 1000 + grade for character experience and dungeon_id * 100 + stage_index for dungeon
 * stages.
 */
using System.Collections.Generic;

public partial class GameDB : UnityEngine.MonoBehaviour
{
    #region ItemDB관련
    /// <summary>
    /// Has no yield return, so the whole table is read during the first step of the enumerator; the
    /// coroutine form only lets callers chain it with other loaders.
    /// </summary>
    System.Collections.IEnumerator LoadItemInfo()
    {
        // A null result means the asset could not be loaded, which ends the coroutine after
        // logging, leaving _itemInfoDB unchanged.
        CSVObject csv = LoadCSVObject("ItemTable.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("itemInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            ItemInfo info = new ItemInfo();

            // Numeric columns go through Convert.ToInt32, so an empty or non-numeric cell throws
            // and aborts the rest of the load.
            info.item_id = System.Convert.ToInt32(row["item_id"]);
            info.item_type = System.Convert.ToInt32(row["item_type"]);
            info.max_gauge = System.Convert.ToInt32(row["max_gauge"]);
            info.param1 = System.Convert.ToInt32(row["param1"]);
            info.name = row["name"];
            info.icon = row["icon"];
            info.use_after_text = row["use_after_text"];
            info.recommend_product_id = System.Convert.ToInt32(row["recommend_product_id"]);
            info.item_grade_text = row["item_grade_text"];

            // Duplicate item_id rows are skipped, so the first row with a given id wins and later
            // ones are silently ignored.
            if (!_itemInfoDB.ContainsKey(info.item_id))
            {
                _itemInfoDB.Add(info.item_id, info);
            }
        }
        CommonTools.Log("ItemDB Load Complete: " + _itemInfoDB.Count);
    }
    #endregion

    #region PackageItemDB관련

    /// <summary>
    /// Each package row carries five reward slots; the slot arrays on PackageItemInfo are filled by
    /// index 0 to 4.
    /// </summary>
    System.Collections.IEnumerator LoadPackageInfoDB()
    {
        CSVObject csv = LoadCSVObject("PackageItemTable.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("packageInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            PackageItemInfo info = new PackageItemInfo();
            info.package_id = System.Convert.ToInt32(row["package_id"]);
            info.name = System.Convert.ToString(row["name"]);
            // Column names are built from the slot index, so slot 2 reads reward_type_2,
            // reward_value_2 and reward_gauge_2; all fifteen columns must exist in the table.
            for (int i = 0; i < 5; i++)
            {
                info.reward_type[i] = System.Convert.ToInt32(row["reward_type_" + i]);
                info.reward_value[i] = System.Convert.ToInt32(row["reward_value_" + i]);
                info.reward_gauge[i] = System.Convert.ToInt32(row["reward_gauge_" + i]);
            }
            
            // As with items, the first row for a package_id is kept and later duplicates are
            // dropped.
            if (!_packageItemInfoDB.ContainsKey(info.package_id))
            {
                _packageItemInfoDB.Add(info.package_id, info);
            }
        }
        CommonTools.Log("LoadPackageInfoDB Complete: " + _packageItemInfoDB.Count);
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing, so callers must null-check.
    /// </summary>
    public PackageItemInfo GetPackageItemInfo(int package_id)
    {
        if (_packageItemInfoDB.ContainsKey(package_id) == true)
            return _packageItemInfoDB[package_id];
        else
            return null;
    }
    #endregion

    #region ItemDB관련
    public ItemInfo GetItemInfo(int item_id)
    {
        if (_itemInfoDB.ContainsKey(item_id) == true)
            return _itemInfoDB[item_id];
        else
            return null;
    }

    /// <summary>
    /// Builds the display text for a reward: currency-like types format a localized template with
    /// the amount, while ITEM, CHARACTER, WEAPON and SOULSTONE treat value as an id and read the
    /// name from the loaded tables. Any GiftType not listed falls through and yields an empty
    /// string.
    /// </summary>
    public string GetGiftName(GiftType giftType, int value)
    {
        string giftName = string.Empty;
        switch (giftType)
        {
            case GiftType.SILVER:
                giftName = string.Format(Localization.instance.Get("SILVER_VALUE"), value);
                break;

            case GiftType.CRYSTAL:
                giftName = string.Format(Localization.instance.Get("CRYSTAL_VALUE"), value);
                break;

            case GiftType.SUMMON_STONE:
                giftName = string.Format(Localization.instance.Get("SUMMON_STONE_VALUE"), value);
                break;

            case GiftType.STRENGTH_STONE:
                giftName = string.Format(Localization.instance.Get("STRENGTH_STONE_VALUE"), value);
                break;

            case GiftType.HONOR_POINT:
                giftName = string.Format(Localization.instance.Get("HONOR_VALUE"), value);
                break;

            case GiftType.ITEM:
                // Here value is an item id, not an amount, so the item table must already be
                // loaded for the lookup to find it.
                giftName = GameDB.instance.GetItemInfo(value).name;
                break;

            case GiftType.CHARACTER:
                giftName = GameDB.instance.GetCharacterInfo(value).name;
                break;
            case GiftType.WEAPON:
                giftName = GameDB.instance.GetWeaponInfo(value).name;
                break;

            case GiftType.AP_RECOVERY:
                // A value of -1 stands for a full refill and is shown as "Max"; any other number
                // is shown as-is, e.g. 30 gives "30".
                string ApStr = "Max";
                if (value != -1)
                {
                    ApStr = value.ToString();
                }
                giftName = string.Format(Localization.instance.Get("AP_RECOVERY_VALUE"), ApStr);
                break;

            case GiftType.PVP_AP_RECOVERY:
                giftName = string.Format(Localization.instance.Get("AP_PVP_VALUE"), value);
                break;
            case GiftType.RESURRECTION_STONE:
                //부활석
                giftName = string.Format(Localization.instance.Get("RESURRECTION_VALUE"), value);
                break;

            case GiftType.ARENA_POINT:
                giftName = string.Format(Localization.instance.Get("ARENA_POINT_VALUE"), value);
                break;

            case GiftType.GUILD_POINT:
                giftName = string.Format(Localization.instance.Get("GUILD_POINT_VALUE"), value);
                break;

            case GiftType.SOULSTONE:
                // For soul stones value is a character id, and the character's name, not a count,
                // is put into the template.
                GameDB.CharacterInfo _charinfo =  GameDB.instance.GetCharacterInfo(value);
                giftName = string.Format(Localization.instance.Get("SOULSTONE_VALUE"), _charinfo.name);
                break;
        }
        return giftName;
    }
    #endregion

    #region ItemShopDB
    /// <summary>
    /// Besides storing each product by product_id, groups product ids by category so the shop can
    /// list a category without scanning every product.
    /// </summary>
    System.Collections.IEnumerator LoadItemShopInfo()
    {
        CSVObject csv = LoadCSVObject("ItemShop.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("itemShopTableAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            ItemShopProductInfo info = new ItemShopProductInfo();
            info.product_id = System.Convert.ToInt32(row["product_id"]);
            info.product_name = row["product_name"];
            info.google_id = row["google_id"];
            info.apple_id = row["apple_id"];
            info.category_id = (int)System.Convert.ToInt32(row["category_id"]);
            info.item_id = System.Convert.ToInt32(row["item_id"]);
            info.package_id = System.Convert.ToInt32(row["package_id"]);
            info.guage = System.Convert.ToInt32(row["guage"]);
            info.sale_type = System.Convert.ToInt32(row["sale_type"]);
            info.price = System.Convert.ToInt32(row["price"]);
            info.desc = row["desc"];
            info.bonus_display = System.Convert.ToInt32(row["bonus_display"]);
            // Flag columns count as true only for the exact text "True"; any other text, including
            // "true", becomes false.
            info.is_show = (row["is_show"] == "True") ? true : false;
            info.is_show_client = (row["is_show_client"] == "True") ? true : false;
            info.is_limited_period = (row["is_limited_period"] == "True") ? true : false;

            // Uses Add rather than a ContainsKey check, so a repeated product_id throws
            // ArgumentException and stops the load.
            _ItemShopProductInfos.Add(info.product_id, info);

            // The first product seen for a category creates its list; later ones append, so ids
            // keep the row order of the table within each category.
            if (_ItemShopProductIdsByCategory.ContainsKey((ITEMSHOPCATEGORY)info.category_id))
            {
                _ItemShopProductIdsByCategory[(ITEMSHOPCATEGORY)info.category_id].Add(info.product_id);
            }
            else
            {
                List<int> l = new List<int>();
                l.Add(info.product_id);
                _ItemShopProductIdsByCategory.Add((ITEMSHOPCATEGORY)info.category_id, l);
            }
        }
        CommonTools.Log("ItemShopDB Load Complete: " + _ItemShopProductInfos.Count);
    }

    public ItemShopProductInfo GetItemShopProductInfo(int product_id)
    {
        if (_ItemShopProductInfos.ContainsKey(product_id) == true)
            return _ItemShopProductInfos[product_id];
        else
            return null;
    }
    
    /// <summary>
    /// Linear scan that returns the first product whose item_id matches, or null; when several
    /// products sell the same item, the one found first in enumeration is returned.
    /// </summary>
    public ItemShopProductInfo GetItemShopProductInfoByItemid(int itemid)
    {
        foreach (var data in _ItemShopProductInfos)
        {
            if (data.Value.item_id == itemid)
            {
                return data.Value;
            }
        }
        return null;
    }
    /// <summary>
    /// Matches only against google_id, so a name from the Apple store will not find a product here.
    /// </summary>
    public ItemShopProductInfo GetItemShopProductInfoFromProductname(string productname)
    {
        foreach (var data in _ItemShopProductInfos)
        {
            if (data.Value.google_id == productname)
            {
                return data.Value;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the stored list itself, not a copy, so changes made by the caller alter the category
    /// table; null when the category has no products.
    /// </summary>
    public List<int> GetItemShopProductCategoryProducts(ITEMSHOPCATEGORY category)
    {
        List<int> l = null;
        if (!_ItemShopProductIdsByCategory.TryGetValue(category, out l))
            return null;

        return l;
    }

    /// <summary>
    /// True only when the category exists and its list is non-empty.
    /// </summary>
    public bool HasItemShopProductCategoryProducts(ITEMSHOPCATEGORY category)
    {
        List<int> l = null;
        if (_ItemShopProductIdsByCategory.TryGetValue(category, out l) && l.Count > 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Collects store ids for every product with a non-empty google_id, so products sold only on
    /// the other store are left out.
    /// </summary>
    public List<string> GetItemShopGoogleProductList()
    {
        List<string> item_ids = new List<string>();
        foreach (var data in _ItemShopProductInfos)
        {
            if(data.Value.google_id != string.Empty)
                item_ids.Add(data.Value.google_id);
        }
        return item_ids;
    }
    /// <summary>
    /// Same filter as the Google list, applied to apple_id.
    /// </summary>
    public List<string> GetItemShopAppleProductList()
    {
        List<string> item_ids = new List<string>();
        foreach (var data in _ItemShopProductInfos)
        {
            if (data.Value.apple_id != string.Empty)
                item_ids.Add(data.Value.apple_id);
        }
        return item_ids;
    }

    #endregion

    #region TutorialDB
    /// <summary>
    /// Groups tutorial rows into step lists keyed by "sceneName-tutorialId", keeping the table's
    /// row order inside each list.
    /// </summary>
    public System.Collections.IEnumerator LoadTutorialTable()
    {
        CSVObject csv = LoadCSVObject("TutorialTable.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("tutorial 정보 파일 에셋이 없습니다.");
            yield break;
        }

        // current_key and current_value cache the list being filled, so consecutive rows of the
        // same tutorial skip the dictionary lookup.
        string current_key = string.Empty;
        string newKey = string.Empty;
        List<TutorialData> current_value = new List<TutorialData>();

        foreach (CSVRow row in csv)
        {
            var info = new TutorialData(row);

            newKey = info.sceneName + "-" + info.tutorialId.ToString();
            // A key change either reopens an existing list, when a tutorial's rows are split
            // across the table, or creates a new one.
            if (current_key != newKey)
            {
                current_key = newKey;
                if (_tutorialTable.ContainsKey(current_key) == true)
                {
                    current_value = _tutorialTable[current_key];
                }
                else
                {
                    current_value = new List<TutorialData>();

                    _tutorialTable.Add(current_key, current_value);

                    // Ids above 100000 mark conditional tutorials; each is recorded once, when its
                    // first set is created, so an id seen again under another scene is added again
                    // because its key differs.
                    if (info.tutorialId > 100000)
                    {
                        _conditionalTutorialList.Add(info.tutorialId);
                    }
                }
            }

            current_value.Add(info);
        }
    }

    /// <summary>
    /// Key format must match the loader's sceneName + "-" + id, e.g. scene "Lobby" and id 3 give
    /// "Lobby-3".
    /// </summary>
    public List<TutorialData> GetTutorialSet(string sceneName, int id)
    {
        var key = sceneName + "-" + id.ToString();
        if (_tutorialTable.ContainsKey(key))
            return _tutorialTable[key];
        return null;
    }

    public bool HasTutorialSet(string sceneName, int id)
    {
        var key = sceneName + "-" + id.ToString();
        if (_tutorialTable.ContainsKey(key))
            return true;
        return false;
    }

    /// <summary>
    /// Returns the stored list, so callers share and can modify the conditional id list.
    /// </summary>
    public List<int> GetConditionalTutorialList()
    {
        return _conditionalTutorialList;
    }

    /// <summary>
    /// Lists ids of unconditional tutorials, those between 0 and 1000 inclusive, skipping empty
    /// sets.
    /// </summary>
    public List<int> GetTutorialIdList()
    {
        int currnetID = -1;
        List<int> result = new List<int>();

        foreach (var str in _tutorialTable)
        {
            var set = str.Value;
            if (set == null || set.Count == 0)
                continue;

            var id = set[0].tutorialId;

            // 조건없는 튜토리얼만.. 
            if (0 > id || id > 1000)
                continue;
                
            // Duplicates are compared only with the last id added, so the same id under two scene
            // names is dropped only when those sets come one after the other in enumeration.
            if (currnetID != set[0].tutorialId)
            {
                result.Add(set[0].tutorialId);
                currnetID = set[0].tutorialId;
            }
        }

        return result;
    }
    #endregion

    #region CharacterExpDB

    /// <summary>
    /// Expands each level row into six entries, one per grade column grade_0 to grade_5.
    /// </summary>
    public System.Collections.IEnumerator LoadCharacterExpTable()
    {
        CSVObject csv = LoadCSVObject("CharacterExp.txt", 0);
        if (csv == null)
        {
            CommonTools.LogError("characterExpTableAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            int level = System.Convert.ToInt32(row["level"]);
            for (int i = 0; i < 6; i++)
            {
                string gradestr = "grade_" + i;
                int exp = System.Convert.ToInt32(row[gradestr]);
                // Key packs level and grade into one int, e.g. level 12, grade 3 gives 12003;
                // grades must stay below 1000 for keys to stay distinct.
                int key = level * 1000 + (int)i;
                // Add throws on a repeated level row, since its six keys already exist.
                _CharacterExpInfo.Add(key, exp);
            }
        }
    }

    /// <summary>
    /// Uses the same level * 1000 + grade key as the loader; an unknown pair returns 100 rather
    /// than an error.
    /// </summary>
    public int GetCharacterExpForLevel(int classGrade, int level)
    {
        int findKey = level * 1000 + classGrade;
        if (_CharacterExpInfo.ContainsKey(findKey))
        {
            return _CharacterExpInfo[findKey];
        }
        else
        {
            return 100;
        }
    }
    #endregion

    #region MazeBaseDB

    public bool ContainMazeBase(int mazeBaseID)
    {
        return _mazeBases.ContainsKey(mazeBaseID);
    }

    /// <summary>
    /// Logs an error for an unknown id and returns null, so callers that only want to test presence
    /// should use ContainMazeBase.
    /// </summary>
    public GameMazeBase GetMazeBase(int mazeBaseID)
    {
        GameMazeBase mazeBase;
        _mazeBases.TryGetValue(mazeBaseID, out mazeBase);
        if (mazeBase == null)
        {
            CommonTools.LogError("GameDB.GetMazeBase - 요청하신 미궁 Base ID " + mazeBaseID + "이(가) 리스트에 없습니다.");
        }

        return mazeBase;
    }

    public List<GameMazeBase> GetAllMazeBases()
    {
        // Returns a new list, so callers can change it without touching _mazeBases.
        return new List<GameMazeBase>(_mazeBases.Values);
    }

    #endregion


    #region FusionDB
    /// <summary>
    /// Walks a three-level nested dictionary keyed by the three ingredient ids in order, so the
    /// same ids given in another order may miss; 0 means no fixed fusion result.
    /// </summary>
    public int GetFixedFusionCharacterID(int id_1, int id_2, int id_3)
    {
        int resultID = 0;// 실패

        if (_FusionInfos.ContainsKey(id_1))
        {
            Dictionary<int, Dictionary<int, int>> tmp = new Dictionary<int, Dictionary<int, int>>();
            tmp = _FusionInfos[id_1];
            if (tmp.ContainsKey(id_2))
            {
                Dictionary<int, int> tmp2 = new Dictionary<int, int>();
                tmp2 = tmp[id_2];
                if (tmp2.ContainsKey(id_3))
                {
                    resultID = tmp2[id_3];
                }
            }
        }


        return resultID;
    }
    public FusionChartInfo GetFusionChartInfo(int character_id)
    {
        if (_FusionChartInfo.ContainsKey(character_id))
        {
            return _FusionChartInfo[character_id];
        }
        return null;
    }
    public List<FusionChartInfo> GetFusionChartList()
    {
        // Copies the values into a new list each call.
        return new List<FusionChartInfo>(_FusionChartInfo.Values);
    }
    #endregion
    #region WeaponDB 관련
    /// <summary>
    /// Loads weapons and then rebuilds the character-exclusive weapon list, which depends on the
    /// full table.
    /// </summary>
    System.Collections.IEnumerator LoadWeaponInfoDB()
    {
        CSVObject csv = LoadCSVObject("WeaponInfo.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("weaponInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            WeaponInfo info = new WeaponInfo();
            info.weapon_id = System.Convert.ToInt32(row["weapon_id"]);
            info.name = row["name"];
            info.grade = System.Convert.ToInt32(row["grade"]);
            info.img_name = row["img_name"];
            info.slot_type = System.Convert.ToInt32(row["slot_type"]);
            info.stat_type = System.Convert.ToInt32(row["stat_type"]);
            info.stat_value = System.Convert.ToInt32(row["value"]);
            // value_added is the only fractional column here and is read with Convert.ToSingle.
            info.add_value = System.Convert.ToSingle(row["value_added"]);
            info.desc = row["desc"];

            // 장비 강화 제한 규칙
            info.character_strength_grade = System.Convert.ToInt32(row["character_strength_grade"]);

            // 무기 귀속
            info.class_type = System.Convert.ToInt32(row["class_type"]);
            info.tier = System.Convert.ToInt32(row["tier"]);
            info.character_original_id = System.Convert.ToInt32(row["character_original_id"]);
            info.character_id = System.Convert.ToInt32(row["character_id"]);
            info.character_skill_id = System.Convert.ToInt32(row["character_skill_id"]);

            info.set_id = row["set_id"];

            info.slot_weapon_grade_condition = System.Convert.ToInt32(row["slot_weapon_grade_condition"]);
            info.slot_weapon_strength_condition = System.Convert.ToInt32(row["slot_weapon_strength_condition"]);

            // Every loaded weapon is marked released, which is what lets it pass the filter in
            // UpdateExclusiveWeaponInfoList.
            info.is_release = true;

            // A repeated weapon_id throws on Add and aborts the rest of the load.
            _WeaponInfo.Add(info.weapon_id, info);
        }

        UpdateExclusiveWeaponInfoList();

        CommonTools.Log("WeaponInfoDB Load Complete: " + _WeaponInfo.Count);
    }
    /// <summary>
    /// 캐릭터 전용 장비 리스트 갱신
    /// </summary>
    void UpdateExclusiveWeaponInfoList()
    {
        // Clearing first makes the rebuild repeatable without leaving stale ids.
        _ExclusiveWeaponInfoList.Clear();
        foreach (var value in _WeaponInfo)
        {
            WeaponInfo weaponInfo = value.Value;
            // A weapon counts as exclusive when it is bound to a character (character_original_id
            // above 0) and released.
            if (weaponInfo.character_original_id > 0 &&
                weaponInfo.is_release == true)
            {
                _ExclusiveWeaponInfoList.Add(weaponInfo.weapon_id);
            }
        }
    }

    public WeaponInfo GetWeaponInfo(int weapon_id)
    {
        if (_WeaponInfo.ContainsKey(weapon_id) == true)
            return _WeaponInfo[weapon_id];
        else
            return null;
    }


    /// <summary>
    /// 캐릭터 전용 장비 데이터 리스트
    /// </summary>
    /// <returns></returns>
    public List<int> GetExclusiveWeaponList()
    {
        // Returns the stored list, which is cleared and refilled on each rebuild, so callers
        // holding it see those changes.
        return _ExclusiveWeaponInfoList;
    }

    #endregion WeaponDB 관련

    #region BalanceSettingDB
    /// <summary>
    /// Reads integer and string settings; later files in pathS override earlier ones, while the
    /// first file must exist.
    /// </summary>
    System.Collections.IEnumerator LoadBalanceSettingDB()
    {
        // With isLive set to true only the live file is in the list, so the loop runs once and
        // isOveriding stays false.
        var isLive = true;

        //라이브 서버인 경우 live용 csv 로드
        var pathS = new List<string> { "BalanceSetting.txt" };
        //아니면 qa용 csv더 로드
        if (!isLive) pathS.Add("BalanceSetting_QA.txt");
        for (var i = 0; i < pathS.Count; i++)
        {
            var path = pathS[i];
            if (string.IsNullOrEmpty(path)) continue;
            // Only files after the first may replace existing keys; the first file uses Add, so a
            // duplicate name there throws.
            var isOveriding = i > 0;

            CSVObject csv = LoadCSVObject(path, 0);

            if (csv == null)
            {
                // A missing override file is skipped, but a missing base file ends the load before
                // vipEnabled and balanceSettingBuyAp are set.
                if (isOveriding) continue;
                CommonTools.LogError(path + "정보 파일 에셋이 없습니다.");
                yield break;
            }
            foreach (CSVRow row in csv)
            {
                var variable_name = System.Convert.ToString(row["variable_name"]);
                // A leading '$' marks a string setting and is stripped from the key, e.g.
                // "$shop_title" is stored as "shop_title"; an empty name falls to the int branch.
                if (variable_name.Length > 0 && variable_name[0] == '$') // String 타입
                {
                    var key = variable_name.Substring(1, variable_name.Length - 1);
                    var val = System.Convert.ToString(row["value"]);
                    if (isOveriding)
                        _balanceSettingStrDic[key] = val;
                    else
                        _balanceSettingStrDic.Add(key, val);
                }
                else // int 타입
                {
                    // Every setting without '$' must have an integer value, or Convert.ToInt32
                    // throws.
                    var value = System.Convert.ToInt32(row["value"]);
                    if (isOveriding)
                        _balanceSetting[variable_name] = value;
                    else
                        _balanceSetting.Add(variable_name, value);
                }
            }
        }

        // The indexer throws if vip_enabled is absent, so the settings file must define it; any
        // non-zero value enables VIP.
        vipEnabled = _balanceSetting["vip_enabled"] == 0 ? false : true;
        // Created once and then reparsed, so a repeated load updates the same object.
        if (balanceSettingBuyAp == null) balanceSettingBuyAp = new BalanceSettingBuyAp();
        balanceSettingBuyAp.Parse(_balanceSetting);

    }

    public BalanceSettingBuyAp balanceSettingBuyAp { get; internal set; }

    /// <summary>
    /// A missing key is logged and returns 0, which callers cannot tell apart from a stored 0.
    /// </summary>
    public int GetBalanceSettingValue(string key)
    {
        int v = 0;
        bool isSuccess = _balanceSetting.TryGetValue(key, out v);
        if (!isSuccess)
        {
            CommonTools.LogError("GetBalanceSettingValue key missing: " + key);
        }

        return v;
    }

    /// <summary>
    /// A missing string setting returns an empty string without logging.
    /// </summary>
    public string GetBalanceSettingStrValue(string key)
    {
        if (_balanceSettingStrDic.ContainsKey(key))
        {
            return _balanceSettingStrDic[key];
        }
        return string.Empty;
    }

    public bool vipEnabled { get; internal set; }

    #endregion
    #region TrainMaterialDB
    /// <summary>
    /// Each material row stores six experience values indexed by strength grade 0 to 5.
    /// </summary>
    System.Collections.IEnumerator LoadTrainingMaterialExpDB()
    {
        CSVObject csv = LoadCSVObject("TrainingMaterialExp.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("trainingMaterialExpAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            TrainingMaterialExpInfo info = new TrainingMaterialExpInfo();
            info.id = System.Convert.ToInt32(row["id"]);
            info.exp_multiple = System.Convert.ToInt32(row["exp_multiple"]);

            info.exp_table[0] = System.Convert.ToInt32(row["strength_grade_0"]);
            info.exp_table[1] = System.Convert.ToInt32(row["strength_grade_1"]);
            info.exp_table[2] = System.Convert.ToInt32(row["strength_grade_2"]);
            info.exp_table[3] = System.Convert.ToInt32(row["strength_grade_3"]);
            info.exp_table[4] = System.Convert.ToInt32(row["strength_grade_4"]);
            info.exp_table[5] = System.Convert.ToInt32(row["strength_grade_5"]);

            // A repeated id throws on Add.
            _trainingMaterialExpInfo.Add(info.id, info);
        }
    }
    public TrainingMaterialExpInfo GetTrainingMaterialExpInfo(int material_exp_id)
    {
        if (_trainingMaterialExpInfo.ContainsKey(material_exp_id) == true)
            return _trainingMaterialExpInfo[material_exp_id];
        else
            return null;
    }
    #endregion

    #region DungeonDB
    /// <summary>
    /// Reads dungeon definitions keyed by dungeon_id; a repeated id throws on Add.
    /// </summary>
    System.Collections.IEnumerator LoadDungeonInfoDB()
    {
        CSVObject csv = LoadCSVObject("DungeonInfo.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("dungeonInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            DungeonInfo info = new DungeonInfo();

            info.id = System.Convert.ToInt32(row["dungeon_id"]);
            info.name = row["name"];
            info.recommend_grade = System.Convert.ToInt32(row["recommend_grade"]);
            info.recommend_text = row["recommend_text"];
            info.last_stage_ai_power = System.Convert.ToInt32(row["last_stage_ai_power"]);
            info.page_id = System.Convert.ToInt32(row["page_id"]);
            info.region_coordinate_x = System.Convert.ToInt32(row["region_coordinate_x"]);
            info.region_coordinate_y = System.Convert.ToInt32(row["region_coordinate_y"]);
            info.worldmap_image = row["worldmap_image"];
            info.worldmap_unlock = System.Convert.ToInt32(row["worldmap_unlock"]);
            info.grade_min = System.Convert.ToInt32(row["grade_min"]);
            info.grade_max = System.Convert.ToInt32(row["grade_max"]);
            info.text_string = row["text_string"];
            _dungeonInfo.Add(info.id, info);
        }
    }

    public DungeonInfo GetDungeonInfo(int id)
    {
        if (_dungeonInfo.ContainsKey(id) == true)
            return _dungeonInfo[id];
        else
            return null;
    }

    /// <summary>
    /// Copies the values into a new list each call.
    /// </summary>
    public List<DungeonInfo> GetDungeonList()
    {
        return new List<DungeonInfo>(_dungeonInfo.Values);
    }

    /// <summary>
    /// Reads stage rows, each tied to a dungeon by dungeon_id, and stores them under a combined
    /// dungeon and stage key.
    /// </summary>
    System.Collections.IEnumerator LoadDungeonStageInfoDB()
    {
        CSVObject csv = LoadCSVObject("DungeonStageInfo.txt", 0);

        if (csv == null)
        {
            CommonTools.LogError("dungeonStageInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            DungeonStageInfo info = new DungeonStageInfo();

            info.dungeon_id = System.Convert.ToInt32(row["dungeon_id"]);
            info.stage_index = System.Convert.ToInt32(row["stage_index"]);
            info.reward_money = System.Convert.ToInt32(row["reward_money"]);
            info.reward_exp = System.Convert.ToInt32(row["reward_exp"]);
            info.map_feature_id = System.Convert.ToInt32(row["map_feature_id"]);

            // Reward columns are 1-based in the table but stored 0-based, so reward1_type lands in
            // reward_type[0].
            info.reward_type[0] = System.Convert.ToInt32(row["reward1_type"]);
            info.reward_type[1] = System.Convert.ToInt32(row["reward2_type"]);
            info.reward_type[2] = System.Convert.ToInt32(row["reward3_type"]);
            info.reward_type[3] = System.Convert.ToInt32(row["reward4_type"]);

            info.reward_value[0] = System.Convert.ToInt32(row["reward1_value"]);
            info.reward_value[1] = System.Convert.ToInt32(row["reward2_value"]);
            info.reward_value[2] = System.Convert.ToInt32(row["reward3_value"]);
            info.reward_value[3] = System.Convert.ToInt32(row["reward4_value"]);

            info.map_id = System.Convert.ToInt32(row["map_id"]);
            info.enemy_turn_point = System.Convert.ToInt32(row["enemy_turn_point"]);
            info.ap = System.Convert.ToInt32(row["ap"]);
            info.turn_limit = System.Convert.ToInt32(row["turn_limit"]);
            info.turnover_win_team = System.Convert.ToInt32(row["turnover_win_team"]);

            info.user_win_allkill = (row["user_win_allkill"] == "True") ? true : false;
            // Unlike the other flags, this one uses Convert.ToBoolean, which accepts "true" in any
            // case but throws on text that is not a boolean.
            info.user_win_kill_leader = System.Convert.ToBoolean(row["user_win_kill_leader"]);
            info.user_win_destroy_base = (row["user_win_destroy_base"] == "True") ? true : false;

            info.com_win_allkill = (row["com_win_allkill"] == "True") ? true : false;
            info.com_win_kill_leader = (row["com_win_kill_leader"] == "True") ? true : false;
            info.com_win_destroy_base = (row["com_win_destroy_base"] == "True") ? true : false;

            info.leader_index = System.Convert.ToInt32(row["leader_index"]);

            info.win_condition_text = row["win_condition_text"];


            // Reads spawn0_object_srl, spawn1_object_srl and so on until a column is missing, so
            // the table can hold any number of spawn columns; ids of 0 or less are left out.
            int index = 0;
            bool containKey = row.ContainsKey(string.Format("spawn{0}_object_srl", index));
            while (containKey == true)
            {
                int objectId = System.Convert.ToInt32(row[string.Format("spawn{0}_object_srl", index)]);
                if (objectId > 0)
                    info.spawn_object_srl.Add(objectId);

                index++;
                containKey = row.ContainsKey(string.Format("spawn{0}_object_srl", index));
            }

            // Enum.Parse accepts a member name or a number and throws if the text matches neither.
            info.ai_aggression = (AIAggression)(int)System.Enum.Parse(typeof(AIAggression), row["ai_aggression"]);
            info.ai_power = System.Convert.ToInt32(row["ai_power"]);
            info.boss_display = System.Convert.ToInt32(row["boss_display"]);
            // Combined key, e.g. dungeon 7, stage 3 gives 703; keys stay distinct only while
            // stage_index is 0 to 99.
            int key = info.dungeon_id * 100 + info.stage_index;
            _dungeonstageInfo.Add(key, info);
        }
    }

    /// <summary>
    /// Must build the key the same way as the loader to find the stage.
    /// </summary>
    public DungeonStageInfo GetDungeonStageInfo(int dungeonid, int stageid)
    {
        int key = dungeonid * 100 + stageid;
        if (_dungeonstageInfo.ContainsKey(key) == true)
            return _dungeonstageInfo[key];
        else
            return null;
    }

    public List<DungeonStageInfo> GetDungeonStageList()
    {
        return new List<DungeonStageInfo>(_dungeonstageInfo.Values);
    }

    /// <summary>
    /// Counts stage rows whose dungeon_id matches by scanning all stages; an unknown dungeon gives
    /// 0.
    /// </summary>
    public int GetStageNumber(int dungeonid)
    {
        Dictionary<int, DungeonStageInfo> temp = new Dictionary<int, DungeonStageInfo>();
        temp = _dungeonstageInfo;
        int stagecount = 0;
        foreach (var value in temp)
        {
            if (value.Value.dungeon_id == dungeonid)
            {
                stagecount++;
            }
        }
        return stagecount;
    }

    /// <summary>
    /// Returns the stage_index of the first matching stage in enumeration order, not a searched
    /// minimum, and 0 when none match.
    /// </summary>
    public int GetFirstStage(int dungeonid)
    {
        Dictionary<int, DungeonStageInfo> temp = new Dictionary<int, DungeonStageInfo>();
        temp = _dungeonstageInfo;
        foreach (var value in temp)
        {
            if (value.Value.dungeon_id == dungeonid)
            {
                return value.Value.stage_index;
            }
        }
        return default(int);
    }

    /// <summary>
    /// Returns a fresh copy of the stage's spawn ids, duplicates included, or an empty list for an
    /// unknown stage.
    /// </summary>
    public List<int> GetDungeonAllEmenylist(int dungeonid, int stageid)
    {
        List<int> all = new List<int>();
        int key = dungeonid * 100 + stageid;
        Dictionary<int, DungeonStageInfo> temp = new Dictionary<int, DungeonStageInfo>();
        temp = _dungeonstageInfo;
        if (_dungeonstageInfo.ContainsKey(key))
        {
            foreach (var key2 in temp[key].spawn_object_srl) { all.Add(key2); }

        }
        return all;
    }

    /// <summary>
    /// Returns the stage's spawn ids with duplicates removed, keeping first-seen order: spawns 5,
    /// 3, 5, 8 give 5, 3, 8.
    /// </summary>
    public List<int> GetDungeonEmenylist(int dungeonid, int stageid)
    {
        List<int> all = new List<int>();
        List<int> except = new List<int>();
        int key = dungeonid * 100 + stageid;
        Dictionary<int, DungeonStageInfo> temp = new Dictionary<int, DungeonStageInfo>();
        temp = _dungeonstageInfo;
        if (_dungeonstageInfo.ContainsKey(key))
        {
            foreach (int i in temp[key].spawn_object_srl)
            {
                // The array is rebuilt from all on each pass so the inner loop sees every id
                // accepted so far.
                int[] checker = all.ToArray();
                int j = 0;
                for (; j < checker.Length; j++)
                {
                    if (checker[j] == i) { break; }
                }
                // j reaches the end only when no earlier id matched, so only new ids are added.
                if (j == checker.Length)
                {
                    except.Add(i);
                    all.Add(i);
                }
            }
        }
        return except;
    }
    #endregion



}
