/*
 * Sets up one reward icon by gift type. An item shows the item's weapon icon as a texture. Any
 * other type shows a sprite with a formatted amount. The second overload shows a fixed boss sprite
 * instead.
 */
using UnityEngine;

public class BossRaidRewardItemPrefab : MonoBehaviour {
    public UILabel label;
    public UITexture texture;
    public UISprite sprite;

    public void SetItem(int _reward_type, int reward_value) {
        GiftType reward_type = (GiftType)_reward_type;

        // Items show only the texture; if GameDB has no info for reward_value, the method returns
        // after switching views and leaves the previous texture in place.
        if (reward_type == GiftType.ITEM) {
            label.gameObject.SetActive(false);
            sprite.gameObject.SetActive(false);
            texture.gameObject.SetActive(true);

            GameDB.ItemInfo item_info = GameDB.instance.GetItemInfo(reward_value);
            if (item_info == null) {
                return;
            }
            texture.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(item_info.icon) as Texture;
        } else {
            label.gameObject.SetActive(true);
            sprite.gameObject.SetActive(true);
            texture.gameObject.SetActive(false);

            // Gift types not listed here keep whatever spriteName the sprite already had.
            if (reward_type == GiftType.SILVER) {
                sprite.spriteName = "Info_Coin_Icon";
            } else if (reward_type == GiftType.CRYSTAL) {
                sprite.spriteName = "Info_Crystal_Icon";
            } else if (reward_type == GiftType.SUMMON_STONE) {
                sprite.spriteName = "SummonStone";
            } else if (reward_type == GiftType.HONOR_POINT) {
                sprite.spriteName = "Info_HonorPoint_Icon";
            } else if (reward_type == GiftType.STRENGTH_STONE) {
                sprite.spriteName = "Info_Upgrade_Icon";
            } else if (reward_type == GiftType.AP_RECOVERY) {
                sprite.spriteName = "Info_AP_Icon";
            } else if (reward_type == GiftType.PVP_AP_RECOVERY) {
                sprite.spriteName = "Icon_PvPResearchCount";
            } else if (reward_type == GiftType.RESURRECTION_STONE) {
                sprite.spriteName = "Icon_Revival";
            } else if (reward_type == GiftType.SOUL_DUNGEON_TICKET) {
                sprite.spriteName = "Icon_Dungeon_Pass";
            } else if (reward_type == GiftType.ARENA_POINT) {
                sprite.spriteName = "arena_point";
            }
            // Formats the amount with group separators; for example, 12345 becomes 12,345 under an
            // English culture.
            label.text = string.Format("{0:n0}", reward_value);
        }
    }

    public void SetItem(int title) {
        label.gameObject.SetActive(false);
        texture.gameObject.SetActive(false);
        sprite.gameObject.SetActive(true);

        sprite.spriteName = "Icon_Boss_1to10";

        // This fixed 85 by 67 scale stays on the sprite if the other overload later reuses the
        // same object, since that overload does not reset the scale.
        sprite.transform.localScale = new Vector3(85f, 67f, 1f);
        
    }
}
