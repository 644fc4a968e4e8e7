/*
 * One fusion slot holding a character serial, where 0 means empty. SetItem shows the sprite
 * through the UnitDisplaySlot cached in Start, so it depends on Start having run; RemoveItem hides
 * the sprite and zeroes the serial.
 */
using UnityEngine;

public class CompositionuUnit : MonoBehaviour {
	public GameObject selectCursor;
	public GameObject unitSprite;


	public long objectserial { get; private set; }
	private UnitDisplaySlot unitSpriteObj;

	// Use this for initialization
	void Awake ()
	{
		objectserial = 0 ;
		selectCursor.SetActive(false);
	}

	void Start()
	{
		unitSpriteObj = unitSprite.GetComponent<UnitDisplaySlot>();
		unitSprite.SetActive(false);
	}

	public void SetItem(long serial)
	{
		objectserial = serial;
		unitSprite.SetActive(true);

		unitSpriteObj.SetCharacter(objectserial, UnitDisplaySlot.Option.Init);
	}

	public void RemoveItem()
	{
		unitSprite.SetActive(false);
		objectserial = 0;
	}

	public void ShowCursor(bool t)
	{
		selectCursor.SetActive(t);
	}
}
