/*
 * Shows a currency-like reward as a sprite icon plus a number label. UpdateRewardSlot first lets
 * UpdateBG choose a background: either the daily-quest style on the icon's sibling BG, or a sprite
 * tiered by amount on this object's own BG child. It then maps the GiftType to an icon sprite and
 * an optional localized format string, and writes the label. When the slot's grandparent is a
 * GiftBoxGridItem or MainmenuRewardSlot, the result is mirrored into an info effect or the text is
 * replaced.
 */
using UnityEngine;

public class EnterRewardSlotMoney : MonoBehaviour
{
    public UISprite uiIcon;
    public UILabel uiLabel;
    /// <summary>
    /// When true, the label uses the gift type's localized format string; otherwise only the plain
    /// grouped number is shown.
    /// </summary>
    public bool isInnerObject = false;

    public void UpdateRewardSlot(GiftType giftType, int giftValue, bool isDailyQuest = false, int isItemShop = 0)
    {
        // Both widgets are re-enabled up front because an unrecognized gift type disables them and
        // the slot may be reused.
        uiLabel.enabled = true;
        uiIcon.enabled = true;

        bool useMakePixelPerfect = true;
        // Gift types without a localized key keep this plain grouped format even when
        // isInnerObject is set: AP recovery, PvP AP recovery, resurrection stone and dungeon
        // ticket.
        string useTextKey = "{0:n0}";

        UpdateBG(giftType, giftValue, isDailyQuest);

        if (giftType == GiftType.SILVER)
        {
            uiIcon.spriteName = "Info_Coin_Icon";
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_SILVER");
        }
        else if (giftType == GiftType.CRYSTAL)
        {
            uiIcon.spriteName = "Info_Crystal_Icon";
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_CRYSTAL");
        }
        else if (giftType == GiftType.SUMMON_STONE)
        {
            uiIcon.spriteName = "SummonStone";
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_SUMMON_STONE");
        }
        else if (giftType == GiftType.HONOR_POINT)
        {
            // Types that set an explicit scale turn off useMakePixelPerfect so the call further
            // down does not resize the icon over that scale.
            uiIcon.spriteName = "Info_HonorPoint_Icon";
            uiIcon.transform.localScale = new Vector3(46, 54, 1);
            useMakePixelPerfect = false; // 강제로 스케일 조정해야 함.
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_HONOR_POINT");
        }
        else if (giftType == GiftType.STRENGTH_STONE)
        {
            uiIcon.spriteName = "Info_Upgrade_Icon";
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_STRENGTH_STONE");
        }
        else if (giftType == GiftType.AP_RECOVERY)
        {
            uiIcon.spriteName = "Info_AP_Icon";
        }
        else if (giftType == GiftType.PVP_AP_RECOVERY)
        {
            uiIcon.spriteName = "Icon_PvPResearchCount";
            uiIcon.transform.localScale = new Vector3(52.5f, 66.5f, 1f);
            useMakePixelPerfect = false; // 강제로 스케일 조정해야 함.

            // The PvP icon is also nudged to y=2, and no other branch resets this position.
            Vector3 v = uiIcon.transform.localPosition;
            v.y = 2f;
            uiIcon.transform.localPosition = v;
        }
        else if (giftType == GiftType.RESURRECTION_STONE)
        {
            uiIcon.spriteName = "Icon_Revival";
        }
        else if (giftType == GiftType.SOUL_DUNGEON_TICKET)
        {
            uiIcon.spriteName = "Icon_Dungeon_Pass";
        }
        else if (giftType == GiftType.ARENA_POINT)
        {
            uiIcon.spriteName = "arena_point";
            uiIcon.transform.localScale = new Vector3(52f, 53.6f, 1f);
            useMakePixelPerfect = false; // 강제로 스케일 조정해야 함.
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_ARENA_POINT");
        }
        else if (giftType == GiftType.GUILD_POINT)
        {
            uiIcon.spriteName = "icon_guild_point";
            // Guild point calls MakePixelPerfect here and again below, since useMakePixelPerfect
            // stays true.
            uiIcon.MakePixelPerfect();
            useTextKey = Localization.instance.Get("GIFTTYPE_STRING_GUILD_POINT");
        }
        else
        {
            // Unrecognized types hide the icon and label, but the label text is still written
            // further down.
            uiLabel.enabled = false;
            uiIcon.enabled = false;
        }

        if ((bool)uiIcon)
        {
            if (useMakePixelPerfect)
                uiIcon.MakePixelPerfect();
        }

        if (isItemShop == 2)
        {
            var BGSprite = uiIcon.transform.parent.FindChild("BG").GetComponent<UISprite>();
            BGSprite.spriteName = "itembg_0";
        }

        if (isInnerObject)
        {
            // The localized string is used as a composite format with giftValue as argument {0},
            // so the value appears only where that string has a {0} placeholder.
            uiLabel.text = string.Format(useTextKey, giftValue);
        }
        else
        {
            uiLabel.text = string.Format("{0:n0}", giftValue);
        }

        //... Item shop 의 effect 변경.
        if (this.transform.parent.parent != null &&
            this.transform.parent.parent.GetComponent<GiftBoxGridItem>())
        {
            Transform effectTrans = this.transform.parent.parent.FindChild("ShowInfoEffect");
            if (effectTrans != null)
            {
                effectTrans.GetComponentInChildren<UISprite>().spriteName = this.uiIcon.spriteName;
                effectTrans.GetComponentInChildren<UISprite>().MakePixelPerfect();
                effectTrans.GetComponentInChildren<UILabel>().text = "+" + uiLabel.text;
            }
        }
        //... Soul Strik 패스 구입하면 무한대의 A.P 를 얻는다 텍스트 표시.
        else if (this.transform.parent.parent != null &&
            this.transform.parent.parent.GetComponent<MainmenuRewardSlot>() &&
            giftType == GiftType.AP_RECOVERY &&
            giftValue == -1)
        {
            uiLabel.text = "MAX";
        }
    }

    /// <summary>
    /// Outside daily-quest mode, only silver and crystal are tiered, and amounts below every range
    /// (silver under 100, crystal under 1) leave the sprite unchanged. For example, silver 7500
    /// falls in 5000–9999 and gets WeaponSlotStrength_1, while crystal 30 gets
    /// WeaponSlotStrength_3.
    /// </summary>
    void UpdateBG(GiftType giftType, int giftValue, bool isDailyQuest)
    {
        if (isDailyQuest)
        {
            // 오늘의 퀘스트창의 item 갱신 여기서 갱신해준다.
            if (uiIcon.transform.parent.FindChild("BG"))
            {
                // The daily-quest style sets the sprite, a brown tint, a fixed scale of 237x167
                // and depth 1.
                var bgSlot = uiIcon.transform.parent.FindChild("BG").GetComponent<UISprite>();

                bgSlot.spriteName = "itembg_1";
                bgSlot.color = new Color32(154, 110, 85, 255);
                bgSlot.transform.localScale = new Vector3(237, 167, 1);
                bgSlot.depth = 1;
            }
        }
        else
        {
            Transform bg = this.transform.FindChild("BG");
            if (null != bg)
            {
                UISprite bgSprite = bg.GetComponent<UISprite>();

                if (giftType == GiftType.SILVER)
                {
                    if (100 <= giftValue && giftValue <= 4999)
                    {
                        bgSprite.spriteName = "Slot_2_ColorLayer";
                    }
                    else if (5000 <= giftValue && giftValue <= 9999)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_1";
                    }
                    else if (10000 <= giftValue && giftValue <= 49999)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_2";
                    }
                    else if (50000 <= giftValue && giftValue <= 99999)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_3";
                    }
                    else if (100000 <= giftValue)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_4";
                    }
                }
                else if (giftType == GiftType.CRYSTAL)
                {
                    if (1 <= giftValue && giftValue <= 29)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_2";
                    }
                    else if (30 <= giftValue && giftValue <= 99)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_3";
                    }
                    else if (100 <= giftValue)
                    {
                        bgSprite.spriteName = "WeaponSlotStrength_4";
                    }
                }
            }
        }
    }
}
