/*
 * Shows a small text popup under the first UIRoot's camera, placed at a screen position and sized
 * to its text. A static dictionary keyed by text keeps at most one live popup per distinct string.
 * A repeat Show with the same text returns the existing object, and ShortMessageDestory destroys
 * it and drops its entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShortMessage : MonoBehaviour {

	private string  message;

	static Dictionary<string,GameObject> shortMessageDic = new Dictionary<string, GameObject>();

	public static GameObject Show(string text, Vector2 screenPos) {

		// A destroyed Unity object compares equal to null, so a stale entry falls through and is
		// replaced.
		if(shortMessageDic.ContainsKey( text ) && shortMessageDic[text] != null)
			return shortMessageDic[text];

		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();


		GameObject objMessage = CommonTools.AddChild( cam.transform.gameObject , 
		                                             Resources.Load("Prefabs/UI/ShortMessage") as GameObject ,true);


		shortMessageDic[text] = objMessage;
		objMessage.GetComponent<ShortMessage>().message = text;

		
		// The Vector2 becomes a Vector3 with z 0 before conversion; depth is then forced to -110
		// in local space.
		Vector3 nguiPos = cam.ScreenToWorldPoint( screenPos );

		objMessage.transform.position = nguiPos;
		objMessage.transform.localPosition = new Vector3( objMessage.transform.localPosition.x ,
		                                                 objMessage.transform.localPosition.y,
		                                                 -110);
		
		UILabel label = objMessage.GetComponentInChildren<UILabel>();
		UISprite sprite = objMessage.GetComponentInChildren<UISprite>(); 
		
		label.text = text;
		
		Vector3 lblPixel = CommonTools.GetLabelTextPixelScale(label);
		// Pads the background 20 wide and 10 tall, so a 100x24 text gets a 120x34 sprite.
		lblPixel.x += 20f;
		lblPixel.y += 10f;
		
		sprite.transform.localScale = lblPixel;

		return objMessage;
	}


	/// <summary>
	/// Should run before the object goes away so its entry is removed; a stale entry for a destroyed
	/// object is replaced on the next Show.
	/// </summary>
	public void ShortMessageDestory()
	{
		if( shortMessageDic.ContainsKey( message ) )
		{
			Destroy( shortMessageDic[message] );
			shortMessageDic.Remove(message);
		}
	}
	
}
