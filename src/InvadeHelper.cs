/*
 * Gates entry into a battle and confirms quick battles. IsInvadableState runs its checks in a
 * fixed order: AP, character bag space, weapon bag space, then at least one filled slot. The first
 * failure shows its own message box and returns false, so a player sees one problem at a time.
 * ShowAutoBattlePopup either spends tickets, after checking the count, or hands off to
 * QuickBattleByCrystalConfirm. That object keeps the play count and callback until the yes/no
 * popup answers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 출격 관련 기능들을 모아놓은 유틸 클래스
/// </summary>
public class InvadeHelper
{
    static public bool IsInvadableState(int costAP, int needItemslot, int needCharacterSlot, BattleSetupInfo.GameMode gameMode = BattleSetupInfo.GameMode.Init)
    {
        // AP 초과시 처리
        var result = UserDB.instance.ap < costAP;
        // AP exactly equal to the cost passes; only a shortfall fails.
        if (result)
        {
            CommonTools.MessageBoxLackAP();
            return false;
        }

        // 특정 모드에서는 가방에 자리가 없어도 진행가능하다.
        result = (gameMode != BattleSetupInfo.GameMode.Arena
               && gameMode != BattleSetupInfo.GameMode.InfinityTower
               && gameMode != BattleSetupInfo.GameMode.InfinityTower_PvP
               && gameMode != BattleSetupInfo.GameMode.RaidBossBattle
               && gameMode != BattleSetupInfo.GameMode.PvP
               && gameMode != BattleSetupInfo.GameMode.FriendBattle
               && gameMode != BattleSetupInfo.GameMode.GuildDungeon)
               && (UserDB.instance.userOwnedCharacterCount + needCharacterSlot) > UserDB.instance.GetCharacterInvenMaxCount();
        // The character bag check is skipped for the listed modes. Elsewhere, a full bag fails: 98
        // owned plus 3 needed exceeds a maximum of 100.
        if (result)
        {
            CommonTools.MessageBoxFullCharacter(string.Format(Localization.instance.Get("HELPERCLASS_MSG15"), needCharacterSlot));
            return false;
        }

        // 아이템 보관함 가득차서 처리 불가시
        result = UserDB.instance.GetTotalWeaponCount() + needItemslot > UserDB.instance.GetWeaponInvenMaxCount();
        // Fails when current weapons plus needed slots exceed the maximum; reaching the maximum
        // exactly passes.
        if (result)
        {
            CommonTools.MessageBoxFullWeapon(string.Format(Localization.instance.Get("HELPERCLASS_MSG18"), needItemslot));
            return false;
        }

        // 장착완료 캐릭터가 하나도 없으면 전투 진행불가
        List<long> final_slots = null;
        // Guild dungeon battles use their own slot list. Every other mode uses the default slot
        // info.
        if (gameMode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            final_slots = UserDB.instance.guildDungeonCharacterSlot;
        }
        else
        {
            final_slots = UserDB.instance.GetCharacterSlotInfo();
        }
        // −1 marks an empty slot, so only other serials count as deployed characters.
        var lastSlot = final_slots.FindAll((i) => i != -1L);
        if (lastSlot.Count == 0)
        {
            CommonTools.MessageBox(Localization.instance.Get("HELPERCLASS_MSG16"), UIPopupType.OK, null);
            return false;
        }

        return true;
    }

    public static void ShowAutoBattlePopup(int playCount, bool byCrystal, System.Action onSuccess)
    {
        // The crystal path creates a new confirm object each time. The popup's callback references
        // that object, which keeps its fields available when the answer arrives.
        if (byCrystal)
        {
            var obj = new QuickBattleByCrystalConfirm();
            obj.Show(playCount, onSuccess);
            return;
        }

        var function = playCount;
        // Only checks that enough tickets are held. No tickets are deducted here before onSuccess
        // runs.
        if (UserDB.instance.autobattleTicketCount < function)
        {
            CommonTools.MessageBox(Localization.instance.Get("QUICKBATTLE_TICKET_LACK"), UIPopupType.OK, null);
            return;
        }

        if (onSuccess != null) onSuccess();
    }

    public class QuickBattleByCrystalConfirm
    {
        int playCount = 0;
        System.Action onConfirm = null;

        public void Show(int playCount, System.Action onConfirm)
        {
            // Fields are stored before the popup opens because onCrystalConfirm reads them later.
            this.playCount = playCount;

            this.onConfirm = onConfirm;

            if (CommonTools.ShowMessageBoxLackVipIf(VipRequisiteLevel.reward_quickbattle_crystal, "VIP_LACK_QUICKBATTLE_CRYSTAL", "VIP_LACK_QUICKBATTLE_CRYSTAL_MAX") == true)
                return;

            // Total cost is play count × per-play crystal for the current VIP level. Example: 3
            // plays at 10 each is 30.
            var total = playCount * UserDB.instance.vipLevelInfo.reward_quickbattle_crystal;

            var msg = Localization.LocalizeFormat("QUICKBATTLE_CRYSTAL_REQUEST_MSG", playCount, total);

            CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, total, UIPopupType.YN, onCrystalConfirm, null);
        }

        private void onCrystalConfirm(UIPopupState state)
        {
            // Any answer other than SUBMIT ends the flow without a callback.
            if (state != UIPopupState.SUBMIT) return;

            // The cost is recomputed from the current VIP info when the popup is confirmed, and
            // onConfirm runs only if the balance covers it.
            var crystal = UserDB.instance.vipLevelInfo.reward_quickbattle_crystal;
            crystal *= playCount;

            if (UserDB.instance.crystal >= crystal)
            {
                if (null != onConfirm) onConfirm();
            }
            else
            {
                CommonTools.CheckMoney(MoneyType.Crystal, crystal);
            }
        }
    }
}
