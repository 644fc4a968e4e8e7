/*
 * Marks one filter button as selected or not by toggling whether it can be clicked and the color
 * of its label.
 */
using UnityEngine;

public class WeaponFilterButonItem : MonoBehaviour
{
    public WeaponFilterType filterType;
    public UIImageButton button;

	public Color32 selectColor = new Color32(255, 255, 255, 255);
	public Color32 unSelectColor = new Color32(194, 149, 124, 255);

    public void SelectButton(bool flag)
    {
        // A selected button is disabled so it cannot be pressed again, and its child Label gets
        // selectColor.
        button.isEnabled = !flag;

        if (flag)
        {
			transform.FindChild ("Label").GetComponent<UILabel> ().color = selectColor;
        }
        else
        {
			transform.FindChild ("Label").GetComponent<UILabel> ().color = unSelectColor;
        }
    }
}
