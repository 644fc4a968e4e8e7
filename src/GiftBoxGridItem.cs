/*
 * Represents one row of the gift box list. It fills its labels and an embedded reward slot from a
 * server record. When the player claims the gift, it checks inventory space, asks the server to
 * grant the gift, then applies the returned reward to local user data. SetGift parses the record
 * and raises the owning GiftBox's weapon or character counters. The result handler updates UserDB
 * by gift type, may open result screens, lowers the box count and removes the row through the
 * parent GiftBoxGridView, either at once or after a short fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftBoxGridItem : MonoBehaviour
{
    /// <summary>
    /// The owning box, shared with the grid view. SetGift and the result handler change its
    /// counters, so it must be assigned before SetGift runs.
    /// </summary>
    public GiftBox giftBox { get; set; }
    /// <summary>
    /// The gift's server serial. It is sent with the claim request, and the grid view uses it to
    /// find, delete or focus this row.
    /// </summary>
    public long giftSrl;
    public int giftType;
    public int giftValue;
    private int giftCount;
    
    private string message;
    private string sender;
	private string date;

    public GameObject rewardSlotPrefab;
    private EnterRewardSlot rewardSlot;

    public GameObject showInfoEffect;
    public GameObject getGiftBtn;


    /// <summary>
    /// The reward slot is built once per row at a fixed local offset, and SetGift fills it.
    /// </summary>
    private void Awake()
    {
        var go = CommonTools.AddChild(this.gameObject, rewardSlotPrefab);
        rewardSlot = go.GetComponent<EnterRewardSlot>();
        go.transform.localPosition = new Vector3(-94, -8, -1);
    }

    /// <summary>
    /// Expects a Dictionary&lt;string, object&gt; with the keys SRL, GIFT_TYPE, GIFT_VALUE, COUNT,
    /// MESSAGE, FROM_NAME and EXPIRE_DATE. A missing key throws from the indexer.
    /// </summary>
    public void SetGift(object giftItem)
    {
        var item = giftItem as Dictionary<string, object>;
        giftSrl = Convert.ToInt64(item["SRL"]);
        giftType = Convert.ToInt32(item["GIFT_TYPE"]);
        giftValue = Convert.ToInt32(item["GIFT_VALUE"]);
        giftCount = Convert.ToInt32(item["COUNT"]);
        message = item["MESSAGE"].ToString();
        sender = item["FROM_NAME"].ToString();

        // Remaining time is measured against the local clock at the moment SetGift runs, and the
        // label is not refreshed afterwards.
        var expire = DateTime.Parse(item["EXPIRE_DATE"].ToString());
        var elapsed = expire - DateTime.Now;

		if (elapsed.Ticks > 0)
		{
			// 남은기간이 하루 이상
			if (elapsed.TotalDays > 1)
			{
                // Days are rounded up by truncating and adding one: 2.4 days left gives 2 + 1 = 3.
                // Exactly one day fails the > 1 test and falls to the hours branch, which shows
                // 24.
                date = string.Format(Localization.instance.Get("HOWLONG_DAY"), (int) elapsed.TotalDays + 1);
			}
			// 한시간 이상
			else if (elapsed.TotalHours > 1)
			{
                // Hours are truncated, so 5.7 hours shows 5.
                date = string.Format(Localization.instance.Get("HOWLONG_TIME"), (int) elapsed.TotalHours);
			}
			// 1분 이상
			else
			{
                // Uses the minutes component of the remaining time, so 40 seconds left shows 0.
                date = string.Format(Localization.instance.Get("HOWLONG_MINUTE"), elapsed.Minutes);
			}
		}
		else
		{
			// 이미 지난 일
			date = Localization.instance.Get("EXPIRATION_OF_PERIOD");
		}

        // The row prefab must contain children named From, Desc and Date, each holding a UILabel.
        this.transform.FindChild("From").GetComponent<UILabel>().text = sender;
        this.transform.FindChild("Desc").GetComponent<UILabel>().text = message;
        this.transform.FindChild("Date").GetComponent<UILabel>().text = date;

        // The raw type number is cast to GiftType for the slot, and the ribbon is never shown
        // here.
        rewardSlot.UpdateRewardSlot((GiftType)giftType, giftValue, giftCount, false);
        // Weapon counting covers giftType 7 always, plus giftType 4 when the item's item_type is
        // 7. giftType 6 raises the character count instead.
        if (giftType == 7)      // weapon
        {
            giftBox.giftWeaponCount += 1;
        }
        else if (giftType == 6) // character
        {
            giftBox.giftCharacterCount += 1;
        }
		else if (giftType == 4) // item
		{
			GameDB.ItemInfo item_info = GameDB.instance.GetItemInfo(giftValue);
			if( item_info != null && item_info.item_type == 7)      // weapon
				giftBox.giftWeaponCount += 1;
		}

        // The claim effect starts hidden; ShowInfoEffect turns it on only after a successful
        // claim.
        if (showInfoEffect.activeSelf == true)
            showInfoEffect.SetActive(false);
    }

    private void OnPress(bool isPressed)
    {
    }

    
    /// <summary>
    /// Refuses the claim locally when the target inventory is already full: it shows a message and
    /// sends no request. Gifts that add neither a character nor a weapon skip every check.
    /// </summary>
    private void OnGetGiftItem()
    {
        CommonTools.Log("OnGetGiftItem");
        if (giftType == 4) // item
        {
            GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(giftValue);
            // An item id that GameDB does not know stops here silently, without contacting the
            // server.
            if( itemInfo == null )
                return;
            
            // Item types 10 and 15 both add a character, so they share the character capacity
            // check.
            if (itemInfo.item_type == 10 || itemInfo.item_type == 15) // character ticket
            {
                if (UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount())
                {
                    CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
                    return;
                }
            }
            else if (itemInfo.item_type == 11) // weapon ticket
            {
                if (UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
                {
                    CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK);
                    return;
                }
            }
        }
        else if (giftType == 7) // weapon
        {
            if (UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
            {
                CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK);
                return;
            }
        }
        else if (giftType == 6) // character
        {
            if (UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount())
            {
                CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
                return;
            }
        }

        //GetGiftBoxItem 선물함 GiftBox Index를 넣어주고 보상을 받는다.
        StartCoroutine(NetworkManager.instance.RequestGetGiftItem(giftSrl, OnGetGiftItemResult));
         
        
        
    }

    /// <summary>
    /// Applies a granted gift to UserDB, choosing the branch by the GIFT_TYPE the server returned,
    /// not by the type stored on this row. Any error string stops it with no change. The two paths
    /// that find no character info also stop early, which skips the box count decrement and the row
    /// removal.
    /// </summary>
    private void OnGetGiftItemResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        int _giftType = Convert.ToInt32(result["GIFT_TYPE"]);
        int _giftValue = Convert.ToInt32(result["GIFT_VALUE"]);

		// Syncs the remaining gift count when the server sends it. newGift is true only while that
		// count is positive.
		if (result.ContainsKey("GIFT_BOX_COUNT") == true)
		{
			UserDB.instance.giftsCount = Convert.ToInt32(result["GIFT_BOX_COUNT"]);
			UserDB.instance.newGift = (UserDB.instance.giftsCount <= 0) ? false : true;
		}

        // isSound selects removal after a fade, isAni keeps the row for an animation, and
        // isCharacterShow asks the grid to remember the neighbouring gift before removal.
        bool isSound = false;
        bool isAni = false;
        bool isCharacterShow = false;

        if (_giftType == (int)GiftType.SILVER)
        {
            UserDB.instance.silver += _giftValue;
            isSound = true;
        }
        else if (_giftType == (int)GiftType.CRYSTAL)
        {
            UserDB.instance.crystal += _giftValue;
            isSound = true;
        }
        else if (_giftType == (int)GiftType.SUMMON_STONE)
        {
            UserDB.instance.stone += _giftValue;
            isSound = true;
        }
        else if (_giftType == (int)GiftType.ITEM)
        {
            // Item rewards read the id and count from the nested ITEM dictionary. An unknown id
            // leaves UserDB unchanged, but the row is still removed.
            Dictionary<string, object> itemResult = result["ITEM"] as Dictionary<string, object>;
            int itemID = Convert.ToInt32(itemResult["ITEM_ID"]);
            int itemCount = Convert.ToInt32(itemResult["ITEM_CNT"]);

            GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(itemID);
            if (itemInfo != null)
            {
                if (itemInfo.item_type == 10 || itemInfo.item_type == 15) // character
                {
                    Dictionary<string, object> newCharResult = itemResult["NEWCHAR"] as Dictionary<string, object>;
                    long character_srl = Convert.ToInt64(newCharResult["CHARACTER_SRL"]);
                    int character_id = Convert.ToInt32(newCharResult["CHARACTER_ID"]);
                    int strength_grade = Convert.ToInt32(newCharResult["STRENGTH_GRADE"]);

                    int strength_level = 0;
                    bool is_unlocked = Convert.ToBoolean(newCharResult["IS_UNLOCKED"]);

                    GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character_id);
                    if (characterInfo == null)
                    {
                        CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"));
                        return;
                    }

                    // The third skill slot is always empty, and all skill levels start at zero.
                    int[] add_character_skill_id = { characterInfo.add_character_skill_id[0], characterInfo.add_character_skill_id[1], 0 };
                    int[] add_character_skill_level = { 0, 0, 0 };

                    UserDB.UserOwnedCharacter character = new UserDB.UserOwnedCharacter(
                        character_srl,
                        character_id,
                        strength_grade,
                        strength_level,
                        add_character_skill_id,
                        add_character_skill_level,
                        is_unlocked,
                        0,
                        false
                    );

                    UserDB.instance.AddUserOwnedCharacter(character, isNew: true);

                    // Item type 10 queues the single-character result scene with this character,
                    // sends analytics events and loads that scene. Type 15 instead shows a yes/no
                    // message box that embeds a character reward slot built from the item's
                    // param1.
                    if (itemInfo.item_type == 10) // character ticket
                    {
                        // 캐릭터 연출을 보여줄지 결정한다.
                        isCharacterShow = true;

                        List<long> srlList = new List<long>();
                        srlList.Add(character_srl);
						OpenCharacterResultScene.SetResultInfo(srlList, OpenCharacterResultScene.CharacterAcquireType.PvE);
                        
                        MonoSingleton<ExternalSDKManager>.UniqueInstance.
                            sendTapjoyEvent("Gacya", "Character Ticket", _giftValue.ToString(), "Character Ticket", 1);

                        List<KeyValuePair<string, string>> eventList = new List<KeyValuePair<string, string>>();
                        eventList.Add(new KeyValuePair<string, string>("GiftValue",_giftValue.ToString()));
                        eventList.Add(new KeyValuePair<string, string>("COUNT","1"));
                        MonoSingleton<ExternalSDKManager>.UniqueInstance.
                            sendAppsFlyerEvent("Character Ticket", eventList);

                        CommonTools.LoadLevel("OpenCharacterResultOne", isAddLoadingScene: true);
                    }
                    else if (itemInfo.item_type == 15) // character ticket p
                    {
                        GameObject itemSlot = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
                        itemSlot.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.CHARACTER, itemInfo.param1);

                        string message = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG02"), itemInfo.name);
                        CommonTools.MessageBox(message, UIPopupType.YN, null, null, itemSlot);
                    }
                }
                else if (itemInfo.item_type == 11) // weapon ticket
                {
                    // Adds one weapon with the id the server returned, then opens the weapon
                    // result view.
                    Dictionary<string, object> weaponResult = itemResult["WEAPON"] as Dictionary<string, object>;
                    int weaponID = Convert.ToInt32(weaponResult["WEAPON_ID"]);
                    UserDB.instance.AddWeaponToInventory(weaponID, 1);
                    
                    //Result View
                    WeaponResultUI.Show(weaponID);
                }
            
                else if (itemInfo.item_type == 18) // soul stone
				{
					// Each soul-stone field is optional and defaults to 0. COUNT goes to the
					// result view and TOTAL goes to UserDB, and both happen only when the
					// character id and TOTAL are positive.
					int character_id = 0;
					if (itemResult.ContainsKey("CHARACTER_ID"))
						character_id = System.Convert.ToInt32(itemResult["CHARACTER_ID"]);

					int count = 0;
					if (itemResult.ContainsKey("COUNT"))
						count = System.Convert.ToInt32(itemResult["COUNT"]);

					int total = 0;
					if (itemResult.ContainsKey("TOTAL"))
						total = System.Convert.ToInt32(itemResult["TOTAL"]);
                    
                    //소울 스톤도 결과창을 보여준다.
                    if( character_id > 0 && total > 0 )
                    {
                        UserDB.instance.UpdateSoulStoneInfo(character_id, total);
                        SoulStoneResultUI.Show(character_id, count);
                    }
                   
				}
                else if (itemInfo.item_type == 200) // package
				{
					// The package view receives the whole ITEM dictionary. The box is refreshed
					// only when that view returns true, and isAni stops this row from being
					// deleted here.
					Dictionary<string, object> packageItem = result["ITEM"] as Dictionary<string, object>;

					if (DropBoxOpenUI.OpenDropBoxUI_RandomPackage(packageItem, itemInfo))
                        this.giftBox.OnRefresh();
                    isAni = true;
				}
				else
				{
                    // Any other item type is added to the inventory with the count the server
                    // returned.
                    UserDB.instance.AddItemToInventory(itemID, itemCount);
				}
            }
        }
        else if (_giftType == (int)GiftType.HONOR_POINT)
        {
            UserDB.instance.honor += _giftValue;
            isSound = true;
        }
        else if (_giftType == (int)GiftType.CHARACTER)
        {
            Dictionary<string, object> newCharResult = result["NEWCHAR"] as Dictionary<string, object>;
            long character_srl = Convert.ToInt64(newCharResult["CHARACTER_SRL"]);
            int character_id = Convert.ToInt32(newCharResult["CHARACTER_ID"]);
            int strength_grade = Convert.ToInt32(newCharResult["STRENGTH_GRADE"]);
            int strength_level = 0;
            bool is_unlocked = Convert.ToBoolean(newCharResult["IS_UNLOCKED"]);

            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character_id);
            if (characterInfo == null)
            {
                CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"));
                return;
            }

            int[] add_character_skill_id = { characterInfo.add_character_skill_id[0], characterInfo.add_character_skill_id[1], 0 };
            int[] add_character_skill_level = { 0, 0, 0 };

            UserDB.UserOwnedCharacter character = new UserDB.UserOwnedCharacter(
                character_srl,
                character_id,
                strength_grade,
                strength_level,
                add_character_skill_id,
                add_character_skill_level,
                is_unlocked,
				0,
                false
            );

            UserDB.instance.AddUserOwnedCharacter(character, isNew: true);
        }
        else if (_giftType == (int)GiftType.WEAPON)
        {
            Dictionary<string, object> weaponResult = result["WEAPON"] as Dictionary<string, object>;
            int weaponID = Convert.ToInt32(weaponResult["WEAPON_ID"]);
            UserDB.instance.AddWeaponToInventory(weaponID, 1);
        }
        else if (_giftType == (int)GiftType.STRENGTH_STONE)
        {
            UserDB.instance.strengthStone += _giftValue;
        }
        else if (_giftType == (int)GiftType.AP_RECOVERY)
        {
            // AP_UPDATED_TIME is in milliseconds since 1970, and integer division drops the
            // remainder: 1,700,000,000,999 becomes 1,700,000,000 seconds. ToLocalTime treats this
            // unspecified-kind DateTime as UTC.
            DateTime UNIX_BASE_TIME = new DateTime(1970, 1, 1);
            
            UserDB.instance.ap = Convert.ToInt32(result["AP"]);
            UserDB.instance.apUpdatedTime = UNIX_BASE_TIME.AddSeconds(Convert.ToInt64(result["AP_UPDATED_TIME"]) / 1000).ToLocalTime();

            isSound = true;
        }
        else if (_giftType == (int)GiftType.PVP_AP_RECOVERY)
        {
            // PvP AP and its timestamp are overwritten with the server's values, not added to.
            // DateTime.Parse reads the string with the current culture.
            string apUpdatedTime = Convert.ToString(result["PVP_WAR_AP_UPDATED_TIME"]);
            
            UserDB.instance.pvpWarUserInfo.attack_ap = Convert.ToInt32(result["PVP_WAR_ATTACK_AP"]);
            UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = DateTime.Parse(apUpdatedTime);
        }
        else if (_giftType == (int)GiftType.RESURRECTION_STONE)
        {
            UserDB.instance.resurrection_stone += _giftValue;
            isSound = true;
        }
		else if (_giftType == (int)GiftType.SOULSTONE) // soul stone
		{
			// Unlike the item path, the soul-stone total here comes from the top-level NUM key.
			int character_id = 0;
			if (result.ContainsKey("CHARACTER_ID"))
				character_id = System.Convert.ToInt32(result["CHARACTER_ID"]);

			int total = 0;
			if (result.ContainsKey("NUM"))
				total = System.Convert.ToInt32(result["NUM"]);

			if( character_id > 0 && total > 0 )
				UserDB.instance.UpdateSoulStoneInfo(character_id, total);

		}

		else if (_giftType == (int)GiftType.ARENA_POINT)
		{
			UserDB.instance.arenaPoint += _giftValue;
			isSound = true;
		}
        
		else if (_giftType == (int)GiftType.GUILD_POINT)
		{
			UserDB.instance.guildPoint += _giftValue;
			isSound = true;
		}

        // Runs once per claim that reached this point, whatever the gift type.
        this.giftBox.giftCount--;
        // Currency-style gifts fade out before deletion, and gifts with an animation stay in the
        // list. All others are removed at once; when a type-10 character ticket was used, the grid
        // first saves the focus position.
        if (isSound)
        {
            StartCoroutine("ShowInfoEffect");
        }
        else if (!isAni) // 연출이 있는 경우 삭제 하지 않는다.
        {
            this.transform.parent.GetComponent<GiftBoxGridView>().DeleteGiftItem(gameObject, isCharacterShow);
        }
    }

    /// <summary>
    /// Disables the claim button's message and collider so the gift cannot be claimed again during
    /// the 0.5 second fade, then removes the row.
    /// </summary>
    private IEnumerator ShowInfoEffect()
    {
        getGiftBtn.GetComponent<UIButtonMessage>().enabled = false;
        getGiftBtn.GetComponent<BoxCollider>().enabled = false;
        showInfoEffect.SetActive(true);
        showInfoEffect.GetComponent<TweenAlpha>().Reset();
        showInfoEffect.GetComponent<TweenAlpha>().Play(true);

        yield return new WaitForSeconds(0.5f);

        this.transform.parent.GetComponent<GiftBoxGridView>().DeleteGiftItem(gameObject);
    }
}
