using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's popup list (a combo box) whose entries are string-table keys: setting the selection shows the
/// localized text on its label and tells the event receiver which key was chosen. A tap opens the entries
/// (items) as NGUI's popup list does; a tap on one selects it and closes the list.
/// </summary>
public class UIPopupListTransMod : MonoBehaviour
{
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public List<string> items = new List<string>();

	private string mSelectedItem;
	private List<GameObject> mEntries = new List<GameObject>();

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

	/// <summary>Opens the list of entries under this object (or closes it when open), each a tappable label named after its key.</summary>
	void OnClick()
	{
		if (mEntries.Count > 0)
		{
			Close();
			return;
		}
		foreach (string item in items)
		{
			GameObject entry = NGUITools.AddChild(gameObject);
			entry.name = item;
			entry.AddComponent<BoxCollider>();
			entry.AddComponent<UILabel>().text = Localization.instance.Get(item);
			UIEventListener.Get(entry).onClick = OnItemClick;
			mEntries.Add(entry);
		}
	}

	void OnItemClick(GameObject entry)
	{
		selection = entry.name;
		Close();
	}

	void Close()
	{
		foreach (GameObject entry in mEntries)
		{
			NGUITools.Destroy(entry);
		}
		mEntries.Clear();
	}
}
