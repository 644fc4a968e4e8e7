/*
 * Creates a tooltip prefab under the first UIRoot's camera, writes the text and sizes the
 * background sprite to the label plus padding. The overloads differ in placement: the prefab's own
 * position, a given world position, or a world position with pivot, line width and offsets. A
 * tooltip destroys itself on the next left mouse press, or also on release when mIsInputUpDestroy
 * is set.
 */
using UnityEngine;

public class ToolTipMessage : MonoBehaviour {

	public UILabel		label;
	public UISprite		sprite;

	public bool mIsInputUpDestroy; //Update시, mouseup을 할때 destroy됨.
	public static void SetMessage(string text)
	{
		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();
		
		ToolTipMessage tip = CommonTools.AddChild( cam.transform.gameObject , 
		                                          Resources.Load("Prefabs/Common/ToolTipMessage") as GameObject ,true).GetComponent<ToolTipMessage>();
		
		tip.Set(text, tip.transform.localPosition);		
	}

	public static void SetMessage(string text, Vector3 worldPos)
	{
		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();
		
		ToolTipMessage tip = CommonTools.AddChild( cam.transform.gameObject , 
		                                          Resources.Load("Prefabs/Common/ToolTipMessage") as GameObject ,true).GetComponent<ToolTipMessage>();
		
		tip.Set(text, worldPos);		
	}

	public static ToolTipMessage SetMessage(string text, Vector3 worldPos, UIWidget.Pivot pivot, int lineWidth, bool isInputUpDestroy = false )
	{
		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();
		
		ToolTipMessage tip = CommonTools.AddChild( cam.transform.gameObject , 
		                                          Resources.Load("Prefabs/Common/ToolTipMessage") as GameObject ,true).GetComponent<ToolTipMessage>();
		// The line width is set before Set, so the measured bounds reflect the wrapped text.
		tip.label.lineWidth = lineWidth;
		tip.Set(text, worldPos);
		
		tip.label.pivot = pivot;
		tip.sprite.pivot = pivot;
		tip.mIsInputUpDestroy = isInputUpDestroy;
		
		Vector3 spriteOffetPos = Vector3.zero;
		// A left pivot shifts the sprite 10 units left and a right pivot 10 units right; other
		// pivots keep it centered. The label then sits at z -1, in front of the sprite.
		if(pivot == UIWidget.Pivot.Left)
		{
			spriteOffetPos += new Vector3(-10,0,0);
		}
		else if(pivot == UIWidget.Pivot.Right)
		{
			spriteOffetPos += new Vector3(10,0,0);
		}
		
		tip.label.transform.localPosition = new Vector3(0,-4,-1);
		tip.sprite.transform.localPosition = spriteOffetPos;
		
		return tip;
	}
	
	void Set(string text , Vector3 worldPos)
	{
		transform.position = worldPos ;
		// Moves the tooltip 7 units toward the camera in local z.
		transform.localPosition = new Vector3(transform.localPosition.x ,transform.localPosition.y , transform.localPosition.z - 7f );
		label.text = text;
		// Label bounds times label scale give the text size; for example, 100x20 at scale 1 gives
		// a 120x40 sprite.
		Vector3 size = Vector3.Scale( NGUIMath.CalculateRelativeWidgetBounds( label.transform ).size,  label.transform.localScale) ;
		sprite.transform.localScale = size + new Vector3(20f,20f);

	}

	void Update ()
	{
		// Any left press destroys the tooltip. With the flag set, a release does too, so a tooltip
		// shown while the button is held goes away on release. Disabling first stops Update from
		// running again before the destroy takes effect.
		if(Input.GetMouseButtonDown(0))
		{
			enabled = false ;
			Destroy(gameObject);
		}

		if(mIsInputUpDestroy && Input.GetMouseButtonUp(0))
		{
			mIsInputUpDestroy = false;
			enabled = false;
			Destroy(gameObject);
		}
	}
}
