/*
 * Shows a package-sale popup at random and runs purchases from it. SetPromotionInfo fills the
 * static product list and purchase count from server data, and RandomOpen later decides whether to
 * spawn the prefab, whose Awake registers itself as instance. Start wires the four buy buttons and
 * close and stores today's day of the year, which RandomOpen checks. A buy click maps the button's
 * name to a product and hands its store ID to PurchaseManager; the result callback reports, counts
 * the purchase and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

public class PackageItemShopUI : MonoBehaviour {
    private static PackageItemShopUI _instance;
    public static PackageItemShopUI instance { get { return _instance; } set { _instance = value; } }

    // Unity Editor 설정
    public GameObject buyButton0;
    public GameObject buyButton1;
    public GameObject buyButton2;
    public GameObject buyButton3;
    public GameObject closeButton;

    public UITexture bgTexutre;

    /// <summary>
    /// Product ID of the last clicked buy button, read again in OnBuyItemByCashResult to check for
    /// a sale event.
    /// </summary>
    public int mSelectedProductID = 0;

    public static List<int> packageProductIds;        // 상품 번호
    public static int purchaseCount = 0;

    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // 텍스쳐
        bgTexutre.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("PackageEvent_Img") as Texture;

        // 버튼 이벤트
        UIEventListener.Get(buyButton0).onClick += OnBuyButtonClick;
        UIEventListener.Get(buyButton1).onClick += OnBuyButtonClick;
        UIEventListener.Get(buyButton2).onClick += OnBuyButtonClick;
        UIEventListener.Get(buyButton3).onClick += OnBuyButtonClick;
        UIEventListener.Get(closeButton).onClick += OnCloseClick;

        // 기기 변경 해도 팝업되지 않도록 PlayerPrefs에 저장
        PlayerPrefsWrapper.SetInt("PACKAGE_PROMOTION_OPEND_DATE", DateTime.Now.DayOfYear);
    }

    /// <summary>
    /// Gates run in order: no product data, three or more purchases, already shown today. If a
    /// popup is open the call closes it instead of opening another. Otherwise a random roll must
    /// pass before the prefab is added under the first UIRoot's camera.
    /// </summary>
    public static void RandomOpen()
    {
        // 패키지 데이터 없으면 패키지 상점 오픈하지 않음.
        if (packageProductIds == null || packageProductIds.Count == 0)
            return;

        // 3회 구입 상태면 노출하지 않도록
        if (purchaseCount >= 3)
            return;

        // 1회 노출 상태면 이후 노출하지 않도록
        int id = PlayerPrefsWrapper.GetInt("PACKAGE_PROMOTION_OPEND_DATE", -1);
        if (id == DateTime.Now.DayOfYear)
            return;

        // 노출중이면 창 닫기
        if (instance != null)
        {
            Close();
            return;
        }

        bool result = CommonTools.ProbabilityTrueFalse(10.0f);
        if (result == false)
            return;

        UIRoot root = UIRoot.list[0];
        Camera camera = root.GetComponentInChildren<Camera>();
        Transform trans = camera.transform;
        CommonTools.AddChild(trans.gameObject, (GameObject)Resources.Load("Prefabs/UI/@ItemShop/PackageItemShopUI"), true);
    }

    public static void SetPromotionInfo(Dictionary<string, object> info)
    {
        // A missing key throws KeyNotFoundException; a value that is not a dictionary leaves
        // packageInfo null and the next line throws.
        Dictionary<string, object> packageInfo = info["PACKAGE_INFOS"] as Dictionary<string, object>;

        // 일부러 하드코싱 했습니다.
        packageProductIds = new List<int>();
        // List order matters: OnBuyButtonClick indexes it by the button's name, so PRODUCT_ID_2
        // belongs to the button named 2.
        packageProductIds.Add(Convert.ToInt32(packageInfo["PRODUCT_ID_0"]));
        packageProductIds.Add(Convert.ToInt32(packageInfo["PRODUCT_ID_1"]));
        packageProductIds.Add(Convert.ToInt32(packageInfo["PRODUCT_ID_2"]));
        packageProductIds.Add(Convert.ToInt32(packageInfo["PRODUCT_ID_3"]));

        foreach (var id in packageProductIds)
        {
            CommonTools.Log(id);
        }

        CommonTools.Log(purchaseCount);
        purchaseCount = Convert.ToInt32(info["COUNT"]);
        CommonTools.Log(purchaseCount);
    }

    private void OnCloseClick(GameObject sender)
    {
        Close();
    }

    public static void Close()
    {
        if (instance)
            instance.OnClose();
        instance = null;
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }

    private void OnBuyButtonClick(GameObject sender)
    {
        // Button GameObjects must be named 0 to 3; a name of 1 selects packageProductIds[1], and a
        // non-numeric name throws FormatException.
        int idx = Convert.ToInt32(sender.name);

        mSelectedProductID = packageProductIds[idx];

        string storeId = GameDB.instance.GetItemShopProductInfo(mSelectedProductID).GetItemShopStoreID();
        // With no store ID for the product nothing is bought and the popup stays open.
        if (storeId != string.Empty)
        {
            PurchaseManager.instance.Purchase(storeId, OnBuyItemByCashResult);
        }
    }

    private void OnBuyItemByCashResult(PurchaseManager.Result _result)
    {
        CommonTools.Log("OnBuyItemByCashResult result : " + _result.error);
        CommonTools.Log("OnBuyItemByCashResult result : " + _result.error);
        CommonTools.Log("OnBuyItemByCashResult isSaleEvent : " + _result.isSaleEvent);

        // A successful sale-event purchase adds the event reward text below the result message and
        // returns, leaving the count and the popup as they are; other results take the path below.
        if (EventRewardMgr.IsSaleEvent(mSelectedProductID) && _result.error == PurchaseManager.Error.None && _result.isSaleEvent == true)
        {
            string message = string.Format("{0}\n\n{1}", PurchaseManager.instance.GetErrorString(_result.error), Localization.instance.Get("EVENT_REWARD_DESC"));
            CommonTools.MessageBox(message, UIPopupType.OK, null, null);
            return;
        }
        else
        {
            CommonTools.MessageBox(PurchaseManager.instance.GetErrorString(_result.error), UIPopupType.OK, null, null);
        }

        PackageItemShopUI.purchaseCount++;

        Close();
    }
}
