/*
 * Starter character selection screen. Start finds the panel and confirm button by path, loads four
 * candidate ids from balance settings, and then selects the first candidate. Each button handler
 * updates the slot preview, name, highlight and description. It records the 1-based choice and
 * hides the illustration. When the hide tween finishes, OnHideCharacterIllustFinished loads the
 * chosen illustration and tweens it back in. Confirm sends the choice to the server, and success
 * instantiates the login prefab.
 */
using System.Collections.Generic;
using UnityEngine;

class SelectCharacter : MonoBehaviour {
	public UITexture bg;
	public GameObject loginPrefab;
	GameObject _startgamebtn;
	public UILabel desc;
	public UILabel name;
	/// <summary>
	/// 0 means nothing is chosen. 1 to 4 is the index plus one into character_id, and that value is
	/// sent to the server.
	/// </summary>
	int selectcharacter = 0;

	public GameObject mainPanel;
	public TweenPosition characterIllustPanel;
	public UITexture characterTexture;
	public MainMenuUnitSlot characterSlot;
	public UIImageButton[] selectCharacterBtn;
	/// <summary>
	/// Filled in Start from keys select_character_1 to select_character_4, matching the four
	/// buttons.
	/// </summary>
	int[] character_id = new int[4];

	void Start () {
		BGMPlayer.PlayCommon ();
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

		CommonTools.SceneFadeIn ();
		if ( FETutorial.IsActive() )
		{
			int tutorialIdx = UserDB.instance.GetCurrentTutorialID();
			
			if( !FETutorial.inst.StartTutorial( tutorialIdx ) )
			{
				FETutorial.inst.enabled = false;
			}
		}

		GameObject ui_root = GameObject.Find("UI Root (2D)");

		// Transform.Find returns null when a path is missing, so a renamed hierarchy breaks these
		// lookups.
		mainPanel = ui_root.transform.Find("Camera/Anchor/Panel").gameObject;
		_startgamebtn = ui_root.transform.Find("Camera/Anchor/Panel/ConfirmBtn").gameObject;

		for (int i = 0; i< 4 ; i++)
		{
			string id = "select_character_"+(i+1);
			character_id[i] = GameDB.instance.GetBalanceSettingValue(id);
		}

		selectcharacter = 0;
		mainPanel.SetActive(false);
		StartSelectCharacter();
	}

	private void SetCharacterSlot(int characterId)
	{
		characterSlot.Init( characterId + 2, 0, 1);

		// The grade is hidden and an attack animation plays as a preview.
		characterSlot.grade.gameObject.SetActive(false);
		characterSlot.ani.PlayAttackAnimation();
	}

	public void StartSelectCharacter()
	{
		CommonTools.Log("StartSelectCharacter");
		mainPanel.SetActive(true);

		GameObject ui_root = GameObject.Find("UI Root (2D)");

		GameObject AnchorTopInfo = ui_root.transform.Find("Camera/AnchorTopInfo").gameObject;
		GameObject AnchorBottom = ui_root.transform.Find("Camera/AnchorBottom").gameObject;

		AnchorTopInfo.SetActive(false);
		AnchorBottom.SetActive(false);
		characterIllustPanel.enabled = true;
		OnCharacter01Btn();
	}

	public void SetCharacterIllust( int characterId )
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo( characterId );
		characterTexture.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset( info.illust ) as Texture;
		characterTexture.color = info.GetIllustRGB();

		characterTexture.MakePixelPerfect();
		ShowCharacterIllust();
	}

	void HideCharacterIllust()
	{
		// Play(false) runs the tween back toward its start. When it finishes, NGUI invokes the
		// named method, which loads the next illustration.
		characterIllustPanel.callWhenFinished = "OnHideCharacterIllustFinished";
		characterIllustPanel.method = UITweener.Method.Linear;
		characterIllustPanel.duration = 0.1f;
		characterIllustPanel.Play(false);
	}

	void OnHideCharacterIllustFinished()
	{
		// The guard avoids index -1. selectcharacter 2 loads character_id[1].
		if ( selectcharacter > 0 )
			SetCharacterIllust( character_id[selectcharacter - 1] );
	}

	void ShowCharacterIllust()
	{
		// Clearing the callback keeps the show tween from triggering another load when it
		// finishes.
		characterIllustPanel.callWhenFinished = string.Empty;
		characterIllustPanel.method = UITweener.Method.EaseOut;
		characterIllustPanel.duration = 0.3f;
		characterIllustPanel.Play(true);
	}

	void SelectCharacterBtn( int index )
	{
		// Exactly one button shows as pressed and plays its tween forward. The rest play their
		// tweens back.
		for ( int i = 0 ; i < 4 ; ++i )
		{
			if ( i == index )
			{
				selectCharacterBtn[i].transform.FindChild("Icon_Up").gameObject.SetActive(false);
				selectCharacterBtn[i].transform.FindChild("Icon_Down").gameObject.SetActive(true);
				selectCharacterBtn[i].transform.FindChild("Select_Frame").gameObject.SetActive(true);
				selectCharacterBtn[i].GetComponent<TweenPosition>().enabled = true;
				selectCharacterBtn[i].GetComponent<TweenPosition>().Play(true);
			}
			else
			{
				selectCharacterBtn[i].transform.FindChild("Icon_Up").gameObject.SetActive(true);
				selectCharacterBtn[i].transform.FindChild("Icon_Down").gameObject.SetActive(false);
				selectCharacterBtn[i].transform.FindChild("Select_Frame").gameObject.SetActive(false);
				selectCharacterBtn[i].GetComponent<TweenPosition>().Play(false);
			}
		}
	}

	void SetCharacterInfo( int characterId )
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo( characterId );
		name.text = info.name;
	}

	public void OnCharacter01Btn()
	{
		SetCharacterSlot(character_id[0]);
		SetCharacterInfo(character_id[0]);
		SelectCharacterBtn( 0 );
		desc.text = Localization.instance.Get("SELECTCHAR_MSG01");
		selectcharacter = 1;
		HideCharacterIllust();
	}

	public void OnCharacter02Btn()
	{
		SetCharacterSlot(character_id[1]);
		SetCharacterInfo(character_id[1]);
		SelectCharacterBtn( 1 );
		desc.text = Localization.instance.Get("SELECTCHAR_MSG02");
		selectcharacter = 2;
		HideCharacterIllust();
	}

	public void OnCharacter03Btn()
	{
		SetCharacterIllust( character_id[2] );
		SetCharacterSlot(character_id[2]);
		SetCharacterInfo(character_id[2]);
		SelectCharacterBtn( 2 );
		desc.text = Localization.instance.Get("SELECTCHAR_MSG03");
		selectcharacter = 3;
		HideCharacterIllust();
	}

	public void OnCharacter04Btn()
	{
		SetCharacterIllust( character_id[3] );
		SetCharacterSlot(character_id[3]);
		SetCharacterInfo(character_id[3]);
		SelectCharacterBtn( 3 );
		desc.text = Localization.instance.Get("SELECTCHAR_MSG04");
		selectcharacter = 4;
		HideCharacterIllust();
	}

	/// <summary>
	/// Shows the confirm button and unlocks NGUI input.
	/// </summary>
	public void OnFinishAppear()
	{
		_startgamebtn. SetActive( true ) ;
		
		CommonTools.UnlockInputForNGUI();
	}
	
	public void OnConfirmBtn()
	{
		// With no choice made, a message box is shown instead of a request.
		if( selectcharacter > 0 )
		{
			StartCoroutine ( NetworkManager.instance.RequestSelectCharacter(UserDB.instance.gsn,selectcharacter, OnResult) );
		}
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("SELECTCHAR_MSG06"), UIPopupType.OK, null);
		}
	}

	void OnResult(Dictionary<string, object> result, string error)
	{
		// 에러가 있면
		if(!string.IsNullOrEmpty(error))
		{
			// On error nothing happens, and the screen stays as it is.
			return;
		}
		
		Instantiate(loginPrefab);
	}

	public void StartSelectCharacterTutorial()
	{
	}

	public void EndSelectCharacterTutorial()
	{
	}
}
