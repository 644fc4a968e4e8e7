/*
 * Shows a character's rarity as an icon on a UISprite. The shared base turns the character's flag
 * data into a table index. The sprite name is then built from that index plus a suffix for the
 * chosen size. The icon is hidden when no rarity flag applies. The last flag data is kept so the
 * inspector can resize the icon during play.
 */
using UnityEngine;

public class HeroRarityIcon : HeroRarityUI
{
    public enum IconSize
    {
        Big,
        Medium,
        Small
    }

    /// <summary>
    /// Suffix for each IconSize value: Big adds nothing, Medium adds "1" and Small adds "2".
    /// </summary>
    private static string[] iconSizeStr = new string[] { string.Empty, "1", "2" };
    private static string[] rarityInfoIconNames = new string[]{
        string.Empty,
        string.Empty,
        "rarity_hero_icon",
		"rarity_special_icon"
	};

	[SerializeField]
	public IconSize size;
   
    [SerializeField]
    private UISprite         icon;
    private CharacterExtData extData;

    private void Awake()
    {
        DisableHeroRarityUI(null);
    }

    public override void DisableHeroRarityUI(GameDB.CharacterInfo info)
    {
        icon.enabled = false;        
    }

	protected override void _SetHeroRarityUI(GameDB.CharacterInfo info)
    {
        SetHeroRarityIcon(info.ext_data, size);
    }

	private void SetHeroRarityIcon( CharacterExtData _ext, IconSize _size )
    {
        if(icon == null)
        {
            return;
        }

        extData = _ext;

        int nIndex = GetRarityInfoIndex(_ext);

        if( nIndex == -1 ) 
        {
            DisableHeroRarityUI(null);

            return;
        }

        icon.enabled = true;
        // For example, index 3 at Small gives "rarity_special_icon2", while indexes 0 and 1 give
        // only the size suffix.
        icon.spriteName = rarityInfoIconNames[nIndex] + iconSizeStr[ (int)_size ];
        icon.MakePixelPerfect();
    }

    public void ChangeSizeByInspector(IconSize _size)
    {
        // During play the last flags passed in are drawn again at the new size; in the editor no
        // character has been set, so the HeroLimited flag is drawn.
        if ( Application.isPlaying )
            SetHeroRarityIcon( extData, _size );
        else
            SetHeroRarityIcon( CharacterExtData.HeroLimited, _size );

    }
}
