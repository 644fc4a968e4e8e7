/*
 * Shows the user's event point total in a child Label and, whenever the stored total changes,
 * counts the label toward the new value by at most step points per frame.
 */
using UnityEngine;

public class EventPointGauge : MonoBehaviour
{
	private UILabel _label;
	private int _eventPoint;
	public int step = 17;

	// Use this for initialization
	void Start()
	{
		_label = transform.FindChild("Label").GetComponent<UILabel>();

		if(UserDB.instance)
		{
			_eventPoint = UserDB.instance.userCustomEventPoint;
			_label.text = string.Format("{0:n0}", _eventPoint);

			StartCoroutine(UpdateData());
		}
	}

	void OnEnable()
	{
		// _label is set only in Start, so this restarts polling only on enables that come after
		// Start has run.
		if(UserDB.instance && _label)
		{
			StopCoroutine(UpdateData());
			StartCoroutine(UpdateData());
		}
	}

	System.Collections.IEnumerator UpdateData()
	{
		var pointInLabel = _eventPoint;

		while(true)
		{
			bool bChanged = false;

			if(UserDB.instance.userCustomEventPoint != _eventPoint)
			{
				bChanged = true;
				_eventPoint = UserDB.instance.userCustomEventPoint;


			}

			if(bChanged)
			{
				// For example, with the label at 100, a new total of 140 and step 17, the label
				// shows 117, 134 and then 140 over three frames.
				while(_eventPoint != pointInLabel)
				{
					if(_eventPoint > pointInLabel)
						pointInLabel = Mathf.Min(pointInLabel + step, _eventPoint);
					else
						pointInLabel = Mathf.Max(pointInLabel - step, _eventPoint);

					_label.text = string.Format("{0:n0}", pointInLabel);

					yield return null;
				}
			}

			yield return null;
		}
	}
}
