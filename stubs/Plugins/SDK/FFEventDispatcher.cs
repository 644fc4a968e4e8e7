// Stands in for the FF publisher SDK's event dispatcher (the MonoBehaviour base of FFMobileManager,
// FFNotificationController and FFPurchaseController) and its in-app billing response codes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps listeners per event name (a numeric ID is keyed by its decimal text) and calls them in the
/// order they were added. Adding the same listener twice has no further effect.
/// </summary>
public class FFEventDispatcher : MonoBehaviour, IDispatcher
{
	Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();

	public void AddEventListener(string eventName, FFEventHandlerFunc handler) { Add(eventName, handler); }
	public void AddEventListener(int eventID, FFEventHandlerFunc handler) { Add(eventID.ToString(), handler); }
	public void AddEventListener(string eventName, FFDataEventHandlerFunc handler) { Add(eventName, handler); }
	public void AddEventListener(int eventID, FFDataEventHandlerFunc handler) { Add(eventID.ToString(), handler); }

	public void RemoveEventListener(string eventName, FFEventHandlerFunc handler) { Remove(eventName, handler); }
	public void RemoveEventListener(int eventID, FFEventHandlerFunc handler) { Remove(eventID.ToString(), handler); }
	public void RemoveEventListener(string eventName, FFDataEventHandlerFunc handler) { Remove(eventName, handler); }
	public void RemoveEventListener(int eventID, FFDataEventHandlerFunc handler) { Remove(eventID.ToString(), handler); }

	public void DispatchEvent(int eventID) { Raise(eventID, eventID.ToString(), null); }
	public void DispatchEvent(int eventID, object data) { Raise(eventID, eventID.ToString(), data); }
	public void DispatchEvent(string eventName) { Raise(0, eventName, null); }
	public void DispatchEvent(string eventName, object data) { Raise(0, eventName, data); }

	public void Dispatch(int eventID) { Raise(eventID, eventID.ToString(), null); }
	public void Dispatch(int eventID, object data) { Raise(eventID, eventID.ToString(), data); }
	public void Dispatch(string eventName) { Raise(0, eventName, null); }
	public void Dispatch(string eventName, object data) { Raise(0, eventName, data); }

	public void clearEvents()
	{
		_listeners.Clear();
	}

	void Add(string key, Delegate handler)
	{
		List<Delegate> list;
		if (!_listeners.TryGetValue(key, out list))
		{
			list = new List<Delegate>();
			_listeners[key] = list;
		}
		if (!list.Contains(handler))
		{
			list.Add(handler);
		}
	}

	void Remove(string key, Delegate handler)
	{
		List<Delegate> list;
		if (_listeners.TryGetValue(key, out list))
		{
			list.Remove(handler);
		}
	}

	/// <summary>
	/// Calls a copy of the listener list, so a listener may remove itself while being called.
	/// </summary>
	void Raise(int id, string name, object data)
	{
		List<Delegate> list;
		if (!_listeners.TryGetValue(name, out list))
		{
			return;
		}
		FFEvent e = new FFEvent(id, name, data, this);
		foreach (Delegate handler in list.ToArray())
		{
			if (handler is FFDataEventHandlerFunc)
			{
				((FFDataEventHandlerFunc)handler)(e);
			}
			else
			{
				((FFEventHandlerFunc)handler)();
			}
		}
	}
}

/// <summary>
/// Result codes of the billing helper, as the FF billing bridge sends them in OnBuyItem: 0 for a
/// purchase made, -1005 for a purchase the user cancelled (the codes PurchaseManager._OnPurchase
/// reads).
/// </summary>
public enum InAppBillingErrorCode
{
	SUCCESS = 0,
	USER_CANCELED = -1005,
}
