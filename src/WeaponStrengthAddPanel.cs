/*
 * Offers three strength additive items with the player's owned counts, then reports the choice
 * once through a callback and hides itself.
 */
using UnityEngine;

public class WeaponStrengthAddPanel : MonoBehaviour 
{
	public WeaponAddictivesGridItem add_1;
	public WeaponAddictivesGridItem add_2;
	public WeaponAddictivesGridItem add_3;

	public delegate void ResultDelegate( int itemID );
	ResultDelegate _resultDelegate;
	
	void OnClose()
	{
		// Closing reports 0 as the item ID. Both this and OnAddItem call the delegate without a
		// check, so UpdateInfo must have run first.
		_resultDelegate( 0 );
		
		gameObject.SetActive( false );
	}
	

	
	public void UpdateInfo( ResultDelegate resultDelegate )
	{
		_resultDelegate = resultDelegate;
		
		add_1.UpdateInfo( ITEMID.STRENGTH_ADDICTIVES_10, UserDB.instance.GetItemCount( (int)ITEMID.STRENGTH_ADDICTIVES_10 ) );
		add_2.UpdateInfo( ITEMID.STRENGTH_ADDICTIVES_30, UserDB.instance.GetItemCount( (int)ITEMID.STRENGTH_ADDICTIVES_30 ) );
		add_3.UpdateInfo( ITEMID.STRENGTH_ADDICTIVES_50, UserDB.instance.GetItemCount( (int)ITEMID.STRENGTH_ADDICTIVES_50 ) );
	}

	public void OnAddItem(int itemID)
	{
		_resultDelegate( itemID );
		
		gameObject.SetActive( false );
	}
}
