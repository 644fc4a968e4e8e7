/*
 * Drives the friend invite popup. Start writes into the userName label, then builds one SNS button
 * per listed network in the grid, wires each to OnClick and recenters the grid. OnClick tells
 * buttons apart by GameObject name, which SNSGridItem.Init sets to the enum name. It formats a
 * localized message with the user's invite code and hands it to SNSSender.
 */
using UnityEngine;

public class InvitePopup : MonoBehaviour 
{
    public UILabel userName;
    public UIGrid snsGrid;
    public GameObject snsGridItemPrefab;

    void Start()
    {
        userName.text = UserDB.instance.nick;
        userName.text = UserDB.instance.inviteCode;

        Init();
    }

    private void Init()
    {
        AddGridItem(SNSGridItem.SNSType.LINE);
        AddGridItem(SNSGridItem.SNSType.TWITTER);

        // Reposition runs after both items are added, so the grid lays them out before the
        // listener loop and the centering code below read its children.
        snsGrid.Reposition ();

        foreach (Transform trans in snsGrid.transform)
        {
            UIEventListener uiListener = UIEventListener.Get (trans.gameObject);

            if (uiListener != null)
            {
                // Every child of the grid is hooked, so any object added to it needs a name
                // OnClick recognizes; otherwise the click falls into the warning branch.
                uiListener.onClick += OnClick;
            }
        }

        int childtotalcount = snsGrid.transform.childCount;
        float totalsize = childtotalcount * snsGrid.cellWidth;
        //NGUI 에서 Grid 글자 정렬이 이상하다. 그래서 강제로 섬네일 컴포넌트 위치 잡기.
        Vector3 firsthumbpos = snsGrid.transform.localPosition;
        
        // Shifts the grid so its cells sit centered on its original position. With 2 cells of
        // width 100, totalsize is 200 and x moves by 50 - 100 = -50.
        firsthumbpos.x += ( snsGrid.cellWidth / 2f ) - (totalsize / 2f);
        snsGrid.transform.localPosition = firsthumbpos;  
    }

    private void AddGridItem(SNSGridItem.SNSType type)
    {
        GameObject instance = NGUITools.AddChild(this.snsGrid.gameObject, this.snsGridItemPrefab);
        SNSGridItem snsItem = instance.GetComponent<SNSGridItem>();
        snsItem.Init(type);
    }

    private void CopyUserName()
    {
        string exportData = userName.text;
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        
        // Clipboard access goes through the current Android activity on its UI thread. exportData
        // is read from the label before the posted runnable runs.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
            AndroidJavaClass ClipData = new AndroidJavaClass("android.content.ClipData");
            AndroidJavaObject clip = ClipData.CallStatic<AndroidJavaObject>("newPlainText", "simple text", exportData);     
            clipboard.Call("setPrimaryClip", clip);
        }));
    }
    
    private void OnClick(GameObject sender)
    {
        string userInviteCode = UserDB.instance.inviteCode;

        if (sender.name == SNSGridItem.SNSType.FACEBOOK.ToString())
        {
            CommonTools.LogWarning ("not yet...");
        }
        else if (sender.name == SNSGridItem.SNSType.LINE.ToString())
        {
            string strLine = string.Format(Localization.instance.Get("FRIEND_INVITE_LINE_MSG"), userInviteCode);
            SNSSender.SendLine (strLine);
        }
        else if (sender.name == SNSGridItem.SNSType.TWITTER.ToString())
        {
            string strTiwtter = string.Format(Localization.instance.Get("FRIEND_INVITE_TWITTER_MSG"), userInviteCode);
            SNSSender.SendTwitter (strTiwtter);
        }
        else
        {
            CommonTools.LogWarning ("Undefined Sender : " + sender.name);
        }
    }

    private void OnInviteConfirmBtn()
    {
        this.gameObject.SetActive(false);
    }
}
