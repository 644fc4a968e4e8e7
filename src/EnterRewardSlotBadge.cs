/*
 * Sets the icon sprite to badge_ plus the gift value, such as badge_3.
 */
using UnityEngine;

public class EnterRewardSlotBadge : MonoBehaviour 
{
	public UISprite uiIcon;
	
	public void UpdateRewardSlot(int giftValue, bool isDailyQuest = false)
	{
		uiIcon.spriteName = string.Format("badge_{0}", giftValue);
	}
}
