/*
 * Splits UserDB drop box info into DropBoxOpenUI panels of at most 11 items each. All panels are
 * hidden except the first, which is opened with the shared list so the Next buttons chain through
 * the rest. Only the last panel gets a close button.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropBoxOpenUIList : MonoBehaviour
{
    public List<GameObject> uiList = new List<GameObject>();

    public void makeDropBoxOpenUI(GameObject _battleResultUI)
    {
        GameObject dropboxUI = Resources.Load("Prefabs/PvE/DropBoxOpenUI") as GameObject;
        if(dropboxUI != null)
        {
            if(UserDB.instance.dropBoxInfo != null && UserDB.instance.dropBoxInfo.Count > 0)
            {
                // Example: 25 entries give devide 2 and remainder 3, so panels of 11, 11 and 3.
                // Exactly 11 gives one panel.
                int devide = UserDB.instance.dropBoxInfo.Count / 11;
                int remainder = UserDB.instance.dropBoxInfo.Count % 11;

                List<DropBoxItem.DropBoxInfo> infoList = new List<DropBoxItem.DropBoxInfo>();
                infoList.Clear();
                uiList.Clear();
                // Up to 11 entries fit one panel, which gets the whole list directly.
                if (devide < 1 || (devide == 1 && remainder == 0))
                {
                    GameObject child = CommonTools.AddChild(gameObject, dropboxUI, true);
                    child.GetComponent<DropBoxOpenUI>().InitDropBoxUI(_battleResultUI, UserDB.instance.dropBoxInfo);
                    child.GetComponent<DropBoxOpenUI>().setButton(false);
                    uiList.Add(child);
                }
                else
                {
                    for (int i = 0; i < UserDB.instance.dropBoxInfo.Count; ++i)
                    {
                        infoList.Add(UserDB.instance.dropBoxInfo[i]);
                        // A panel is made every 11 entries. The last one is marked final when the
                        // total is a multiple of 11, as with 22 entries where i = 21 closes.
                        // infoList can be cleared and reused because InitDropBoxUI only reads it
                        // to create children.
                        if (infoList != null && (i + 1) % 11 == 0)
                        {
                            GameObject child = CommonTools.AddChild(gameObject, dropboxUI, true);
                            child.GetComponent<DropBoxOpenUI>().InitDropBoxUI(_battleResultUI, infoList);
                            if (i == UserDB.instance.dropBoxInfo.Count - 1)
                                child.GetComponent<DropBoxOpenUI>().setButton(false);
                            else
                                child.GetComponent<DropBoxOpenUI>().setButton(true);
                            uiList.Add(child);
                            infoList.Clear();
                        }
                        else if (infoList != null && (i + 1) / 11 == devide && (i + 1) % 11 == remainder)
                        {
                            GameObject child = CommonTools.AddChild(gameObject, dropboxUI, true);
                            child.GetComponent<DropBoxOpenUI>().InitDropBoxUI(_battleResultUI, infoList);
                            child.GetComponent<DropBoxOpenUI>().setButton(false);
                            uiList.Add(child);
                            infoList.Clear();
                        }
                    }
                }

                for (int i = 0; i < uiList.Count; ++i)
                    uiList[i].SetActive(false);

                // The remaining panels open in turn through OnNextDropBoxResult.
                uiList[0].SetActive(true);
                uiList[0].GetComponent<DropBoxOpenUI>().OpenBox(uiList, 0);
            }
        }
    }
}
