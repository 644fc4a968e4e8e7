using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Grid of battle-log rows; rows are built by Init and shown or hidden each frame by Update, so
/// only rows near the visible area stay active.
/// </summary>
public class ArenaBattleLogGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public void Init(List<ArenaRecord> list)
	{
		// Existing rows are destroyed first, so calling Init twice does not duplicate entries.
		Clear();

		foreach (ArenaRecord record in list)
		{
			GameObject gridItem = CommonTools.AddChild(gameObject, gridItemPrefab, true);
			ArenaBattleLogItem itemScript = gridItem.GetComponent<ArenaBattleLogItem>();
			itemScript.Init(record);
		}

	}

	void Start()
	{
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	public void Clear()
	{
		ArenaBattleLogItem[] list = gameObject.GetComponentsInChildren<ArenaBattleLogItem>(true);
		foreach (ArenaBattleLogItem itemScript in list) {
			NGUITools.Destroy(itemScript.gameObject);
		}
	}

	// 하위 아이템 리스트 SetActive 갱신
	void Update()
	{
		float offset = transform.parent.transform.localPosition.y;
		// Rows whose distance from the panel's scroll offset is within three clip heights stay
		// active; with a 200-high clip, rows up to 600 units away are kept.
		int limitY = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;	// 위아래로 2개 길이만큼 여분 갱신
		GameObject obj = null;
		for (int i = 0; i < transform.childCount; ++i)
		{
			obj = transform.GetChild(i).gameObject;
			// Adding the parent's y offset gives the row's position relative to the scrolled view,
			// so the check follows scrolling.
			float localPositionOffset = Mathf.Abs(obj.transform.localPosition.y + offset);
			if (localPositionOffset <= limitY) {
				obj.SetActive(true);
			}
			else {
				obj.SetActive(false);
			}
		}
	}

	public void ResetPosition()
	{
		gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
