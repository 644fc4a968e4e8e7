/*
 * Destroys its object on the first frame in which no own or child tweener found at Start is
 * enabled.
 */
using UnityEngine;

public class TweenEndDestroy : MonoBehaviour {
	
	UITweener[] tweeners;
	
	void Start()
	{
		tweeners = GetComponentsInChildren<UITweener>();
	}
	
	void Update()
	{
		foreach (var tweener in tweeners) {
			if (tweener.enabled)
			{
				return;
			}
		}
		Destroy(gameObject);
		
	}
}
