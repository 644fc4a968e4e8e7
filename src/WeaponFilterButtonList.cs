/*
 * Runs the weapon filter tab bar. Clicking a child button selects its filter, highlights it,
 * rebuilds the weapon list, and passes the type to the manager panel before refreshing its count.
 * If a WeaponSelectManager object exists in the scene, its slots are reinitialized after that.
 */
using UnityEngine;

public class WeaponFilterButtonList : MonoBehaviour
{
    public WeaponFilterType selectType;

    private GameObject selectedButton;

    public WeaponListView weaponListView;


    public WeaponManagerPanel weaponManagerPanel;
    private void Awake()
    {
        // Only active children are found here, so buttons activated later get no click handler.
        WeaponFilterButonItem[] items = GetComponentsInChildren<WeaponFilterButonItem>();

        foreach (WeaponFilterButonItem item in items)
        {
			UIEventListener.Get (item.gameObject).onClick += OnFilterButtonClick;
        }
    }



	private void OnFilterButtonClick(GameObject sender)
    {
		WeaponFilterButonItem item = sender.GetComponent<WeaponFilterButonItem> ();

        selectType = item.filterType;
        SelectButton(selectType);
        UpdateList(selectType);

		weaponManagerPanel.SetFilterType(selectType);
        weaponManagerPanel.UpdateWeaponCount();
		
		//타임의 공격력 계산을 기존 무기 UI에 맞춰서 변경해주기 위해 예외처리
		GameObject obj = GameObject.Find("WeaponSelectManager");
		if(obj!= null)
		{		
			WeaponSelectManager weaponSelectManager = obj.GetComponent<WeaponSelectManager>();
			weaponSelectManager.InitWeaponSlot();
		}
	
    }

    private void UpdateList(WeaponFilterType type)
    {
        weaponListView.UpdateWeaponList(type);
    }

    public void SelectButton(GameObject button)
    {
        // selectedButton is tracked only by this overload; the type overload does not update it.
        if (selectedButton != button && selectedButton != null)
        {
            selectedButton.GetComponent<WeaponFilterButonItem>().SelectButton(false);
        }

        selectedButton = button;

        button.GetComponent<WeaponFilterButonItem>().SelectButton(true);
    }

    public void SelectButton(WeaponFilterType type)
    {
        selectType = type;

        WeaponFilterButonItem[] filterButtons = GetComponentsInChildren<WeaponFilterButonItem>();

        // Indexes the array by the enum value, so the active children must be ordered as the
        // WeaponFilterType values: type 2 selects the third active button.
        filterButtons[(int)type].SelectButton(true);

        foreach (WeaponFilterButonItem item in filterButtons)
        {
            if (item.filterType != type)
                filterButtons[(int)item.filterType].SelectButton(false);
        }
    }
}
