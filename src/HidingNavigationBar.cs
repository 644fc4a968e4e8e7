using UnityEngine;

/// <summary>
/// 네비게이션 바 숨기기
/// </summary>
public class HidingNavigationBar : MonoSingleton<HidingNavigationBar>
{
	void Start() {
		DontDestroyableOnLoad.Join (this);
	}
	/// <summary>
	/// 앱을 다시 켤 때마다 체크
	/// </summary>
	/// <param name="focusStatus">If set to <c>true</c> focus.</param>
	private void OnApplicationFocus(bool focusStatus) {
		// Regaining focus, for example on returning to the app, can bring the bar back, so it is
		// hidden again.
		if(focusStatus){
			DisableSystemUI.DisableNavUI ();	
		}
	}
}
