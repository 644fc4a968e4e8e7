/*
 * Shows friend names as rows of a grid. Start pre-creates ten rows from itemPrefab. UpdateList
 * grows the row count to fit the list, writes each name into the matching child's label and
 * repositions the UIGrid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendListView : MonoBehaviour 
{
	public GameObject itemPrefab;

	/// <summary>
	/// Number of rows built at Start. Rows are never destroyed, so the grid never drops below this
	/// count, even for an empty list.
	/// </summary>
	private int _minCount = 10;

	private void Start()
	{
		for (int i=0; i<_minCount; i++)
		{
			GameObject go = CommonTools.AddChild(gameObject, itemPrefab);
		}
	}

	public void UpdateList(List<object> friendList)
	{
		// Rows are only added, never removed. Extra old rows have their labels cleared.
		if (transform.childCount < friendList.Count) {
			int addCount = friendList.Count - transform.childCount;
			for (int i=0; i < addCount; i++) {
				GameObject go = CommonTools.AddChild(gameObject, itemPrefab);
			}
		}

		// Each entry must be a Dictionary holding "friendName", and child i shows entry i.
		for (int i=0; i<friendList.Count; i++) 
		{
			Dictionary<string, object> friend = friendList[i] as Dictionary<string, object>;
			Transform t = this.transform.GetChild(i);
			t.GetComponentInChildren<UILabel>().text = Convert.ToString(friend["friendName"]);
		}

		// For example, with 12 rows and 8 friends, rows 8 to 11 keep their objects but show blank
		// labels.
		for (int i=friendList.Count; i<transform.childCount; i++)
		{
			transform.GetChild(i).GetComponentInChildren<UILabel>().text = "";
		}
	
		gameObject.GetComponent<UIGrid>().Reposition();
	}

}
