using UnityEngine;
using System.Collections;

public class OpenRecPostRender : MonoBehaviour
{
    private IEnumerator OnPostRender()
    {
        yield return new WaitForEndOfFrame ();	
#if UNITY_ANDROID
		if (Application.platform == RuntimePlatform.Android) {
			OpenRecAndroid.EndDraw ();
		}
#endif
	}
}
