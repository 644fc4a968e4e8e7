/*
 * After each scene load, fetches GameDB's show/hide entries for that scene and starts one
 * coroutine per entry. Each coroutine waits startTime, finds the parent by name, then sets the
 * child at objectPath active or inactive every deltaTime. Coroutines left from the previous scene
 * are stopped first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnOffManager : MonoSingleton<OnOffManager>
{	
	void Start()
	{
		DontDestroyableOnLoad.Join(this);
	}

	void OnLevelWasLoaded()
	{
		StopAllCoroutines();

		List<GameDB.GameUIOnOffInfo> uiList = GameDB.instance.GetGameUIOnOffInfos(Application.loadedLevelName);

		if(uiList == null)
			return;

		foreach(GameDB.GameUIOnOffInfo info in uiList)
		{
			StartCoroutine(SetActive(info));
		}
	}

	IEnumerator SetActive(GameDB.GameUIOnOffInfo info)
	{
        yield return new WaitForSeconds(info.startTime);
		GameObject parentObj = GameObject.Find(info.parentObject);

		if(parentObj == null)
            yield break;

		// A loopCount of 0 repeats until the next scene load stops the coroutine; loopCount 3
		// applies the state three times.
		for(int i=0; i<info.loopCount || 0==info.loopCount; ++i)
		{
			if(parentObj != null)
			{
				Transform trs = parentObj.transform.FindChild(info.objectPath);

				if(trs != null)
				{
					trs.gameObject.SetActive(info.active);
				}
			}

			yield return new WaitForSeconds(info.deltaTime);
		}
	}
}
