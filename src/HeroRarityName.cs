/*
 * Tints a character name label by rarity. Awake saves the label's original colour and effect
 * settings. A rarity match swaps in a text colour and a one-unit outline from a table. No match,
 * or a disable call, restores the saved look and still shows the name.
 */
using UnityEngine;
using System;

public class HeroRarityName : HeroRarityUI 
{
    /// <summary>
    /// Rows follow the index from GetRarityInfoIndex; column 0 is the text colour and column 1 is
    /// the outline colour.
    /// </summary>
    static Color32[,] rarityInfoColors = new Color32[,]
    {
        // text, shadow

        // not exist
        {
            Color.white,
            Color.white
        },

        // normal
        {
            Color.white,
            Color.white
        },

        // limited
        {
			new Color32(215, 153, Byte.MaxValue, Byte.MaxValue),
			new Color32(83, 0, 177, Byte.MaxValue)
		},
		
		// special
		{
			new Color32(Byte.MaxValue, Byte.MaxValue, 70, Byte.MaxValue),
			new Color32(137,55,33, Byte.MaxValue)
		}
	};

    UILabel nameLabel;
    Color   nameColor;

    UILabel.Effect effectStyle;
    Color          effectColor;
    Vector2        effectDistance;

    void Awake()
    {
        nameLabel = GetComponent<UILabel>();
        nameColor   =   nameLabel.color;
        effectStyle = nameLabel.effectStyle;
        effectColor = nameLabel.effectColor;
        effectDistance = nameLabel.effectDistance;
    }

    public override void DisableHeroRarityUI(GameDB.CharacterInfo info)
    {
        // A null info blanks the text, because the base class passes null when no character was
        // found.
        nameLabel.text = info == null ? string.Empty : info.name;
        nameLabel.color = nameColor;
        nameLabel.effectStyle = effectStyle;
        nameLabel.effectColor = effectColor;
        nameLabel.effectDistance = effectDistance;
    }

    protected override void _SetHeroRarityUI(GameDB.CharacterInfo info)
    {
        int nIndex = GetRarityInfoIndex(info.ext_data);

        if( nIndex == -1)
        {
            DisableHeroRarityUI(info);
            return;
        }
        nameLabel.text = info.name;
        nameLabel.color  = rarityInfoColors[nIndex, 0];
        nameLabel.effectStyle = UILabel.Effect.Outline;
        nameLabel.effectDistance = Vector2.one;
        nameLabel.effectColor = rarityInfoColors[nIndex, 1];
    }
}
