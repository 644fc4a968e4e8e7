/*
 * Pages between VIP levels with two VipBenefitListItem objects: the active one is visible and the
 * backup receives the target level. Move fills the backup, fades the arrows out and slides the
 * list parent from the active slot to the backup's; when the slide ends the two swap roles and
 * OnShow restores the buttons. Button fade and slide share tweenDuration.
 */
using UnityEngine;

public class VipBenefitListView : MonoBehaviour
{
    const float DEFAULT_TWEEN_DURATION = 0.5f;

    #region Unity-SerializeField
    [SerializeField]
    VipBenefitListItem[] item;
    [SerializeField]
    float itemWidth;
    [SerializeField]
    Transform itemParentXform;
    [SerializeField]
    TweenAlpha buttonTween;
    [SerializeField]
    GameObject prevButton;
    [SerializeField]
    GameObject nextButton;
    [SerializeField]
    TweenPosition listTween;
    [SerializeField]
    float tweenDuration = DEFAULT_TWEEN_DURATION;
    #endregion

    VipBenefitListItem activeItem;
    VipBenefitListItem backupItem;

    public void Show()
    {
        Show(Mathf.Max(UserDB.instance.vipLevel, 1));
    }

    public void Show(int vipLevel)
    {
        // Resets the pair to item[0] active and item[1] backup, whatever an earlier Move left.
        activeItem = item[0];
        backupItem = item[1];

        activeItem.Show(vipLevel, itemWidth);

        OnShow();
    }

    void OnShow()
    {
        CommonTools.SafeSetActive(activeItem.gameObject, true);
        CommonTools.SafeSetActive(backupItem.gameObject, false);

        prevButton.GetComponent<UIImageButton>().isEnabled = true;
        nextButton.GetComponent<UIImageButton>().isEnabled = true;
        CommonTools.SafeSetActive(prevButton, activeItem.hasPrevVipLevel);
        CommonTools.SafeSetActive(nextButton, activeItem.hasNextVipLevel);

        // Offsets the parent by the item's slot so the active page sits at its origin: a page at x
        // 1200 puts the parent at -1200.
        itemParentXform.localPosition = -activeItem.xform.localPosition;
    }

    void Move(int vipLevel)
    {
        if (activeItem.vipLevel == vipLevel)
        {
            return;
        }

        // show backup item
        CommonTools.SafeSetActive(backupItem.gameObject, true);
        // reset scroll
        activeItem.ResetScroll();
        backupItem.ResetScroll();

        // changed localPosition to this variable.
        var fromItem = activeItem;
        var toItem = backupItem;
        var fromXform = fromItem.xform;
        var toXform = toItem.xform;

        toItem.Show(vipLevel, itemWidth);

        // Visibility still follows the page being left; it switches to the target's once the
        // fade-out ends.
        CommonTools.SafeSetActive(prevButton, activeItem.hasPrevVipLevel);
        CommonTools.SafeSetActive(nextButton, activeItem.hasNextVipLevel);

        // disable arrow button
        prevButton.GetComponent<UIImageButton>().isEnabled = false;
        nextButton.GetComponent<UIImageButton>().isEnabled = false;

        // change arrow button state
        buttonTween.onFinished = null;
        buttonTween.Reset();
        buttonTween.from = 1.0f;
        buttonTween.to = 0.0f;
        buttonTween.duration = tweenDuration;
        buttonTween.onFinished = OnBunttonPingpong;
        buttonTween.Play(true);

        // move list
        listTween.onFinished = null;
        listTween.Reset();
        listTween.from = -fromXform.localPosition;
        listTween.to = -toXform.localPosition;
        listTween.duration = tweenDuration;
        listTween.onFinished = OnEndMove;
        listTween.Play(true);
    }

    void OnBunttonPingpong(UITweener trigger)
    {
        // At the faded-out point the arrows switch to the target page's availability, then the
        // tween plays in reverse to fade them back in.
        CommonTools.SafeSetActive(prevButton, backupItem.hasPrevVipLevel);
        CommonTools.SafeSetActive(nextButton, backupItem.hasNextVipLevel);

        buttonTween.onFinished = null;
        buttonTween.Play(false);
    }

    void OnEndMove(UITweener trigger)
    {
        var itemHas = activeItem;
        // The page just shown becomes active and the old one the backup, which OnShow then hides.
        activeItem = backupItem;
        backupItem = itemHas;

        listTween.onFinished = null;

        OnShow();
    }

    void OnPrevClick(GameObject trigger)
    {
        if (activeItem.hasPrevVipLevel)
        {
            Move(activeItem.vipLevel - 1);
        }
    }

    void OnNextClick(GameObject trigger)
    {
        if (activeItem.hasNextVipLevel)
        {
            Move(activeItem.vipLevel + 1);
        }
    }
}
