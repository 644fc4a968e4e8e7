/*
 * Fills a tower stats panel from one GameDB tower row and a durability percentage. Every label
 * except mapobjectUI is optional, so one script serves both the larger and smaller prefabs.
 */
using UnityEngine;

public class PVPWarDefenseTowerInfoPrefab : MonoBehaviour {

	public UIMapObject mapobjectUI;
	public UILabel defLabel;
	public UILabel hpLabel;
	public UILabel powerLabel;
	public UILabel fireCountLabel;
	public UISlider		durabilityBar;
	public UILabel		durabilityLabel;
	public UILabel	abilityPercentLabel;
	public UILabel		nameLabel;
	
	public void SetInfo(GameDB.PVPDefenseTowerInfo info, int durability = 0)
	{
		mapobjectUI.SetMapObject(info.prefab_name);
		if(defLabel) defLabel.text = info.defense.ToString();
		if(hpLabel) hpLabel.text = info.hp.ToString();
		if(powerLabel) powerLabel.text = info.power.ToString();
		if(fireCountLabel) fireCountLabel.text = info.fire_count.ToString();
		
		if(durabilityLabel)
			durabilityLabel.text = string.Format("{0}%", durability);
		
		float normalize = (float)durability / 100;
		
		if(abilityPercentLabel)
		{
			// Below 30% durability the ability reads 0%: durability 25 shows 0%, and 30 shows 30%.
			// The bar and the durability label still show the real value.
			if(normalize >= 0.3f)
				abilityPercentLabel.text = string.Format("{0}%", (int)(normalize * 100));
				
			else
				abilityPercentLabel.text = string.Format("{0}%", 0);
		}
		
		if(durabilityBar)
			durabilityBar.sliderValue = normalize;
		
		if(nameLabel)
			nameLabel.text = info.towerName;
	}
}
