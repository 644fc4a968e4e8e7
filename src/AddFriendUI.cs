/*
 * Shows a name-entry popup from a prefab under the UI root's camera. Show sets resultDelegate, so
 * the popup must be opened through Show before any button is clicked. Start wires both buttons to
 * one handler, which tells them apart by GameObject name, reports CANCEL or SUBMIT with the name
 * through resultDelegate, and destroys the popup.
 */
using UnityEngine;

public class AddFriendUI : MonoBehaviour
{
    public UIImageButton okButton;
    public UIImageButton cancelButton;

    public UIInput addFriendName = null;
    public UIFont uiFont;

    public AddFriendDelegate resultDelegate;

    public static void Show(AddFriendDelegate OnResult) 
   {
        UIRoot root = UIRoot.list[0];
        Camera uiCamera = root.GetComponentInChildren<Camera>();

        GameObject obj = CommonTools.AddChild(uiCamera.gameObject, Resources.Load("Prefabs/UI/Friend/AddFriendUI") as GameObject, true);

        obj.GetComponent<AddFriendUI>().resultDelegate = OnResult;
   }

    void Start() 
    {
        UIEventListener.Get(okButton.gameObject).onClick += OnButtonClick;
        UIEventListener.Get(cancelButton.gameObject).onClick += OnButtonClick;
    }

    void OnButtonClick(GameObject sender)
    {
        // Cancel reports an empty name.
        if (sender.name == "BtnCancel")
        {
            resultDelegate(UIPopupState.CANCEL, string.Empty);
            Destroy(gameObject);

            return;
        }

        // With an empty name, OK does nothing and the popup stays open. Otherwise the popup is
        // destroyed whether or not the name passed the filter, and on filter failure the delegate
        // is not called.
        if (sender.name == "BtnOk" && !string.IsNullOrEmpty(addFriendName.text))
        {
            CurseFilter curseFilter = new CurseFilter(uiFont);  //주어진 폰트로
            bool Result = curseFilter.FilterCurse(addFriendName.text);

            if (Result == false)
            {
                CommonTools.MessageBox(Localization.instance.Get("CREATEUSER_PROHIBITED_WORD"), UIPopupType.OK, null, null, null);   // 비속어, 명칭규칙 오류 메시지 띄우기
            }
            else
            {
                resultDelegate(UIPopupState.SUBMIT, addFriendName.text);
            }
                        
            Destroy(gameObject);
        }
    }

    private void OnKAKAOTabBtnClick()
    {

    }

    private void OnRecommendTabBtnClick()
    {

    }
}
