/*
 * Plays acquisition results for the characters stored by SetResultInfo. Awake reads the list and
 * acquire type back and shows the skip button only for more than one character. Each click on the
 * LWF widget either jumps the current animation to its end frame or advances to the next card.
 * Once all cards are past, a single-card run returns to the previous level, and any other count
 * shows the multi-result panel with a touch button to leave. OnDestroy restores the common music.
 */
using System.Collections.Generic;
using UnityEngine;

// 캐릭터 오픈 결과 보여주는 화면(이동식)
public class OpenCharacterResultScene : MonoBehaviour {
	/// <summary>
	/// Stored by SetResultInfo. OpenCharacterResultOne hides its unit manager button for NewSlot.
	/// </summary>
	public enum CharacterAcquireType
	{
		PvE,
		Stone,
		Crystal,
		SoulStone,
		NewSlot,
	};

	public GameObject multiOpenResultPanel;
	public GameObject skipButton;
	public GameObject touchButton;

	public LWFWidget lwfWidget;
	public OpenedCharacterList cardList;
	public GameObject	prefabCharacterInfoSimple;
	public GameObject	prefabCharacterOpenInfo;	// 새로운 캐릭터를 뽑았을 때 보여지는 UI
	public GameObject	prefabCharacterOpenLabel;	// 보유중인 캐릭터를 뽑았을 때 보여지는 Label
	public AudioClip	audioOpenCharacter;

	CharacterAcquireType _acquireType;
	/// <summary>
	/// Counts cards advanced so far. It equals the list count once every card has been passed.
	/// </summary>
	int openCardIndex = 0;

	List<long>	_openCharacterList= new List<long>();

	public static void SetResultInfo(List<long> characterSrls, CharacterAcquireType type)
	{
		MemPlayerPrefs.instance.SetObject("Open Character List", characterSrls);
		MemPlayerPrefs.instance.SetObject("Open Character Acquire Type", type);
		// The last serial is stored only for a non-empty list: [11, 12, 13] stores 13.
		if ( characterSrls != null && characterSrls.Count > 0 )
			MemPlayerPrefs.instance.SetInt64("Last Open Character Srl", characterSrls[characterSrls.Count-1]);
	}

	void Awake ()
	{
		_openCharacterList = (List<long>)MemPlayerPrefs.instance.GetObject( "Open Character List" );
		if ( _openCharacterList.Count > 1 )
		{
			skipButton.SetActive( true );
		}
		else
		{
			skipButton.SetActive( false );
		}
		touchButton.SetActive( false );

		_acquireType = (CharacterAcquireType)(int)MemPlayerPrefs.instance.GetObject("Open Character Acquire Type");

		UIEventListener.Get( lwfWidget.gameObject ).onClick += OnLWFClick;
		UIEventListener.Get( skipButton.gameObject ).onClick += OnSkipButtonClick;
		UIEventListener.Get( touchButton.gameObject ).onClick += OnTouchButtonClick;
	}

	void Start()
	{
		BGMPlayer.PauseMusic ();
		NextCard();
	}

	void Play()
	{
	}

	void OnLWFClick(GameObject sender)
	{
		if ( !lwfWidget.IsEndFrame() )
		{
			lwfWidget.GotoEndFrame();
		}
		else
		{
			NextCard();
		}
	}

	void NextCard()
	{
		if ( openCardIndex < _openCharacterList.Count )
		{
			Play();
			openCardIndex++;
		}
		else
		{
			// With one serial, Start raises the index to 1, and the next advance lands here and
			// leaves. With three serials, the index reaches 3 and the panel is shown.
			if ( openCardIndex == 1 )
			{
				CommonTools.BackToLastLevel();
			}
			else
			{
				lwfWidget.Stop();
				lwfWidget.gameObject.SetActive(false);
				cardList.UpdateList( _openCharacterList );
				multiOpenResultPanel.SetActive( true );
				skipButton.SetActive( false );
				touchButton.SetActive( true );
			}
		}
	}

	void OnSkipButtonClick (GameObject sender)
	{
		// Jumping the index to the count sends NextCard straight to the result list.
		openCardIndex = _openCharacterList.Count;
		NextCard();
	}

	void OnTouchButtonClick(GameObject sender)
	{
		CommonTools.BackToLastLevel();
	}

	void OnDestroy()
	{
		BGMPlayer.PlayCommon ();
	}
}
