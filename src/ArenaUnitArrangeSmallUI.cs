/*
 * Small popup for choosing the arena defense unit. Show copies the current defense unit into
 * defenseUnit. On close, a set request is sent only when that value differs from the stored one.
 * Whatever the reply, Close then destroys the popup and notifies the arena main scene by message.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaUnitArrangeSmallUI : MonoBehaviour
{
    public static ArenaUnitArrangeSmallUI _instance;
    public GameObject bg_coliader;
	public int defenseUnit;

    public static ArenaUnitArrangeSmallUI instance
	{
        get
        {
            return _instance;
        }
        set 
        {
            _instance = value;
        }
	}
    
    private void Awake()
    {
        // Registers the instance so that the static Close can find it.
        _instance = this;
    }

	public static void Show()
	{
		if (instance != null) Close();

		UIRoot ui_base = UIRoot.list[0];
		Camera ui_camera = ui_base.GetComponentInChildren<Camera>();
		GameObject ArenaUnitArrangeSmallUI = CommonTools.AddChild(
		                                                ui_camera.gameObject, 
												        (GameObject)Resources.Load("Prefabs/ArenaUnitArrangeSmallUI"),
														true);
		
		ArenaUnitArrangeSmallUI component = ArenaUnitArrangeSmallUI.GetComponent<ArenaUnitArrangeSmallUI>();
		component.defenseUnit = UserDB.instance.arenaUserInfo.defenseUnit;
	}
    
	public void OnSelectArenaDefenseUnit()
	{
		Close();
	}
	
	public static void Close()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
            instance = null;
		}
        // The scene is notified even when no popup is open.
        GameObject.Find("@ArenaMainScene").SendMessage("OnCloseArenaDefenseUnitArrangeUI");
	}

	private void OnClickCloseBtn()
	{
		if(defenseUnit != UserDB.instance.arenaUserInfo.defenseUnit  )
		{
			StartCoroutine(NetworkManager.instance.RequestSetArenaDefenseUnit(defenseUnit, OnSetArenaDefenseUnitResult));
		}
		else
		{
			Close();
		}
	}

	public void OnSetArenaDefenseUnitResult(Dictionary<string, object> result, string error)
	{
		// Local data changes only when error is null, and Close runs either way.
		if(error == null)
		{
			UserDB.instance.arenaUserInfo.defenseUnit = defenseUnit;
		}

		Close();
	}
}
