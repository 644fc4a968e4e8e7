/*
 * Checks and applies instant rewards from a server call. Before the request, CheckPreAcquireError
 * compares the user's character or weapon count with its inventory limit for the gift about to be
 * granted. ShowPreAcquireError turns that result into a popup and returns true when the caller
 * should stop. After the response, CheckPostAcquireError maps the error string onto the same Error
 * values. ApplyPostAcquire walks the INSTANT_REWARDS list, updating currencies, inventories,
 * characters and timers in UserDB and opening result screens. The class keeps no state of its own
 * and works only through the UserDB, GameDB and Localization singletons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InstantRewardHelper
{
    /// <summary>
    /// Both the pre-request check and the post-response check return these values, so one display
    /// routine can handle either.
    /// </summary>
    public enum Error
    {
        NoError = 0,
        UnknownError = 1,
        OutOfCharacter = 601,
        OutOfWeapon = 710,
    }

    /// <summary>
    /// Only ITEM and WEAPON gifts are checked; other gift types, and item ids missing from GameDB,
    /// give NoError. The limit test uses &gt;=, so 50 owned characters against a maximum of 50
    /// already gives OutOfCharacter. Character stamp items count against the character limit as
    /// well.
    /// </summary>
    public static Error CheckPreAcquireError(int giftType, int giftValue)
    {
        Error error = Error.NoError;
        switch (giftType)
        {
            case (int)GiftType.ITEM:
                {
                    GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(giftValue);
                    // An unknown item id leaves error at NoError, so nothing blocks the request.
                    if (itemInfo == null)
                        break;

                    if (itemInfo.item_type == (int)ItemType.CHARACTER ||
                            itemInfo.item_type == (int)ItemType.CHARACTER_STAMP)
                    {
                        if (UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount())
                            error = Error.OutOfCharacter;
                    }
                    else if (itemInfo.item_type == (int)ItemType.WEAPON)
                    {
                        if (UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
                            error = Error.OutOfWeapon;
                    }
                }
                break;
            case (int)GiftType.WEAPON:
                if (UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
                    error = Error.OutOfWeapon;
                break;
        }
        return error;
    }

    /// <summary>
    /// Returns true when a popup was shown or the error is UnknownError, meaning the caller should
    /// not go on; returns false when acquisition may proceed.
    /// </summary>
    public static bool ShowPreAcquireError(int giftType, int giftValue)
    {
        Error error = CheckPreAcquireError(giftType, giftValue);
        return _ShowAcuqireError(error);
    }

    /// <summary>
    /// UnknownError returns true without showing a message, and NoError falls through to false.
    /// </summary>
    static bool _ShowAcuqireError(Error error)
    {
        if (error == Error.OutOfCharacter)
        {
            CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
            return true;
        }
        else if (error == Error.OutOfWeapon)
        {
            CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK, null, null, null, false);
            return true;
        }
        else if (error == Error.UnknownError)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null or empty string means success. A non-numeric string, or any code other than
    /// LIMIT_CHAR_SLOT or LIMIT_WEAPON_MAX, becomes UnknownError; for example "abc" fails TryParse
    /// and gives UnknownError.
    /// </summary>
    public static Error CheckPostAcquireError(string error)
    {
        bool isError = !String.IsNullOrEmpty(error);
        if (!isError)
            return Error.NoError;

        int code = 0;
        if (!Int32.TryParse(error, out code))
            return InstantRewardHelper.Error.UnknownError;

        ERRCODE errCode = (ERRCODE)code;
        if (errCode == ERRCODE.LIMIT_CHAR_SLOT)
            return InstantRewardHelper.Error.OutOfCharacter;
        if (errCode == ERRCODE.LIMIT_WEAPON_MAX)
            return InstantRewardHelper.Error.OutOfWeapon;

        return InstantRewardHelper.Error.UnknownError;
    }

    /// <summary>
    /// Returns false when error is non-empty or when INSTANT_REWARDS is present but is not a
    /// non-empty list. A response without that key counts as success with nothing to apply. A
    /// character id missing from GameDB also returns false, leaving any gifts earlier in the list
    /// already applied.
    /// </summary>
    public static bool ApplyPostAcquire(Dictionary<string, object> result, string error)
    {
        if (!String.IsNullOrEmpty(error))
            return false;

        object jsonGiftList;
        if (!result.TryGetValue("INSTANT_REWARDS", out jsonGiftList))
            return true;

        List<object> jsonList = jsonGiftList as List<object>;
        if (jsonList == null || jsonList.Count == 0)
            return false;

        for (int i = 0; i < jsonList.Count; ++i)
        {
            Dictionary<string, object> gifts = jsonList[i] as Dictionary<string, object>;
            // Entries that are not dictionaries are skipped without stopping the loop.
            if (gifts == null)
                continue;

            // GIFT
            GiftType giftType = (GiftType)Convert.ToInt32(gifts["GIFT_TYPE"]);
            int giftValue = Convert.ToInt32(gifts["GIFT_VALUE"]);
            // When GIFT_BOX_COUNT is present it overwrites the gift-box count, and the new-gift
            // flag is set only for a positive count; 3 sets it true, while 0 clears it.
            if (gifts.ContainsKey("GIFT_BOX_COUNT"))
            {
                UserDB.instance.giftsCount = Convert.ToInt32(gifts["GIFT_BOX_COUNT"]);
                UserDB.instance.newGift = (UserDB.instance.giftsCount <= 0) ? false : true;
            }

            if (giftType == GiftType.SILVER)
            {
                UserDB.instance.silver += giftValue;
            }
            else if (giftType == GiftType.CRYSTAL)
            {
                UserDB.instance.crystal += giftValue;
            }
            else if (giftType == GiftType.SUMMON_STONE)
            {
                UserDB.instance.stone += giftValue;
            }
            else if (giftType == GiftType.ITEM)
            {
                // ITEM gifts take their id and count from the nested ITEM dictionary, not from
                // GIFT_VALUE.
                Dictionary<string, object> item = gifts["ITEM"] as Dictionary<string, object>;
                int itemId = Convert.ToInt32(item["ITEM_ID"]);
                int itemCount = Convert.ToInt32(item["ITEM_CNT"]);
                GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(itemId);
                if (itemInfo != null)
                {
                    if (itemInfo.item_type == (int)ItemType.CHARACTER ||
                        itemInfo.item_type == (int)ItemType.CHARACTER_STAMP)
                    {
                        Dictionary<string, object> newChar = item["NEWCHAR"] as Dictionary<string, object>;
                        long characterSerial = Convert.ToInt64(newChar["CHARACTER_SRL"]);
                        int characterID = Convert.ToInt32(newChar["CHARACTER_ID"]);
                        int strengthGrade = Convert.ToInt32(newChar["STRENGTH_GRADE"]);
                        int level = Convert.ToInt32(newChar["LEVEL"]);
                        bool isUnlocked = Convert.ToBoolean(newChar["IS_UNLOCKED"]);

                        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
                        if (characterInfo == null)
                        {
                            CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"));
                            return false;
                        }

                        // The first two unlock-skill slots come from the character's
                        // add_character_skill_id and the third is zero; all skill grades start at
                        // zero. This needs at least two entries in add_character_skill_id.
                        int[] unlockSkill = { characterInfo.add_character_skill_id[0], characterInfo.add_character_skill_id[1], 0 };
                        int[] skillGrade = { 0, 0, 0 };
                        UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(characterSerial, characterID, strengthGrade, level, unlockSkill, skillGrade, isUnlocked, 0, false);
                        UserDB.instance.AddUserOwnedCharacter(userOwnedCharacter, true);

                        List<long> serialList = new List<long>();
                        serialList.Add(characterSerial);
                        OpenCharacterResultScene.SetResultInfo(serialList, OpenCharacterResultScene.CharacterAcquireType.PvE);
                        // Character items add the character to the roster and then load the
                        // single-character result scene.
                        CommonTools.LoadLevel("OpenCharacterResultOne");
                    }
                    else if (itemInfo.item_type == (int)ItemType.WEAPON)
                    {
                        Dictionary<string, object> weapon = item["WEAPON"] as Dictionary<string, object>;
                        int weaponID = Convert.ToInt32(weapon["WEAPON_ID"]);
                        UserDB.instance.AddWeaponToInventory(weaponID, 1);

                        WeaponResultUI.Show(weaponID);
                    }
                    else if (itemInfo.item_type == (int)ItemType.SOUL_STONE)
                    {
                        // Missing keys default to 0, and the update and result popup happen only
                        // when both CHARACTER_ID and TOTAL are positive. UpdateSoulStoneInfo
                        // receives TOTAL, while the popup receives COUNT, the amount just gained.
                        int characterID = item.ContainsKey("CHARACTER_ID") ? Convert.ToInt32(item["CHARACTER_ID"]) : 0;
                        int acquireCount = item.ContainsKey("COUNT") ? Convert.ToInt32(item["COUNT"]) : 0;
                        int totalSoulStoneCount = item.ContainsKey("TOTAL") ? Convert.ToInt32(item["TOTAL"]) : 0;
                        if (characterID > 0 && totalSoulStoneCount > 0)
                        {
                            UserDB.instance.UpdateSoulStoneInfo(characterID, totalSoulStoneCount);

                            SoulStoneResultUI.Show(characterID, acquireCount);
                        }
                    }
                    else
                    {
                        // Any other item type is added to the inventory by id and count.
                        UserDB.instance.AddItemToInventory(item_id: itemId, item_cnt: itemCount);
                    }
                }
            }
            else if (giftType == GiftType.HONOR_POINT)
            {
                UserDB.instance.honor += giftValue;
            }
            else if (giftType == GiftType.CHARACTER)
            {
                // Builds the character the same way as the character-item branch, but opens no
                // result scene.
                Dictionary<string, object> newChar = gifts["NEWCHAR"] as Dictionary<string, object>;
                long characterSerial = Convert.ToInt64(newChar["CHARACTER_SRL"]);
                int characterID = Convert.ToInt32(newChar["CHARACTER_ID"]);
                int strengthGrade = Convert.ToInt32(newChar["STRENGTH_GRADE"]);
                int level = Convert.ToInt32(newChar["LEVEL"]);
                bool isUnlocked = Convert.ToBoolean(newChar["IS_UNLOCKED"]);

                GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
                if (characterInfo == null)
                {
                    CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"));
                    return false;
                }
                int[] unlockSkill = { characterInfo.add_character_skill_id[0], characterInfo.add_character_skill_id[1], 0 };
                int[] skillGrade = { 0, 0, 0 };
                UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(characterSerial, characterID, strengthGrade, level, unlockSkill, skillGrade, isUnlocked, 0, false);
                UserDB.instance.AddUserOwnedCharacter(userOwnedCharacter, true);
            }
            else if (giftType == GiftType.WEAPON)
            {
                Dictionary<string, object> weapon = gifts["WEAPON"] as Dictionary<string, object>;
                int weaponID = Convert.ToInt32(weapon["WEAPON_ID"]);
                // Adds one weapon without showing WeaponResultUI, unlike the weapon-item branch.
                UserDB.instance.AddWeaponToInventory(weaponID, 1);
            }
            else if (giftType == GiftType.STRENGTH_STONE)
            {
                UserDB.instance.strengthStone += giftValue;
            }
            else if (giftType == GiftType.AP_RECOVERY)
            {
                DateTime baseTime = new DateTime(1970, 1, 1);
                UserDB.instance.ap = Convert.ToInt32(gifts["AP"]);
                // AP_UPDATED_TIME is treated as milliseconds since the Unix epoch. It is divided
                // by 1000 into whole seconds, cast to Int32 and converted to local time; 1500 ms
                // becomes 1 second after the base.
                UserDB.instance.apUpdatedTime = baseTime.AddSeconds((Int32)(Convert.ToInt64(gifts["AP_UPDATED_TIME"]) / 1000)).ToLocalTime();
            }
            else if (giftType == GiftType.PVP_AP_RECOVERY)
            {
                string recoveryTime = Convert.ToString(gifts["PVP_WAR_AP_UPDATED_TIME"]);
                UserDB.instance.pvpWarUserInfo.attack_ap = Convert.ToInt32(gifts["PVP_WAR_ATTACK_AP"]);
                // The PvP recovery time arrives as a string and is parsed with DateTime.Parse
                // under the current culture.
                UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = System.DateTime.Parse(recoveryTime);
            }
            else if (giftType == GiftType.RESURRECTION_STONE)
            {
                UserDB.instance.resurrection_stone += giftValue;
            }
            else if (giftType == GiftType.SOULSTONE)
            {
                int characterID = 0;
                int acquireCount = 0;

                if (gifts.ContainsKey("CHARACTER_ID"))
                {
                    characterID = Convert.ToInt32(gifts["CHARACTER_ID"]);
                }
                if (gifts.ContainsKey("NUM"))
                {
                    acquireCount = Convert.ToInt32(gifts["NUM"]);
                }

                // Missing keys leave both values at 0, and the soul stone info is updated only
                // when both are positive.
                if (characterID > 0 && acquireCount > 0)
                {
                    UserDB.instance.UpdateSoulStoneInfo(characterID, acquireCount);
                }
            }
            else if (giftType == GiftType.ARENA_POINT)
            {
                UserDB.instance.arenaPoint += giftValue;
            }
            else if (giftType == GiftType.GUILD_POINT)
            {
                UserDB.instance.guildPoint += giftValue;
            }
        }

        // Gift types not matched above are ignored, and the loop still reports success.
        return true;
    }
}
