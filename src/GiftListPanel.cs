/*
 * Gift box panel that shows gifts in a grid and claims them all at once. UpdateGiftList adds the
 * items and lays them out. It then scrolls to a gift whose serial was stored under a
 * MemPlayerPrefs key and resets that key. OnGetAllGiftItems refuses the claim when pending
 * characters or weapons would not fit the inventory. Otherwise it starts a network coroutine. The
 * callback applies each returned gift to UserDB by type, removes it from the grid, lowers the gift
 * counters and shows a result message.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftListPanel : MonoBehaviour {

	// = Editable Fields = //
	public GiftBox giftBox;
	public GiftBoxGridView gridView;
	public GameObject getAllGiftItemsButton;

	// = Functions = //
	public void UpdateGiftList(List<object> gifts) 
	{
		// Items are appended to whatever the grid already holds.
		foreach(object gift in gifts) 
		{
			gridView.addGridItem(gift);
		}
		gridView.GetComponent<UIGrid>().Reposition();

		// 포커스를 세팅한 선물이 있다면 그곳으로 이동
		long giftBoxFocusGiftSrl = MemPlayerPrefs.instance.GetInt64 ("GiftBoxFocusGiftSrl");
		// Resetting the key to 0 after focusing means the focus happens only once.
		if (giftBoxFocusGiftSrl != 0) // != default(long)
		{
			gridView.FocusGiftBox (giftBoxFocusGiftSrl);

			MemPlayerPrefs.instance.SetInt64("GiftBoxFocusGiftSrl", 0);
		} 
	}

	// = Event Handlers = //
	private void OnGetAllGiftItems() {
		// The check applies only when the box holds characters and the owned count has reached the
		// inventory maximum.
		if (giftBox.giftCharacterCount > 0 && UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount()) {
			CommonTools.MessageBoxFullCharacter (Localization.instance.Get ("HELPERCLASS_MSG17"));
			return;
		}

		if( giftBox.giftWeaponCount > 0 && UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount() )
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK, null, null, null, false);
			return;
		}

		StartCoroutine(NetworkManager.instance.RequestGetAllGiftItems(new NetworkManager.ResultHandler(OnGetGiftItemResult)));
	}

	private void OnGetGiftItemResult(Dictionary<string, object> result, string error) { 
		// On error, UserDB, the grid and the counters are all left untouched.
		if (!string.IsNullOrEmpty(error)) {
			return;
		}
			
		List<object> giftsList = result["GET_GIFT_LIST"] as List<object>;
		foreach (var gift in giftsList) {
			Dictionary<string, object> giftDic = gift as Dictionary<string, object>;
			long srl = System.Convert.ToInt64(giftDic["SRL"]);
			int giftType = System.Convert.ToInt32(giftDic["GIFT_TYPE"]);
			int giftValue = System.Convert.ToInt32(giftDic["GIFT_VALUE"]);

			// 1: GOLD, 2: CASH, 3: STONE, 4: ITEM, 5: HONOR, 6: CHARACTER, 7:WEAPON, 8: NOTHING, 9:ActionPoint, 10:PvPWarPoint, 11:부활석, 14:SOULSTONE
			// 선물 종류에 따라 보상 갱신 처리를 한다. 
			switch (giftType) {
			case 1:
				UserDB.instance.silver += giftValue;
				break;
			case 2:
				UserDB.instance.crystal += giftValue;
				break;
			case 3:
				UserDB.instance.stone += giftValue;
				break;
			case 4:
				Dictionary<string, object> giftItem = giftDic["ITEM"] as Dictionary<string, object>;
				int item_id = System.Convert.ToInt32(giftItem["ITEM_ID"]);
				int item_cnt = System.Convert.ToInt32(giftItem["ITEM_CNT"]);

				UserDB.instance.AddItemToInventory(item_id, item_cnt);
				break;
			case 5:
				UserDB.instance.honor += giftValue;
				break;
			case 6:
				Dictionary<string, object> newChar = giftDic["NEWCHAR"] as Dictionary<string, object>;
				long srlChar = System.Convert.ToInt64(newChar["CHARACTER_SRL"]);
				int char_id = System.Convert.ToInt32(newChar["CHARACTER_ID"]);
				int grade = System.Convert.ToInt32(newChar["STRENGTH_GRADE"]);
				int level = System.Convert.ToInt32(newChar["LEVEL"]);
				bool is_unlocked = System.Convert.ToBoolean(newChar["IS_UNLOCKED"]);
				GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(char_id);
				if (charInfo == null) {
					CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"), UIPopupType.OK, null, null, null, false);
					// Returning here skips this gift, every later gift in the response and the
					// count updates below.
					return; // 데이터가 비정상인 경우는 저장 안하고 리턴
				}

				// The first two skill ids come from the character table and the third is 0; all
				// three skill levels start at 0.
				int[] skillId = new int[3] { charInfo.add_character_skill_id[0], charInfo.add_character_skill_id[1], 0 };
				int[] skillLevel = new int[3];
				UserDB.UserOwnedCharacter userChar = new UserDB.UserOwnedCharacter(srlChar, char_id, grade, level, skillId, skillLevel, is_unlocked, 0, false);
				UserDB.instance.AddUserOwnedCharacter(userChar);
				break;
			case 7:
				Dictionary<string, object> giftWeapon = giftDic["WEAPON"] as Dictionary<string, object>;
				int weapon_id = System.Convert.ToInt32(giftWeapon["WEAPON_ID"]);
				UserDB.instance.AddWeaponToInventory(weapon_id, 1);
				break;
			case 9:
				// 행동력 충전
				System.DateTime timeOrigin = new System.DateTime(1970, 1, 1);
				// AP is overwritten with the server's value, not added to.
				UserDB.instance.ap = System.Convert.ToInt32(giftDic["AP"]);
				// The server time is in milliseconds since 1970, so dividing by 1000 gives
				// seconds; ToLocalTime treats this DateTime of unspecified kind as UTC.
				UserDB.instance.apUpdatedTime = timeOrigin.AddSeconds((int)(System.Convert.ToInt64(giftDic["AP_UPDATED_TIME"]) / 1000)).ToLocalTime();
				break;
			case 10:
				// PVP WAR 행동력 충전
				string pvpStr = System.Convert.ToString(giftDic["PVP_WAR_AP_UPDATED_TIME"]);
				UserDB.instance.pvpWarUserInfo.attack_ap = System.Convert.ToInt32(giftDic["PVP_WAR_ATTACK_AP"]);
				// DateTime.Parse reads the string using the current culture's format rules.
				UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = System.DateTime.Parse(pvpStr);
				break;
			case 11:
				UserDB.instance.resurrection_stone += giftValue;
				break;
			case 14:
				int soul_amount = System.Convert.ToInt32(giftDic["SOULSTON_NUM"]);
				UserDB.instance.UpdateSoulStoneInfo(giftValue, soul_amount);
				break;
			case 16:
				UserDB.instance.arenaPoint += giftValue;
				break;
			case 15:
				UserDB.instance.guildPoint += giftValue;
				break;
			}
			// Runs for every processed gift, whatever its type.
			gridView.DeleteGiftItem(srl);
		}

		// Both counters drop by the number of gifts the server returned.
		giftBox.giftCount -= giftsList.Count;
		UserDB.instance.giftsCount -= giftsList.Count;
		// newGift stays true only while gifts remain.
		UserDB.instance.newGift = (UserDB.instance.giftsCount <= 0 ? 0 : 1) == 1;
		gridView.GetComponent<UIGrid>().Reposition ();
		// Resets the scroll position after items were removed, so the view fits the shorter list.
		GetComponent<UIDraggablePanel>().ResetPosition();

		// 캐릭터 타입이 포함 돼 있다면 무언가 특별한 연출이 필요할 수 있다.
		if (gridView.IsExistGiftTypeCharacter ()) {
			CommonTools.MessageBox(Localization.instance.Get("GIFTLISTPANEL_MSG02"), UIPopupType.OK, null, null, null, false);
		} else {
			CommonTools.MessageBox(Localization.instance.Get("GIFTLISTPANEL_MSG01"), UIPopupType.OK, null, null, null, false);
		}

		BGMPlayer.PlayOneShot ("REWARD");	// 기간보상 수령시 사운드 처리
	}

	public void ClearGiftList() {
		// By default, GetComponentsInChildren finds only active items, so inactive ones survive
		// the clear.
		GiftBoxGridItem[] giftItems = gridView.GetComponentsInChildren<GiftBoxGridItem>();
		foreach (GiftBoxGridItem obj in giftItems) {
			NGUITools.Destroy(obj.gameObject);
		}
	}
}
