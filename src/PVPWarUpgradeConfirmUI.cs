/*
 * A confirmation popup for a PVP war upgrade that shows a before view, an after view and the
 * silver cost. Show replaces any open popup, parents the two given objects into its slots, and
 * keeps the callback, parameter and cost. OnOk calls the callback with the cost first and the
 * parameter second, then destroys the popup.
 */
using UnityEngine;

public class PVPWarUpgradeConfirmUI : MonoBehaviour
{
    public delegate void OkClickDelegate(params object[] args);

    public UILabel costLabel;
    public GameObject beforeParent;
    public GameObject afterParent;
    public HorizontalLayout layoutBtn;
    public HorizontalLayout layoutValue;
    public BackgroundSizeSetup backSizeSetup;


    private OkClickDelegate mOkDelegate;
    private object mParam;
    int mCost;


    private bool isStart;
    /// <summary>
    /// Layout runs once, on the first frame after Show has placed both views and set the label. The
    /// value row, the background width and the buttons are arranged in that order.
    /// </summary>
    void Update()
    {
        if (isStart == false)
        {
            if (layoutValue != null)
            {
                layoutValue.Reposition();
            }
            if (backSizeSetup != null)
            {
                backSizeSetup.SetBackgroundWidth();
            }
            if (layoutBtn != null)
            {
                layoutBtn.Reposition();
            }
            isStart = true;
        }
    }

    private static PVPWarUpgradeConfirmUI _instance;
    public static PVPWarUpgradeConfirmUI instance
    {
        get { return _instance; }
        set { _instance = value; }
    }


    void Awake()
    {
        instance = this;
    }


    public static void Close()
    {
        instance.OnClose();
    }


    public void OnClose()
    {
        instance = null;
        NGUITools.Destroy(gameObject);
    }


    public void OnOk()
    {
        mOkDelegate(mCost, mParam);
        OnClose();
    }


    public static PVPWarUpgradeConfirmUI Show(int cost, GameObject beforePrefab, GameObject afterPrefab, OkClickDelegate onOkClick, object param)
    {
        if (instance != null)
            Close();
        
        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform panelRootTransform = uiCamera.transform;
        GameObject panel = CommonTools.AddChild(panelRootTransform.gameObject, Resources.Load("Prefabs/PVPWarUpgradeConfirmUI") as GameObject, true);
        PVPWarUpgradeConfirmUI component = panel.GetComponent<PVPWarUpgradeConfirmUI>();

        // Zero local position and unit scale make each given object sit exactly on its slot,
        // wherever it was instantiated.
        beforePrefab.transform.parent = component.beforeParent.transform;
        beforePrefab.transform.localPosition = Vector3.zero;
        beforePrefab.transform.localScale = Vector3.one;

        afterPrefab.transform.parent = component.afterParent.transform;
        afterPrefab.transform.localPosition = Vector3.zero;
        afterPrefab.transform.localScale = Vector3.one;


        component.mOkDelegate = onOkClick;
        component.mParam = param;
        component.mCost = cost;

        // For example, a cost of 12000 reads "12,000" followed by two spaces and the localized
        // upgrade text.
        component.costLabel.text = string.Format("{0:n0}  {1}", cost, Localization.instance.Get("PVPWAR_TOWER_UPGRADE"));
        return component;
    }
}
