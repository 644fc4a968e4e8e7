/*
 * Fills in one dungeon clear reward entry from a grade, a reward type and a class: the star count,
 * the class icon, and a label, tint and equipment icon chosen by the type. The entry's child
 * objects are found by name, so the prefab must contain ClassGrade, ClassIcon, Type1, Type2, BG2
 * and Label.
 */
using UnityEngine;

//-------------------------------------------------------
// 클래스 이름 : DungeonReward.cs
// 스크립트 기능 : 던전 클리어 보상 목록
//-------------------------------------------------------
public class DungeonReward : MonoBehaviour 
{
	/// <summary>
	/// unity awake 메시지
	/// </summary> 	
	void Awake()
	{		
	}

	/// <summary>
	/// unity start 메시지
	/// </summary>
	void Start() 
	{
	}
	
	/// <summary>
	/// 초기화
	/// </summary>
	public void Init(int grade, int type, int wclass)
	{
		ClassGrade stars = gameObject.transform.Find("ClassGrade").GetComponent<ClassGrade>();
		stars.UpdateGrade(grade);

		UISprite icon = gameObject.transform.Find("ClassIcon").GetComponent<UISprite>();
		// A class of -1 falls back to icon number 6; any other value is used directly in the
		// sprite name.
		if(wclass == -1) icon.spriteName = "Unit_CharacInfo_ClassIcon_6";
		else icon.spriteName = string.Format("Unit_CharacInfo_ClassIcon_{0}", wclass);

		UISprite itemtype1 = gameObject.transform.Find("Type1").GetComponent<UISprite>();
		UISprite itemtype2 = gameObject.transform.Find("Type2").GetComponent<UISprite>();
		
		UISprite bg2 = gameObject.transform.Find("BG2").GetComponent<UISprite>();
		UILabel dungeonreward = gameObject.transform.Find("Label").GetComponent<UILabel>();
		// Types 0 to 3 each show one equipment slot icon whose number equals the type, and hide
		// the second icon. Type -2 shows both the weapon (0) and armor (1) icons. Any other type
		// leaves the label, tint and icons as they were in the prefab.
		if(type == 0) {
			// The grade is shown plus one, so grade 0 appears as 1 in the localized text.
			dungeonreward.text = string.Format(Localization.instance.Get("DUNGEON_REWARD_WEAPON"), grade + 1);
			bg2.color = new Color32((byte)169, (byte)115, (byte)103, (byte)255);
			itemtype1.spriteName = string.Format("Icon_Equipment_Empty_{0}", type);
			itemtype2.gameObject.SetActive(false);
		}
		else if(type == 1) {
			dungeonreward.text = string.Format(Localization.instance.Get("DUNGEON_REWARD_ARMOR"), grade + 1);
			bg2.color = new Color32((byte)133, (byte)142, (byte)99, (byte)255);
			itemtype1.spriteName = string.Format("Icon_Equipment_Empty_{0}", type);
			itemtype2.gameObject.SetActive(false);
		}
		else if(type == 2) {
			dungeonreward.text = string.Format(Localization.instance.Get("DUNGEON_REWARD_ACCESSORY"), grade + 1);
			bg2.color = new Color32((byte)121, (byte)116, (byte)138, (byte)255);
			itemtype1.spriteName = string.Format("Icon_Equipment_Empty_{0}", type);
			itemtype2.gameObject.SetActive(false);
		}
		else if(type == 3) {
			dungeonreward.text = string.Format(Localization.instance.Get("DUNGEON_REWARD_RUNESTONE"), grade + 1);
			bg2.color = new Color32((byte)121, (byte)116, (byte)138, (byte)255);
			itemtype1.spriteName = string.Format("Icon_Equipment_Empty_{0}", type);
			itemtype2.gameObject.SetActive(false);
		}	
		else if(type == -2) {
			dungeonreward.text = string.Format(Localization.instance.Get("DUNGEON_REWARD_WEAPON_ARMOR"), grade + 1);
			bg2.color = new Color32((byte)121, (byte)116, (byte)138, (byte)255);
			itemtype2.gameObject.SetActive(true);
			itemtype1.spriteName = string.Format("Icon_Equipment_Empty_{0}", 0);
			itemtype2.spriteName = string.Format("Icon_Equipment_Empty_{0}", 1);
		}
	}
}
