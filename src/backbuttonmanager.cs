using UnityEngine;

public class BackButtonManager : MonoBehaviour {

    // Update is called once per frame
    void Update () {
        // In Unity, Escape also reports the Android back key. The app quits when it is released.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // 리턴키를 눌렀을때의 처리 적습니다.

            GameApp.UniqueInstance.Quit();
        }
    }
}
