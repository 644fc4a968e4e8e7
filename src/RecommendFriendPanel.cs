/*
 * On Start, asks UserDB for displayCount recommendations and passes the grid's fill method as the
 * callback.
 */
using UnityEngine;

public class RecommendFriendPanel : MonoBehaviour 
{
	public RecommendFriendGridView gridView;

	#region Private Method
	
	void Start () 
	{
		UserDB.instance.RequestRecommendFriendList( gridView.displayCount, gridView.UpdateRecommendFriendList );
	}

	#endregion
}
