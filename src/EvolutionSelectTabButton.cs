/*
 * Holds one tab's evolution type and its image button.
 */
using UnityEngine;

public class EvolutionSelectTabButton : MonoBehaviour
{
	public EvolutionType type;
	public UIImageButton button;

	public void SelectButton(bool flag)
	{
		// The selected tab is disabled and the others enabled.
		button.isEnabled = !flag;
	}
}
