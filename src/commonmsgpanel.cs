/*
 * Declares a message panel's result callback type; every handler body is empty.
 */
using UnityEngine;

public class CommonMsgPanel : MonoBehaviour
{
	// callback details
	public delegate bool ResultHandler (bool result);

	public void UpdateMsg(string msg, ResultHandler OnResult)
	{

	}

	void OnOk()
	{
	}

	void OnCancel()
	{
	}

}
