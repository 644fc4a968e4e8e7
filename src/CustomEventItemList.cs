/*
 * Builds a row of reward items from a list of item ids, merging repeats into one entry per id with
 * a count. It also sums an event point total from each item's param1 times its count. It then asks
 * the row's uialigner for the laid-out width and stretches the background sprite to match. Show
 * does not clear earlier entries; RemoveAllItem does that.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomEventItemList : MonoBehaviour {
	
	public GameObject itemList;
	public UISprite bg;
	public UILabel eventPoint;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void RemoveAllItem()
	{
		CustomEventItem[] items = itemList.GetComponentsInChildren<CustomEventItem>(true);
		foreach( CustomEventItem item in items )
		{
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
	}
	
	public void Show(List<object> rewards)
	{
		List<int> dd = new List<int>();
		
		for(int i=0;i<rewards.Count;++i)
		{
			// Each entry goes through Convert.ToInt32, so boxed numbers of any numeric type are
			// accepted, and a value that cannot be converted throws.
			int itemid = System.Convert.ToInt32(rewards[i]);
			
			dd.Add(itemid);
		}
		
		dd.Sort();
		
		// For ids [7, 3, 7] the dictionary ends as 3→1 and 7→2.
		Dictionary<int, int> rv = new Dictionary<int, int>();
		
		for(int i=0;i<dd.Count;++i)
		{
			int itemid = dd[i];
			if(rv.ContainsKey(itemid) == true)
			{
				int prev = rv[itemid];
				rv[itemid] = prev + 1;
			}
			else
			{
				rv.Add(itemid, 1);
			}
		}
		
		int cash = 0;
		
		foreach(KeyValuePair<int, int> kv in rv)
		{			
			GameObject obj = CommonTools.AddChild(itemList, (GameObject)Resources.Load("Prefabs/Common/CustomItem"));
			CustomEventItem item = obj.GetComponent<CustomEventItem>();
			item.Init(kv.Key, kv.Value);
			
			int itemid = kv.Key;
			int count = kv.Value;
			
			GameDB.ItemInfo it = GameDB.instance.GetItemInfo(itemid);
			// An id missing from GameDB still gets an item shown but adds nothing to the total;
			// param1 50 with count 2 adds 100.
			if(it != null)
			{
				cash += (it.param1 * count);
			}
		}
		
		uialigner aligner = itemList.GetComponent<uialigner>();
		float width = aligner.Refresh();
		
		width += 30f;
		
		bg.transform.localScale = new Vector3(width, bg.transform.localScale.y, bg.transform.localScale.z); 
		
		eventPoint.text = cash.ToString();
		
	}
	
	public void OnClickHelpBtn()
	{
		string str = Localization.instance.Get("GAME_RESULT_ENVENT_POINT_TIP");
		
		// The tooltip width comes from this GameObject's name length times 17, and the next line
		// moves the tooltip by a fixed offset from the object's position.
		ToolTipMessage message = ToolTipMessage.SetMessage(str, transform.position, UIWidget.Pivot.Left, name.Length * 17);
		
		message.transform.localPosition += new Vector3(-60.0f, 107.0f, -60.0f);
	}

}
