/*
 * Shows a single popup of three fixed item rewards. Show closes any existing instance and
 * instantiates the prefab under the given parent or the first UI root's camera. Awake then
 * registers the new copy as instance. Close destroys it and clears the reference.
 */
using UnityEngine;

public class InvitationCouponBoxHelper : MonoBehaviour
{
    private static InvitationCouponBoxHelper _instance = null;

    public static InvitationCouponBoxHelper instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    public EnterRewardSlot slot_0 = null;
    public EnterRewardSlot slot_1 = null;
    public EnterRewardSlot slot_2 = null;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Without a parent, the popup attaches to the camera found under UIRoot.list[0], which must
    /// exist.
    /// </summary>
    public static void Show(Transform parentUI = null)
    {
        if (instance != null)
        {
            Close();
        }

        if (parentUI == null)
        {
            UIRoot uiRoot = UIRoot.list[0];
            Camera screenMainCamera = uiRoot.GetComponentInChildren<Camera>();

            parentUI = screenMainCamera.transform;
        }

        GameObject helper = CommonTools.AddChild(parentUI.gameObject, Resources.Load("Prefabs/UI/Events/InvitationCouponBoxHelper") as GameObject);

        if (helper != null)
        {
            InvitationCouponBoxHelper helperScript = helper.GetComponent<InvitationCouponBoxHelper>();
            helperScript.UpdateInfo();

            UIPanel uiPanel = helper.GetComponent<UIPanel>();
            // Refresh rebuilds the panel after the slot updates.
            uiPanel.Refresh();
        }
    }

    public void UpdateInfo()
    {
        slot_0.UpdateRewardSlot(GiftType.ITEM, 1003, 1);
        slot_1.UpdateRewardSlot(GiftType.ITEM, 1102, 1);
        slot_2.UpdateRewardSlot(GiftType.ITEM, 1101, 1);
    }

    public static void Close()
    {
        if (instance)
        {
            instance.OnClose();
        }

        // Cleared even when no instance existed, so the next Show starts from nothing.
        instance = null;
    }

    public void OnClose()
    {
        NGUITools.Destroy(gameObject);
    }
}
