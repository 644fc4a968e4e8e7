/*
 * Lets the player pick which PvP base map to defend and previews the defense lineup on it. Start
 * builds one list entry per map from GameDB, then selects the base stored in
 * UserDB.pvpWarBuildingInfo.myBaseID. Clicks on entries and RefreshUnit both go through
 * SelectPVPBase, which stores mSelectedBaseIndex and redraws that map's slots. The choice is
 * written back only when this object is destroyed, so until then mSelectedBaseIndex holds a
 * pending value.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPWarBaseSelectScene : MonoBehaviour {
	
	public UITexture bg;
	public UITexture bgCharacterArrangePanel;
	public UITable MapSelectListView;
	public GameObject MapSelectItemTemplate;
	public GameObject CharacterArrangePanel;
	public GameObject CharacterSimpleInfoTemplate;

	public GameObject		baseSelectLock;
	
	/// <summary>
	/// Pending base choice, set on every SelectPVPBase call and compared with myBaseID in
	/// OnDestroy.
	/// </summary>
	public int		mSelectedBaseIndex;

	/// <summary>
	/// Filled once by InitializeMapSelectPanel and walked by SelectPVPBase to set each entry's
	/// selected state.
	/// </summary>
	private List<PVPWarBaseSelectMapItem> mapSelectItems = new List<PVPWarBaseSelectMapItem>();
	
	void Start()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		bgCharacterArrangePanel.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("bg_pattern_1") as Texture;
		
		InitializeMapSelectPanel();

		int baseIdx = UserDB.instance.pvpWarBuildingInfo.myBaseID;
		SelectPVPBase(baseIdx);

		// The lock overlay is shown while a PvP ranking event is valid; its state is set only
		// here, at scene start.
		baseSelectLock.SetActive ( UserDB.instance.IsValidPvpRankingEvent( ) );
	}
	
	//MAP 선택 관련 View초기화
	private void InitializeMapSelectPanel()
	{
		Dictionary<int, GameDB.PVPUserBaseMapInfo>	mapInfos = GameDB.instance.GetPVPUserBaseMapInfos();
		foreach(GameDB.PVPUserBaseMapInfo info in mapInfos.Values)
		{
			GameObject itemObj = CommonTools.AddChild(MapSelectListView.gameObject, MapSelectItemTemplate);
			PVPWarBaseSelectMapItem mapSelectItem = itemObj.GetComponent<PVPWarBaseSelectMapItem>();
			mapSelectItem.SetItem(info.id);
			mapSelectItems.Add(mapSelectItem);

			// Every entry shares one handler, which maps the clicked GameObject back to its map
			// id.
			UIEventListener.Get(mapSelectItem.gameObject).onClick += OnBaseMapItemClick;
		}
		
		// Lays out the entries added above inside the table.
		MapSelectListView.Reposition();
	}

	void OnBaseMapItemClick(GameObject sender)
	{
		PVPWarBaseSelectMapItem item = sender.GetComponent<PVPWarBaseSelectMapItem>();
		// Locked entries and entries whose use mark is showing are ignored, so the current
		// selection stays.
		if (item.LockPanel.activeSelf)
			return;
		
		if(item.UseMark.activeSelf)
			return;
		
		SelectPVPBase(item.mMapID);

	}
	
	void ShowMyBase()
	{
		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.PvP_Preview, false);
	}
	
	void SelectPVPBase(int id)
	{
		mSelectedBaseIndex = id;
		foreach(PVPWarBaseSelectMapItem item in mapSelectItems)
		{
			if(item.mMapID == id)
			{
				item.OnSelected(true);
			}
			else
			{
				item.OnSelected(false);
			}
		}
		
		GameObject curActiveMap = null;
		Dictionary<int, GameDB.PVPUserBaseMapInfo>	mapInfos = GameDB.instance.GetPVPUserBaseMapInfos();
		// Child views are named Map0, Map1 and so on, and a map id is used directly as the child
		// index. Every view is hidden and only Map{id} is shown. For example, with three maps and
		// id 1, Map0 and Map2 are hidden and Map1 becomes curActiveMap.
		for(int i = 0; i < mapInfos.Count ; i++)
		{
			GameObject charactersView = CharacterArrangePanel.transform.FindChild(string.Format("Map{0}", i)).gameObject;
			charactersView.SetActive(false);
			if(i == id)
			{
				charactersView.SetActive(true);
				curActiveMap = charactersView;
			}
		}
		
		// Character entries left from the last selection are removed before new ones are added.
		// Unity's Destroy takes effect at the end of the frame, so the old objects are gone only
		// after this call returns.
		CharacterSimpleInfoPrefab2[] infoObjects = curActiveMap.GetComponentsInChildren<CharacterSimpleInfoPrefab2>();
		foreach(CharacterSimpleInfoPrefab2 info in infoObjects)
		{
			Destroy(info.gameObject);
		}

		// Slots 0 to 5 take the defense unit's characters. A serial above zero marks a filled slot
		// and switches the foothold from FootHold_0 to FootHold_1.
		for (int i = 0; i < 6; i++)
		{
			long characterSrl = UserDB.instance.GetCharacterSrlBySlotID(i, UserDB.instance.defenseUnit);
			GameObject slot = curActiveMap.transform.FindChild(string.Format("Slot{0}", i)).gameObject;
			if (characterSrl > 0) {
				slot.transform.FindChild ( "FootHold_0" ).gameObject.SetActive ( false );
				slot.transform.FindChild ( "FootHold_1" ).gameObject.SetActive ( true );
				
				GameObject obj = CommonTools.AddChild (slot, CharacterSimpleInfoTemplate);
				CharacterSimpleInfoPrefab2 item = obj.GetComponent<CharacterSimpleInfoPrefab2> ();
				item.SetCharacter (characterSrl);

				Vector3 slotScale = slot.transform.localScale;
				// A slot with negative x scale is mirrored; setting the Info child's x scale to -1
				// cancels that, so its contents are not drawn reversed.
				if(slotScale.x < 0.0f)
				{
					obj.transform.FindChild("Info").localScale = new Vector3(-1,1,1);
				}
			} else {
				slot.transform.FindChild ( "FootHold_0" ).gameObject.SetActive ( true );
				slot.transform.FindChild ( "FootHold_1" ).gameObject.SetActive ( false );
			}
		}
		{
			// 용병 설정.
			int mercenary = UserDB.instance.pvpWarBuildingInfo.mercenary;
			{
				{
					{
						// Slot 6 holds the mercenary; -1 means none is set, and then the slot gets
						// no entry.
						if (mercenary > -1)
						{
							GameDB.PVPMercenary info = GameDB.instance.GetPVPMercenaryInfo( mercenary );
							GameObject slot = curActiveMap.transform.FindChild(string.Format("Slot{0}", 6)).gameObject;
							GameObject obj = CommonTools.AddChild ( slot, CharacterSimpleInfoTemplate );
							CharacterSimpleInfoPrefab2 item = obj.GetComponent<CharacterSimpleInfoPrefab2> ();
							item.SetCharacter ( info.character_id , 0, info.character_level, false );

							Vector3 slotScale = slot.transform.localScale;
							if(slotScale.x < 0.0f)
							{
								obj.transform.FindChild("Info").localScale = new Vector3(-1,1,1);
							}
						}
					}
				}
			}
		}

	}
	void OnDestroy()//base를 변경했으면 서버 상에 base별 배치 변경 flag를 갱신한다.
	{
		if(mSelectedBaseIndex != UserDB.instance.pvpWarBuildingInfo.myBaseID)
		{
			UserDB.instance.pvpWarBuildingInfo.myBaseID = mSelectedBaseIndex;
			// The request runs on NetworkCommonHandler because coroutines started on this object
			// stop when it is destroyed. myBaseID is set first, so UserDB matches at once, and the
			// request gets no callback.
			NetworkCommonHandler.instance.StartCoroutine( NetworkManager.instance.RequestSetPVPUserBaseMap( mSelectedBaseIndex , null ) );
		}
	}

	/// <summary>
	/// Redraws the current base's slots, for use after the defense unit or mercenary changes.
	/// </summary>
	public void RefreshUnit()
	{
		SelectPVPBase(mSelectedBaseIndex);
	}
}
