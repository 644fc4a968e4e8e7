/*
 * Lists characters in timed training. Start and OnTrainingComplete both empty all maxSlot slots,
 * refill them in order from UserDB's training list and show the count in the state label.
 * OnTrainingComplete also opens the training result UI.
 */
using UnityEngine;

public class UnitTrainingStateScene : MonoBehaviour {
	public const int maxSlot = 4;
	
	public UITexture bg = null;
	
	public UILabel stateLabel = null;

	public UnitTrainingStateSlotItem[] slots = null;
	
	public static UnitTrainingStateScene instance = null;
	
	void Awake() {
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		
		for(int i=0; i<maxSlot; i++) {
			slots[i].Empty();
		}
		
		// UserDB로 부터 리스트 가져옴.
		System.Collections.Generic.List<UserDB.UserCharacterTraining> l = UserDB.instance.GetAllUserCharacterTraining();
		
		// Slots are filled by list position, so the training list must not be longer than the
		// slots array.
		for(int i=0; i<l.Count; i++) {
			slots[i].SetTrainingInfo(l[i]);
		}
		
		stateLabel.text = string.Format(Localization.instance.Get("UNITTRAININGSTAGE_MSG01"), l.Count);
	}
	
	/// <summary>
	/// The slots are redrawn from UserDB as it stands at the time of the call.
	/// </summary>
	public void OnTrainingComplete(long charSrl, int deltaExp, bool immediate, int lvevent_type, int lvevent_value) {

		for(int i=0; i<maxSlot; i++) {
			slots[i].Empty();
		}
		
		// UserDB로 부터 리스트 가져옴.
		System.Collections.Generic.List<UserDB.UserCharacterTraining> l = UserDB.instance.GetAllUserCharacterTraining();
		
		for(int i=0; i<l.Count; i++) {
			slots[i].SetTrainingInfo(l[i]);
		}
		
		stateLabel.text = string.Format(Localization.instance.Get("UNITTRAININGSTAGE_MSG01"), l.Count);

		CharacterResultUI.ShowTrainingUI(charSrl, deltaExp, immediate, lvevent_type, lvevent_value);
	}

}
