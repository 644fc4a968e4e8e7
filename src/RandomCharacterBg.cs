/*
 * Sets up the summon background: swaps the tiled texture for one named by a game setup entry,
 * scales its UVs to this object's size, and loads a fixed gradation texture.
 */
using UnityEngine;

public class RandomCharacterBg : MonoBehaviour 
{
	public UITexture tileBg;
	public UITexture gradationBg;

	void Start()
	{
		if(tileBg != null)
		{
			Texture tileTexture = tileBg.mainTexture;
			UserDB.GameSetupInfo gs = UserDB.instance.GetGameSetup("randomcharacterbg");
			if(gs != null)
			{
				Texture newTexture = AssetBundleManager.instance.LoadBackgroundImage(gs.value1) as Texture;
				if(newTexture != null)
				{
					tileBg.mainTexture = newTexture;
				}
			}

			// Checks the texture the widget had before the swap, so UVs stay unscaled if it
			// started with none.
			if(tileTexture != null)
			{
				Vector3 localScale = transform.localScale;

				Vector2 parentScale = new Vector2(114f, 166f);
				// Scale x 228 gives UV width 2 and left edge -1, centering the UV range on zero.
				Vector2 bgTexScale = new Vector2(localScale.x / parentScale.x, localScale.y / parentScale.y);

				tileBg.uvRect = new Rect(-bgTexScale.x * 0.5f, -bgTexScale.y * 0.5f, bgTexScale.x, bgTexScale.y);
			}
		}

		if(gradationBg != null)
		{
			Texture gradationTexture = AssetBundleManager.instance.LoadBackgroundImage("pve_crazy_effect_red") as Texture;
			gradationBg.mainTexture = gradationTexture;
		}
	}
}
