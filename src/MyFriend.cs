/*
 * Keeps a friend-request badge in step with UserDB.requestedFriendCount by polling it every frame,
 * and updates the badge only when the count changes. OnMyFriend opens the Friend scene.
 */
using UnityEngine;
using System.Collections;

public class MyFriend : MonoBehaviour {
	public UILabel uiRequestedNotifyCount;
	public GameObject objRequestedNotify;	
	
	private int requestedNotifyCount = 0;	
	
	void Start() {
	    if (UserDB.instance) {
			if (requestedNotifyCount <= 0) {
				objRequestedNotify.SetActive(false);
			}
		
			// Polling starts only when UserDB exists, and it runs for as long as the coroutine
			// lives on this object.
			StartCoroutine(UpdateCount());
		}
	}

	IEnumerator UpdateCount() {
		for (; ;) {
			if (UserDB.instance.requestedFriendCount != requestedNotifyCount) {
				requestedNotifyCount = UserDB.instance.requestedFriendCount;
				
				if (requestedNotifyCount > 0) {
					objRequestedNotify.SetActive(true);
					uiRequestedNotifyCount.text = requestedNotifyCount.ToString();				
				}
				else {
					objRequestedNotify.SetActive(false);
				}
			}
						
			yield return null;
		}
	}

	void OnMyFriend(){
		CommonTools.LoadLevel("Friend");
	}
	
}
