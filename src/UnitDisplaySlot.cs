/*
 * Shows one character in a slot (illustration, grade, class icon and grade frame), filled from an
 * owned character, an AI character, raw character info or just an id. Each setter first calls
 * InitSlot to show the visuals and clear highlights, then ORs its option into displayOption. Those
 * flags decide whether the strength grade is drawn and whether SetBlackAlpha and SetSelectFrame do
 * anything. characterSrl marks a slot as filled, and together with characterId lets
 * OnCharacterInfo open a character details panel. SetRandomMaterialSlot shows a grade-only
 * placeholder and turns on the Material flag.
 */
using UnityEngine;

public class UnitDisplaySlot : MonoBehaviour
{
	public UITexture illust;
	public ClassGrade gradeUI;
	public UISprite classIcon;
	public GameObject blackAlpha;
	public GameObject selectFrame;
	public CharacterSlotGradeUI slotGradeUi;

	/// <summary>
	/// Values are bit flags combined with |, so a slot can carry several at once, e.g. Strength |
	/// Material is 0x6.
	/// </summary>
	public enum Option
	{
		Init		= 0x1,
		Strength	= 0x2,
		Material	= 0x4,
	}

	/// <summary>
	/// The setters only add bits with |=; no code in this class clears them.
	/// </summary>
	Option displayOption = Option.Init;

	public long characterSrl { get; private set; }
	public int characterId { get; private set; }
	public int strengthGrade { get; private set; }
	public int level { get; private set; }
	public int grade { get; private set; }
	public CharacterClass classType { get; private set; }

	void Awake()
	{
	}

	void Start ()
	{
	}

	/// <summary>
	/// Emptiness is judged by serial alone, so slots filled from an AI character or by id still
	/// count as empty.
	/// </summary>
	public bool IsEmplty()
	{
		if (characterSrl > 0)
			return false;

		return true;
	}

	public void ResetSlotItem()
	{
		// InitSlot(false) hides the visuals; level, grade and the other stats keep their old
		// values.
		characterSrl = 0;
		characterId = 0;

		InitSlot(false);
	}

	public void SetCharacter(long charSrl, Option option = Option.Init)
	{
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(charSrl);
		SetCharacter(character, option);
	}

	public void SetCharacter(UserDB.UserOwnedCharacter character, Option option = Option.Init)
	{
		InitSlot(true);
		
		displayOption |= option;
		
		characterSrl = character.characterSerial;
		strengthGrade = character.strengthGrade;
		classType = character.characterInfo.classType;
		level = character.level;
		grade = character.grade;
		
		// Every illustration in this class gets the same mid-gray tint (128, 128, 128).
		SetCharacterIllust(character.characterInfo.illust, new Color32(128, 128, 128, 255));
		gradeUI.UpdateGrade(grade);
		classIcon.spriteName = character.characterInfo.GetClassIcon(false);
		UpdateStrengthGrade();
	}

	public void SetCharacter(GameDB.GameAICharacter character, Option option = Option.Init)
	{
		InitSlot(true);
		
		displayOption |= option;
		
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character.characterID);
		
		// AI characters have no owned serial; the character id is kept so OnCharacterInfo can open details.
		characterSrl = 0;
		characterId = character.characterID;
		strengthGrade = character.strengthGrade;
		classType = characterInfo.classType;
		level = character.level;
		grade = characterInfo.grade;
		
		SetCharacterIllust(characterInfo.illust, new Color32(128, 128, 128, 255));
		gradeUI.UpdateGrade(grade);
		classIcon.spriteName = characterInfo.GetClassIcon(false);
		UpdateStrengthGrade();
	}

	public void SetCharacter(GameDB.CharacterInfo character, int lv, int strength_grade, Option option = Option.Init)
	{
		InitSlot(true);
		
		displayOption |= option;
		
		// This overload sets neither serial nor id, so IsEmplty and OnCharacterInfo act on
		// whatever the slot held before.
		strengthGrade = strength_grade;
		classType = character.classType;
		level = lv;
		grade = character.grade;
		
		SetCharacterIllust(character.illust, new Color32(128, 128, 128, 255));
		gradeUI.UpdateGrade(grade);
		classIcon.spriteName = character.GetClassIcon(false);
		UpdateStrengthGrade();
	}

	void SetCharacterIllust(string illustName, Color32 color)
	{
		// A null name disables the texture component instead of loading an asset.
		if (illustName == null)
		{
			illust.enabled = false;
		}
		else
		{
			illust.enabled = true;
			illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
            illust.color = color;	
		}
	}

	void OnCharacterInfo()
	{
		// The owned serial takes priority; if its user record is missing nothing opens, even when
		// characterId is set.
		if(characterSrl > 0) {
			UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
			if(character != null) {
				ShowDiscoverPlace(character.characterID);
			}
		} else if(characterId > 0) {
			ShowDiscoverPlace(characterId);
		}
	}

	void ShowDiscoverPlace(int characterID) {
	
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characterID);
		if (info == null)
			return;

		// The panel is parented to the camera of the first registered UIRoot and moved to local z
		// -210.
		UIRoot currentUiRoot = UIRoot.list[0];
		Camera uiCamera = currentUiRoot.GetComponentInChildren<Camera>() as Camera;
		Transform panelParent = uiCamera.transform;
		
		GameObject discoverPanelObj = CommonTools.AddChild(panelParent.gameObject, Resources.Load("Prefabs/UI/DiscoverPanelChar") as GameObject, true);
		discoverPanelObj.transform.localPosition = new Vector3(discoverPanelObj.transform.localPosition.x, 
		                                                       discoverPanelObj.transform.localPosition.y, 
		                                                       -210);
		DiscoverChar dPanel = discoverPanelObj.GetComponent<DiscoverChar>();
		dPanel.SetDefault(GiftType.CHARACTER);
		dPanel.UpdateInfo(GiftType.CHARACTER, characterID, info.grade, null);
	}

	public void SetCharacterID(int characterId, Option option = Option.Init)
	{
		InitSlot(true);

		displayOption |= option;

		this.characterId = characterId;

		GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(characterId);
		// On an unknown id the slot is hidden again, but characterId keeps the unknown value.
		if(character == null) {
			InitSlot(false);
			return;
		}

		InitSlot(true);
		
		SetCharacterIllust(character.illust, new Color32(128, 128, 128, 255));
		gradeUI.UpdateGrade(character.grade);
		classIcon.spriteName = character.GetClassIcon(false);
        // The grade-only Apply is used here, unlike UpdateStrengthGrade, so id-only slots show no
        // strength grade.
        slotGradeUi.Apply(character.grade);
	}
	
	public void InitSlot(bool flag)
	{
		illust.gameObject.SetActive(flag);
		gradeUI.gameObject.SetActive(flag);
		classIcon.gameObject.SetActive(flag);
		// Highlights are cleared whatever the flag.
		blackAlpha.SetActive(false);
		selectFrame.SetActive(false);
        slotGradeUi.ApplyEmpty();
	}

	void UpdateStrengthGrade()
	{
        // Whether the strength grade is drawn depends on the Strength flag from any earlier setter
        // call.
        slotGradeUi.Apply(grade, strengthGrade, 0 != (displayOption & Option.Strength));
	}

	public void SetBlackAlpha(bool flag)
	{
		// Without the Material flag these highlight calls do nothing.
		if ((displayOption & Option.Material) != 0)
			blackAlpha.SetActive(flag);
	}

	public void SetSelectFrame(bool flag)
	{
		if ((displayOption & Option.Material) != 0)
			selectFrame.SetActive(flag);
	}

	public void SetRandomMaterialSlot(int grade)
	{
		// Setting Material here lets SetBlackAlpha and SetSelectFrame act on this placeholder.
		displayOption |= Option.Material;
		
		classIcon.gameObject.SetActive(false);
		illust.gameObject.SetActive(false);
		
		blackAlpha.SetActive(false);
		selectFrame.SetActive(false);
		
		gradeUI.UpdateGrade(grade);
		slotGradeUi.Apply(grade);

		if(gradeUI.transform.FindChild("DescLabel") != null)
		{
			// STAR_GRADE is a format string; the grade is shown one higher, e.g. grade 2 appears
			// as 3.
			gradeUI.transform.FindChild("DescLabel").GetComponent<UILabel>().text = 
				string.Format(Localization.instance.Get("STAR_GRADE"), (grade + 1));
		}
		
		if(transform.FindChild("DescLabel_2") != null)
		{
			transform.FindChild("DescLabel_2").GetComponent<UILabel>().text = 
				Localization.instance.Get("CHARACTER");
		}
	}
}
