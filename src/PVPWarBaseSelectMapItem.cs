/*
 * One entry in the PVP base map picker. SetItem reads the base map info by id and sets the image
 * and name. It shows the lock panel with the required level when the user is below it. It also
 * shows an attribute icon from the maptype of the linked MapInfo. OnSelected toggles the use mark
 * and the selection frame together.
 */
using UnityEngine;

public class PVPWarBaseSelectMapItem : MonoBehaviour {
	
	/// <summary>
	/// Kept so the picker can read back which map this entry holds.
	/// </summary>
	public int mMapID;
	public UISprite bg;
	public GameObject LockPanel;
	public GameObject UseMark;
	public UITexture MapTexture;
	public UILabel MapNameLabel;
    public GameObject SelectFrame;

    public GameObject Attribute;
    public UISprite attributeIcon;
    
    
	public void SetItem(int mapId)
    {
        mMapID = mapId;
        GameDB.PVPUserBaseMapInfo puInfo = GameDB.instance.GetPVPUserBaseMapInfo(mapId);

        MapTexture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(puInfo.image) as Texture;
        MapNameLabel.text = puInfo.name;
        // Example: a user at level 9 on a map with limit_lv 10 gets the lock panel, and its
        // LevelLabel child shows "10".
        if (UserDB.instance.level < puInfo.limit_lv)
        {
            LockPanel.SetActive(true);
            LockPanel.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = puInfo.limit_lv.ToString();
        }

        // The attribute icon comes from a second lookup using the map_id stored in the base map
        // info.
        GameDB.MapInfo mapinfo = GameDB.instance.GetMapInfo(puInfo.map_id);
        if (mapinfo != null)
        {
            // A negative maptype, or no MapInfo at all, hides the attribute icon.
            if (mapinfo.maptype < 0)
            {
                Attribute.SetActive(false);
            }
            else
            {
                Attribute.SetActive(true);

                attributeIcon.spriteName = GetMapTypeSpriteName(mapinfo.maptype);
            }
        }
        else
        {
            Attribute.SetActive(false);
        }
	}
	
    public void OnSelected(bool select)
    {
        UseMark.SetActive(select);

        if (select)
        {
            SelectFrame.SetActive(true);
        }
        else
        {
            SelectFrame.SetActive(false);
        }
    }

    /// <summary>
    /// Maps types 0 to 4 to sprite names. Any other value returns an empty string.
    /// </summary>
    string GetMapTypeSpriteName(int mapType)
    {
        string str = string.Empty;
        switch (mapType)
        {
            case 0: str = "icon_map_lake"; break;
            case 1: str = "icon_map_forest"; break;
            case 2: str = "icon_map_desert"; break;
            case 3: str = "icon_map_snow"; break;
            case 4: str = "icon_map_mountain"; break;
        }

        return str;
    }
}
