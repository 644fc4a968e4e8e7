/*
 * Shows the result of acquiring exactly one character and lets the player re-roll it. Start reads
 * the serial list that OpenCharacterResultScene.SetResultInfo stored in MemPlayerPrefs, and it
 * sets up the screen only when the list has one entry. The highlight plays a dramatic sequence, a
 * background click ends it, and the highlight's end callback, OnEndDramatic, reveals the exit and
 * recording buttons. The re-roll path runs from a crystal check to a confirm popup to a server
 * request. Its response puts the new character into the old one's party slots, removes the old
 * one, deducts crystal and replays the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenCharacterResultOne : MonoBehaviour {
	public BoxCollider bgBoxCollider;
	public GameObject closeBtn;
	public GameObject unitmgrBtn;
	public GameObject openrecBtn;
	public GameObject OneMoreOpenCharacterBtn;
	public OpenCharacterHilight characterHilight;
	public uialigner resultButton;
	/// <summary>
	/// The re-roll request uses element 0 of this list, so by then it must hold the single serial
	/// that Start checked for.
	/// </summary>
	List<long> _openCharacterList = new List<long>();

	void Start () {
		// This is wired before StartDramatic can run, so the highlight's end can always reach
		// OnEndDramatic.
		characterHilight.endDramaticCallback = OnEndDramatic;

		if ( FETutorial.IsActive() )
		{
			int tutorialIdx = UserDB.instance.GetCurrentTutorialID();

			// If the tutorial can't start for the user's current step, the FETutorial component is
			// disabled.
			if ( !FETutorial.inst.StartTutorial( tutorialIdx ) )
			{
				FETutorial.inst.enabled = false;
			}
		}

		if ( ConditionalTutorialController.IsActive() )
		{
			int tutorialIdx = ConditionalTutorialController.inst.GetEnableTutorialID();

			ConditionalTutorialController.inst.StartTutorial( tutorialIdx );
		}
		
		_openCharacterList = (List<long>)MemPlayerPrefs.instance.GetObject( "Open Character List" );
		// The second key holds the serials that are new acquisitions. Its absence just means none
		// are new.
		List<long> getNewCharacters = MemPlayerPrefs.instance.GetObject<List<long>>("Open Character List New Get");

		// For a null list, or a count other than one, Init never runs: no background click handler
		// is attached and the buttons keep their scene state.
		if ( _openCharacterList == null )
		{
			return;
		}

		if ( _openCharacterList.Count == 1 )
		{
			Init();
			// This is true only when the new-get list exists and contains the serial. Only then is
			// the illustrated-book flag set to 1.
			bool isNewGet = getNewCharacters != null && getNewCharacters.Contains( _openCharacterList[0] );
			StartCharacterDramatic( _openCharacterList[0], isNewGet );
			
			if ( isNewGet )
			{
				MemPlayerPrefs.instance.SetInt("newGetCharacterIllustBook", 1);
			}
		}
		else
		{
			return;
		}		
	}

	void Init()
	{
		UIEventListener.Get( bgBoxCollider.gameObject ).onClick += OnBGClick;
		OneMoreOpenCharacterBtn.SetActive( false );
		closeBtn.SetActive( false );
		unitmgrBtn.SetActive( false );
	}

	/// <summary>
	/// Pauses background music. The close and unit manager handlers restart it.
	/// </summary>
	public void StartCharacterDramatic( long characterSrl, bool isNewGet )
	{
		// 배경 음악 끄기
		BGMPlayer.PauseMusic ();

		characterHilight.StartDramatic( characterSrl, isNewGet );

		if ( ConditionalTutorialController.IsActive() )
		{
			ConditionalTutorialController.inst.ClearCheck( TutorialData.ClearCheckTiming.StartDramaticSoulStone );
		}
	}

	void OnBGClick(GameObject sender)
	{
		characterHilight.EndDramatic();
		// Disabling the collider stops later background clicks from calling EndDramatic again.
		bgBoxCollider.enabled = false;
	}

	public void OnCloseBtnClick()
	{
		OpenRecInstance.instance.AutoStopRecording();

		if ( ConditionalTutorialController.IsActive() )
		{
			ConditionalTutorialController.inst.ClearCheck( TutorialData.ClearCheckTiming.ClickCloseBtn );
		}

		BGMPlayer.PlayMusic();
		CommonTools.BackToLastLevel();
	}

	public void OnUnitmgrBtnClick()
	{
		OpenRecInstance.instance.AutoStopRecording();

		BGMPlayer.PlayMusic();
		CommonTools.LoadLevel("UnitMgrScene");
	}

	public void OnOpenRec()
	{
		// The upload popup appears only after stopping finishes, through the callback, and only if
		// recording is enabled and running.
		if (OpenRecInstance.instance.enableRecord && OpenRecInstance.instance.IsRecording()) {
			OpenRecInstance.instance.AutoStopRecording ( OnStopedRecording );
		}
	}

	void OnStopedRecording ()
	{
		OpenRecInstance.instance.ShowPopupUpload(null);
	}

	/// <summary>
	/// The close button always appears. The unit manager button appears for every acquire type
	/// except NewSlot. The recording button appears only for a finished, auto-recorded video.
	/// resultButton is refreshed after these active states change.
	/// </summary>
	void OnEndDramatic()
	{
		closeBtn.SetActive( true );

		// The stored value is unboxed to int and then converted to the enum.
		if ( (OpenCharacterResultScene.CharacterAcquireType)(int)MemPlayerPrefs.instance.GetObject("Open Character Acquire Type") != OpenCharacterResultScene.CharacterAcquireType.NewSlot )
			unitmgrBtn.SetActive( true );
		
		bool enableOpenrec = OpenRecInstance.instance.hasfinshedvideo &&  OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
		openrecBtn.SetActive ( enableOpenrec );
		resultButton.Refresh();

		if ( FETutorial.IsActive() )
		{
			FETutorial.inst.ClearCheck( TutorialData.ClearCheckTiming.EndOpenCharacter );
		}

		if ( ConditionalTutorialController.IsActive() )
		{
			ConditionalTutorialController.inst.ClearCheck( TutorialData.ClearCheckTiming.EndDramaticSoulStone );
		}
	}

	public void OneMoreOpenCharacterBtnClick()
	{
		int requiredCrystal = GameDB.instance.GetBalanceSettingValue("6randomcharacter_crystal");

		// Without enough crystal, the method returns and no popup is shown.
		if ( !CommonTools.CheckMoney( MoneyType.Crystal, requiredCrystal ) )
		{
			return;
		}

		CommonTools.CostMessageBox(string.Format(Localization.instance.Get("6STAR_REOPEN_MSG"), requiredCrystal),
											ITEMSALETYPE.CRYSTAL, requiredCrystal, UIPopupType.YN, OneMoreOpenCharacterPopupResult);
	}

	public void OneMoreOpenCharacterPopupResult(UIPopupState state)
	{
		// Only SUBMIT sends the re-roll request. Every other popup state does nothing.
		switch (state)
		{
		case UIPopupState.SUBMIT:
		{			
			StartCoroutine(NetworkManager.instance.RequestRefusion(_openCharacterList[0], OneMoreOpenCharacterResult));

			break;
		}

		default:
		{
			break;
		}
		}
	}

	void OneMoreOpenCharacterResult(Dictionary<string, object> result, string error)
	{
		// Input is unlocked before the error check. On error, no local data changes.
		CommonTools.UnlockInputForNGUI();

		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		// 새로운 캐릭터 세팅
		Dictionary<string, object> newCharacterInfo = result["NEWCHAR"] as Dictionary<string, object>;
		// The new character is added first, so its serial is available for the slot reassignment
		// below.
		UserDB.UserOwnedCharacter characterInfo = new UserDB.UserOwnedCharacter(newCharacterInfo);
		UserDB.instance.AddUserOwnedCharacter(characterInfo, true);

		// 기존 불필요 캐릭터 삭제
		long removeCharacterSrl = System.Convert.ToInt64(result["DEL_CHAR"]);

		// 기존 캐릭터가 파티에 등록되어 있을 수 있음으로 해당 슬롯에 새로운 캐릭터 Srl을 넣어준다
		List<UserDB.CharacterSlotInfo> slotInfosByCharacter = UserDB.instance.GetSlotInfoByCharacterSrl( removeCharacterSrl );
		// Every slot with both indices at zero or above gets the new serial. All slot info is then
		// sent to the server once, but only if any slot was found.
		if ( slotInfosByCharacter.Count > 0 )
		{
			foreach ( UserDB.CharacterSlotInfo characterSlotInfo in slotInfosByCharacter )
			{
				if ( characterSlotInfo.slotIdx > -1 && characterSlotInfo.unitIdx > -1 )
				{
					UserDB.instance.SetCharacterSerialInParty( characterSlotInfo.slotIdx, characterInfo.characterSerial, characterSlotInfo.unitIdx );
				}	
			}

			NetworkCommonHandler.instance.StartCoroutine( NetworkManager.instance.RequestSetUserAllCharacterSlotInfo( UserDB.instance.OnSetUserCharacterSlotInfoResult ) );
		}

		// 삭제된 캐릭터 유저 데이터에서 삭제
		UserDB.instance.RemoveUserOwnedCharacter( removeCharacterSrl );

		// 크리스탈 갯수
		int crystalAmount = System.Convert.ToInt32(result["COST"]);
		// The deduction uses the server's COST, not the locally read requiredCrystal.
		UserDB.instance.crystal -= crystalAmount;

		// Replays with isNewGet false, so the illustrated-book flag is not set again.
		StartCharacterDramatic(characterInfo.characterSerial, false);
	}
}
