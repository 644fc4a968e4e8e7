using UnityEngine;

/// <summary>
/// The game's popup list (a combo box) whose entries are string-table keys: setting the selection shows the
/// localized text on its label and tells the event receiver which key was chosen.
/// </summary>
public class UIPopupListTransMod : MonoBehaviour
{
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	private string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (textLabel != null)
			{
				textLabel.text = Localization.instance.Get(value);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
