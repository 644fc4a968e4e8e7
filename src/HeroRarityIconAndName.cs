/*
 * Drives a rarity icon and a rarity name as one unit by passing each set or disable call to both
 * children. If a HorizontalLayoutEx sits on the same object, it is then repositioned so the row
 * follows the icon being shown or hidden.
 */
using UnityEngine;

public class HeroRarityIconAndName : HeroRarityUI 
{
	public HeroRarityIcon	rarityIcon;
	public HeroRarityName  	rarityName;
	
	private HorizontalLayoutEx layout;

    private void Awake()
    {
        layout = GetComponent<HorizontalLayoutEx>();
    }

	public override void DisableHeroRarityUI(GameDB.CharacterInfo info)
	{
		rarityIcon.DisableHeroRarityUI(info);
		rarityName.DisableHeroRarityUI(info);

        if (layout != null)
        {
            layout.Reposition();
        }
	}

	protected override void _SetHeroRarityUI(GameDB.CharacterInfo info)
	{		
		rarityIcon.SetHeroRarityUI(info);
		rarityName.SetHeroRarityUI(info);

        if (layout != null)
        {
            layout.Reposition();
        }
    }

}
