/*
 * Moves this object horizontally so it sits just after a label's text, keeping its own y and z.
 * Setting reposition to true makes the next Update call SetPos once and then clear the flag.
 */
using UnityEngine;

public class ObjectPosSetup : MonoBehaviour
{	public UILabel targetLabel;
	public bool reposition = false;
	public float fInterSpace = 6.0f;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {
		if(reposition)
		{
			SetPos();
			reposition = false;
		}
	
	}

	public void SetPos()
	{
		if(targetLabel == null)
			return;

		Vector2 labelSize = targetLabel.relativeSize;
		float fScale = targetLabel.transform.localScale.x;
		
		// Rendered width in parent space is the label's relative width times its x scale.
		float fWidth = labelSize.x * fScale;
		
		Vector3 myPos = transform.localPosition;
		Vector3 labelPos = targetLabel.transform.localPosition;
		
		UIWidget.Pivot  pivot = targetLabel.pivot;
		// Pivots other than Left and Center leave this at 0, so the object goes to x = 0.
		float fPositionX = 0f;
		if(pivot == UIWidget.Pivot.Left)
		{
			fPositionX = labelPos.x + fWidth + fInterSpace;
		}
		else if(pivot == UIWidget.Pivot.Center)
		{
			// With a Center pivot the text extends half its width past the label x, e.g. width
			// 100, x 20, space 6 gives 76.
			fPositionX = (fWidth/2) + labelPos.x + fInterSpace;
		}
		
		transform.localPosition = new Vector3(fPositionX, myPos.y, myPos.z);

	}
}
