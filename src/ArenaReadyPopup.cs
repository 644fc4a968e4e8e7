/*
 * Pre-battle popup for one chosen arena opponent. Show replaces any open instance by loading the
 * prefab under the first UI root's camera, then passes the opponent record to Init. Starting the
 * battle sends a play request for that opponent. On a valid reply, the battle result, opponent
 * details, slots and characters are stored in MemPlayerPrefs under fixed keys, arena info is
 * reloaded, and the battle scene is loaded in arena mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaReadyPopup : MonoBehaviour
{
	public static ArenaReadyPopup _instance;
	public long oppUserGsn;
	/// <summary>
	/// Kept from Init so that the opponent's team power, name and level can be stored when the play
	/// reply arrives.
	/// </summary>
	private UserDB.ArenaOppUserInfo oppUserinfo;

	public ArenaOppUserItem arenaOppUserItem;

	public static ArenaReadyPopup instance
	{
        get
        {
            return _instance;
        }
        set 
        {
            _instance = value;
        }
	}

    public void Init(UserDB.ArenaOppUserInfo info)
    {
		oppUserGsn = info.gsn;
		oppUserinfo = info;
        arenaOppUserItem.Init(oppUserinfo, true);
    }

	public static void Show(UserDB.ArenaOppUserInfo info)
	{
		if (instance != null) Close();

		// Needs at least one UIRoot that has a camera child, because the popup is parented to that
		// camera.
		UIRoot ui_base = UIRoot.list[0];
		Camera ui_camera = ui_base.GetComponentInChildren<Camera>();
		GameObject ArenaReadyPopup = CommonTools.AddChild(
		                                                  ui_camera.gameObject, 
		                                                  (GameObject)Resources.Load("Prefabs/ArenaReadyPopup"),
		                                                  true 
		                                                  );
		
		instance = ArenaReadyPopup.GetComponent<ArenaReadyPopup>();
		instance.Init(info);
	}

	public static void Close()
	{
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = null;
	}
	
	private void OnClose()
	{
        // Closing goes through the arena main scene object by message rather than calling Close
        // directly.
        GameObject.Find("@ArenaMainScene").SendMessage("CloseArenaReadyPopup");
	}

	private void OnClickBattleStart()
	{
		StartCoroutine(NetworkManager.instance.RequestArenaPlay( OnArenaPlayResult, oppUserGsn ));
	}

	private void OnArenaPlayResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		// Only AUTO_BATTLE and ARENA_INFO are checked here. OPP_SLOTINFO, with at least six
		// entries, and OPP_CHARACTERS are also read below, so the reply must carry them.
		if(result.ContainsKey("AUTO_BATTLE") && result.ContainsKey("ARENA_INFO"))
		{
			//전투결과
			MemPlayerPrefs.instance.SetObject("ArenaAutoBattleResult", result["AUTO_BATTLE"] as Dictionary<string, object>);
			MemPlayerPrefs.instance.SetInt("ArenaOppUserTeamPower", oppUserinfo.teamPower);
			MemPlayerPrefs.instance.SetString("ArenaOppUserName", oppUserinfo.name);
			MemPlayerPrefs.instance.SetInt("ArenaOppUserLevel", oppUserinfo.level);

			//상대 출전정보
			List<long> oppUnitSlots = new List<long>();
			// Exactly six slot entries are copied, in order.
			List<object> oppslots = result["OPP_SLOTINFO"] as List<object>;
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[0]));
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[1]));
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[2]));
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[3]));
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[4]));
			oppUnitSlots.Add(System.Convert.ToInt64(oppslots[5]));
			MemPlayerPrefs.instance.SetObject("ArenaOppUserSlotInfo", oppUnitSlots);

			//상대 캐릭터정보
			Dictionary<long, UserDB.UserOwnedCharacter> oppCharacterInfo = new Dictionary<long, UserDB.UserOwnedCharacter>();
			List<object> characterList = result["OPP_CHARACTERS"] as List<object>;
			foreach(object obj in characterList)
			{
				UserDB.UserOwnedCharacter info = new UserDB.UserOwnedCharacter(obj as Dictionary<string, object>);
				// Characters are keyed by serial, so a duplicate serial in the reply makes Add
				// throw.
				oppCharacterInfo.Add(info.characterSerial, info);
			}
			MemPlayerPrefs.instance.SetObject("ArenaOppUserCharacterInfo", oppCharacterInfo);

			//전투타입
			MemPlayerPrefs.instance.SetInt("autoBattleType", 12);

		    //보상정보
            MemPlayerPrefs.instance.SetObject("ArenaRewardResult", result);

			//아레나점수 갱신
			UserDB.instance.LoadArenaInfo( result["ARENA_INFO"] as Dictionary<string, object> );
		}
		else
		{
			CommonTools.LogError("result data is invalid.");
			return;
		}

        // Reached only after the data above is stored; the error and invalid-data branches return
        // without changing scene.
        CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.Arena, true);
	}
}
