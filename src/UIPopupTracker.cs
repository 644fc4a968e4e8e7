using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts the popups that are open. Popups report themselves when they open and close;
/// popupEvent gets the new count each time it changes (BannerAutoHider hides web banners while it
/// is above zero).
/// </summary>
public class UIPopupTracker
{
	static UIPopupTracker _instance;

	public static UIPopupTracker instance
	{
		get
		{
			if (_instance == null)
				_instance = new UIPopupTracker();
			return _instance;
		}
	}

	public CommonTools.SafeEvent<int> popupEvent = new CommonTools.SafeEvent<int>();

	HashSet<GameObject> popups = new HashSet<GameObject>();

	public int popupCount
	{
		get { return popups.Count; }
	}

	/// <summary>
	/// A popup that is already counted is not counted again.
	/// </summary>
	public static void OnAddPopup(GameObject popup)
	{
		if (instance.popups.Add(popup))
			instance.popupEvent.Fire(instance.popupCount);
	}

	/// <summary>
	/// A popup that goes with its scene while a level loads is dropped without an event: the listeners of that
	/// scene are being torn down too.
	/// </summary>
	public static void OnExitPopup(GameObject popup)
	{
		if (instance.popups.Remove(popup) && !Application.isLoadingLevel)
			instance.popupEvent.Fire(instance.popupCount);
	}
}
