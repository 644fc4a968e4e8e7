using UnityEngine;

public class OpenRecPreRender : MonoBehaviour
{
    private void OnPreRender()
    {
#if UNITY_ANDROID
		if (Application.platform == RuntimePlatform.Android) {
			OpenRecAndroid.BeginDraw ();
		}
#endif
	}
}
