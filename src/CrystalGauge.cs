/*
 * Shows the user's crystal count in a label. Start shows the current value from UserDB and, if
 * UserDB exists, starts a coroutine that checks every frame for a change. After a change, the
 * coroutine moves the label one step per frame toward the new total, with each step a twentieth of
 * the gap but at least 1. Clicking opens the item shop's crystal category.
 */
using UnityEngine;
using System.Collections;

public class CrystalGauge : MonoBehaviour
{
	private UILabel		_labelCrystal;
	private int			_crystal;
	public GameObject itemshopUI;

	public int step = 17;
	private void Start()
	{
		_labelCrystal = transform.FindChild("LabelCrystal").GetComponent<UILabel>();

		if( UserDB.instance )
		{
			_crystal = UserDB.instance.crystal;
			_labelCrystal.text = string.Format( "{0:n0}", _crystal );

			StartCoroutine( UpdateData() );
		}

		if (Application.loadedLevelName == "MainMenu" && gameObject.activeSelf && itemshopUI == null) {
			transform.localPosition = new Vector3(457, -32, 0);
		} 
	}

	private IEnumerator UpdateData()
	{
		int crystalInLabel = _crystal;

		while( true )
		{
			bool		bChanged = false;

			if( UserDB.instance.crystal != _crystal )
			{
				bChanged 	= true;
				_crystal	= UserDB.instance.crystal;
				
				// Example: going from 500 down to 480 gives step max(1, 20/20) = 1, so the count
				// takes 20 frames.
				step = (int) Mathf.Max( 1.0f, (Mathf.Abs((float)_crystal - (float)crystalInLabel) / 20.0f) );
			}

			if( bChanged )
			{			
				while( _crystal != crystalInLabel )
				{
					if( _crystal > crystalInLabel )
					{
						crystalInLabel = Mathf.Min( crystalInLabel + step, _crystal );
					}
					else
					{
						crystalInLabel = Mathf.Max( crystalInLabel - step, _crystal );
					}
					
					_labelCrystal.text = string.Format( "{0:n0}", crystalInLabel );
					
					yield return null;
				}
			}

			yield return null;
		}
	}
	
	private void OnClickCrystalPanel()
	{
		ItemShopUI.Show( ITEMSHOPCATEGORY.CRYSTAL );
	}
}
