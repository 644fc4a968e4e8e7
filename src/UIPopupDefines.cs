/// <summary>
/// Popup result and button-layout enums, plus a delegate for shop purchase confirmation.
/// </summary>
public enum UIPopupState
{
	SUBMIT = 0,
	CANCEL,
	THIRD
}

public enum UIPopupType
{
	OK = 0,
	YN,
	THIRD
}

public delegate void ItemShopBuyConfirmDelegate(UIPopupState state, int productID);
