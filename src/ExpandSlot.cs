/*
 * Handles a click that expands the character slot count. It hides the message box three levels up
 * and asks for confirmation. On submit it sends the expansion request, and the reply updates the
 * slot count and crystals, reports the spend, shows a result message and destroys that message
 * box.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class ExpandSlot : MonoBehaviour
{
	GameObject parentMsgBox;

	void OnClick ()
	{
		parentMsgBox = gameObject.transform.parent.parent.parent.gameObject;

		parentMsgBox.SetActive( false );

		CommonTools.ExpandCharacterSlot( OnExpandPopup );
	}

	void OnExpandPopup( UIPopupState state )
	{
		if( state == UIPopupState.SUBMIT )
		{			
			// The request runs on a MonoBehaviour under the first UIRoot because this object sits
			// inside the message box hidden in OnClick, and Unity does not start coroutines on
			// inactive objects.
			UIRoot uiRoot = UIRoot.list[ 0 ];

			MonoBehaviour monoBehaviour = uiRoot.GetComponentInChildren<MonoBehaviour>();

			monoBehaviour.StartCoroutine( NetworkManager.instance.RequestSetCharacterSlotExpand( OnCharacterSlotExpand ) );						
		}
		else
		{
			parentMsgBox.SetActive( true );			
		}
	}

	void OnCharacterSlotExpand( Dictionary<string, object> result, string error )
	{
		// On error nothing is updated and the message box stays hidden.
		if( !string.IsNullOrEmpty( error ) )
			return;
		
		int cost = Convert.ToInt32( result[ "COST" ] );
		int slotCount = Convert.ToInt32( result[ "SLOT_COUNT" ] );

		UserDB.instance.characterSlotCount = slotCount;
		// Subtracts the cost reported by the server from the locally held crystal count.
		UserDB.instance.crystal -= cost;

		List< KeyValuePair<string, string> > eventList = new List< KeyValuePair<string, string> >();
		eventList.Add( new KeyValuePair<string, string> ("DETAIL_USAGE", "EXPAND_INVENTORY" ) );
		eventList.Add( new KeyValuePair<string, string> ("COUNT", "1") );
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent ("USE_CRYSTAL", eventList );
		
		CommonTools.MessageBox( string.Format( Localization.instance.Get( "EXPANDSLOT_MSG01" ), slotCount ), UIPopupType.OK );

		NGUITools.Destroy( gameObject.transform.parent.parent.parent.gameObject );

	}
}
