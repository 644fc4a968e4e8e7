/*
 * Shows the friend count as "n/30", checking UserDB's friend list each frame and rewriting the
 * label only when the count changes.
 */
using UnityEngine;

public class FriendCount : MonoBehaviour {

    public UILabel count;
    int mirror;
    
    void Start()
    {
        UpdateCount();
    }

    void Update()
    {
        if (mirror != UserDB.instance.friendList.Count)
        {
            UpdateCount();
        }
    }

    void UpdateCount()
    {
        mirror = UserDB.instance.friendList.Count;
        count.text = string.Format("[fff0d7]{0}[-]/30", mirror);
    }
}
