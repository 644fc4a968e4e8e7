/*
 * Shows or hides a badge sprite on this GameObject when one character, one unit's slotted
 * characters, or every slotted character has an upgrade that can be done now: evolution, strength,
 * skill opening, level-up, or a weapon strengthening or swap. UpdateAlarm is the entry point,
 * reached from Start and resetAlarm; it stores the requested type in selectAlarm and calls one of
 * the two AlarmSlotCharacter overloads. Those overloads rebuild shared caches (slotted characters,
 * their table rows, candidate material characters and per-ID material counts) before running the
 * check helpers that read them. checkStrengthMaterial also removes entries from
 * materialCharacterList, so checks that run later in the same pass see the shortened list. Feature
 * gates go through IsLock, and the AlarmType returned decides whether the sprite is shown and
 * which sprite name it uses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Needs a UISprite on the same GameObject, because UpdateAlarm writes to alarmSprite without
/// checking it.
/// </summary>
public class UserDBAlarm : MonoBehaviour
{
    /// <summary>
    /// The order of these values matters: AlarmSlotCharacter rebuilds its caches only for types
    /// numbered below OPENSKILL (NONE 0 through STRENGTH 5) or for EVOLUTION_GREEN (7), so
    /// inserting or moving a value changes which checks get fresh material data.
    /// </summary>
    public enum AlarmType : int
    {
        NONE = 0,
        ALL_CHARACTER_ALL_TYPE,
        UNIT_CHARACTER_ALL_TYPE,
        ONE_CHARACTER_ALL_TYPE,
        EVOLUTION,
        STRENGTH,
        OPENSKILL,
        EVOLUTION_GREEN,
        WEAPON,
        UNIT_WEAPON,
        ATTACK_STRENGTH,
        DEFENSE_STRENGTH,
        ACCESSORY_STRENGTH,
        RUNESTONE,
        ALL_WEAPON,
        LEVEL_UP
    }

    /// <summary>
    /// Set in the inspector to choose what this badge tracks, and overwritten by UpdateAlarm on
    /// every call; checkWeaponEquipStrength reads this field, not its caller's type argument, to
    /// pick which weapon slots to test.
    /// </summary>
    public AlarmType selectAlarm;

    /// <summary>
    /// Serials returned by GetAllCharacterSlotInfo; the unit overload uses it to keep characters
    /// slotted anywhere out of the material pool when the type is UNIT_CHARACTER_ALL_TYPE.
    /// </summary>
    List<long> slotCharactersList = new List<long>();
    /// <summary>
    /// Characters whose upgrade state is being judged: one character in the single-character
    /// overload, every slotted character, or one unit's characters.
    /// </summary>
    List<UserDB.UserOwnedCharacter> slotCharacters = new List<UserDB.UserOwnedCharacter>();
    /// <summary>
    /// Keyed by character serial; holds the evolution and strength table rows for each character in
    /// slotCharacters, and doubles as the set of serials that must not be counted as material.
    /// </summary>
    Dictionary<long, AlarmMaterialInfo> slotCharactersMaterialInfo = new Dictionary<long, AlarmMaterialInfo>();

    public UISprite alarmSprite;
    /// <summary>
    /// Index of the unit slot this badge belongs to; it gates UpdateAlarm through IsReleaseUnitSlot
    /// and picks the unit for the UNIT_* types.
    /// </summary>
    public int unitIndex;

    /// <summary>
    /// Owned characters that could be spent as material, with experience material and the judged
    /// characters removed; checkStrengthMaterial shortens it further in place.
    /// </summary>
    List<UserDB.UserOwnedCharacter> materialCharacterList = new List<UserDB.UserOwnedCharacter>();
    /// <summary>
    /// Maps characterID to how many owned, non-slotted, non-experience characters share that ID;
    /// for example, three spare copies of ID 101 give 101 -&gt; 3. Evolution checks and ID-based
    /// strength checks read it.
    /// </summary>
    Dictionary<int, int> materialCharacterCount = new Dictionary<int, int>();

    /// <summary>
    /// When assigned, per-character alarms always judge the character shown by its CharacterInfoUI,
    /// whatever character the caller passes.
    /// </summary>
    public GameObject characterinfoUIobj = null;

    /// <summary>
    /// Scene name captured in Start; only Start reads it.
    /// </summary>
    string loadedLevelName = string.Empty;

    /// <summary>
    /// Pairs the evolution row looked up by characterID with the strength row looked up by the
    /// character's strengthGrade, so the checks need no second table lookup.
    /// </summary>
    public class AlarmMaterialInfo
    {
        public GameDB.CharacterEvolutionInfo evolutionInfo;
        public GameDB.CharacterStrengthInfo strengthInfo;
    }

    /// <summary>
    /// Runs one check on load unless the scene is one where the badge stays hidden; returning
    /// before the sprite lookup succeeds leaves alarmSprite null.
    /// </summary>
    void Start()
    {
        // Overwrites any sprite assigned in the inspector with the one on this GameObject.
        alarmSprite = gameObject.GetComponent<UISprite>();
        if (alarmSprite == null)
        {
            return;
        }

        loadedLevelName = Application.loadedLevelName;
        // In these three scenes the badge is hidden and no check runs.
        if (loadedLevelName == "PvE Manager" || loadedLevelName == "DungeonStage" || loadedLevelName == "DungeonInfo")
        {
            alarmSprite.enabled = false;
            return;
        }

        // A ONE_CHARACTER_ALL_TYPE badge, or any badge in the "Weapon" scene, waits for resetAlarm
        // or UpdateAlarm with a character, unless a character info UI is linked and can supply
        // one. The null argument is replaced by that UI's character in UpdateAlarm.
        if ((selectAlarm != AlarmType.NONE && selectAlarm != AlarmType.ONE_CHARACTER_ALL_TYPE && loadedLevelName != "Weapon") || characterinfoUIobj != null)
        {
            UpdateAlarm(selectAlarm, null);
        }
    }

    /// <summary>
    /// Looks the character up by serial and repeats the check with the stored selectAlarm; the
    /// default serial 0 is still passed to GetUserOwnedCharacter as it stands.
    /// </summary>
    public void resetAlarm(long charSrl = 0)
    {
        UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(charSrl);
        UpdateAlarm(selectAlarm, character);
    }

    /// <summary>
    /// Hides the sprite, returns early while a gate fails, then sets enabled (and for
    /// EVOLUTION_GREEN the sprite name) from the AlarmType that AlarmSlotCharacter returns.
    /// </summary>
    public void UpdateAlarm(AlarmType _selectAlarm = AlarmType.NONE, UserDB.UserOwnedCharacter _character = null)
    {
        // Hiding first means every early return below leaves the badge off.
        alarmSprite.enabled = false;

        // The whole unit-management feature must be unlocked and this badge's unit slot released,
        // or nothing is shown.
        if (IsLock("UnitMgr") || !UserDB.instance.IsReleaseUnitSlot(unitIndex)) return;

        switch (_selectAlarm)
        {
            // These per-character types only run when a CharacterInfoUI object is linked;
            // otherwise the badge stays hidden.
            case AlarmType.EVOLUTION:
            case AlarmType.OPENSKILL:
            case AlarmType.STRENGTH:
            case AlarmType.LEVEL_UP:
                if (characterinfoUIobj == null) return;
                break;
        }

        // Slot-specific weapon alarms need a character; the check happens before the info UI may
        // replace it, so a null argument returns here even when a UI is linked.
        if (_selectAlarm == AlarmType.ATTACK_STRENGTH || _selectAlarm == AlarmType.DEFENSE_STRENGTH ||
            _selectAlarm == AlarmType.ACCESSORY_STRENGTH || _selectAlarm == AlarmType.RUNESTONE)
        {
            if (_character == null) return;
        }

        // The UI's character takes precedence over the argument for every type.
        if (characterinfoUIobj != null)
        {
            _character = UserDB.instance.GetUserOwnedCharacter(characterinfoUIobj.GetComponent<CharacterInfoUI>().characterSrl);
        }

        // Must be stored before the check call, because checkWeaponEquipStrength branches on this
        // field.
        selectAlarm = _selectAlarm;

        AlarmType alarmType = AlarmType.NONE;

        // Resets the sprite name on every call, so a previous EVOLUTION_GREEN result does not
        // leave the alternate sprite in place.
        if (alarmSprite)
            alarmSprite.spriteName = "i_new";

        // Group types are judged from the unit or slot tables through unitIndex; every other type
        // is judged on the single character.
        if (_selectAlarm == AlarmType.ALL_CHARACTER_ALL_TYPE || _selectAlarm == AlarmType.UNIT_CHARACTER_ALL_TYPE ||
            _selectAlarm == AlarmType.ALL_WEAPON || _selectAlarm == AlarmType.UNIT_WEAPON)
        {
            alarmType = AlarmSlotCharacter(_selectAlarm, unitIndex);
        }
        else
        {
            alarmType = AlarmSlotCharacter(_selectAlarm, _character);
        }

        // NONE hides the badge; EVOLUTION_GREEN (max level but evolution materials missing) shows
        // it with the alternate sprite "i_new_1".
        if (alarmType == AlarmType.NONE)
        {
            alarmSprite.enabled = false;
        }
        else if (alarmType == AlarmType.EVOLUTION_GREEN)
        {
            alarmSprite.enabled = true;
            alarmSprite.spriteName = "i_new_1";
        }
        else
        {
            // A badge bound to one weapon slot shows only when the result names that same slot;
            // any other non-NONE result, such as WEAPON, keeps it hidden. Every other selectAlarm
            // shows on any non-NONE result.
            if (selectAlarm == AlarmType.ATTACK_STRENGTH)
            {
                if (alarmType == AlarmType.ATTACK_STRENGTH)
                {
                    alarmSprite.enabled = true;
                }
                else
                {
                    alarmSprite.enabled = false;
                }
            }
            else if (selectAlarm == AlarmType.DEFENSE_STRENGTH)
            {
                if (alarmType == AlarmType.DEFENSE_STRENGTH)
                {
                    alarmSprite.enabled = true;
                }
                else
                {
                    alarmSprite.enabled = false;
                }
            }
            else if (selectAlarm == AlarmType.ACCESSORY_STRENGTH)
            {
                if (alarmType == AlarmType.ACCESSORY_STRENGTH)
                {
                    alarmSprite.enabled = true;
                }
                else
                {
                    alarmSprite.enabled = false;
                }
            }
            else if (selectAlarm == AlarmType.RUNESTONE)
            {
                if (alarmType == AlarmType.RUNESTONE)
                {
                    alarmSprite.enabled = true;
                }
                else
                {
                    alarmSprite.enabled = false;
                }
            }
            else
            {
                alarmSprite.enabled = true;
            }
        }
    }

    /// <summary>
    /// Judges one character. For the types that rebuild caches it first refreshes the slot and
    /// material caches around this character, then the switch runs the check that matches type.
    /// NONE and ONE_CHARACTER_ALL_TYPE combine the strength, skill and evolution checks into one
    /// result.
    /// </summary>
    public AlarmType AlarmSlotCharacter(AlarmType type, UserDB.UserOwnedCharacter character)
    {
        // A null character gives NONE for every type, including the weapon types.
        if (character == null)
        {
            return AlarmType.NONE;
        }

        // && binds tighter than ||, so this reads (type below OPENSKILL) or EVOLUTION_GREEN.
        // OPENSKILL, the weapon types and LEVEL_UP keep whatever caches the last rebuild left,
        // because their checks do not read them.
        if (type != AlarmType.OPENSKILL && type < AlarmType.OPENSKILL || type == AlarmType.EVOLUTION_GREEN)
        {
            if (slotCharacters != null)
            {
                slotCharacters.Clear();
            }

            if (slotCharactersMaterialInfo != null)
            {
                slotCharactersMaterialInfo.Clear();
            }

            if (materialCharacterList != null)
            {
                materialCharacterList.Clear();
            }

            if (materialCharacterCount != null)
            {
                materialCharacterCount.Clear();
            }

            if (slotCharactersList != null)
            {
                slotCharactersList.Clear();
            }

            // A serial of zero or less returns NONE right after the caches were cleared, so later
            // calls that reuse the caches see them empty.
            if (character.characterSerial > 0)
            {
                UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(character.characterSerial);
                slotCharacters.Add(userOwnedCharacter);

                // The evolution row is looked up by characterID and the strength row by
                // strengthGrade; either may be null, and the switch below treats a missing row as
                // no alarm.
                GameDB.CharacterEvolutionInfo evolutionInfo = GameDB.instance.GetCharacterEvolutionInfo(userOwnedCharacter.characterID);
                GameDB.CharacterStrengthInfo strengthInfo = GameDB.instance.GetCharacterStrengthInfo(userOwnedCharacter.strengthGrade);

                AlarmMaterialInfo info = new AlarmMaterialInfo();
                info.evolutionInfo = evolutionInfo;
                info.strengthInfo = strengthInfo;

                // Registering the serial here also removes the character itself from the material
                // pool in the loop below.
                if (!slotCharactersMaterialInfo.ContainsKey(character.characterSerial))
                {
                    slotCharactersMaterialInfo.Add(character.characterSerial, info);
                }
            }
            else
                return AlarmType.NONE;

            // Rebuilds the material pool from every owned character. The removals below act on the
            // list held in materialCharacterList.
            materialCharacterList = UserDB.instance.GetAllUserOwnedCharacters();
            List<UserDB.UserOwnedCharacter> deleteCharacer = new List<UserDB.UserOwnedCharacter>();

            // Items are collected in deleteCharacer and removed after the loop, because removing
            // from a list while a foreach walks it throws.
            foreach (UserDB.UserOwnedCharacter owendCharacter in materialCharacterList)
            {
                // Experience-material characters and the judged character are dropped from the
                // pool and are not counted in materialCharacterCount.
                if (owendCharacter.characterInfo.race == CharacterRace.ExpMaterial || slotCharactersMaterialInfo.ContainsKey(owendCharacter.characterSerial))
                {
                    deleteCharacer.Add(owendCharacter);
                }
                else
                {
                    // Counts one more copy of this characterID: the first copy adds 1, and later
                    // copies read, remove and re-add the incremented count.
                    int cnt = 0;
                    if (materialCharacterCount.ContainsKey(owendCharacter.characterID))
                    {
                        materialCharacterCount.TryGetValue(owendCharacter.characterID, out cnt);
                        materialCharacterCount.Remove(owendCharacter.characterID);
                        materialCharacterCount.Add(owendCharacter.characterID, ++cnt);
                    }
                    else
                        materialCharacterCount.Add(owendCharacter.characterID, 1);

                }
            }

            // Contains guards against an entry that was already removed.
            foreach (UserDB.UserOwnedCharacter character_data in deleteCharacer)
            {
                if (materialCharacterList.Contains(character_data))
                {
                    materialCharacterList.Remove(character_data);
                }
            }
        }

        // Each case returns the alarm it finds. Cases that break, and types without a case, fall
        // through to NONE at the end.
        switch (type)
        {
            // Strength alarm: the feature must be unlocked, the strength row present, the
            // character below the cap for its grade, and materials in stock.
            case AlarmType.STRENGTH:
                if (IsLock("UnitStrength"))
                    return AlarmType.NONE;

                AlarmMaterialInfo strengthInfo = null;
                // Reads the row cached by the rebuild above; TryGetValue leaves null for an
                // unknown serial, which returns NONE on the next line.
                slotCharactersMaterialInfo.TryGetValue(character.characterSerial, out strengthInfo);
                if (strengthInfo == null || strengthInfo.strengthInfo == null) return AlarmType.NONE;

                // strength_grade comes from the row looked up by the character's strengthGrade and
                // is compared with MaxStrength for the character's grade; at or above the cap
                // there is no alarm.
                if (strengthInfo.strengthInfo.strength_grade < UserDB.instance.MaxStrength(character.grade))
                {
                    if (checkStrengthMaterial(strengthInfo, (int)character.characterInfo.classType))
                    {
                        return AlarmType.STRENGTH;
                    }
                    else
                        return AlarmType.NONE;
                }
                else
                    return AlarmType.NONE;

            // True as soon as any added-skill index can be opened; an empty added_skill_id array
            // gives NONE.
            case AlarmType.OPENSKILL:
                for (int i = 0; i < character.added_skill_id.Length; ++i)
                {
                    if (checkOpenSkill(character, i))
                    {
                        return AlarmType.OPENSKILL;
                    }
                }
                return AlarmType.NONE;

            // Evolution needs max level. With materials it returns EVOLUTION; without them it
            // returns EVOLUTION_GREEN, which UpdateAlarm shows with the alternate sprite.
            case AlarmType.EVOLUTION:
                if (IsLock("UnitComposition"))
                    return AlarmType.NONE;

                AlarmMaterialInfo evolutionInfo = null;
                slotCharactersMaterialInfo.TryGetValue(character.characterSerial, out evolutionInfo);
                if (evolutionInfo == null || evolutionInfo.evolutionInfo == null) return AlarmType.NONE;

                // Below max level no evolution alarm is raised, whatever materials are held.
                if (character.level >= character.characterInfo.max_level)
                {
                    if (checkEvolutionMaterial(evolutionInfo))
                    {
                        return AlarmType.EVOLUTION;
                    }
                    else
                        return AlarmType.EVOLUTION_GREEN;
                }
                else
                    return AlarmType.NONE;
            // All weapon-related types share one check, which decides per slot from selectAlarm,
            // so the type argument does not narrow the check here.
            case AlarmType.WEAPON:
            case AlarmType.ATTACK_STRENGTH:
            case AlarmType.DEFENSE_STRENGTH:
            case AlarmType.ACCESSORY_STRENGTH:
            case AlarmType.RUNESTONE:
                return checkWeaponEquipStrength(character);

            case AlarmType.NONE:
                #region None은 무기 & 유닛관리 알림을 위해 사용

                // The NONE case runs the same combined check as ONE_CHARACTER_ALL_TYPE below.
                // Strength and skill are tried before evolution, so they win over an
                // EVOLUTION_GREEN result.
                AlarmMaterialInfo all_initNoneInfo = null;
                slotCharactersMaterialInfo.TryGetValue(character.characterSerial, out all_initNoneInfo);

                // checkStrengthMaterial may shorten materialCharacterList here; the evolution
                // check below reads materialCharacterCount, which that call leaves alone.
                if (all_initNoneInfo != null && all_initNoneInfo.strengthInfo != null && all_initNoneInfo.strengthInfo.strength_grade < UserDB.instance.MaxStrength(character.grade) &&
                    !IsLock("UnitStrength"))
                {
                    if (checkStrengthMaterial(all_initNoneInfo, (int)character.characterInfo.classType))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                }

                // A skill that can be opened reports the combined type, not OPENSKILL.
                for (int i = 0; i < character.added_skill_id.Length; ++i)
                {
                    if (checkOpenSkill(character, i))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                }

                // Reaching max level with no evolution material gives EVOLUTION_GREEN rather than
                // NONE, as in the EVOLUTION case.
                if (all_initNoneInfo != null && all_initNoneInfo.evolutionInfo != null && character.level >= character.characterInfo.max_level &&
                    !IsLock("UnitComposition"))
                {
                    if (checkEvolutionMaterial(all_initNoneInfo))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                    else
                        return AlarmType.EVOLUTION_GREEN;
                }

                #endregion
                break;
            // Same order and results as the NONE case: strength, then skill, then evolution.
            case AlarmType.ONE_CHARACTER_ALL_TYPE:
                #region AlarmType.ONE_CHARACTER_ALL_TYPE은 유닛 상세보기(CharacterInfo) 알림을 위해 사용
                AlarmMaterialInfo info = null;
                slotCharactersMaterialInfo.TryGetValue(character.characterSerial, out info);

                if (info != null && info.strengthInfo != null && info.strengthInfo.strength_grade < UserDB.instance.MaxStrength(character.grade) &&
                    !IsLock("UnitStrength"))
                {
                    if (checkStrengthMaterial(info, (int)character.characterInfo.classType))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                }

                for (int i = 0; i < character.added_skill_id.Length; ++i)
                {
                    if (checkOpenSkill(character, i))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                }

                if (info != null && info.evolutionInfo != null && character.level >= character.characterInfo.max_level &&
                    !IsLock("UnitComposition"))
                {
                    if (checkEvolutionMaterial(info))
                    {
                        return AlarmType.ONE_CHARACTER_ALL_TYPE;
                    }
                    else
                        return AlarmType.EVOLUTION_GREEN;

                }
                #endregion
                break;

            // Level-up alarm: unlocked, below max level, and at least one matching material in
            // stock.
            case AlarmType.LEVEL_UP:
                if (IsLock("UnitTraining"))
                    return AlarmType.NONE;

                // A character already at or above max_level never gets a level-up alarm.
                if (character.level >= character.characterInfo.max_level)
                    return AlarmType.NONE;

                // A null dictionary is treated as no material.
                Dictionary<int, int> dicCount = UserDB.instance.GetMaterialCountDictionary();

                if (dicCount == null)
                    return AlarmType.NONE;

                // Integer division by 10 matches a block of ten consecutive keys that share the
                // same leading digits; one such key with a positive count is enough.
                foreach (KeyValuePair<int, int> c in dicCount)
                {
                    if (c.Key / 10 == 1572 && c.Value > 0)
                    {
                        return AlarmType.LEVEL_UP;
                    }
                }
                break;
        }

        return AlarmType.NONE;
    }

    /// <summary>
    /// Judges a group: every slotted character (ALL_*) or one unit's characters (UNIT_*). It always
    /// rebuilds the caches, then either checks weapons per character or runs evolution, strength
    /// and skill checks per character, returning on the first hit.
    /// </summary>
    public AlarmType AlarmSlotCharacter(AlarmType type, int unitIndex)
    {
        // Every cache is cleared, so nothing from a previous single-character call leaks into the
        // group result.
        if (slotCharacters != null)
        {
            slotCharacters.Clear();
        }

        if (slotCharactersMaterialInfo != null)
        {
            slotCharactersMaterialInfo.Clear();
        }

        if (materialCharacterList != null)
        {
            materialCharacterList.Clear();
        }

        if (materialCharacterCount != null)
        {
            materialCharacterCount.Clear();
        }

        if (slotCharactersList != null)
        {
            slotCharactersList.Clear();
        }

        // Replaces the cleared list with the slot table; the UNIT_CHARACTER_ALL_TYPE pool filter
        // below reads it.
        slotCharactersList = UserDB.instance.GetAllCharacterSlotInfo();

        // For the ALL_* types every serial in the slot table is loaded and given its table rows.
        if (type == AlarmType.ALL_CHARACTER_ALL_TYPE || type == AlarmType.ALL_WEAPON)
        {
            foreach (int serialNumber in slotCharactersList)
            {
                // Entries of zero or less are skipped and get no cache entry.
                if (serialNumber > 0)
                {
                    UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(serialNumber);
                    slotCharacters.Add(userOwnedCharacter);

                    GameDB.CharacterEvolutionInfo evolutionInfo = GameDB.instance.GetCharacterEvolutionInfo(userOwnedCharacter.characterID);
                    GameDB.CharacterStrengthInfo strengthInfo = GameDB.instance.GetCharacterStrengthInfo(userOwnedCharacter.strengthGrade);

                    AlarmMaterialInfo info = new AlarmMaterialInfo();
                    info.evolutionInfo = evolutionInfo;
                    info.strengthInfo = strengthInfo;

                    if (!slotCharactersMaterialInfo.ContainsKey(serialNumber))
                    {
                        slotCharactersMaterialInfo.Add(serialNumber, info);
                    }
                }
            }
        }
        else if (type == AlarmType.UNIT_CHARACTER_ALL_TYPE || type == AlarmType.UNIT_WEAPON)
        {
            // slotCharacters is replaced by the unit's own list; a null list gives NONE before any
            // material is counted.
            slotCharacters = UserDB.instance.GetSlotCharacters(unitIndex);
            if (slotCharacters == null)
                return AlarmType.NONE;

            foreach (UserDB.UserOwnedCharacter userOwnedCharacter in slotCharacters)
            {
                // Only characters with a positive characterID get table rows; others stay in
                // slotCharacters with no entry, so the later checks find null info for them and
                // skip the evolution and strength tests.
                if (userOwnedCharacter.characterID > 0)
                {
                    GameDB.CharacterEvolutionInfo evolutionInfo = GameDB.instance.GetCharacterEvolutionInfo(userOwnedCharacter.characterID);
                    GameDB.CharacterStrengthInfo strengthInfo = GameDB.instance.GetCharacterStrengthInfo(userOwnedCharacter.strengthGrade);

                    AlarmMaterialInfo info = new AlarmMaterialInfo();
                    info.evolutionInfo = evolutionInfo;
                    info.strengthInfo = strengthInfo;

                    if (!slotCharactersMaterialInfo.ContainsKey(userOwnedCharacter.characterSerial))
                    {
                        slotCharactersMaterialInfo.Add(userOwnedCharacter.characterSerial, info);
                    }
                }
            }
        }

        // Same pool rebuild as the single-character overload. For UNIT_CHARACTER_ALL_TYPE,
        // characters slotted in any unit (slotCharactersList) are also excluded, not only this
        // unit's.
        materialCharacterList = UserDB.instance.GetAllUserOwnedCharacters();
        List<UserDB.UserOwnedCharacter> deleteCharacer = new List<UserDB.UserOwnedCharacter>();

        foreach (UserDB.UserOwnedCharacter owendCharacter in materialCharacterList)
        {
            if (owendCharacter.characterInfo.race == CharacterRace.ExpMaterial || slotCharactersMaterialInfo.ContainsKey(owendCharacter.characterSerial))
            {
                deleteCharacer.Add(owendCharacter);
            }
            else if (type == AlarmType.UNIT_CHARACTER_ALL_TYPE && slotCharactersList.Contains(owendCharacter.characterSerial))
            {
                deleteCharacer.Add(owendCharacter);
            }
            else
            {
                int cnt = 0;
                if (materialCharacterCount.ContainsKey(owendCharacter.characterID))
                {
                    materialCharacterCount.TryGetValue(owendCharacter.characterID, out cnt);
                    materialCharacterCount.Remove(owendCharacter.characterID);
                    materialCharacterCount.Add(owendCharacter.characterID, ++cnt);
                }
                else
                    materialCharacterCount.Add(owendCharacter.characterID, 1);

            }
        }

        foreach (UserDB.UserOwnedCharacter character in deleteCharacer)
        {
            if (materialCharacterList.Contains(character))
            {
                materialCharacterList.Remove(character);
            }
        }

        // Weapon types return on the first character with any weapon alarm; selectAlarm is
        // UNIT_WEAPON or ALL_WEAPON here, so all three strength slots are tried.
        if (type == AlarmType.UNIT_WEAPON)
        {
            foreach (UserDB.UserOwnedCharacter character in slotCharacters)
            {
                if (checkWeaponEquipStrength(character) != AlarmType.NONE)
                    return AlarmType.UNIT_WEAPON;
            }
            return AlarmType.NONE;
        }

        if (type == AlarmType.ALL_WEAPON)
        {
            foreach (UserDB.UserOwnedCharacter character in slotCharacters)
            {
                if (checkWeaponEquipStrength(character) != AlarmType.NONE)
                    return AlarmType.ALL_WEAPON;
            }
            return AlarmType.NONE;
        }

        // Each character is tested in the order evolution, strength, skill; the first success ends
        // the scan with ALL_CHARACTER_ALL_TYPE. Unlike the single-character path, evolution
        // without materials gives no green result here.
        foreach (UserDB.UserOwnedCharacter character in slotCharacters)
        {
            AlarmMaterialInfo info = null;
            slotCharactersMaterialInfo.TryGetValue(character.characterSerial, out info);

            // evolution
            if (info != null && info.evolutionInfo != null && character.level >= character.characterInfo.max_level && !IsLock("UnitComposition"))
            {
                if (checkEvolutionMaterial(info))
                {
                    return AlarmType.ALL_CHARACTER_ALL_TYPE;
                }
            }

            // strength
            if (info != null && info.strengthInfo != null && info.strengthInfo.strength_grade < UserDB.instance.MaxStrength(character.grade) &&
                !IsLock("UnitStrength"))
            {
                if (checkStrengthMaterial(info, (int)character.characterInfo.classType))
                {
                    return AlarmType.ALL_CHARACTER_ALL_TYPE;
                }
            }

            // openSkill
            for (int i = 0; i < character.added_skill_id.Length; ++i)
            {
                if (checkOpenSkill(character, i))
                {
                    return AlarmType.ALL_CHARACTER_ALL_TYPE;
                }
            }
        }

        return AlarmType.NONE;
    }

    /// <summary>
    /// Uses only the first evolution path (A, then B, then C) whose result_id is not -1; if that
    /// path lacks materials the result is false, and later paths are not tried.
    /// </summary>
    private bool checkEvolutionMaterial(AlarmMaterialInfo checkEvolutionInfo)
    {
        bool isAlarm = false;
        int mad1 = -1;
        int mad2 = -1;
        int mad3 = -1;
        int mdc1 = -1;
        int mdc2 = -1;
        int mdc3 = -1;

        // A missing evolution row means no alarm.
        if (checkEvolutionInfo.evolutionInfo != null)
        {
            // Every material slot with an ID above zero must be covered by materialCharacterCount;
            // the first shortfall returns false. For example, IDs {101, 0, 0} with counts {2, 0,
            // 0} pass with three spare copies of 101 and fail with one.
            if (checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].result_id != -1)
            {
                mad1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_id[0];
                mad2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_id[1];
                mad3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_id[2];
                mdc1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_count[0];
                mdc2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_count[1];
                mdc3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.A].material_count[2];
                int count = 0;
                
                // Slots with ID zero or less are ignored, so a path with no positive ID leaves
                // isAlarm false and returns false.
                if(mad1 > 0) {
                    if (materialCharacterCount.ContainsKey(mad1) &&  materialCharacterCount.TryGetValue(mad1, out count) && count >= mdc1)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }

                if(mad2 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad2) &&  materialCharacterCount.TryGetValue(mad2, out count) && count >= mdc2)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }

                if(mad3 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad3) &&  materialCharacterCount.TryGetValue(mad3, out count) && count >= mdc3)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
                return isAlarm;
            }
            else if (checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].result_id != -1)
            {
                mad1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_id[0];
                mad2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_id[1];
                mad3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_id[2];
                mdc1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_count[0];
                mdc2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_count[1];
                mdc3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.B].material_count[2];
                int count = 0;
                
                if(mad1 > 0) {
                    if (materialCharacterCount.ContainsKey(mad1) &&  materialCharacterCount.TryGetValue(mad1, out count) && count >= mdc1)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }

                if(mad2 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad2) &&  materialCharacterCount.TryGetValue(mad2, out count) && count >= mdc2)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
                
                if(mad3 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad3) &&  materialCharacterCount.TryGetValue(mad3, out count) && count >= mdc3)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
                return isAlarm;
            }
            else if (checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].result_id != -1)
            {
                mad1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_id[0];
                mad2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_id[1];
                mad3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_id[2];
                mdc1 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_count[0];
                mdc2 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_count[1];
                mdc3 = checkEvolutionInfo.evolutionInfo.material[EvolutionType.C].material_count[2];
                int count = 0;

                if (mad1 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad1) && materialCharacterCount.TryGetValue(mad1, out count) && count >= mdc1)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }

                if (mad2 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad2) && materialCharacterCount.TryGetValue(mad2, out count) && count >= mdc2)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }

                if (mad3 > 0)
                {
                    if (materialCharacterCount.ContainsKey(mad3) && materialCharacterCount.TryGetValue(mad3, out count) && count >= mdc3)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
                return isAlarm;
            }
            // No path has a result, so evolution is impossible and there is no alarm.
            return false;
        }
        else
            return false;

    }

    /// <summary>
    /// Checks whether the pool covers all three strength materials for the given class. Each
    /// material code is zero (unused), a small absolute value meaning "any characters of a grade",
    /// or an ID counted in materialCharacterCount. This method also removes entries from the shared
    /// materialCharacterList.
    /// </summary>
    private bool checkStrengthMaterial(AlarmMaterialInfo checkStrengthInfo, int classType)
    {

        if (checkStrengthInfo.strengthInfo != null)
        {
            int cnt = 0;
            // The pool can only be null if nothing has assigned it; an empty pool is handled after
            // the filtering below.
            if (materialCharacterList == null)
                return false;

            List<UserDB.UserOwnedCharacter> deleteCharacter = new List<UserDB.UserOwnedCharacter>();
            // Evolution-material characters are removed from the shared pool permanently, so later
            // strength checks in the same pass start from the shorter list; materialCharacterCount
            // still counts them.
            foreach(var character in materialCharacterList)
            {
                if(character.characterInfo.race == CharacterRace.EvolutionMaterial)
                {
                    deleteCharacter.Add(character);
                }
            }

            if (deleteCharacter != null)
            {
                foreach (var deleteCharacterData in deleteCharacter)
                {
                    if (materialCharacterList.Contains(deleteCharacterData))
                    {
                        materialCharacterList.Remove(deleteCharacterData);
                    }
                }
            }

            bool isAlarm = false;
            // The material codes are indexed by the class type passed in, while the required
            // counts are shared by all classes.
            int material_1 = checkStrengthInfo.strengthInfo.material_1[classType];
            int material_2 = checkStrengthInfo.strengthInfo.material_2[classType];
            int material_3 = checkStrengthInfo.strengthInfo.material_3[classType];

            int count_1 = checkStrengthInfo.strengthInfo.material_1_count;
            int count_2 = checkStrengthInfo.strengthInfo.material_2_count;
            int count_3 = checkStrengthInfo.strengthInfo.material_3_count;

            // These seven cases are every combination where no code is positive and at least one
            // is negative. In those cases strength-material characters are also removed from the
            // pool.
            if((material_1 < 0 && material_2 <0 && material_3 < 0)||
                (material_1 < 0 && (material_2 == 0 && material_3 == 0))||
                (material_1 < 0 && (material_2 < 0 && material_3 == 0))||
                (material_1 < 0 && (material_2 == 0 && material_3 < 0))||
                (material_1 ==0 && (material_2 < 0 && material_3 == 0))||
                (material_1 == 0 && (material_2 < 0 && material_3 < 0))||
                ((material_1 == 0 && material_2 == 0 && material_3 < 0)))
            {
                // Because the grade loops below already skip StrengthMaterial characters, this
                // removal matters mainly to the empty-pool test that follows and to later calls
                // sharing the list.
                deleteCharacter.Clear();
                foreach (var character in materialCharacterList)
                {
                    if(character.characterInfo.race == CharacterRace.StrengthMaterial)
                    {
                        deleteCharacter.Add(character);
                    }
                }

                if (deleteCharacter != null)
                {
                    foreach (var deleteCharacterData in deleteCharacter)
                    {
                        if (materialCharacterList.Contains(deleteCharacterData))
                        {
                            materialCharacterList.Remove(deleteCharacterData);
                        }
                    }
                }
            }

            // With nothing left in the pool no requirement can be met, including the ID-based
            // ones.
            if(materialCharacterList.Count <=0)
            {
                return false;
            }

            // A zero code is unused. Any other code with an absolute value of 6 or less is a grade
            // rule: -3 and 3 both require characters of grade 2 (3 - 1). Larger codes, such as
            // 12005, are looked up as IDs in materialCharacterCount.
            if (material_1 != 0)
            {
                cnt = 0;
                if (Mathf.Abs(material_1) - 1 <= 5)
                {
                    foreach (var character in materialCharacterList)
                    {
                        // Strength-material characters never count toward a grade requirement,
                        // whatever their grade.
                        if (character.grade == Mathf.Abs(material_1) - 1 && character.characterInfo.race != CharacterRace.StrengthMaterial)
                        {
                            cnt++;
                        }
                        // Tested after each element, so the loop stops once enough are found; a
                        // required count of zero or less passes on the first element.
                        if (cnt >= count_1)
                        {
                            isAlarm = true;
                            break;
                        }
                    }

                    // Running out of characters before reaching count_1 fails the whole check.
                    if (cnt < count_1)
                        return false;
                }
                else
                {
                    // ID-based codes use the per-ID counts built in AlarmSlotCharacter, which
                    // ignore the removals made above.
                    if (materialCharacterCount.ContainsKey(material_1) && materialCharacterCount.TryGetValue(material_1, out cnt) && cnt >= count_1)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
            }

            // Same grade-or-ID rule as material_1, with count_2.
            if (material_2 != 0)
            {
                cnt = 0;
                if (Mathf.Abs(material_2) - 1 <= 5)
                {
                    foreach (var character in materialCharacterList)
                    {
                        if (character.grade == Mathf.Abs(material_2) - 1 && character.characterInfo.race != CharacterRace.StrengthMaterial)
                        {
                            cnt++;
                        }
                        if (cnt >= count_2)
                        {
                            isAlarm = true;
                            break;
                        }
                    }

                    if (cnt < count_2)
                        return false;
                }
                else
                {
                    if (materialCharacterCount.ContainsKey(material_2) && materialCharacterCount.TryGetValue(material_2, out cnt) && cnt >= count_2)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
            }

            // Same grade-or-ID rule as material_1, with count_3.
            if (material_3 != 0)
            {
                cnt = 0;
                if (Mathf.Abs(material_3) - 1 <= 5)
                {
                    foreach (var character in materialCharacterList)
                    {
                        if (character.grade == Mathf.Abs(material_3) - 1 && character.characterInfo.race != CharacterRace.StrengthMaterial)
                        {
                            cnt++;
                        }
                        if (cnt >= count_3)
                        {
                            isAlarm = true;
                            break;
                        }
                    }

                    if (cnt < count_3)
                        return false;
                }
                else
                {
                    if (materialCharacterCount.ContainsKey(material_3) && materialCharacterCount.TryGetValue(material_3, out cnt) && cnt >= count_3)
                    {
                        isAlarm = true;
                    }
                    else
                        return false;
                }
            }
            // Stays false when all three codes are zero, so a strength row with no materials never
            // raises an alarm.
            return isAlarm;
        }
        else
            return false;
    }

    /// <summary>
    /// True only when added skill slot num holds a skill (ID above zero), that skill is still at
    /// level zero or below, and the character's strengthGrade meets the unlock condition stored for
    /// that slot index.
    /// </summary>
    private bool checkOpenSkill(UserDB.UserOwnedCharacter character, int num)
    {
        if (character.added_skill_id[num] > 0)
        {
            // Looks up the row for the next skill level; for an unopened skill at level 0 that is
            // level 1, and its add_skill_strength_condition[num] holds the required strength
            // grade.
            GameDB.SkillStrengthInfo skillInfo = GameDB.instance.GetSkillStrengthInfo(character.added_skill_lv[num] + 1);
            if (character.strengthGrade >= skillInfo.add_skill_strength_condition[num])
            {
                // A skill already raised above level zero counts as open, so no alarm.
                if (character.added_skill_lv[num] <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True when the weapon is below strength grade 10 and every nonzero material in its current
    /// strength row is held in at least the required amount.
    /// </summary>
    private bool CanEquipStrength(UserDB.WeaponSlotData weaponSlot)
    {
        // Grade 10 and above get no strength alarm; an empty slot gets none either.
        if (weaponSlot == null || weaponSlot.strengthGrade >= 10)
        {
            return false;
        }

        GameDB.WeaponStrengthInfo info = GameDB.instance.GetWeaponStrengthInfo(weaponSlot.id, weaponSlot.strengthGrade);
        if (info == null)
        {
            return false;
        }

        // Counts the nonzero material IDs, and the loop below decrements once for each one found
        // in stock; for example, IDs {501, 0, 0} need count 1, and holding 3 of 501 against a need
        // of 2 brings it to 0.
        int count = (info.material_id[0] == 0 ? 0 : 1) + (info.material_id[1] == 0 ? 0 : 1) + (info.material_id[2] == 0 ? 0 : 1);

        // A row with no materials gives no alarm rather than an automatic true.
        if (count == 0)
        {
            return false;
        }

        Dictionary<int, int> inventory = UserDB.instance.GetWeaponInventory();

        // The inner loop breaks on the matching key, so each required material decrements at most
        // once.
        for (int i = 0; i < 3; i++)
        {
            if (info.material_id[i] != 0)
            {
                foreach (var inventoryData in inventory)
                {
                    if (info.material_id[i] == inventoryData.Key && inventoryData.Value >= info.material_count[i])
                    {
                        count--;
                        break;
                    }
                }
            }
        }

        // Zero means every required material was found in sufficient quantity.
        return count == 0;
    }

    /// <summary>
    /// Decides whether a character's equipment can be improved: first by strengthening an equipped
    /// attack, defense or accessory item, then by equipping a better usable item from the
    /// inventory. selectAlarm limits the slots tested and turns a hit into the slot-specific type
    /// or the generic WEAPON.
    /// </summary>
    private AlarmType checkWeaponEquipStrength(UserDB.UserOwnedCharacter character)
    {
        if (selectAlarm != AlarmType.UNIT_WEAPON && character == null)
        {
            return AlarmType.NONE;
        }
		
        // Slot 3 (rune stone) is only used in the swap scan below; it has no strength check.
        UserDB.WeaponSlotData equipWeapon_0 = character.weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack);
        UserDB.WeaponSlotData equipWeapon_1 = character.weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense);
        UserDB.WeaponSlotData equipWeapon_2 = character.weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory);
		UserDB.WeaponSlotData equipWeapon_3 = character.weaponSlot.GetEquipWeaponData(WeaponSlotType.RuneStone);
        // The rows start as new empty objects, so they stay non-null when a slot is empty or at
        // grade 10; a null row comes only from GetWeaponStrengthInfo.
        GameDB.WeaponStrengthInfo enforceInfo_0 = new GameDB.WeaponStrengthInfo();
        GameDB.WeaponStrengthInfo enforceInfo_1 = new GameDB.WeaponStrengthInfo();
        GameDB.WeaponStrengthInfo enforceInfo_2 = new GameDB.WeaponStrengthInfo();

        // Rows are fetched only for equipped items below strength grade 10, matching the cap in
        // CanEquipStrength.
        if (equipWeapon_0 != null && equipWeapon_0.strengthGrade < 10)
        {
            enforceInfo_0 = GameDB.instance.GetWeaponStrengthInfo(equipWeapon_0.id, equipWeapon_0.strengthGrade);
        }

        if (equipWeapon_1 != null && equipWeapon_1.strengthGrade < 10)
        {
            enforceInfo_1 = GameDB.instance.GetWeaponStrengthInfo(equipWeapon_1.id, equipWeapon_1.strengthGrade);
        }

        if (equipWeapon_2 != null && equipWeapon_2.strengthGrade < 10)
        {
            enforceInfo_2 = GameDB.instance.GetWeaponStrengthInfo(equipWeapon_2.id, equipWeapon_2.strengthGrade);
        }
        // Builds the list of inventory items this character could use; the scan below compares
        // them with the equipped items.
        Dictionary<int, int> weaponInventory = UserDB.instance.GetWeaponInventory();
        List<GameDB.WeaponInfo> weaponItemInfo = new List<GameDB.WeaponInfo>();
        weaponItemInfo.Clear();

        // Entries with a quantity of zero or less are skipped.
        foreach (KeyValuePair<int, int> inventoryData in weaponInventory)
        {
            if (inventoryData.Value <=0)
                continue;

            GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(inventoryData.Key);

            if (info == null)
            {
                continue;
            }

            // class_type -1 means any class may use the item; any other value must equal the
            // character's class.
            if ((int)character.characterInfo.classType != info.class_type && info.class_type != -1)
            {
                continue;
            }

            // Items that need a higher character strength grade than the character has are
            // skipped.
            if (character.strengthGrade < info.character_strength_grade)
            {
                continue;
            }

            weaponItemInfo.Add(info);
        }

        // With no usable item, the result is NONE before the strength checks run, so a strength
        // alarm also needs at least one usable item in the inventory.
        if (weaponItemInfo == null || weaponItemInfo.Count < 1)
        {
            return AlarmType.NONE;
        }

        // Index 0 attack, 1 defense, 2 accessory. Each is tested only when selectAlarm does not
        // target another slot, and RUNESTONE skips all three.
        bool[] checkEnforce = new bool[3];
        if (enforceInfo_0 != null && selectAlarm != AlarmType.ACCESSORY_STRENGTH && selectAlarm != AlarmType.DEFENSE_STRENGTH &&
           selectAlarm != AlarmType.RUNESTONE)
        {
            checkEnforce[0] = CanEquipStrength(equipWeapon_0);
        }

        if (enforceInfo_1 != null && selectAlarm != AlarmType.ATTACK_STRENGTH && selectAlarm != AlarmType.ACCESSORY_STRENGTH &&
            selectAlarm != AlarmType.RUNESTONE)
        {
            checkEnforce[1] = CanEquipStrength(equipWeapon_1);
        }

        if (enforceInfo_2 != null && selectAlarm != AlarmType.ATTACK_STRENGTH && selectAlarm != AlarmType.DEFENSE_STRENGTH &&
            selectAlarm != AlarmType.RUNESTONE)
        {
            checkEnforce[2] = CanEquipStrength(equipWeapon_2);
        }

        // When a specific slot is selected and can be strengthened, its own type is returned so
        // UpdateAlarm's matching test succeeds.
        if (checkEnforce[0] && selectAlarm == AlarmType.ATTACK_STRENGTH)
        {
            //강화가능
            return AlarmType.ATTACK_STRENGTH;
        }
        if (checkEnforce[1] && selectAlarm == AlarmType.DEFENSE_STRENGTH)
        {
            //강화가능
            return AlarmType.DEFENSE_STRENGTH;
        }
        if (checkEnforce[2] && selectAlarm == AlarmType.ACCESSORY_STRENGTH)
        {
            //강화가능
            return AlarmType.ACCESSORY_STRENGTH;
        }


        // Any other strengthening chance reports the generic WEAPON.
        if (checkEnforce[0] || checkEnforce[1] || checkEnforce[2])
        {
            return AlarmType.WEAPON;
        }

        if (weaponItemInfo != null)
        {
            foreach (var info in weaponItemInfo)
            {
                // Enchanting stones are materials, not equipment, and are never compared as swap
                // candidates.
                if (CommonTools.isEnchantingStone(info.weapon_id))
                {
                    continue;
                }

                // Attack slot (slot_type 0) with an item equipped: the candidate is better when
                // the equipped item meets its grade and strength conditions and has a lower grade.
                // For example, equipped grade 2 at strength 3 versus a grade 3 item with
                // conditions 2 and 3 passes.
                if (equipWeapon_0 != null && info.slot_type == 0 && selectAlarm != AlarmType.DEFENSE_STRENGTH &&
                    selectAlarm != AlarmType.ACCESSORY_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    if (equipWeapon_0.weaponInfo.grade >= info.slot_weapon_grade_condition && equipWeapon_0.weaponInfo.grade  < info.grade
                        && equipWeapon_0.strengthGrade >= info.slot_weapon_strength_condition)
                    {
                        if (selectAlarm == AlarmType.ATTACK_STRENGTH)
                            return AlarmType.ATTACK_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                    
                }
                else if (equipWeapon_0 == null && info.slot_type == 0 && selectAlarm != AlarmType.DEFENSE_STRENGTH &&
                    selectAlarm != AlarmType.ACCESSORY_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    // For an empty slot only items with no grade or strength condition (both zero
                    // or below) count.
                    if (info.slot_weapon_grade_condition <= 0 && info.slot_weapon_strength_condition <= 0)
                    {
                        if (selectAlarm == AlarmType.ATTACK_STRENGTH)
                            return AlarmType.ATTACK_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                }
                else if (equipWeapon_1 != null && info.slot_type == 1 && selectAlarm != AlarmType.ATTACK_STRENGTH &&
                    selectAlarm != AlarmType.ACCESSORY_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    if (equipWeapon_1.weaponInfo.grade >= info.slot_weapon_grade_condition &&  equipWeapon_1.weaponInfo.grade < info.grade
                        && equipWeapon_1.strengthGrade >= info.slot_weapon_strength_condition)
                    {
                        if (selectAlarm == AlarmType.DEFENSE_STRENGTH)
                            return AlarmType.DEFENSE_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                }
                else if (equipWeapon_1 == null && info.slot_type == 1 && selectAlarm != AlarmType.ATTACK_STRENGTH &&
                    selectAlarm != AlarmType.ACCESSORY_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    if (info.slot_weapon_grade_condition <= 0 && info.slot_weapon_strength_condition <= 0)
                    {
                        if (selectAlarm == AlarmType.DEFENSE_STRENGTH)
                            return AlarmType.DEFENSE_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                }
                else if (equipWeapon_2 != null && info.slot_type == 2 && selectAlarm != AlarmType.ATTACK_STRENGTH &&
                    selectAlarm != AlarmType.DEFENSE_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    if (equipWeapon_2.weaponInfo.grade >= info.slot_weapon_grade_condition && equipWeapon_2.weaponInfo.grade < info.grade
                        && equipWeapon_2.strengthGrade >= info.slot_weapon_strength_condition)
                    {
                        if (selectAlarm == AlarmType.ACCESSORY_STRENGTH)
                            return AlarmType.ACCESSORY_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                }
                else if (equipWeapon_2 == null && info.slot_type == 2 && selectAlarm != AlarmType.ATTACK_STRENGTH &&
                    selectAlarm != AlarmType.DEFENSE_STRENGTH && selectAlarm != AlarmType.RUNESTONE)
                {
                    if (info.slot_weapon_grade_condition <= 0 && info.slot_weapon_strength_condition <= 0)
                    {
                        if (selectAlarm == AlarmType.ACCESSORY_STRENGTH)
                            return AlarmType.ACCESSORY_STRENGTH;
                        else
                            return AlarmType.WEAPON;
                    }
                }
                else if(equipWeapon_3 == null && info.slot_type == 3 && selectAlarm == AlarmType.RUNESTONE)
                {
                    // Rune stones are compared only when selectAlarm is RUNESTONE; an empty rune
                    // slot only needs an item with no grade condition.
                    if(info.slot_weapon_grade_condition <= 0)
                    {
                        return AlarmType.RUNESTONE;
                    }
                }
                else if(equipWeapon_3 != null && info.slot_type == 3 && selectAlarm == AlarmType.RUNESTONE)
                {
                    // An equipped rune stone is replaced only by a strictly higher grade; no
                    // strength condition applies here.
                    if(info.grade > equipWeapon_3.weaponInfo.grade)
                    {
                        return AlarmType.RUNESTONE;
                    }
                }
            }
        }

        return AlarmType.NONE;
    }

    /// <summary>
    /// A feature with no unlock entry is open. Otherwise it stays locked until its PvE stage (when
    /// it has one) is completed and the tutorial has reached tutorial_id; for example, tutorial_id
    /// 5 with current_tutorial 3 is locked, and with 5 it is open.
    /// </summary>
    private bool IsLock(string contents_code)
    {
        GameDB.UnlockMenuInfo unlockInfo = GameDB.instance.GetUnlockInfoByContentsCode(contents_code);
        if (unlockInfo == null)
        {
            return false;
        }

        // A pve_base_id of zero or less means no stage requirement.
        if (unlockInfo.pve_base_id > 0)
        {
            if (UserDB.instance.GetPvECompletionInfo(unlockInfo.pve_base_id) == null)
            {
                return true;
            }
        }

        // This test also applies after the stage is completed, so both conditions must hold to
        // unlock.
        return unlockInfo.tutorial_id > UserDB.instance.current_tutorial;
    }
}
