/*
 * End-of-tween actions called by method name: hide, destroy, destroy after three seconds, or
 * destroy the parent.
 */
using UnityEngine;

public class TweenCommonEventReceiver : MonoBehaviour {
	
	public UITweener tweener;
	
	void TweenAfterDisable()
	{
		gameObject.SetActive(false);
	}
	
	void TweenAfterDestroy()
	{
		Destroy(gameObject);
	}

	void TweenAfterDestroyDelay3sec()
	{
		Destroy(gameObject, 3f);
	}
	
	void TweenAfterDestroyParent()
	{
		Destroy(transform.parent.gameObject);
	}
}
