/*
 * Shows a tappable new-slot marker over a team slot, and tapping asks the server to open the slot.
 * The reply becomes a newly owned character: it is added to the user cache and optionally placed
 * into a party slot. It is then recorded for the result scene, and the character reveal scene is
 * loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitOpenNewSlot : MonoBehaviour
{
	public static void Show(Vector3 slotPos)
	{
		GameObject resObj = Resources.Load("Prefabs/UnitOpenNewSlot") as GameObject;
		if( resObj != null )
		{
			UIRoot root = UIRoot.list[0];
			Camera fuiCamera = root.GetComponentInChildren<Camera>();
			
			GameObject obj = CommonTools.AddChild( fuiCamera.gameObject, resObj, false );
			if( obj != null)
			{
				// World z comes from the slot, then the object moves 20 local units along negative
				// z. The child "NewSlot" takes the slot's x and y but keeps its own z.
				obj.transform.position = new Vector3(0f,0f,slotPos.z);
				obj.transform.localPosition = new Vector3(
					obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z - 20);

				Transform newslot = obj.transform.FindChild("NewSlot");
				newslot.position = new Vector3(slotPos.x, slotPos.y, newslot.position.z);
			}
		}
	}
	
	void OnClick()
	{
		StartCoroutine(NetworkManager.instance.RequestOpenNewSlot(OnResultOpenNewSlot));
	}

	void OnResultOpenNewSlot(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		// The marker is destroyed before the reply is checked, so the two failure branches below
		// only show GAMEERR_121 and unlock the navigation menu.
		DestroyObject(gameObject);

		if(!result.ContainsKey("CHARACTER"))
		{
			CommonTools.MessageBox( Localization.instance.Get("GAMEERR_121") );
			NavigationMenuManager.inst.LockNavigationMenu(false);
			return;
		}

		var characterDic = result["CHARACTER"] as Dictionary<string, object>;
		long srl = Convert.ToInt64(characterDic["CHARACTER_SRL"]);
		int charID = Convert.ToInt32(characterDic["CHARACTER_ID"]);
		int sg = Convert.ToInt32(characterDic["STRENGTH_GRADE"]);
		int exp = Convert.ToInt32(characterDic["EXP"]);

		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo( charID );
		if( charInfo == null )
		{
			CommonTools.MessageBox( Localization.instance.Get("GAMEERR_121") );
			NavigationMenuManager.inst.LockNavigationMenu(false);
			return;
		}

		// Companion skills take the first two extra skill IDs from game data plus an empty third,
		// all at level 0.
		int[] comSkillArr = new int[]{ charInfo.add_character_skill_id[0], charInfo.add_character_skill_id[1], 0};
		int[] comSkillLvArr = new int[]{0,0,0};


		bool isNewGet = result.ContainsKey("NEW_GET");

		UserDB.UserOwnedCharacter newChar = new UserDB.UserOwnedCharacter
		(
			srl,
			charID,
			sg,
			exp,
			comSkillArr,
			comSkillLvArr,
			false,
			0,
			false
		);

		UserDB.instance.AddUserOwnedCharacter( newChar, isNewGet );

		if (result.ContainsKey ("SLOT"))
		{
			// The server's SLOT is 1-based, so SLOT 3 becomes index 2.
			int slotNum = Convert.ToInt32(result["SLOT"]) - 1;
			UserDB.instance.SetCharacterSerialInParty(slotNum, srl, -1);
		}

		List<long> open_new_slot = new List<long>();
		open_new_slot.Add(srl);
		OpenCharacterResultScene.SetResultInfo(open_new_slot, OpenCharacterResultScene.CharacterAcquireType.NewSlot);
		if(isNewGet)
		{
			MemPlayerPrefs.instance.SetObject("Open Character List New Get", open_new_slot);
		}

		int unitIndex = UserDB.instance.openNewSlotIndex;
		// openNewSlotIndex 3 sends "GROUP_3", and values below 2 send nothing. The index is reset
		// to 0 either way.
		if(unitIndex >= 2)
		{
			// 2그룹 UNIT_OPEN_NEW_SLOT이벤트 추가
			MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("Free Slot Open", "GROUP_"+unitIndex, 1);
		}
		
		// 초기화 필요
		UserDB.instance.openNewSlotIndex = 0;
		
		CommonTools.LoadLevel("RandomCharacterAnimation", true, false);
	}
	
}
