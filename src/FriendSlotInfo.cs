/*
 * Fills one friend character slot. SetCharacter stores the owned character and draws its
 * animation, name, level, class grade and class icon from GameDB. SetEmpty switches to the
 * placeholder panel. A click on the background opens CharacterInfoUI for the stored character with
 * the friend-info flag set. The click handler is registered in Awake, so bgBoxCollider must be
 * assigned by then.
 */
using UnityEngine;

public class FriendSlotInfo : MonoBehaviour
{
	public UIAnimationCharacter	aniCharacter;
	
	public UILabel labelName;
	public UILabel labelLevel;
	
	public ClassGrade classGrade;
	
	public UILabel strengthLabel;
	
	public GameObject leaderIcon;
	
	public UISprite classIcon;
	
	public BoxCollider bgBoxCollider;
	
	private UserDB.UserOwnedCharacter _character;
	
	private void Awake()
	{
		// 배경 클릭으로 상세정보 팝업 띄우기
		UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;
	}

	public void SetCharacter( UserDB.UserOwnedCharacter character )
	{
		// Kept so OnBGClick can pass it to the detail popup.
		_character = character;
		
		SetCharacter( _character.characterID, _character.strengthGrade, _character.level );
	}
	
	private void SetCharacter( int characterID, int strengthGrade, int level )
	{
		GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo( characterID );
		
		aniCharacter.SetCharacter( characterID, strengthGrade );
		
		labelName.text = character.name;
		labelLevel.text = level.ToString();
		
		classGrade.UpdateGrade( character.grade );
		
		classIcon.spriteName = character.GetClassIcon();
		
		// A strength grade above zero adds an effect prefab chosen by the grade's tens, so grade
		// 25 loads FX_ChaLevel02. Nothing is added if the asset fails to load.
		if (strengthGrade > 0)
		{
			GameObject retiredBundlePrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(string.Format("FX_ChaLevel{0:D2}", strengthGrade / 10)) as GameObject;
			if(retiredBundlePrefab) 
			{
				GameObject go = CommonTools.AddChild(gameObject, retiredBundlePrefab);
				go.transform.localPosition = new Vector3(0, 0, 2);
			}
		}
		
		// 강화 수치 라벨
		strengthLabel.gameObject.SetActive(false);
	}
	
	public void SetEmpty()
	{
		// These child names must match the prefab hierarchy, because a missing child makes Find
		// return null and the .gameObject access throw.
		GameObject characterPanel = this.gameObject.transform.Find("CharacterPanel").gameObject;
		characterPanel.SetActive( false );
		
		GameObject descbg = this.gameObject.transform.Find("DescBG").gameObject;
		descbg.SetActive( false );
		
		GameObject emptyPanel = this.gameObject.transform.Find("UnSetCharacterPanel").gameObject;
		emptyPanel.SetActive( true );
		
		// Draws a fixed character at strength 0, tinted black at 70% alpha, as the empty-slot
		// picture.
		emptyPanel.transform.FindChild("CharSprite").GetComponent<UIAnimationCharacter>().SetCharacter(1112, 0);
		emptyPanel.transform.FindChild("CharSprite").GetComponent<UIAnimationCharacter>().color = new Color(0, 0, 0, 0.7f);
	}

	private void OnBGClick( GameObject sender )
	{
		CharacterInfoUI.Show(_character, false, null, null, null);
		// Set after Show, so CharacterInfoUI.instance must exist once Show returns.
		CharacterInfoUI.instance.useFriendInfo = true;
	}
}
