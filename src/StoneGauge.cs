/*
 * Shows the user's stone count with thousands separators and, every frame, polls UserDB and counts
 * the label toward any new value. On MainMenu with no item shop reference, the gauge moves to a
 * fixed position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoneGauge : MonoBehaviour 
{
	public int step = 17;
	
	public GameObject itemshopUI;			// 아이템샵 UI

	private UILabel _labelStone;
	
	private int _stone;
	
	void Start () 
	{
		_labelStone = transform.FindChild("LabelStone").GetComponent<UILabel>();
		
		// Without a UserDB instance the label is never filled and no polling starts.
		if (UserDB.instance)
		{
			_stone 		= UserDB.instance.stone;
			_labelStone.text = string.Format("{0:n0}", _stone);
			StartCoroutine( UpdateData() );
		}
		
		// 2014. 06. 11 상점 존재 하지 않을 때 처리 
		if(Application.loadedLevelName == "MainMenu" && gameObject.activeSelf == true && itemshopUI == null)
		{
			this.transform.localPosition = new Vector3(641f,-32f,0f);
		}
	}
	
	IEnumerator UpdateData()
	{
		int stoneInLabel = _stone;
		while( true )
		{
			bool bChanged = false;
			if( UserDB.instance.stone != _stone )
			{
				bChanged = true;
				
				_stone 	= UserDB.instance.stone;
				// The step is a twentieth of the gap, at least 1, so a change finishes in about 20
				// frames. For 1000 to 1450, step is 22 and the count takes 21 frames.
				step		= (int)Mathf.Max(1f, (float)Mathf.Abs(_stone - stoneInLabel)/20f);
			}
			if( bChanged )
			{
				// Changes that arrive during this count are picked up only after it reaches the
				// earlier target.
				while( _stone != stoneInLabel )
				{
					if( _stone > stoneInLabel )
					{
						stoneInLabel = Mathf.Min((stoneInLabel + step), _stone);
					}
					else
					{
						stoneInLabel = Mathf.Max(stoneInLabel - step, _stone);
					}
					
					_labelStone.text = string.Format("{0:n0}", stoneInLabel);
					yield return null;
				}
			}
		
			yield return null;
		}
	}
}
