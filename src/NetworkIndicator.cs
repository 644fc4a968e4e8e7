/*
 * Shows and removes a network waiting screen through static calls. Init first stops any pending
 * close coroutine on an existing instance. When no instance exists, it adds the waiting-screen
 * prefab under the first UIRoot's camera and starts its label's alpha tween. Close waits 0.1 s of
 * unscaled time, then destroys the instance's object and clears it, so an Init inside that window
 * cancels the close.
 */
using UnityEngine;
using System.Collections;

public class NetworkIndicator : MonoBehaviour
{
    static GameObject thisUI;

    static private NetworkIndicator _instance;

    static public NetworkIndicator instance
    { 
        get 
        {
            return _instance; 
        }
        set 
        {
            _instance = value;
        }
    }

    //-----------------------------------------------------------------------------------
    void Awake()
    {
        // Only the first instance to wake is kept; later ones do not replace it.
        if(_instance == null)
        {
            _instance = this;
        }
    }

    //-----------------------------------------------------------------------------------
    static public void Init()
    {
        if (instance != null)
            instance.StopAllCoroutines();   /// 기존 코루틴 종료.

        if (instance == null)
        {
            // Without any UIRoot, nothing is shown.
            if (UIRoot.list.Count <= 0)
                return;

            UIRoot uiRoot = UIRoot.list[0];
            Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
            thisUI = CommonTools.AddChild(uiCamera.gameObject, Resources.Load("Prefabs/Common/NetworkWaitingScreen") as GameObject);

            TweenAlpha tweenAlpha = thisUI.transform.Find("Label").transform.GetComponent<TweenAlpha>();
            tweenAlpha.Play(true);
        }
    }

    //-----------------------------------------------------------------------------------
    static public void SetMessage(string msg)
    {
        if (thisUI)
        {
        }
    }

    //-----------------------------------------------------------------------------------
    static public void Close()
    {
        if (instance != null)
        {
            // Runs the coroutine on the instance, so destroying that object also stops any close
            // still pending.
            instance.StartCoroutine(instance.CouroutineClose());
        }
    }

    //-----------------------------------------------------------------------------------
    public IEnumerator CouroutineClose()
    {
        yield return CommonTools.WaitForSecondNonTimescale(0.1f);

        if (instance)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }
}
