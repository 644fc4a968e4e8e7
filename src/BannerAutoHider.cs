using UnityEngine;

/// <summary>
/// 목적: 배너가 떠 있을 때 팝업UI가 열리면 자동으로 숨긴다.
/// 설명:트래커의 상태에 대한 체크를 한다.
/// </summary>
public class BannerAutoHider : MonoBehaviour {

    WebViewBanner banner;
    
	// Use this for initialization
	void Awake() {
        banner = GetComponent<WebViewBanner>();
        // Subscribing in Awake and removing in OnDestroy keeps the singleton from calling a
        // destroyed hider.
        UIPopupTracker.instance.popupEvent.handler += OnTrack;

        // Popups already open before this object existed raise no event, so the current count is
        // applied at once.
        int count = UIPopupTracker.instance.popupCount;
        if (count > 0)
            OnTrack(count);
        
	}

    void OnDestroy() {
        UIPopupTracker.instance.popupEvent.handler -= OnTrack;
    }
    void OnTrack(int count) {
         
        // Hide and Show run only when visibility actually changes; a negative count does nothing.
        if (this == null || banner.gameObject == null) return;

        if (count > 0) {
            if (banner.visible) {
                banner.Hide();
                CommonTools.Log("Banner hide");
            }
        } else if (count == 0) {
            if (banner.visible == false) {
                banner.Show();
                CommonTools.Log("Banner show");
            }
        }
    }
}
