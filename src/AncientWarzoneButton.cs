/*
 * Gives a menu button that opens a character panel or shows a warning, depending on a lock read
 * from its child objects. Init must run first: until then locked stays false and a click opens the
 * panel.
 */
using UnityEngine;

public class AncientWarzoneButton : MonoBehaviour 
{
	public GameObject normalCharacter;
	public GameObject disableButton;

	public bool locked { get; set;}


	public void Init()
	{
		MenuLock menuLock = gameObject.transform.Find("MenuLock").GetComponent<MenuLock>();
		locked = menuLock.IsLock();

		gameObject.transform.Find("Open").gameObject.SetActive(!locked);
		disableButton.gameObject.SetActive(locked);

		// The child SimpleLock gets a range from the Dungeon unlock entry's base id up to a fixed
		// end value.
		SimpleLock simpleLock = gameObject.transform.Find("New").GetComponent<SimpleLock>();
		GameDB.UnlockMenuInfo menu = GameDB.instance.GetUnlockInfoByContentsCode("Dungeon");
		simpleLock.start = (int)menu.pve_base_id;
		simpleLock.end = 5103;
	}

	void OnClick()
	{
		if(locked == false)
		{
			normalCharacter.SetActive(true);
		}
		else
		{
			PvEManager.instance.ShowShortWarning(transform.position);
		}
	}
}
