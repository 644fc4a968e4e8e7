/*
 * Asks the server for the current user's tutorial progress on start and loads a scene from the
 * returned stage: Intro for 0, SelectCharacter for 1, MainMenu for anything higher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckTutorial : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return base.StartCoroutine(NetworkManager.instance.RequestGetTutorial(UserDB.instance.gsn, new NetworkManager.ResultHandler(this.OnTutorialResult)));
		yield break;
	}

	private void OnTutorialResult(Dictionary<string, object> result, string error)
	{
		// An error, a missing TUTORIAL key or a negative value loads no scene, so the current
		// scene stays.
		if (string.IsNullOrEmpty(error))
		{
			if (result.ContainsKey("TUTORIAL"))
			{
				int num = Convert.ToInt32(result["TUTORIAL"]);
				if (num == 0)
				{
					CommonTools.LoadLevel("Intro", false, true, false);
				}
				else if (num == 1)
				{
					CommonTools.LoadLevel("SelectCharacter", false, true, false);
				}
				else if (num > 1)
				{
					CommonTools.LoadLevel("MainMenu", true, false, false);
				}
			}
		}
	}
}
