/*
 * With releaseBuild fixed at false, Awake deactivates and destroys this object; the else branch
 * would load "Init" if no level had been recorded.
 */
using UnityEngine;

public class DebugRoot : MonoBehaviour
{
	void Awake()
	{
		bool releaseBuild = false;
		if (releaseBuild == false)
		{
			this.gameObject.SetActive(false);
			Destroy(this.gameObject);
		}
		else
		{
			string startUpSceneName = "Init";
			if (string.IsNullOrEmpty(CommonTools.LastLoadedLevelName) && Application.loadedLevelName != startUpSceneName)
			{
				Application.LoadLevel(startUpSceneName);
			}
		}
	}
}
