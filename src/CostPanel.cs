/*
 * Shows the user's silver in a label and animates the label toward new values. Start shows the
 * current silver from UserDB and, if UserDB exists, starts a coroutine that checks silver every
 * frame. On a change, the coroutine plays a coin sound and counts the label up or down one step
 * per frame. Clicking opens the silver shop or the item shop, depending on VIP rights.
 */
using UnityEngine;
using System.Collections;

public class CostPanel : MonoBehaviour
{
	private UILabel		_labelCost;
	private int			_cost;
	public AudioClip audioClipCoin;
	public GameObject itemshopUI;

	int step = 27;
	private void Start()
	{
		_labelCost = transform.FindChild("Label").GetComponent<UILabel>();

		if( UserDB.instance )
		{
			_cost = UserDB.instance.silver;
			_labelCost.text = string.Format( "{0:n0}", _cost );

			StartCoroutine( UpdateData() );
		}

		if (Application.loadedLevelName == "MainMenu" && gameObject.activeSelf && itemshopUI == null) {
			transform.localPosition = new Vector3(235, -32, 0);
		} 
	}

	private IEnumerator UpdateData()
	{
		int costInLabel = _cost;

		while( true )
		{
			bool		bChanged = false;

			if( UserDB.instance.silver != _cost )
			{
				bChanged 	= true;
				_cost		= UserDB.instance.silver;
				
				// Example: going from 1,000 to 1,050 gives step max(1, 50/20), truncated to 2, so
				// the label reaches 1,050 after 25 frames.
				step = (int) Mathf.Max( 1.0f, (Mathf.Abs((float)_cost - (float)costInLabel) / 20.0f) );
			}

			if( bChanged )
			{
				BGMPlayer.PlayOneShot( audioClipCoin );

				while( _cost != costInLabel )
				{
					if( _cost > costInLabel )
					{
						costInLabel = Mathf.Min( costInLabel + step, _cost );
					}
					else
					{
						costInLabel = Mathf.Max( costInLabel - step, _cost );
					}

					_labelCost.text = string.Format( "{0:n0}", costInLabel );

					yield return null;
				}
			}

			yield return null;
		}
	}
	
	private void OnClickCostPanel()
	{
		bool buyEnable = UserDB.instance.vipLevelInfo.can_buy_silver;
		if( buyEnable )
			SilverShopUI.Show();
		else
			ItemShopUI.Show( ITEMSHOPCATEGORY.SILVER );
	}
}
