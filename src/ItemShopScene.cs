/*
 * Shows the crystal item shop, routing its back button to OnBack, which closes it for MainMenu.
 */
using UnityEngine;


public class ItemShopScene : MonoBehaviour
{
	void Start()
	{
		ItemShopUI.Show(ITEMSHOPCATEGORY.CRYSTAL);
		ItemShopUI.instance.backButtonClickListener = gameObject;
		ItemShopUI.instance.backButtonClickFunction = "OnBack";
	}
	
	void OnBack()
	{
		ItemShopUI.Close();
		CommonTools.LoadLevel("MainMenu");
	}
}
