/*
 * Sets the level text of child "Label" and the depth of child sprite "bg", found by name each
 * call.
 */
using UnityEngine;

public class UnitMaxLevel : MonoBehaviour
{
	public void SetMaxLevel(int level)
	{
		UILabel label = gameObject.transform.FindChild("Label").GetComponent<UILabel>();

		label.text = level.ToString();
	}

	public void SetSpriteDepth(int depth)
	{
		UISprite bg = gameObject.transform.FindChild("bg").GetComponent<UISprite>();
		bg.depth = depth;
	}

	

}
