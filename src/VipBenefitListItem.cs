/*
 * Renders one page of the VIP benefit carousel for a given level. Show reads that level, its
 * neighbours and level 0 from GameDB, fills title and description, places the page at a slot set
 * by its level, and records whether neighbouring pages exist for VipBenefitListView's arrows.
 * Benefit rows go through BenefitPrinter, which fills a line of labels in order and hides the ones
 * left over.
 */
using UnityEngine;

public class VipBenefitListItem : MonoBehaviour
{
    const int BASE_VIP_LEVEL = 0;            // 레벨비교를 해야해서, 이전 레벨이 구해질 수 있게
    const int VISIBLE_BEGIN_VIP_LEVEL = 1;   // 1 이전은 보이지 않는다.

    #region Unity-SerializeField
    public Transform xform;
    public UILabel level;
    public UILabel levelDesc;
    public UILabel[] benefits_0;
    public UILabel[] benefits_1;
    public UISprite[] spritePoint_0;
    public UISprite[] spritePoint_1;
    public UIDraggablePanel panel;
    public UILabel labelTitle;

    public UITexture[] crystalBgS;

    #endregion
    public int vipLevel { get; internal set; }

    public bool hasPrevVipLevel { get; internal set; }

    public bool hasNextVipLevel { get; internal set; }

    public void Show(int aVipLevel, float itemWidth)
    {
        // Levels below 1 are raised to 1, so Show never renders level 0 as a page; levelInfo and
        // levelInfoPrev must exist for the resulting level.
        vipLevel = Mathf.Max(aVipLevel, VISIBLE_BEGIN_VIP_LEVEL);

        GameDB.VipLevelInfo levelInfo = GameDB.instance.GetVipLevelInfoByLevel(vipLevel);
        GameDB.VipLevelInfo levelInfoPrev = GameDB.instance.GetVipLevelInfoByLevel(vipLevel - 1);
        GameDB.VipLevelInfo levelInfoNext = GameDB.instance.GetVipLevelInfoByLevel(vipLevel + 1);
        GameDB.VipLevelInfo levelInfoBase = GameDB.instance.GetVipLevelInfoByLevel(BASE_VIP_LEVEL);

        // 레벨
        level.text = levelInfo.vip_level.ToString();

        // 레벨 설명
        levelDesc.text = Localization.LocalizeFormat("SHOP_VIP_LEVEL_MESSAGE", levelInfo.vip_point, levelInfoPrev.name);

        labelTitle.text = Localization.LocalizeFormat("SHOP_VIP_LEVEL_TITLE", levelInfo.vip_level);

        // 위치 이동
        {
            Vector3 position = xform.localPosition;
            // Each level has its own slot: level 3 with itemWidth 600 sits at x 1200, level 1 at
            // 0.
            position.x = (levelInfo.vip_level - 1) * itemWidth;
            xform.localPosition = position;
        }

        // Level 1 has no previous page, since its previous is level 0; a next page exists only if
        // GameDB returns info for level + 1.
        hasPrevVipLevel = ((levelInfoPrev.vip_level >= VISIBLE_BEGIN_VIP_LEVEL) ? true : false);
        hasNextVipLevel = (levelInfoNext != null);

        // 이전보너스와 비교하여 표시할 보너스 목록을 정리
        PrintBenefitList(levelInfo, levelInfoBase);

        LoadTexture(crystalBgS[0], "crystal_1");
        LoadTexture(crystalBgS[1], "crystal_5");
    }

    /// <summary>
    /// Each benefit row compares this level's value with level 0's (levelInfoBase), so a row
    /// appears whenever the two differ.
    /// </summary>
    private void PrintBenefitList(GameDB.VipLevelInfo levelInfo, GameDB.VipLevelInfo levelInfoBase)
    {
        // First Line

        var bp = new BenefitPrinter();

        // The arrays must hold a slot for every differing benefit on this line, and spritePoint_0
        // must be at least as long as benefits_0.
        bp.Begin(benefits_0, spritePoint_0);

        bp.JoinIf("SHOP_VIP_REWARD_QUICKBATTLE_TICKET"
            , levelInfo.reward_quickbattle_ticket
            , levelInfoBase.reward_quickbattle_ticket);

        bp.JoinIf("SHOP_VIP_REWARD_RESURRECTION"
            , levelInfo.reward_resurrection
            , levelInfoBase.reward_resurrection);

        bp.JoinIf("SHOP_VIP_REWARD_BUY_AP"
            , levelInfo.reward_buy_ap
            , levelInfoBase.reward_buy_ap);

        bp.JoinIf("SHOP_VIP_REWARD_BUY_SILVER"
            , levelInfo.reward_buy_silver
            , levelInfoBase.reward_buy_silver);

        bp.JoinIf("SHOP_VIP_REWARD_PVP_SHIELD"
            , levelInfo.reward_pvp_shield
            , levelInfoBase.reward_pvp_shield);

        bp.JoinIf("SHOP_VIP_REWARD_BOSSBATTLE_COUNT"
            , levelInfo.reward_bossbattle_count
            , levelInfoBase.reward_bossbattle_count);

        bp.JoinIf("SHOP_VIP_REWARD_PVP_TOWER"
            , levelInfo.reward_pvp_tower
            , levelInfoBase.reward_pvp_tower);

        bp.End();

        // Second Line

        bp.Begin(benefits_1, spritePoint_1);

        bp.JoinIf("SHOP_VIP_REWARD_QUICKBATTLE_CRYSTAL"
            , levelInfo.reward_quickbattle_crystal
            , levelInfoBase.reward_quickbattle_crystal);

        bp.JoinIf("SHOP_VIP_REWARD_DUNGEON_RESET"
            , levelInfo.reward_dungeon_reset
            , levelInfoBase.reward_dungeon_reset);

        // A negative weekly reset value skips the row, even if it differs from the base.
        if (levelInfo.reward_pveweekly_reset >= 0)
        {
            bp.JoinIf("SHOP_VIP_REWARD_PVEWEEKLY_RESET"
                , levelInfo.reward_pveweekly_reset
                ,levelInfoBase.reward_pveweekly_reset);
       }

        bp.JoinIf("SHOP_VIP_REWARD_PVP_CHARGE_ATTACKCOUNT"
            , levelInfo.reward_pvp_charge_attackcount
            , levelInfoBase.reward_pvp_charge_attackcount);

        // Quick battle 10 is a feature flag, so the bool overload is used: it appears only when
        // enabled here and not at level 0.
        bp.JoinIf("SHOP_VIP_REWARD_QUICKBATTLE_10"
            , levelInfo.reward_quickbattle_10 == FeatureState.Enabled
            , levelInfoBase.reward_quickbattle_10 == FeatureState.Enabled);

        bp.JoinIf("SHOP_VIP_REWARD_PVP_HONORPOINT_BONUS_RATIO"
            , levelInfo.reward_pvp_honorpoint_bonus_ratio
            , levelInfoBase.reward_pvp_honorpoint_bonus_ratio);

        bp.JoinIf("SHOP_VIP_REWARD_TAX_SUMMONSTONE_BONUS_RATIO"
            , levelInfo.reward_tax_summonstone_bonus_ratio
            , levelInfoBase.reward_tax_summonstone_bonus_ratio);

        bp.JoinIf("SHOP_VIP_REWARD_INFINITY_RESET",
            levelInfo.infinityTower_count_reset,
            levelInfoBase.infinityTower_count_reset);

        bp.End();
    }

    /// <summary>
    /// Mutable struct used through the local bp; its methods change bp in place, so a copy passed
    /// by value would lose the row index.
    /// </summary>
    private struct BenefitPrinter
    {
        private UILabel[] labelS;
        private UISprite[] spriteS;
        private int index;

        internal void Begin(UILabel[] aLabelS, UISprite[] aSpritePoint)
        {
            this.index = 0;
            this.labelS = aLabelS;
            this.spriteS = aSpritePoint;
        }

        internal void End()
        {
            // Hides each label and sprite after the last filled row: three rows filled out of
            // seven hides indices 3 to 6.
            while (index < labelS.Length)
            {
                CommonTools.SafeSetActive(labelS[index].gameObject, false);
                CommonTools.SafeSetActive(spriteS[index].gameObject, false);
                ++index;
            }

            index = 0;
            labelS = null;
        }

        internal void JoinIf(string key, int value, int baseValue)
        {
            if (value == baseValue)
            {
                return;
            }

            // With 0 quick battle tickets at the base and 3 at this level, the key's text is
            // written formatted with 3.
            _Join(Localization.LocalizeFormat(key, value));
        }

        internal void JoinIf(string key, bool value, bool baseValue)
        {
            if (value == baseValue)
            {
                return;
            }

            // A feature turned off relative to the base is not listed.
            if (value == false)
            {
                return;
            }

            _Join(Localization.Localize(key));
        }

        private void _Join(string text)
        {
            UILabel l = labelS[index];
            CommonTools.SafeSetActive(l.gameObject, true);
            CommonTools.SafeSetActive(spriteS[index].gameObject, true);
            l.text = text;
            ++index;
        }
    }

    private void LoadTexture(UITexture ui, string assetName)
    {
        // Textures already assigned are kept, so repeated Show calls load each one only once.
        if (ui.mainTexture != null)
        {
            return;
        }

        ui.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(assetName) as Texture;
    }


    public void ResetScroll()
    {
        panel.ResetPosition();
    }
}
