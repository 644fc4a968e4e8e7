using UnityEngine;

public class AttendEvent : MonoBehaviour
{
	// Use this for initialization
	private void Awake()
	{

	}

	// Use this for initialization
	private void Start()
	{

	}

	/// <summary>
	/// Called when [click event].
	/// </summary>
	private void OnClickEvent()
	{
		// Opens the straight-login event panel and passes OnCloseEvent so the tutorial check runs
		// once the panel is closed.
		EventRewardMgr.PopupStraightLoginEventPanel(UserDB.instance._straightLoginEvent.eventinfo, OnCloseEvent);
	}

	public void	OnCloseEvent()
	{
		// When a tutorial is active it resumes at the user's current step; if that step will not
		// start, the tutorial component is switched off.
		if (FETutorial.IsActive())
		{
			int tutorialID = UserDB.instance.GetCurrentTutorialID();
			if (!FETutorial.inst.StartTutorial(tutorialID))
			{
				FETutorial.inst.enabled = false;
			}

		}
	}
}
