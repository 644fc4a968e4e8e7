/*
 * Sets a UITexture to the logo found under the current localized resource folder, and hides the
 * object when it has no UITexture.
 */
using UnityEngine;

// 언어 설정에 따른 로고 텍스쳐 변경
public class LocalizedLogo : MonoBehaviour 
{
	void Start () 
	{
		UITexture uiTexture = GetComponent<UITexture>();
		if (uiTexture != null) 
		{
			uiTexture.mainTexture = GetLogoTexture();
		} else {
			gameObject.SetActive(false);
		}
	}
	
	
	public static Texture GetLogoTexture()
	{
		// The as-cast yields null when nothing loads or the asset is not a Texture.
		return Resources.Load(LaunchEnv.localizedResourcePath + "/Images/logo") as Texture;
	}
}
