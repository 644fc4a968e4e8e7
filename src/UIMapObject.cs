using UnityEngine;

/// <summary>
/// A map object (a PvP defence tower) drawn inside an NGUI panel: its 2D Toolkit sprite shows the sprite of the
/// map object's prefab, at the UI's own scale.
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class UIMapObject : MonoBehaviour
{
	public void SetMapObject(string prefabName)
	{
		GameObject prefab = AssetBundleManager.instance.LoadMapObjectAsset(prefabName) as GameObject;
		tk2dSprite source = prefab != null ? prefab.GetComponent<tk2dSprite>() : null;
		if (source == null)
		{
			CommonTools.LogError("UIMapObject: no map object " + prefabName);
			return;
		}
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		sprite.Collection = source.Collection;
		sprite.spriteId = source.spriteId;
	}

	public void SetColor(Color32 color)
	{
		GetComponent<tk2dSprite>().color = color;
	}
}
