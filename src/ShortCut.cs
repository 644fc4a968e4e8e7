/*
 * Records a shortcut type under a fixed key in MemPlayerPrefs and loads the target scene, so that
 * scene can read the type with GetShortcut and remove it with Clear. GiftBox, FriendPVP and PVPWar
 * load their scenes without recording a type.
 */
using UnityEngine;

public class ShortCut : MonoBehaviour {

	const string key = "ShortCutType";

	public enum Type
	{
		None,
		PvENextStage,	//pve 다음 단계로 바로 출발하기
		FriendRequest,	//친구 요청 목록에서 보기
		GiftBox, // 우편함 바로가기 (2013.08.19)
	}

	public void PvENextStage()
	{
		GotoShortCut( Type.PvENextStage, "PvE", "MainMenu" );
	}

	public  void GiftBox() // 우편함 바로가기 (2013.08.19)
	{
		CommonTools.LoadLevel( "GiftBox", true, false, false );
	}

	public void FriendRequest()
	{
		GotoShortCut( Type.FriendRequest, "Friend" );
	}

	public void FriendPVP()
	{
		// FriendListUI의 LastPvpDate참조해서 표시됨.
		if( UserDB.instance.lastInvaderFriendGsn > 0 )
		{
			// The last invader's match date is saved under LastFriendPVPDate before the Friend
			// scene loads.
			string matchDate = UserDB.instance.friendList[ UserDB.instance.lastInvaderFriendGsn ].matchDate;
			PlayerPrefsWrapper.SetString("LastFriendPVPDate", matchDate);
		}

		CommonTools.LoadLevel( "Friend", true, false, false );
	}

	public void PVPWar()
	{
		CommonTools.LoadLevel( "PVPWarMainScene", true, false, false );
	}


	public void GotoShortCut(Type shortcut, string level, string lastLevel="")
	{
		MemPlayerPrefs.instance.SetString(key, shortcut.ToString());

		// With a last level, the scene loads with the second flag false and lastLevel is pushed.
		// For example, PvENextStage loads PvE and pushes MainMenu.
		if(lastLevel != string.Empty)
		{
			CommonTools.LoadLevel( level, false, false, false );
			CommonTools.PushLastLevel(lastLevel);
		}
		else
			CommonTools.LoadLevel( level, true, false, false );
	}

	public static Type GetShortcut()
	{
		string stype = MemPlayerPrefs.instance.GetString(key);

		// A stored name that is not a Type member makes Enum.Parse throw.
		if(stype!=string.Empty)
			return (Type)System.Enum.Parse( typeof(Type), MemPlayerPrefs.instance.GetString(key));
		else
			return Type.None;

	}

	public static void Clear()
	{
		MemPlayerPrefs.instance.DeleteKey(key);

	}
}
