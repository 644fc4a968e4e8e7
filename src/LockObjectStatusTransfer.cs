/*
 * On each enable, asks the first MenuLock in this object or its children to run HideLockedBtn; a
 * missing receiver raises no error.
 */
using UnityEngine;

public class LockObjectStatusTransfer : MonoBehaviour
{
	private void OnEnable()
	{
		MenuLock menulock = GetComponentInChildren<MenuLock>();
		
		if (null == menulock)
		{
			return;
		}
		
		menulock.gameObject.SendMessage("HideLockedBtn", SendMessageOptions.DontRequireReceiver);
	}
}
