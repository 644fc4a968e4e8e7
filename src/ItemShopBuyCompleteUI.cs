/*
 * Purchase-complete popup: Show instantiates the prefab under the first UIRoot's camera and fills
 * in the product, and the OK button destroys it.
 */
using UnityEngine;

public class ItemShopBuyCompleteUI : MonoBehaviour
{
	public UIImageButton						okButton;
	public ItemShopGridItem						itemInfo;
	public UILabel								completeMessage;

	public static void Show(int productID)
	{
		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		Transform mainUITrm = cam.transform;

		GameObject obj = CommonTools.AddChild(
			mainUITrm.gameObject,
			Resources.Load("Prefabs/UI/@ItemShop/ItemShopBuyCompleteUI") as GameObject);
		// SetProductInfo runs at once, before the popup's Start registers the OK listener.
		obj.GetComponent<ItemShopBuyCompleteUI>().SetProductInfo(productID);
	}

	// Use this for initialization
	void Start () {
		UIEventListener.Get(okButton.gameObject).onClick += OnButtonClick;
	}

	public void SetProductInfo(int productID)
	{
		// The localized format gets the shop table's product name as argument {0}.
		completeMessage.text = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG01"),GameDB.instance.GetItemShopProductInfo(productID).product_name);
		itemInfo.SetProduct(productID);

	}

	void OnButtonClick(GameObject sender)
	{
		Destroy(this.gameObject);
	}
}
