/*
 * Fills one level card of the tax storage, skipping any label or sprite not assigned. The recovery
 * label shows tax_recovery times 60, 24 and 3.5, so a recovery of 10 reads "50,400".
 */
using UnityEngine;

public class PVPWarTaxStorageInfoPrefab : MonoBehaviour
{
    public UILabel capacityLabel;
    public UILabel recoveryLabel;
    public UILabel levelLabel;
    public UISprite bankSprite;


    public void SetInfo(GameDB.PVPTaxStorageInfo info, int diffRecovery = 0)
    {
        if (capacityLabel)
            capacityLabel.text = string.Format("{0:n0}", info.capacity);
        if (recoveryLabel)
        {
            string gold = string.Format("{0:n0}", info.tax_recovery * 60 * 24 * 3.5f);
            recoveryLabel.text = gold;
        }

        if (levelLabel)
            levelLabel.text = string.Format(Localization.instance.Get("STEP_VALUE"), info.tax_storage_level + 1);

        if (bankSprite)
            bankSprite.spriteName = info.image;
    }
}
