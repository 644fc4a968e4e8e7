/*
 * Popup holding the reward table; the grid is filled in Awake, before the grid's own Start resets
 * the scroll.
 */
using UnityEngine;

public class ArenaRewardTablePopup : MonoBehaviour
{
	public ArenaRewardGridView gridView;
	
	private void Awake()
	{
		gridView.Init();
	}
	
	private void Reposition()
	{
		GetComponentInChildren<UIDraggablePanel>().ResetPosition();
	}
	
	public void OnClose()
	{
		Destroy(gameObject);
	}
}
