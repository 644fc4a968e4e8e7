/// <summary>
/// Contract for an event dispatcher that keys handlers by string name or integer ID and accepts
/// either of two handler delegate types.
/// </summary>
public interface IDispatcher
{
	void AddEventListener(string eventName, FFEventHandlerFunc handler);
	void AddEventListener(int eventID, FFEventHandlerFunc handler);
	void AddEventListener(string eventName, FFDataEventHandlerFunc handler);
	void AddEventListener(int eventID, FFDataEventHandlerFunc handler);

	void RemoveEventListener(string eventName, FFEventHandlerFunc handler);
	void RemoveEventListener(int eventID, FFEventHandlerFunc handler);
	void RemoveEventListener(string eventName, FFDataEventHandlerFunc handler);
	void RemoveEventListener(int eventID, FFDataEventHandlerFunc handler);

	/// <summary>
	/// Each dispatch form has an overload that also carries an object payload, and this holds for
	/// both the DispatchEvent and Dispatch families.
	/// </summary>
	void DispatchEvent(int eventID);
	void DispatchEvent(int eventID, object data);
	void DispatchEvent(string eventName);
	void DispatchEvent(string eventName, object data);

	void Dispatch(int eventID);
	void Dispatch(int eventID, object data);
	void Dispatch(string eventName);
	void Dispatch(string eventName, object data);

	void clearEvents();
}
