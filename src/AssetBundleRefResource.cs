/*
 * On Start, fills this object's own widget or sprite from an asset picked by type and assetName
 * through AssetBundleManager. Weapon and Background set a UITexture's texture. Character copies
 * animation and color from the loaded prefab's tk2dAnimatedSprite and plays it. MapObject copies
 * the sprite collection and sprite id.
 */
using UnityEngine;


// 에셋번들에서 로드해서 붙이는 객체
public class AssetBundleRefResource : MonoBehaviour {

	
	public enum AssetBundleType
	{
		Weapon,
		Background,
		Character,
		MapObject
	}

	public AssetBundleType type;
	public string assetName;

	// Use this for initialization
	void Start () {
		switch(type)
		{
		case AssetBundleType.Weapon:
			UITexture weapon_widget = GetComponent<UITexture>();
			// Without a UITexture the asset is not loaded at all.
			if(weapon_widget)
			{
                weapon_widget.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(assetName) as Texture;
			}
				break;
			
		case AssetBundleType.Background:
			UITexture widget = GetComponent<UITexture>();
			if(widget)
			{
                widget.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(assetName) as Texture;
			}
				break;
		case AssetBundleType.Character:
			//character load part
			tk2dAnimatedSprite animatedSprite = GetComponent<tk2dAnimatedSprite>();
			// When the asset is found, both this object and the loaded prefab must have a
			// tk2dAnimatedSprite.
			GameObject characterObj = AssetBundleManager.instance.LoadCharacterAsset(assetName);
			if(characterObj != null)
			{
				tk2dAnimatedSprite chaSprite = characterObj.GetComponent<tk2dAnimatedSprite>();
				animatedSprite.anim = chaSprite.anim;
                animatedSprite.color = chaSprite.color;
				animatedSprite.Play();
			}
			break;
		case AssetBundleType.MapObject:
			tk2dSprite mapObjSpt = GetComponent<tk2dSprite>();
			var mapObjAssetObj = AssetBundleManager.instance.LoadMapObjectAsset(assetName) as GameObject;
			// A missing map asset leaves the sprite unchanged.
			if(mapObjAssetObj != null)
			{
				var assetSpt = mapObjAssetObj.GetComponent<tk2dSprite>();
				mapObjSpt.Collection = assetSpt.Collection;
				mapObjSpt.spriteId = assetSpt.spriteId;
			}	
			break;
			
		}
	}
}
