/*
 * Computes the weapon-derived parts of an owned character's stats and skills, and holds the
 * records the user database keeps per character. WeaponSlot reads the id and strength grade of its
 * Attack, Defense and Accessory slots, joins the three ids with underscores into a key for
 * GameDB's weapon set table, and scales set bonuses by the lowest of the three grades.
 * UserOwnedCharacter is filled from a server dictionary, from constructor arguments or by copy,
 * and caches its GameDB.CharacterInfo. Its stat getters add CharacterHelper's base stat to the
 * weapon and set bonuses they ask their own WeaponSlot for. The smaller classes and structs hold
 * PvE completion records, the earliest free-character time, and raid and event data.
 */
#define DEBUG_LOG

using System;
using System.Security.Cryptography;

using System.Collections.Generic;
using UnityEngine;

public partial class UserDB : MonoBehaviour
{
    public partial class WeaponSlot
    {
        /// <summary>
        /// Returns null when GameDB has no character for the id; otherwise returns a list that may
        /// be empty. The list holds one skill per equipped weapon made for this character's
        /// original id, plus one set skill when the equipped Attack/Defense/Accessory ids form a
        /// set belonging to that character.
        /// </summary>
        public List<SkillData> GetWeaponSkillList(int character_id)
        {
            List<SkillData> result = new List<SkillData>();
            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character_id);
            if (characterInfo == null)
            {
                return null;
            }

            //일반 단품 무기 검사
            List<WeaponSlotData> weaponSlotList = new List<WeaponSlotData>(weaponSlot.Values);
            foreach (WeaponSlotData data in weaponSlotList)
            {
                if (data.weaponInfo != null && data.weaponInfo.character_original_id == characterInfo.character_original_id)
                {
                    //1-12 강화 단계까지는 (슬롯 수 x 강화단계)정도로 효과를 줌. (케릭터 무기 슬롯 강화 단계 * 3) (강화 진화포함)
                    int lv = Mathf.Clamp(data.strengthGrade * 3, 1, 30);
                    // Grade 0 gives 0 * 3 = 0, which the clamp raises to level 1; grade 4 gives
                    // level 12; grade 10 or higher is capped at 30.
                    SkillData sk = new SkillData(data.weaponInfo.character_skill_id, lv);
                    result.Add(sk);
                }
            }

            //세트 무기 검사
            string setid = weaponSlot[WeaponSlotType.Attack].id + "_" + weaponSlot[WeaponSlotType.Defense].id + "_" + weaponSlot[WeaponSlotType.Accessory].id;
            // The key has the form "attackId_defenseId_accessoryId", so the same three ids in
            // another slot order look up a different row.
            GameDB.WeaponSetInfo setInfo = GameDB.instance.GetWeaponSetInfo(setid);
            // An exact match on set_character_original_id is required here, whereas
            // IsExclusiveWeaponSet also accepts 0 as matching any character.
            if (setInfo != null && characterInfo.character_original_id == setInfo.set_character_original_id)
            {
                //1-12 강화 단계까지는 (슬롯 수 x 강화단계)정도로 효과를 줌. (케릭터 무기 슬롯 강화 단계 * 3) (강화 진화포함)
                //세트웨펀은 세트 웨펀중 강화에 달성한 단계중 제일 낮은 수치로 보여 줌.
                int MinStrengthGrad=int.MaxValue;
                // The minimum of the three set-slot grades decides the set skill level, so one
                // weak piece holds the whole set back.
                List<int> grade = new List<int>();
                grade.Add(weaponSlot[WeaponSlotType.Attack].strengthGrade);
                grade.Add(weaponSlot[WeaponSlotType.Defense].strengthGrade);
                grade.Add(weaponSlot[WeaponSlotType.Accessory].strengthGrade);
                
                foreach(int n in grade)
                {
                    if(MinStrengthGrad>n)
                        MinStrengthGrad = n;
                }
                
                // With grades 5, 2 and 7 the minimum is 2, giving 2 * 3 = 6 as the set skill
                // level.
                int lv = Mathf.Clamp(MinStrengthGrad * 3, 1, 30);
                SkillData sk = new SkillData(setInfo.set_character_skill_id, lv);
                result.Add(sk);               
            }

            return result;
        }

        /// <summary>
        /// Returns 0 unless the slot ids, after the optional newWeapon substitution, form a set
        /// usable by this character; otherwise returns the set's base value for the stat plus its
        /// per-grade increment times the lowest slot grade. Stat types outside the five handled
        /// cases also return 0.
        /// </summary>
        public int GetWeaponSetStat(eStatType type, int character_id, GameDB.WeaponInfo newWeapon = null)
        {
            int result = 0;
            int attack_id = weaponSlot[WeaponSlotType.Attack].id;
            int defence_id = weaponSlot[WeaponSlotType.Defense].id;
            int accessary_id = weaponSlot[WeaponSlotType.Accessory].id;

            int attack_grade = weaponSlot[WeaponSlotType.Attack].strengthGrade;
            int defence_grade = weaponSlot[WeaponSlotType.Defense].strengthGrade;
            int accessary_grade = weaponSlot[WeaponSlotType.Accessory].strengthGrade;

            //총 합의 수치를 낮은것을 기준으로 한다. 
            int totalGrade =0;

            // The grade is the minimum of the three equipped slot grades and is taken before
            // newWeapon is applied, so a previewed weapon changes which set is found but not the
            // grade used.
            if (attack_grade < defence_grade)
                totalGrade = attack_grade;
            else
                totalGrade = defence_grade;

            if (totalGrade > accessary_grade)
                totalGrade = accessary_grade;

            

            // Previews a weapon by putting its id into the slot its slot_type names; a slot_type
            // matching none of the three slots leaves the ids unchanged.
            if (newWeapon != null)
            {
                if (newWeapon.slot_type == (int)WeaponSlotType.Attack)
                    attack_id = newWeapon.weapon_id;
                else if (newWeapon.slot_type == (int)WeaponSlotType.Defense)
                    defence_id = newWeapon.weapon_id;
                else if (newWeapon.slot_type == (int)WeaponSlotType.Accessory)
                    accessary_id = newWeapon.weapon_id;
            }

            // The set key joins the three ids with underscores, e.g. ids 101, 202 and 303 give
            // "101_202_303".
            string setid = attack_id + "_" + defence_id + "_" + accessary_id;
            GameDB.WeaponSetInfo weaponSetInfo = GameDB.instance.GetWeaponSetInfo(setid);

            // A set whose set_character_original_id is 0 counts for any character; otherwise it
            // must match the character's original id.
            if (weaponSetInfo != null && IsExclusiveWeaponSet(weaponSetInfo, character_id))
            {
                switch ((eStatType)type)
                {
                    case eStatType.HP:
                        // Example: hp 100, hp_add 10 and grades 4, 2 and 5 give a minimum of 2, so
                        // the result is 100 + 10 * 2 = 120.
                        result = weaponSetInfo.hp + weaponSetInfo.hp_add * totalGrade;
                        break;
                    case eStatType.Power:
                        result = weaponSetInfo.power + weaponSetInfo.power_add * totalGrade;
                        break;
                    case eStatType.Defence:
                        result = weaponSetInfo.defense + weaponSetInfo.defense_add * totalGrade;
                        break;
                    case eStatType.Mass:
                        result = weaponSetInfo.mass + weaponSetInfo.mass_add * totalGrade;
                        break;
                    case eStatType.Speed:
                        result = weaponSetInfo.speed + weaponSetInfo.speed_add * totalGrade;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        //강화 수치가 적용된 세트정보를 구함.
        public string GetWeaponSetStat(GameDB.WeaponSetInfo setInfo)
        {
            // Builds a comma-separated line of localized labels and boosted values, using the same
            // lowest-of-three grade as the int overload. It returns an empty string when setInfo
            // is null or no base stat is above 0.
            string show_text = string.Empty;
            int attack_grade = weaponSlot[WeaponSlotType.Attack].strengthGrade;
            int defence_grade = weaponSlot[WeaponSlotType.Defense].strengthGrade;
            int accessary_grade = weaponSlot[WeaponSlotType.Accessory].strengthGrade;

            int totalGrade = 0;

            if (attack_grade < defence_grade)
                totalGrade = attack_grade;
            else
                totalGrade = defence_grade;

            if (totalGrade > accessary_grade)
                totalGrade = accessary_grade;

            if (setInfo != null)
            {
                if (setInfo.hp > 0)
                {
                    // A stat is listed only when its base value is positive, even if its per-grade
                    // increment is not. Example: hp 100, hp_add 10, power 50, power_add 5 at
                    // minimum grade 2 gives "<health label> +120, <attack label> +60".
                    show_text = show_text+Localization.instance.Get("HELPERCLASS_HEALTH")+string.Format(" +{0}", (setInfo.hp + setInfo.hp_add * totalGrade));
                }
                if (setInfo.power > 0)
                {
                    // The separator is added only once text exists, so the first listed stat
                    // carries no leading comma whichever stat it is.
                    if (show_text.Length > 0)
                        show_text += ", ";
                    show_text = show_text + Localization.instance.Get("HELPERCLASS_ATTACK") + string.Format(" +{0}", (setInfo.power + setInfo.power_add * totalGrade));
                }
                if (setInfo.defense > 0)
                {
                    if (show_text.Length > 0)
                        show_text += ", ";
                    show_text = show_text + Localization.instance.Get("HELPERCLASS_DEFENCE") + string.Format(" +{0}", (setInfo.defense + setInfo.defense_add * totalGrade));
                }
                if (setInfo.mass > 0)
                {
                    if (show_text.Length > 0)
                        show_text += ", ";
                    show_text = show_text + Localization.instance.Get("HELPERCLASS_WEIGHT") + string.Format(" +{0}", (setInfo.mass + setInfo.mass_add * totalGrade));
                }
                if (setInfo.speed > 0)
                {
                    if (show_text.Length > 0)
                        show_text += ", ";
                    show_text = show_text + Localization.instance.Get("HELPERCLASS_SPEED") + string.Format(" +{0}", (setInfo.speed + setInfo.speed_add * totalGrade));
                }
            }

            return show_text;
        }

        /// <summary>
        /// Returns true only when the given slot's grade is strictly below the grades of both other
        /// set slots. Ties and any slot type other than Attack, Defense or Accessory return false.
        /// </summary>
        public bool isMinStrengthGradeInSetWeapon(WeaponSlotType slotType)
        {
            bool isMin=false;

            // The first local holds the queried slot's grade; the next three hold the Attack,
            // Defense and Accessory grades in that order, whatever their names say.
            int attack_grade = weaponSlot[slotType].strengthGrade;
            int defence_grade = weaponSlot[WeaponSlotType.Attack].strengthGrade;
            int accessary_grade = weaponSlot[WeaponSlotType.Defense].strengthGrade;
            int runestone_grade = weaponSlot[WeaponSlotType.Accessory].strengthGrade;

            // Each case compares the queried grade against the two other set slots. For Attack it
            // compares against the Defense and Accessory grades, so grades 1, 3 and 3 make Attack
            // the minimum.
            switch (slotType)
            {
                case WeaponSlotType.Attack:
                     if (attack_grade < accessary_grade && attack_grade < runestone_grade)
                         return true;
                    break;
                case WeaponSlotType.Defense:
                    if (attack_grade < defence_grade && attack_grade < runestone_grade)
                        return true; 
                    break;
                case WeaponSlotType.Accessory:
                    if (attack_grade < defence_grade && attack_grade < accessary_grade)
                        return true;
                    break;
                default:
                    break;
            }
            return isMin;
        }

        /// <summary>
        /// Maps each localized stat label to "current_next": the stat value at the lowest slot
        /// grade and at one grade higher. Dictionary.Add throws on a duplicate key, so the five
        /// localized labels must differ from each other.
        /// </summary>
        public Dictionary<string, string> GetWeaponStrengthSetStatInfo(GameDB.WeaponSetInfo setInfo)
        {
            Dictionary<string, string> result = new Dictionary<string, string> ();

            int attack_grade = weaponSlot[WeaponSlotType.Attack].strengthGrade;
            int defence_grade = weaponSlot[WeaponSlotType.Defense].strengthGrade;
            int accessary_grade = weaponSlot[WeaponSlotType.Accessory].strengthGrade;

            int totalGrade = 0;

            if (attack_grade < defence_grade)
                totalGrade = attack_grade;
            else
                totalGrade = defence_grade;

            if (totalGrade > accessary_grade)
                totalGrade = accessary_grade;

            if (setInfo != null)
            {
                if (setInfo.hp > 0)
                {
                    // Example: hp 100, hp_add 10 at minimum grade 2 produces the value
                    // "+120_+130".
                    result.Add(Localization.instance.Get("HELPERCLASS_HEALTH"), string.Format("+{0}", (setInfo.hp + setInfo.hp_add * totalGrade)) + "_" + string.Format("+{0}", (setInfo.hp + setInfo.hp_add * (totalGrade + 1))));
                }
                if (setInfo.power > 0)
                {
                    result.Add(Localization.instance.Get("HELPERCLASS_ATTACK"), string.Format("+{0}", (setInfo.power + setInfo.power_add * totalGrade)) + "_" + string.Format("+{0}", (setInfo.power + setInfo.power_add * (totalGrade+1))));
                }
                if (setInfo.defense > 0)
                {
                    result.Add(Localization.instance.Get("HELPERCLASS_DEFENCE"), string.Format("+{0}", (setInfo.defense + setInfo.defense_add * totalGrade)) + "_" + string.Format("+{0}", (setInfo.defense + setInfo.defense_add * (totalGrade + 1))));
                }
                if (setInfo.mass > 0)
                {
                    result.Add(Localization.instance.Get("HELPERCLASS_WEIGHT"), string.Format("+{0}", (setInfo.mass + setInfo.mass_add * totalGrade)) + "_" + string.Format("+{0}", (setInfo.mass + setInfo.mass_add * (totalGrade + 1))));
                }
                if (setInfo.speed > 0)                
                {
                    result.Add(Localization.instance.Get("HELPERCLASS_SPEED"), string.Format("+{0}", (setInfo.speed + setInfo.speed_add * totalGrade)) + "_" + string.Format("+{0}", (setInfo.speed + setInfo.speed_add * (totalGrade + 1))));
                }
            }
           
            return result;
        }

        /// <summary>
        /// True when the slot holds weapon info that reports itself as part of a set; an empty slot
        /// gives false.
        /// </summary>
        public bool IsSetWeapon(WeaponSlotType type)
        {
            if (weaponSlot[type].weaponInfo != null && weaponSlot[type].weaponInfo.IsSet())
                return true;
            return false;
        }

        /// <summary>
        /// The character must exist in GameDB, and the slot's weapon must be exclusive and made for
        /// the same character_original_id; any missing piece gives false.
        /// </summary>
        public bool IsExclusiveWeapon(int character_id, WeaponSlotType type)
        {
            GameDB.CharacterInfo serverData = GameDB.instance.GetCharacterInfo(character_id);
            if (serverData == null) return false;
            if (weaponSlot[type].weaponInfo != null && weaponSlot[type].weaponInfo.IsExclusive()
                && weaponSlot[type].weaponInfo.character_original_id == serverData.character_original_id)
                return true;

            return false;
        }

        /// <summary>
        /// True whenever the three equipped ids form any known set, regardless of which character
        /// the set belongs to.
        /// </summary>
        public bool IsWeaponSet()
        {
            string setid = weaponSlot[WeaponSlotType.Attack].id + "_" + weaponSlot[WeaponSlotType.Defense].id + "_" + weaponSlot[WeaponSlotType.Accessory].id;
            GameDB.WeaponSetInfo setInfo = GameDB.instance.GetWeaponSetInfo(setid);
            if (setInfo != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the set key from the equipped ids and then applies the same ownership test as the
        /// overload below: set_character_original_id 0 means any character.
        /// </summary>
        public bool IsExclusiveWeaponSet(int character_id)
        {
            string setid = weaponSlot[WeaponSlotType.Attack].id + "_" + weaponSlot[WeaponSlotType.Defense].id + "_" + weaponSlot[WeaponSlotType.Accessory].id;
            GameDB.WeaponSetInfo setInfo = GameDB.instance.GetWeaponSetInfo(setid);
            if (setInfo != null)
            {
                GameDB.CharacterInfo serverData = GameDB.instance.GetCharacterInfo(character_id);
                if (serverData == null) return false;
                if (setInfo.set_character_original_id == 0 || serverData.character_original_id == setInfo.set_character_original_id)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Same ownership test for a set row supplied by the caller. GetWeaponSetStat uses this
        /// overload so it can pass a set found with a previewed weapon id.
        /// </summary>
        public bool IsExclusiveWeaponSet(GameDB.WeaponSetInfo setInfo, int character_id)
        {
            if (setInfo != null)
            {
                GameDB.CharacterInfo serverData = GameDB.instance.GetCharacterInfo(character_id);
                if (serverData == null) return false;
                if (setInfo.set_character_original_id == 0 || serverData.character_original_id == setInfo.set_character_original_id)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Per-character record of serial, id, strength, experience, added skills and equipped weapons.
    /// Its grade, level and class info are all derived through the cached characterInfo.
    /// </summary>
    public class UserOwnedCharacter
    {
        /// <summary>
        /// Copies the given values and caches characterInfo from GameDB. Leaving added_skill_ids
        /// null gives three empty skill slots instead of the caller's arrays.
        /// </summary>
        public UserOwnedCharacter(long characterSerial, int characterID, int strengthGrade, int exp, int[] added_skill_ids=null, int[] added_skill_lvs=null, bool isUnlocked = false, int strength_point=0, bool consumption_lock=false)
        {
            this.characterSerial = characterSerial;
            this.characterID = characterID;
            this.strengthGrade = strengthGrade;
            this.exp = exp;
            if (added_skill_ids == null)
            {
                // Both arrays get three zero entries, matching the three ADDED_SKILL_* indices
                // that Deserialize and IsAddedSkill use.
                this.added_skill_id = new int[3];
                this.added_skill_lv = new int[3];
            }
            else
            {
                // Cloning keeps later changes to the caller's arrays from reaching this character.
                this.added_skill_id = (int[])added_skill_ids.Clone();
                this.added_skill_lv = (int[])added_skill_lvs.Clone();
            }
            //수치가 음수로 나가는 경우가 있음..
            if(leader_skill_lv < 1)
                leader_skill_lv = 1;

            // Nothing earlier in this constructor assigns either skill level, so both start at 0
            // and this constructor leaves them at 1.
            if (character_skill_lv < 1)
                character_skill_lv = 1;

            this.isUnlocked = isUnlocked;
            this.strength_point = strength_point;
            this.consumption_lock = consumption_lock;

            // Looked up last; grade, level and GetClassInfo all read through this, so an id GameDB
            // does not know leaves it null.
            this.characterInfo = GameDB.instance.GetCharacterInfo(characterID);
        }

        /// <summary>
        /// Every field comes from Deserialize; the added-skill arrays and weaponSlot exist
        /// beforehand through their field initializers.
        /// </summary>
        public UserOwnedCharacter(Dictionary<string, object> data)
        {
            Deserialize(data);
        }

        /// <summary>
        /// Makes an independent copy: the arrays are cloned and weapon slots are copied into this
        /// object's own WeaponSlot rather than sharing the source's.
        /// </summary>
        public UserOwnedCharacter(UserOwnedCharacter userOwnedCharacter)
        {
            this.characterSerial = userOwnedCharacter.characterSerial;
            this.characterID = userOwnedCharacter.characterID;
            this.strengthGrade = userOwnedCharacter.strengthGrade;
            this.exp = userOwnedCharacter.exp;
            this.added_skill_id = (int[])userOwnedCharacter.added_skill_id.Clone();
            this.added_skill_lv = (int[])userOwnedCharacter.added_skill_lv.Clone();
            this.leader_skill_lv = userOwnedCharacter.leader_skill_lv;
            this.character_skill_lv = userOwnedCharacter.character_skill_lv;
            this.isUnlocked = userOwnedCharacter.isUnlocked;
            this.strength_point = userOwnedCharacter.strength_point;
            // SetWeaponSlot fills the WeaponSlot created by the field initializer, so the copy
            // does not hold a reference to the source's slot object.
            this.weaponSlot.SetWeaponSlot(userOwnedCharacter.weaponSlot);
            this.consumption_lock = userOwnedCharacter.consumption_lock;

            this.characterInfo = GameDB.instance.GetCharacterInfo(characterID);
        }

        public long characterSerial { set; get; }
        public int characterID { set; get; }
        
        /// <summary>
        /// Read from the cached characterInfo on each access, so it needs GameDB to have found
        /// characterID.
        /// </summary>
        public int grade 
        {
            get 
            {
                return characterInfo.grade;
            }
        }
        public int strengthGrade { set; get; }
        /// <summary>
        /// Level is not stored: the getter converts exp using the grade and the character's max
        /// level, and the setter rewrites exp to the amount for the requested level at the current
        /// grade.
        /// </summary>
        public int level
        {
            get
            {
                return CharacterHelper.CharacterLevelByExp(grade, exp, characterInfo.max_level);
            }
            set
            {
                exp = CharacterHelper.CharacterExpForLevel(grade, value);
            }
        }
        public int exp { set; get; }
        /// <summary>
        /// Three slots indexed 0 to 2; added_skill_id and added_skill_lv are parallel, so index i
        /// of each describes the same skill.
        /// </summary>
        public int[] added_skill_id = new int[3];
        public int[] added_skill_lv = new int[3];
        public int character_skill_lv;
        public int leader_skill_lv;

        public bool isUnlocked { set; get; }
        public int strength_point { set; get; }  

        public GameDB.CharacterInfo characterInfo { get; private set; }
        /// <summary>
        /// Created with the object so the constructors and Deserialize can equip into it directly.
        /// </summary>
        public WeaponSlot weaponSlot = new WeaponSlot(); 

        /// <summary>
        /// The class row is keyed by the character's class prefix together with its current
        /// strength grade, so strengthening can change the class info returned.
        /// </summary>
        public GameDB.CharacterClassInfo GetClassInfo()
        {
            return GameDB.instance.GetCharacterClassInfo(characterInfo.class_key_prefix, strengthGrade);
        }

        public bool consumption_lock { set; get; }

        /// <summary>
        /// CHARACTER_SRL, CHARACTER_ID and STRENGTH_GRADE are read with the indexer, and
        /// Dictionary's indexer throws when a key is absent. Other absent keys leave their fields
        /// at their previous values, except the weapon slots, which are always written.
        /// </summary>
        public bool Deserialize(Dictionary<string, object> data)
        {
            this.characterSerial = Convert.ToInt64(data["CHARACTER_SRL"]);
            this.characterID = Convert.ToInt32(data["CHARACTER_ID"]);
            this.strengthGrade = Convert.ToInt32(data["STRENGTH_GRADE"]);
            if (data.ContainsKey("EXP"))
            {
                this.exp = Convert.ToInt32(data["EXP"]); //데이터가 예전에 내려온것. 사용하지 않음.
            }
            if (data.ContainsKey("ADDED_SKILL_ID_0"))
            {
                // Writes into the existing three-element arrays, so a partial set of ADDED_SKILL
                // keys keeps the untouched entries as they were.
                this.added_skill_id[0] = Convert.ToInt32(data["ADDED_SKILL_ID_0"]);
            }
            if (data.ContainsKey("ADDED_SKILL_ID_1"))
            {
                this.added_skill_id[1] = Convert.ToInt32(data["ADDED_SKILL_ID_1"]);
            }
            if (data.ContainsKey("ADDED_SKILL_ID_2"))
            {
                this.added_skill_id[2] = Convert.ToInt32(data["ADDED_SKILL_ID_2"]);
            }
            if (data.ContainsKey("ADDED_SKILL_LV_0"))
            {
                this.added_skill_lv[0] = Convert.ToInt32(data["ADDED_SKILL_LV_0"]);
            }
            if (data.ContainsKey("ADDED_SKILL_LV_1"))
            {
                this.added_skill_lv[1] = Convert.ToInt32(data["ADDED_SKILL_LV_1"]);
            }
            if (data.ContainsKey("ADDED_SKILL_LV_2"))
            {
                this.added_skill_lv[2] = Convert.ToInt32(data["ADDED_SKILL_LV_2"]);
            }
			if (data.ContainsKey("LEADER_SKILL_LV"))
			{
				this.leader_skill_lv = Convert.ToInt32(data["LEADER_SKILL_LV"]);
			}
			if (data.ContainsKey("CHARACTER_SKILL_LV"))
			{
				this.character_skill_lv = Convert.ToInt32(data["CHARACTER_SKILL_LV"]);
			}
			 
            if (data.ContainsKey("IS_UNLOCKED"))
            {
                this.isUnlocked = Convert.ToBoolean(data["IS_UNLOCKED"]);
            }
            if (data.ContainsKey("STRENGTH_POINT"))
            {
                this.strength_point = Convert.ToInt32(data["STRENGTH_POINT"]);
            }
            // A weapon is equipped only when both its id and grade keys are present; with either
            // one missing the slot gets the empty placeholder.
            if (data.ContainsKey("ATTACK_WEAPON_ID") && data.ContainsKey("ATTACK_WEAPON_GRADE"))
            {
                int id = Convert.ToInt32(data["ATTACK_WEAPON_ID"]);
                int grade = Convert.ToInt32(data["ATTACK_WEAPON_GRADE"]);
                WeaponSlotData wsData = new WeaponSlotData(id, grade);
                this.weaponSlot.EquipWeapon(WeaponSlotType.Attack, wsData);
            }
            else
            {
                // Per the note, an id of -1 marks an empty slot; the grade is set to 0.
                WeaponSlotData wsData = new WeaponSlotData(-1, 0); //id가 -1면 무기가 없다는것. 
                this.weaponSlot.EquipWeapon(WeaponSlotType.Attack, wsData);

            }
            if (data.ContainsKey("DEFENSE_WEAPON_ID") && data.ContainsKey("DEFENSE_WEAPON_GRADE"))
            {
                int id = Convert.ToInt32(data["DEFENSE_WEAPON_ID"]);
                int grade = Convert.ToInt32(data["DEFENSE_WEAPON_GRADE"]);
                WeaponSlotData wsData = new WeaponSlotData(id, grade);
                this.weaponSlot.EquipWeapon(WeaponSlotType.Defense, wsData);
            }
            else
            {
                WeaponSlotData wsData = new WeaponSlotData(-1, 0); //id가 -1면 무기가 없다는것.
                this.weaponSlot.EquipWeapon(WeaponSlotType.Defense, wsData);

            }
            if (data.ContainsKey("ACCESSORY_WEAPON_ID") && data.ContainsKey("ACCESSORY_WEAPON_GRADE"))
            {
                int id = Convert.ToInt32(data["ACCESSORY_WEAPON_ID"]);
                int grade = Convert.ToInt32(data["ACCESSORY_WEAPON_GRADE"]);
                WeaponSlotData wsData = new WeaponSlotData(id, grade);
                this.weaponSlot.EquipWeapon(WeaponSlotType.Accessory, wsData);
            }
            else
            {
                WeaponSlotData wsData = new WeaponSlotData(-1, 0); //id가 -1면 무기가 없다는것.
                this.weaponSlot.EquipWeapon(WeaponSlotType.Accessory, wsData);

            }
            // The rune stone has no grade key, so it is always equipped at grade 0.
            if (data.ContainsKey("RUNESTONE_WEAPON_ID"))
            {
                int id = Convert.ToInt32(data["RUNESTONE_WEAPON_ID"]);
                WeaponSlotData wsData = new WeaponSlotData(id, 0);
                this.weaponSlot.EquipWeapon(WeaponSlotType.RuneStone, wsData);
            }
            else
            {
                WeaponSlotData wsData = new WeaponSlotData(-1, 0); //id가 -1면 무기가 없다는것.
                this.weaponSlot.EquipWeapon(WeaponSlotType.RuneStone, wsData);

            }
            if (data.ContainsKey("CONSUMPTION_LOCK"))
            {
                this.consumption_lock = Convert.ToBoolean(data["CONSUMPTION_LOCK"]);
            }

            // Refreshed after characterID is read so the cached info matches the deserialized id.
            this.characterInfo = GameDB.instance.GetCharacterInfo(characterID);
            // Returns true whenever it completes; a missing required key or a failed conversion
            // throws instead of returning false.
            return true;
        }

        /// <summary>
        /// Adds the base HP from CharacterHelper, the accessory's stat only when the accessory's
        /// type is HP, and the weapon set's HP bonus.
        /// </summary>
        public int GetHPStat(int newStrengthGrade = -1)
        {
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.HP)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.HP, characterID);

            // Passing a grade of 0 or more previews the base stat at that strength grade; the
            // default -1 keeps the current grade. Weapon and set bonuses ignore this argument.
            int finalGrade = strengthGrade;
            if (newStrengthGrade >= 0)
            {
                finalGrade = newStrengthGrade;
            }
            return CharacterHelper.GetStat(eStatType.HP, characterID, finalGrade, level) + accWeaponStat + setWeaponStat;
        }

        /// <summary>
        /// Power uses the attack weapon's stat instead of the accessory, plus the set bonus.
        /// </summary>
        public int GetPowerStat(int newStrengthGrade = -1)
        {
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Power, characterID);
            int finalGrade = strengthGrade;
            if (newStrengthGrade >= 0)
            {
                finalGrade = newStrengthGrade;
            }
            return CharacterHelper.GetStat(eStatType.Power, characterID, finalGrade, level) + weaponSlot.GetAttackWeaponStat() + setWeaponStat;
        }

        /// <summary>
        /// Defense uses the defense weapon's stat, plus the set bonus.
        /// </summary>
        public int GetDefenseStat(int newStrengthGrade = -1)
        {
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Defence, characterID);
            int finalGrade = strengthGrade;
            if (newStrengthGrade >= 0)
            {
                finalGrade = newStrengthGrade;
            }
            return CharacterHelper.GetStat(eStatType.Defence, characterID, finalGrade, level) + weaponSlot.GetDefenseWeaponStat() + setWeaponStat;
        }

        /// <summary>
        /// Mass adds the accessory only when the accessory's type is Mass. When base plus accessory
        /// is 0 or below, the method returns 1 and skips the set bonus.
        /// </summary>
        public int GetMassStat(int newStrengthGrade = -1)
        {
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.Mass)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Mass, characterID);

            int finalGrade = strengthGrade;
            if (newStrengthGrade >= 0)
            {
                finalGrade = newStrengthGrade;
            }
            //무기효과가 -되어서 0이나 음수가 될수 있음. 그렇지 않도록 1
            if (CharacterHelper.GetStat(eStatType.Mass, characterID, finalGrade, level) + accWeaponStat <= 0)
                return 1;

            // Reached only when base plus accessory is positive. Example: base 5 and accessory -7
            // give -2, so the check above returns 1 instead.
            return CharacterHelper.GetStat(eStatType.Mass, characterID, finalGrade, level) + accWeaponStat + setWeaponStat;
        }

        /// <summary>
        /// Speed follows the same pattern as HP: the accessory counts only when its type is Speed,
        /// and no lower bound is applied.
        /// </summary>
        public int GetSpeedStat(int newStrengthGrade = -1)
        {
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.Speed)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Speed, characterID);

            int finalGrade = strengthGrade;
            if (newStrengthGrade >= 0)
            {
                finalGrade = newStrengthGrade;
            }
            return CharacterHelper.GetStat(eStatType.Speed, characterID, finalGrade, level) + accWeaponStat + setWeaponStat;
        }

        public bool IsUnlocked()
        {
			return true;
        }


        /// <summary>
        /// Valid only when level equals the character's max level, strength equals the user
        /// database's maximum for this grade, and grade is below 5.
        /// </summary>
        public bool IsValidFusion()
        {
            // A fresh lookup by characterID; the level and grade checks still read through the
            // cached characterInfo property.
            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
			// 조건: 레벨이 Max이고 강화가 Max이면서 Mark(Grade)가 Max가 아닐경우만 Valid

            if (this.level == characterInfo.max_level && this.strengthGrade == UserDB.instance.MaxStrength(grade) && grade < 5)
                return true;

            return false;
        } 
		
        //무기착용에 의한 수치만 얻어옴
        public int GetHPWeaponStat()
        {
            // The five weapon-only getters mirror the full stat getters without the
            // CharacterHelper base value, and Mass has no floor of 1 here.
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.HP)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.HP, characterID);

            return accWeaponStat + setWeaponStat;
        }

        public int GetPowerWeaponStat()
        {
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Power, characterID);

            return weaponSlot.GetAttackWeaponStat() + setWeaponStat;
        }

        public int GetDefenseWeaponStat()
        {
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Defence, characterID);
            return weaponSlot.GetDefenseWeaponStat() + setWeaponStat;
        }

        public int GetMassWeaponStat()
        {
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.Mass)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Mass, characterID);


            return accWeaponStat + setWeaponStat;
        }

        public int GetSpeedWeaponStat()
        {
            int accWeaponStat = 0;
            if (weaponSlot.GetAccesoryWeaponType() == (int)eStatType.Speed)
                accWeaponStat = weaponSlot.GetAccesoryWeaponStat();
            int setWeaponStat = weaponSlot.GetWeaponSetStat(eStatType.Speed, characterID);

            return accWeaponStat + setWeaponStat;
        }

        /// <summary>
        /// Passes this character's id so the slot can match exclusive weapons and the set to this
        /// character's original id.
        /// </summary>
        public List<SkillData> GetWeaponSkillList()
        {
            return weaponSlot.GetWeaponSkillList(characterID);
        }

        /// <summary>
        /// Checks all four slots including RuneStone; the first slot holding an exclusive weapon
        /// for this character short-circuits to true.
        /// </summary>
        public bool IsEquipExclusiveWeapon()
        {
            if (weaponSlot.IsExclusiveWeapon(characterID, WeaponSlotType.Attack) ||
                weaponSlot.IsExclusiveWeapon(characterID, WeaponSlotType.Defense) ||
                weaponSlot.IsExclusiveWeapon(characterID, WeaponSlotType.Accessory) ||
                weaponSlot.IsExclusiveWeapon(characterID, WeaponSlotType.RuneStone))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for any known set of the equipped three ids, even one belonging to another
        /// character.
        /// </summary>
        public bool IsEquipWeaponSet()
        {
            return weaponSlot.IsWeaponSet();
        }

        /// <summary>
        /// Unlike IsEquipWeaponSet, this also requires the set to belong to this character or to
        /// any character via an owner id of 0.
        /// </summary>
        public bool IsEquipExclusiveWeaponSet()
        {
            return weaponSlot.IsExclusiveWeaponSet(characterID);
        }

        /// <summary>
        /// Looks up the next strength grade. With no row it returns true; with a row whose required
        /// grade is at or below the character's grade it returns false. Example: strength 3, row 4
        /// requiring grade 2, character grade 3 gives false.
        /// </summary>
        public bool IsMaxStrengthGrade()
        {
            GameDB.CharacterStrengthInfo strengthInfo =  GameDB.instance.GetCharacterStrengthInfo(strengthGrade + 1);

            if (strengthInfo == null)
                return true;
            else if(grade >= strengthInfo.grade) // 육성한 캐릭터의 경우에는 false, 진화하지 말고 레벨업만 할 경우 true
                return false;
            return true;
        }

        /// <summary>
        /// slotNum must be 0, 1 or 2, since the arrays have three entries. A slot counts as filled
        /// when its skill id is positive and its level is not negative.
        /// </summary>
        public bool IsAddedSkill(int slotNum)
        {
            if (added_skill_id[slotNum] > 0 && added_skill_lv[slotNum] >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the current grade is below the required grade; equal or higher
        /// returns false.
        /// </summary>
        public bool IsUsableAddSkill(int CurCharacterGrade, int RequireCharacterGrade)
        {
            if (CurCharacterGrade >= RequireCharacterGrade)
                return false;
            return true;
        }

    }

    /// <summary>
    /// Holds one completed PvE base with its region, score and grade, and caches the base info from
    /// GameDB at construction.
    /// </summary>
    public class UserPvECompletionInfo
    {
        int _score; //점수가 내려올때 아웃 게임인 경우 서버에서 점수가 0이 내려오고 있다. 그것에 대한 대비

        public UserPvECompletionInfo(int regionId, int baseId, int score, int grade)
        {
            this.pveBaseInfo = GameDB.instance.GetPvEBaseInfo(baseId);
            this.regionId = regionId;
            this.baseId = baseId;
            this.score = score;
            this.grade = grade;
        }

        public int regionId { set; get; }
        public int baseId { set; get; }
        /// <summary>
        /// The getter and setter pass the value through _score unchanged.
        /// </summary>
        public int score 
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
            }
        }
        public int grade { set; get; }
        public GameDB.GamePvEBase pveBaseInfo { get; private set; }

        /// <summary>
        /// Only regionId, baseId and score are written; grade and the cached base info are left
        /// out.
        /// </summary>
        public Dictionary<string, int> ToDictionary()
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            result.Add("regionId", regionId);
            result.Add("baseId", baseId);
            result.Add("score", score);
            return result;
        }
    }

    /// <summary>
    /// Tracks the earliest time a free character becomes available across the crystal and summon
    /// stone sources.
    /// </summary>
    public class FreeCharacter {
        public FreeCharacter() {}

        public DateTime minAvaiableTime {get; set;}
        /// <summary>
        /// DateTime.MaxValue means no available time was found, so support is true once either
        /// source yields a time.
        /// </summary>
        public bool isSupport { get { return minAvaiableTime<DateTime.MaxValue; } }

        /// <summary>
        /// Each source that is missing or unparsable becomes DateTime.MaxValue, so the minimum
        /// falls on whichever source did parse.
        /// </summary>
        public void Update_ByNewCharacterInfo(Dictionary<string,object> result ) {

            DateTime availableTime_Crystal;
            availableTime_Crystal = _AvailableTime_ByNewCharacterInfo(result, "crystal");

            DateTime availableTime_SummonStone;
            availableTime_SummonStone = _AvailableTime_ByNewCharacterInfo(result, "summonstone");

            // Example: a crystal time one hour ahead and no summon stone entry keep the crystal
            // time.
            this.minAvaiableTime = availableTime_Crystal < availableTime_SummonStone ? availableTime_Crystal : availableTime_SummonStone;
        }
        /// <summary>
        /// Reads result[key]["available"]["availableTime"] through CommonTools; a failed lookup
        /// gives DateTime.MaxValue.
        /// </summary>
        private DateTime _AvailableTime_ByNewCharacterInfo(object result , string key)
        {
            
            object available=null;
            if (!CommonTools.TryGetNestedDictionary(result as Dictionary<string,object>, out available, key, "available", "availableTime")) {
                return DateTime.MaxValue;
            }
            DateTime availableTime;
            // The string cast and the parse share the try block, so a value that is not a string
            // also ends up as DateTime.MaxValue. DateTime.Parse uses the current culture's format
            // rules.
            try{ availableTime = DateTime.Parse((string)available); } 
            catch { availableTime = DateTime.MaxValue; }
            return availableTime;
        }
    }

    /// <summary>
    /// These structs are plain field holders; being value types, they are copied on assignment.
    /// </summary>
    public struct BossRaidSchedule
    {
        public System.DateTime starttime;
        public System.DateTime endtime;
    }

    public struct RAIDRANK
    {
        public Int64 gsn;
        public string name;
        public Int32 score;
        public Int32 exp;
    }

    public struct gameEvent {
        public Int64 srl;
        public string eventname;
        public string imageUrl;
        public string imageName;
        public string notice_text;
        public string webUrl;
        public string datapath;
        public int priority;
        public bool show;
        public int type;
    }
}
