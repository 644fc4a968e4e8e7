/*
 * Pops up the reveal for one obtained item. Show builds the prefab under a UI parent and fills its
 * reward slot and info. StartDramatic then reveals the slot, the info and the buttons in timed
 * steps. The newest instance is kept in a static field so Close can remove it from anywhere.
 */
using UnityEngine;
using System.Collections;


public class WeaponResultUI : MonoBehaviour {
	/// <summary>
	/// Set by Awake of the newest instance and cleared by Close.
	/// </summary>
	private static WeaponResultUI _instance;
	public static WeaponResultUI instance {
		get { return _instance; }
		set { _instance = value; }
	}

	public ClassGrade				gradeUI;
	public EnterRewardSlot			weaponSlot;
	public BoxCollider			boxCollider;

	public GameObject				closeBtn;
	public GameObject				goWeaponBtn;


	public WeaponInfo weaponInfo;
	public GameObject				weaponInfoPanel;

	private int mWeaponID;
	void Awake() {
		_instance = this;
	}
	
	public static void Close() {
		// Destroys the current instance if there is one, then clears the reference either way.
		if(instance) instance.OnClose();
		instance = null;
	}

	public static WeaponResultUI Show(int weaponID, Transform parentUI = null) {
		if(parentUI == null) {
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}//if end

		GameObject prefab = Resources.Load("Prefabs/UI/Weapon/WeaponResultUI") as GameObject;
		// The loaded prefab asset itself is moved to 20 below the parent's z, so the clone created
		// next starts at that depth.
		prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, 
													 prefab.transform.localPosition.y,
													 parentUI.localPosition.z - 20);

		GameObject go = CommonTools.AddChild(parentUI.gameObject, prefab, true);
		WeaponResultUI popup = go.GetComponent<WeaponResultUI>();

		popup.mWeaponID = weaponID;
		//-----------아이템 슬롯 갱신
		popup.weaponSlot.UpdateRewardSlot(
			GiftType.WEAPON, 
			weaponID, 
			1,
			false, 
			0, 
			false, 
			false, 
			false, 
			0);

		//-----------무기 정보 갱신
		popup.weaponInfo.UpdateWeaponInfo(weaponID, 0, popup.transform);
		// Set after the slot update, so clicking the slot opens no detail view.
		popup.weaponSlot.enableClickDetail = false;

		popup.StartCoroutine(popup.StartDramatic());

		return popup;
	}//func end
	public IEnumerator StartDramatic() {
		//이펙트가 켜지자마자 게임오브젝트들을 뿌리지않게 하였음
		closeBtn.SetActive(false);
		goWeaponBtn.SetActive(false);
		weaponSlot.transform.parent.gameObject.SetActive(false);
		weaponInfoPanel.SetActive(false);
		// Timing: the slot appears at 0.8 s and scales up, the info shows at 1.3 s, and the close
		// and item buttons appear at 2.0 s.
		yield return new WaitForSeconds(0.8f);

		//-----------사이즈가 작은 상태에서 커지기 시작
		weaponSlot.transform.parent.gameObject.SetActive(true);
		weaponSlot.transform.parent.GetComponent<TweenScale>().Play(true);
		yield return new WaitForSeconds(0.5f);

		//-----------획득한 의상 기본 정보 띄움
		weaponInfoPanel.SetActive(true);

		//-----------나중에 닫을 수 있게 버튼 표시
		yield return new WaitForSeconds(0.7f);
		closeBtn.SetActive(true);
		goWeaponBtn.SetActive(true);
	}
	
	public void OnClose() {
		Destroy(gameObject);
	}

	//-----------닫기버튼
	public void OnCloseBtnClick() {
		Close();
	}//func end
	//-----------무기 정보창을 보여줌
	public void OnOpenWeaponInfoUIBtnClick() {
		// Opens the detail panel for the id stored by Show.
		WeaponDetailInfoPanel.Show(mWeaponID, 0, transform);
	}
}
