/*
 * Shows the lock sprite only when stage start is completed and stage end is not. Both ids are read
 * in Start, so they must be set before then.
 */
using UnityEngine;

public class SimpleLock : MonoBehaviour 
{
	public int start { get; set; }
	public int end { get; set; }

	public void Awake()
	{
	}

	public void Start()
	{
		UISprite lockIcon = this.gameObject.GetComponent<UISprite>();
		UserDB.UserPvECompletionInfo userPveStartInfo = UserDB.instance.GetPvECompletionInfo( start );
		UserDB.UserPvECompletionInfo userPveEndInfo = UserDB.instance.GetPvECompletionInfo( end );

		// If start is not completed, the icon is hidden even though end is also incomplete.
		if (userPveStartInfo == null)
			lockIcon.enabled = false;
		else if (userPveEndInfo != null)
			lockIcon.enabled = false;
		else
			lockIcon.enabled = true;
	}
}
