/*
 * Gives both the lower and the upper mesh material the background texture named by the
 * "randomcharacterbg" game setup. If either renderer, the setup or the texture is missing, the
 * materials keep their current textures.
 */
using UnityEngine;

public class RandomCharacterSummonBg : MonoBehaviour 
{
	public MeshRenderer down;
	public MeshRenderer up;

	// Use this for initialization
	void Start () 
	{
        if (down != null && up != null)
        {
            UserDB.GameSetupInfo gameSetup = UserDB.instance.GetGameSetup("randomcharacterbg");
            if (gameSetup != null)
            {
                Texture tex = AssetBundleManager.instance.LoadBackgroundImage(gameSetup.value1) as Texture;
                if (tex != null)
                {
                    down.material.mainTexture = tex;
                    up.material.mainTexture = tex;
                }
            }
        }
	}
}
