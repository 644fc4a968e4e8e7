/*
 * One purchasable additive item in a weapon strengthening grid. UpdateInfo shows its name and
 * owned count. A click adds an owned item to the WeaponStrengthAddPanel or otherwise offers to buy
 * it, and a confirmed purchase is sent to the server and applied locally from the response.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WeaponAddictivesGridItem : MonoBehaviour
{
    public UILabel uiName;
    public UILabel uiCount;

    public GameDB.ItemInfo itemInfo;

    public void UpdateInfo(ITEMID itemID, int count)
    {
        GameDB.ItemInfo item = GameDB.instance.GetItemInfo((int)itemID);
        this.itemInfo = item;

        uiName.text = item.name;
        uiCount.text = count.ToString() + "개";
    }

    void OnAddItem()
    {
        int count = UserDB.instance.GetItemCount(itemInfo.item_id);

        if (count > 0)
        {
            // The panel is looked up on the grandparent, so this item must sit two levels below a
            // WeaponStrengthAddPanel.
            transform.parent.parent.GetComponent<WeaponStrengthAddPanel>().OnAddItem(itemInfo.item_id);
        }
        else
        {
            // The instantiated reward slot is passed to the cost box as extra content and filled
            // with one unit of this item.
            GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
            GameDB.ItemShopProductInfo itemShopProductInfo = GameDB.instance.GetItemShopProductInfo(itemInfo.recommend_product_id);
            CommonTools.CostMessageBox(string.Format(Localization.instance.Get("ITEMSHOP_BUYITEM01"), itemInfo.name), ITEMSALETYPE.HONOR, itemShopProductInfo.price, UIPopupType.YN, OnItemBuyConfirmUIResult, obj);
            obj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.ITEM, itemInfo.item_id, 1, false, 0, false, false, false, 0);
        }
    }

    public void OnItemBuyConfirmUIResult(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            // A product with sale type 2 only shows a message; other products are bought through
            // the network request.
            if(GameDB.instance.GetItemShopProductInfo(itemInfo.recommend_product_id).sale_type == 2)
            {
                CommonTools.MessageBox("캐쉬템 충전은 support@mail.example 으로 문의주세요^^;", UIPopupType.OK);
            }
            else
                StartCoroutine(NetworkManager.instance.RequestItemShopBuy(itemInfo.recommend_product_id, ItemBuyResult));
        }
    }

    public void ItemBuyResult(Dictionary<string, object> result, string error)
    {
        // On any error the response is ignored and nothing local changes.
        if (!string.IsNullOrEmpty(error))
            return;

        // The four cost keys and PRODUCT_ID are read without checks, so the response must contain
        // them.
        int silverCost = Convert.ToInt32(result["SILVER_COST"]),
                crystalCost = Convert.ToInt32(result["CRYSTAL_COST"]),
                honorCost = Convert.ToInt32(result["HONOR_COST"]),
                guildCost = Convert.ToInt32(result["GUILD_COST"]);
        if (result.ContainsKey("NEW_GIFT_BOX"))
            UserDB.instance.newGift = (Convert.ToInt32(result["NEW_GIFT_BOX"]) == 0 ? false : true);
        else
            UserDB.instance.newGift = false;

        // Local currencies drop by the amounts the server reports rather than the shown price.
        UserDB.instance.silver -= silverCost;
        UserDB.instance.crystal -= crystalCost;
        UserDB.instance.honor -= honorCost;
        UserDB.instance.guildPoint -= guildCost;

        int productId = Convert.ToInt32(result["PRODUCT_ID"]);

        if (result.ContainsKey("ITEM"))
            UserDB.instance.AddItemToInventory(productId);

        if (result.ContainsKey("WEAPON"))
        {
            int weapon_id = Convert.ToInt32(result["WEAPON_ID"]);
            UserDB.instance.AddWeaponToInventory(weapon_id, 1);
        }

        // The count label is refreshed from the inventory after the item is added.
        UpdateInfo((ITEMID)itemInfo.item_id, UserDB.instance.GetItemCount(itemInfo.item_id));
        if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.use_after_text))
        {
            CommonTools.MessageBox(itemInfo.use_after_text, UIPopupType.OK);
        }
    }
}
