/*
 * Builds a list of clickable discover entries for one id and type, and turns a click on an entry
 * into a scene load or a shop window. UpdateDiscoverItemList scans the character/weapon discover
 * table, adds one prefab child for each row whose id and type both match, points each child's
 * click at OnClickDiscover and re-lays out the UITable. After a click, a close delegate supplied
 * through SetCloseDelegate may be invoked. DeleteListAll clears the children before a rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiscoverItemView : MonoBehaviour
{
    public GameObject itemPrefab;
    public delegate void DiscoverCloseDelegate();
    private DiscoverCloseDelegate closeDelegate;
	void Start ()
	{
	
	}
    /// <summary>
    /// Returns how many panels were added. A row must match both id == value and type == type: with
    /// rows (id 5, type 1) and (id 5, type 2), a call with (1, 5) adds one panel and returns 1. A
    /// spawned child without DiscoverItemInfo is not counted. Old children are not removed here, so
    /// call DeleteListAll first to avoid duplicates.
    /// </summary>
    public int UpdateDiscoverItemList( int type, int value )
    {
        int count = 0;
        List<GameDB.DiscoverTbl> itemArray = GameDB.instance.GetCharacterWeaponDiscover();
        for( int i = 0 ; i < itemArray.Count ; ++i )
        {
            GameDB.DiscoverTbl discoverInfo = itemArray[i];
            if(discoverInfo.id == value)
            {
                if(itemArray[i].type == type)
                {
                    DiscoverItemInfo itemPanel = CommonTools.AddChild(gameObject, itemPrefab, true).GetComponent<DiscoverItemInfo>();
                    if( itemPanel != null ) 
                    {
                        itemPanel.UpdateInfo( itemArray[i] );
                        itemPanel.SetClickDelegate( new DiscoverItemInfo.DiscoverItemClickDelegate( OnClickDiscover ) );
                        ++count;
                    }            
                }
            }
        }
        // The table is repositioned even when nothing was added.
        GetComponent<UITable>().Reposition();
        
        return count;
    }
    
    private void OnClickDiscover( int type, int value )
    {
        // False only in the DungeonInfo and DungeonStage scenes and true everywhere else. It is
        // passed to LoadLevel for types 1, 4 and 5.
        bool isInBattle = Application.loadedLevelName == "DungeonInfo" || Application.loadedLevelName == "DungeonStage" ? false : true;        
        if( type == 1 )
        {
            // The region, shortcut flag and target stage are written to MemPlayerPrefs before
            // LoadLevel, so they are already in place when the PvE scene loads.
            GameDB.GamePvEBase pveBaseInfo = GameDB.instance.GetPvEBaseInfo(value);         
            MemPlayerPrefs.instance.SetInt("LastBattleRegion", GameDB.instance.GetPvERegion(pveBaseInfo.pveRegionID).ui_region_id);

            MemPlayerPrefs.instance.SetInt("DiscoverShortcut", 1);
            MemPlayerPrefs.instance.SetInt("OpenMap", value);            
            CommonTools.LoadLevel( "PvE", isInBattle, false, false );
        }
        else if( type == 2 )
        {
            // Stores the dungeon id under discoverdungeonid, then loads DungeonList.
            MemPlayerPrefs.instance.SetInt("discoverdungeonid", value);
            CommonTools.LoadLevel( "DungeonList", false, false, false );
        }
        else if( type == 3 )
        {
            ItemShopUI.Show( ITEMSHOPCATEGORY.HONOR_SHOP );
        }
        else if( type == 4 || type == 5)
        {
            CommonTools.LoadLevel( "RandomCharacter", isInBattle, false, false );
        }
        else if( type == 7)
        {
            ItemShopUI.Show( ITEMSHOPCATEGORY.GUILD );
        }
        else if(type == 8)
        {
            ItemShopUI.Show( ITEMSHOPCATEGORY.ARENA );
        }
        
        // Runs only if a delegate was set and the type is not 2. It also runs for types that match
        // no branch above, such as 6, which then do nothing else.
        if( closeDelegate != null )
        {
            if( type != 2)
                closeDelegate();
        }
    }
    
    public void SetCloseDelegate( DiscoverCloseDelegate del )
    {
        closeDelegate = del;
    }
    
    public void DeleteListAll()
    {
        // Passing true includes inactive children, so hidden entries are destroyed too.
        DiscoverItemInfo[] objectArray = GetComponentsInChildren<DiscoverItemInfo>( true );
        foreach( DiscoverItemInfo go in objectArray )
        {
            NGUITools.Destroy( go.gameObject );
        }
        
        GetComponent<UITable>().Reposition();
    }
}
