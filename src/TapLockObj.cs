/*
 * Forwards a press-down on this object to its parent as OnPressLockObject, ignoring releases and
 * parentless objects.
 */
using UnityEngine;

public class TapLockObj : MonoBehaviour {

    void OnPress(bool pressed)
    {
        if (null == base.transform.parent) return;

        if (pressed == true) // down
        {
            base.transform.parent.gameObject.SendMessage("OnPressLockObject", SendMessageOptions.DontRequireReceiver);
        }
    }
}
