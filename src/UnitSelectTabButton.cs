/*
 * Tab button for one team. Selecting disables the button and turns its label white, and
 * deselecting re-enables it with a 194,149,124 label. Awake shows the "Lock" child for teams above
 * 0 only while their slot is not released.
 */
using UnityEngine;

public class UnitSelectTabButton : MonoBehaviour
{
	public UIImageButton button;

	public int unitIndex = -1;

	TweenAlpha twAlphaArrow;
	TweenPosition twPosArrow;
	UISprite arrowSprite;

	void Awake()
	{
		UpdateLock();
	}
	
	public void SelectButton(bool flag)
	{
		button.isEnabled = !flag;
		UILabel label = transform.Find("Label").GetComponent<UILabel>();
		label.color = (button.isEnabled) ? new Color32( 194, 149, 124, 255) : new Color32( 255, 255, 255, 255 );
	}

	void UpdateLock()
	{
		if( unitIndex > 0 )
		{
			if( UserDB.instance.IsReleaseUnitSlot(unitIndex) )
			{
				if( transform.FindChild("Lock") != null )
				{
					transform.FindChild("Lock").gameObject.SetActive(false);
				}
			}
			else
			{
				if( transform.FindChild("Lock") != null )
				{
					transform.FindChild("Lock").gameObject.SetActive(true);
				}
			}
		}
	}
}
