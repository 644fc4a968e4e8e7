/*
 * Drop-down for choosing a game difficulty. The open button toggles the button list and the cancel
 * button together. Picking a level reports it through the delegate set by SetItemClickDelegate and
 * then closes the list. SetDifficult sets the selector's label and sprite to match a level. While
 * a tutorial is active, the open, normal and hard actions also report their tutorial clear-check
 * timings.
 */
using UnityEngine;
public class Difficultlist : MonoBehaviour
{
	public	enum GameDifficult
	{
		DIFFICULT_NORMAL,
		DIFFICULT_HARD,
		/// <summary>
		/// DIFFICULT_CRAZY is set to 2 explicitly, which is the same value it would get implicitly
		/// after NORMAL at 0 and HARD at 1.
		/// </summary>
		DIFFICULT_CRAZY = 2,
	}

	public delegate void 			DifficultlistDelegate( Difficultlist.GameDifficult difficult );

	private DifficultlistDelegate	difficultDelegate 	= null;
	private bool					openSelectDifficult = false;
	public GameObject 				openButton;
	public GameObject 				cancelButton;
	public GameObject 				buttonList;

	void Awake() {
	}

	// Use this for initialization
	void Start() {

	}
	//난이도 버튼 눌리면 보임
	void OnDifficultOpen()
	{
		openSelectDifficult				= !openSelectDifficult;
		buttonList.SetActive( openSelectDifficult );		
		cancelButton.SetActive( openSelectDifficult );
		
		if( FETutorial.IsActive() )
		{
			FETutorial.inst.ClearCheck( TutorialData.ClearCheckTiming.PvESelectDifficult );
		}
	}
    //난이도 닫힘
	void OnCancelDifficult()
	{
		openSelectDifficult				= false;
		buttonList.gameObject.SetActive( openSelectDifficult );	
		cancelButton.SetActive( openSelectDifficult );
	}

    void OnDifficultNormal()
	{
		if( FETutorial.IsActive() )
		{
			FETutorial.inst.ClearCheck( TutorialData.ClearCheckTiming.PvENormalMode );
		}
		
		if( difficultDelegate != null	)
		{
			difficultDelegate(Difficultlist.GameDifficult.DIFFICULT_NORMAL);
		}
		
		CloseDifficult();
	}

    void OnDifficultHard()
	{
		if( FETutorial.IsActive() )
		{
			FETutorial.inst.ClearCheck( TutorialData.ClearCheckTiming.PvEHardMode );
		}
		
		if( difficultDelegate != null	)
		{
			difficultDelegate(Difficultlist.GameDifficult.DIFFICULT_HARD);
		}
		
		CloseDifficult();
	}

    void OnDifficultCrazy()
	{
		if( difficultDelegate != null	)
		{
			difficultDelegate(Difficultlist.GameDifficult.DIFFICULT_CRAZY);
		}
		
		CloseDifficult();
	}


	/// <summary>
	/// Flips the open flag instead of clearing it, so it hides the list only when called while the
	/// list is shown, as it is after a pick from the open list.
	/// </summary>
	void CloseDifficult()
	{
		openSelectDifficult				= !openSelectDifficult;
		buttonList.SetActive( openSelectDifficult );
		cancelButton.SetActive( openSelectDifficult );
	}

	public void SetItemClickDelegate( DifficultlistDelegate del )
	{
		difficultDelegate = del;
	}

	/// <summary>
	/// Forces the closed state whatever the current flag is.
	/// </summary>
	public void Reset()
	{
		openSelectDifficult							= false;
		buttonList.SetActive( openSelectDifficult );
		cancelButton.gameObject.SetActive( openSelectDifficult );
	}

	/// <summary>
	/// Finds the label and sprite under DifficultSelButton on every call; a value outside the three
	/// levels leaves both unchanged.
	/// </summary>
	public void SetDifficult( Difficultlist.GameDifficult difficult )
	{
		UILabel		tempLabel	= transform.Find( "DifficultSelButton/Label" ).GetComponent< UILabel >();
		UISprite	tempSprite	= transform.Find( "DifficultSelButton/Sprite" ).GetComponent< UISprite >();
		if( difficult == GameDifficult.DIFFICULT_NORMAL )
		{
			tempLabel.text 	= Localization.instance.Get( "DIFFICULT_NORMAL" );
			tempSprite.spriteName = "bt_dropdown_normal";
		}
		else  if( difficult == GameDifficult.DIFFICULT_HARD )
		{
			tempLabel.text 	= Localization.instance.Get( "DIFFICULT_HARD" );
			tempSprite.spriteName = "bt_dropdown_hard";
		}
		else  if( difficult == GameDifficult.DIFFICULT_CRAZY )
		{
			tempLabel.text 	= Localization.instance.Get( "DIFFICULT_CRAZY" );
			tempSprite.spriteName = "bt_dropdown_crazy";
		}
	}
}
