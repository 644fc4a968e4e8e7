/*
 * Displays a caller-supplied message string in its label.
 */
using UnityEngine;

public class FeverInfoRandomReward : MonoBehaviour
{
    public UILabel msg;

    public void UpdateInfo( string str )
	{
        msg.text = str;
	}
}
