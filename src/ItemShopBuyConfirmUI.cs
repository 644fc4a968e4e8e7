/*
 * Purchase-confirm popup: Show instantiates it under the first UIRoot's camera with a result
 * callback and a product. Either button destroys the popup and reports the choice.
 */
using UnityEngine;


public class ItemShopBuyConfirmUI : MonoBehaviour
{
	public UIImageButton						okButton;
	public UIImageButton						cancelButton;
	public ItemShopGridItem						itemInfo;
	public ItemShopBuyConfirmDelegate			resultDelegate;

	public static void Show(ItemShopBuyConfirmDelegate OnResult, int productID)
	{
		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();

		GameObject obj = CommonTools.AddChild(
			cam.gameObject,
			Resources.Load("Prefabs/UI/@ItemShop/ItemShopBuyConfirmUI") as GameObject);
		obj.GetComponent<ItemShopBuyConfirmUI>().resultDelegate = OnResult;
		obj.GetComponent<ItemShopBuyConfirmUI>().SetProductInfo(productID);
	}
	// Use this for initialization
	void Start () {
		// Both buttons share one handler, which tells them apart by GameObject name.
		UIEventListener.Get(okButton.gameObject).onClick += OnButtonClick;
		UIEventListener.Get(cancelButton.gameObject).onClick += OnButtonClick;
	}

	public void SetProductInfo(int productID)
	{
		itemInfo.SetProduct(productID);
	}

	void OnButtonClick(GameObject sender)
	{
		// Names other than BtnCancel and BtnOk do nothing. Destroy is deferred to the end of the
		// frame, so itemInfo can still be read for the callback.
		if (sender.name == "BtnCancel")
		{
			Destroy(this.gameObject);
			resultDelegate(UIPopupState.CANCEL, itemInfo.productID);
		}
		else if (sender.name == "BtnOk")
		{
			Destroy(this.gameObject);
			resultDelegate(UIPopupState.SUBMIT, itemInfo.productID);
		}
	}
}
