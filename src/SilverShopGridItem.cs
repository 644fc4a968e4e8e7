/*
 * Fills one exchange-history row: background toggle, crystal and silver amounts, and an optional
 * lucky badge.
 */
using UnityEngine;

public class SilverShopGridItem : MonoBehaviour
{
	public GameObject bgImage;
	public GameObject luckyImg;
	public UILabel luckyLabel;
	public UILabel crystalLabel;
	public UILabel silverLabel;

    void Awake()
    {
     
    }

    public void SetItem(bool showBG,int crystal,int silver,int lucky)
    {		
		bgImage.SetActive(showBG);
		crystalLabel.text = crystal.ToString();
		silverLabel.text = silver.ToString();
		// A lucky value of 1 hides the badge; any other value, such as 3, shows it with 3 inserted
		// into the SILVER_SHOP_LUCKY text.
		if(lucky == 1)
		{
			luckyImg.gameObject.SetActive(false);
			luckyLabel.gameObject.SetActive(false);
		}
		else
		{
			luckyImg.gameObject.SetActive(true);
			luckyLabel.gameObject.SetActive(true);
			luckyLabel.text = string.Format(Localization.instance.Get("SILVER_SHOP_LUCKY"),lucky);
		}
	}
}
