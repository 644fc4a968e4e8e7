/*
 * Confirmation popup shown before a raid-boss start. It sends RequestStartRaidBoss to the parent
 * passed to Show and can store a "today" choice as a date string. Closing clears that choice and
 * calls the close callback.
 */
using UnityEngine;


public class UnitArrangeSmallUI : MonoBehaviour
{
	public GameObject bg;
	public GameObject bg_coliader;
	public GameObject buttonPanel;

	public static GameObject parentUI;
	public UICheckbox check;
	private static CloseDelegate _closeDelegate;

	/// <summary>
	/// Parent and close callback live in static fields, so each Show replaces those of any earlier
	/// popup.
	/// </summary>
	public static void Show(GameObject parent, CloseDelegate del = null)
	{
		UIRoot root = UIRoot.list[0];
		Camera fuiCamera = root.GetComponentInChildren<Camera>();
		
		parentUI = parent;
		CommonTools.AddChild(fuiCamera.gameObject, Resources.Load("Prefabs/UnitArrangeSmallUI") as GameObject);

		_closeDelegate = del;
	}

	// Use this for initialization
	void Start ()
	{
		if(check != null)
		{
			check.enabled = true;
		}
	}

	public void OnStartButtonClick()
	{
		if(parentUI != null)
		{
			if(check.isChecked)
			{
				string today = System.DateTime.Now.ToString("yyyy-MM-dd");
				PlayerPrefsWrapper.SetString("UseSelectedUnitToday", today);
			}

			parentUI.SendMessage("RequestStartRaidBoss");
		}
	}

	public void OnCloseButtonClick()
	{
		PlayerPrefsWrapper.SetString("UseSelectedUnitToday", string.Empty);
		Destroy(gameObject);

		if (_closeDelegate != null)
		{
			_closeDelegate();
		}
	}

	public void OnUseToday(bool check)
	{
	}
}
