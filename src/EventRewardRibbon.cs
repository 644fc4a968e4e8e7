/*
 * Shows a reward ribbon that reads either a localized claimed message or the slot count, and can
 * replay its own position tween when claimed.
 */
using UnityEngine;

public class EventRewardRibbon : MonoBehaviour
{
	public UISprite uiBG;
	public UILabel uiLabel;
	
	public void UpdateRewardRibbon( int slotCount, bool isGet, bool effect )
	{
		if ( isGet )
		{
			uiLabel.text = Localization.instance.Get("EVENTREWARD_MSG01");
			if ( effect )
			{
				TweenPosition tween = GetComponent<TweenPosition>();
				if ( tween != null )
				{
					tween.enabled = true;
					tween.Play(true);
				}
			}
		}
		else
		{
			uiLabel.text = slotCount.ToString();
		}
	}
}
