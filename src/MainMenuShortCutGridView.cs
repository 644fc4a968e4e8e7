/*
 * Each button is a prefab loaded from Resources and attached as a child of this object, with the
 * benefit and event buttons initialized through their own components. The grid is repositioned
 * once at the end, so the layout reflects every child added during this call.
 */
using UnityEngine;

/// <summary>
/// Builds the main menu's shortcut grid: a benefit button, an event button if any event runs, a
/// training button while a hero trains, and always a notice button.
/// </summary>
public class MainMenuShortCutGridView : MonoBehaviour {

    public void Initialize()
    {
        // The call's boolean result, together with the monthly_card_open balance setting being
        // nonzero, decides whether the benefit button appears.
        var isPackageItmEvtPanelOpen = EventRewardMgr.PopupPackageItemEventPanel(false);

        if (GameDB.instance.GetBalanceSettingValue("monthly_card_open") != 0 || isPackageItmEvtPanelOpen)
        {
            UnityEngine.GameObject prefab_ins_month_card;
            prefab_ins_month_card = Resources.Load("Prefabs/Common/BenefitBtn") as GameObject;
            GameObject prefab_ins_month_card_clone = CommonTools.AddChild(gameObject, prefab_ins_month_card);
            prefab_ins_month_card_clone.GetComponent<Benefitslide>().Init();
        }

        bool isMonsterHuntingEvent = EventRewardMgr.IsMonsterHuntingEvent();
        bool isStraightLoginEvent = (UserDB.instance._straightLoginEvent.eventinfo != null) ? true : false;
        bool isCouponEventOpen = false;
        // A coupon event counts only when the list exists and is not empty.
        if(UserDB.instance.GetCouponEvent() != null)
            isCouponEventOpen = (UserDB.instance.GetCouponEvent().Count <= 0) ? false : true ;
        // Any one of five conditions is enough: monster hunting, straight login info, coupons, a
        // login reward event, or an enabled custom event.
        if (isMonsterHuntingEvent || isStraightLoginEvent || isCouponEventOpen || EventRewardMgr.loginRewardEventInfo != null || (UserDB.instance.customevent != null && UserDB.instance.customevent.enableEvent)) 
        {
            UnityEngine.GameObject prefab_ins_event;
            prefab_ins_event = Resources.Load("Prefabs/Common/EventBtn") as GameObject;
            GameObject prefab_ins_event_clone = CommonTools.AddChild(gameObject, prefab_ins_event);
            prefab_ins_event_clone.GetComponent<Eventslide>().Init();
        }

        if (UserDB.instance.GetTrainingCount() > 0)
        {
            UnityEngine.GameObject prefab_ins_training;
            prefab_ins_training = Resources.Load("Prefabs/UI/MainMenu/MainMenuShortCutGridItem") as GameObject;
            GameObject prefab_ins_training_clone = CommonTools.AddChild(gameObject, prefab_ins_training);
            // The training button is a grid item of type _2_TrainingUnit, which loads the training
            // scene on click.
            prefab_ins_training_clone.GetComponent<MainMenuShortCutGridItem>().Initialize(MainMenuShortCutGridItem.Type._2_TrainingUnit);
        }

        UnityEngine.GameObject prefab_ins_notice;
        prefab_ins_notice = Resources.Load("Prefabs/Common/NoticeBtn") as GameObject;
        GameObject prefab_ins_notice_clone = CommonTools.AddChild(gameObject, prefab_ins_notice);

		// Repositioning after the notice button is added lays out all buttons from this call.
		gameObject.GetComponent<UIGridMod>().Reposition();
    }
}
