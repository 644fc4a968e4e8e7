/*
 * Clicking shows a message box whose localized template gets the contents string inserted at its
 * first placeholder.
 */
using UnityEngine;

[AddComponentMenu("FFNGUI/Interaction/PVE Question Button")]
public class PVEQuestionButton : MonoBehaviour 
{
	public string contents { get; set; }
	
	void Awake()
	{
	}

	public void ClickQuestion()
	{
		string message = string.Format( Localization.instance.Get( "PVE_QUESTION_BUTTON" ), contents );

		CommonTools.MessageBox( message );
	}
}
