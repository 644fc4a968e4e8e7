/*
 * Builds a sliding event bar. Init places one button prefab per active event into the btnPos
 * anchors, in a fixed order. It then widens the background to fit the button count and sets the
 * slide tween's start offset, before playing the tween in reverse. OnClickEvent afterwards toggles
 * that tween forward and back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Eventslide : MonoBehaviour
{
    bool opened;
    public GameObject slideobj;
    /// <summary>
    /// Number of buttons added so far; it is both the next btnPos index and the width multiplier.
    /// </summary>
    int count = 0;
	private void Awake()
	{
	}
	
	void Start()
	{
    }

    public GameObject[] btnPos = new GameObject[4];

    public UISprite bg;
    public void Init()
    {
        if (EventRewardMgr.IsMonsterHuntingEvent())
        {
            GameObject prefab = Resources.Load("Prefabs/Common/MonsterHuntEvent") as GameObject;
            AddBtn(prefab);
        }
        if (UserDB.instance._straightLoginEvent.eventinfo != null)
        {
            GameObject prefab = Resources.Load("Prefabs/Common/AttendEvent") as GameObject;
            AddBtn(prefab);
        }
        List<object> coupons = UserDB.instance.GetCouponEvent();
        if (coupons.Count > 0)
        {
            GameObject prefab = Resources.Load("Prefabs/Common/CouponEventBtn") as GameObject;
            AddBtn(prefab);
        }
        if (EventRewardMgr.loginRewardEventInfo != null)
        {
            if (EventRewardMgr.loginRewardEventInfo.mainNextSpecial_type != -1)
            {
                GameObject prefab = Resources.Load("Prefabs/Common/LoginRewardEventBtn") as GameObject;
                AddBtn(prefab);
            }
        }
        if (UserDB.instance.customevent != null)
        {
            if (UserDB.instance.customevent.enableEvent && UserDB.instance.customevent.eventtype == (int)BattleSetupInfo.GameMode.PvE)
            {
                GameObject prefab = Resources.Load("Prefabs/Common/CustomEventBtn") as GameObject;
                AddBtn(prefab);
            }
        }
        // Background width grows 60 units per button from a 140 base, e.g. three buttons give 140
        // + 180 = 320.
        float w = 140f + (float)count * 60f;
        bg.transform.localScale = new Vector3(w, bg.transform.localScale.y, bg.transform.localScale.z);


      TweenPosition tween =  slideobj.GetComponent<TweenPosition>();
      if(tween)
      {
          // The tween's from x is set 200 past the background width, e.g. 320 + 200 = 520, and the
          // reverse play below runs toward that from position.
          tween.from =  new Vector3(w+200, tween.from.y, tween.from.z);
      }
        slideobj.GetComponentInParent<TweenPosition>().Play(false);
    }
    void AddBtn(GameObject prefab)
    {
        CommonTools.AddChild(btnPos[count], prefab);
        count++;
    }

    void OnClickEvent()
    {
        // The first click plays forward; each later click flips the direction.
        opened = !opened;
        if(opened)
          slideobj.GetComponentInParent<TweenPosition>().Play(true);
        else
          slideobj.GetComponentInParent<TweenPosition>().Play(false);
    }
}
