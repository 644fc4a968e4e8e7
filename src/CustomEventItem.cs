/*
 * Shows one reward item as a slot icon plus an "x<count>" label, and spawns the slot from
 * templatePrefab as a child.
 */
using UnityEngine;

public class CustomEventItem : MonoBehaviour {
	
	public UILabel Label;
	public GameObject templatePrefab;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Init(int itemid, int count)
	{
		Label.text = "x" + count.ToString();
		GameObject newObject = CommonTools.AddChild(gameObject, templatePrefab);
		// The slot itself is given count 1, so the total appears only in the label.
		newObject.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.ITEM, itemid, 1, false);

	}


}
