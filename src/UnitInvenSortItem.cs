/*
 * A sort button showing whether it is the active sort and in which direction. Select highlights
 * the background and shows arrow 1 when reversed, arrow 0 otherwise. UnSelect restores the white
 * background and arrow 0.
 */
using UnityEngine;

public class UnitInvenSortItem : MonoBehaviour
{
	public UnitInvenSortController.SortType sortType;
    public UISprite reversIcon;
    public UISprite bg;
	
	public bool IsSelected
	{ get; private set; }

	void Awake(){
 		bg.color  = new Color32((byte)255, (byte)255, (byte)255, (byte)255);		
	}

	public void Select(bool revers)
    {
		IsSelected = true;

        if (revers == true)
            reversIcon.spriteName = "Icon_Arrow_1";
        else
            reversIcon.spriteName = "Icon_Arrow_0";

  		bg.color  = new Color32((byte)188, (byte)146, (byte)25, (byte)255);
    }

    public void UnSelect()
    {
		IsSelected = false;

        reversIcon.spriteName = "Icon_Arrow_0";
 		bg.color  = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
    }
}
