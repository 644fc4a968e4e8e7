/*
 * At start, shows the bundle version if this object's widget is a UILabel.
 */
using UnityEngine;

public class GameVersionLabel : MonoBehaviour
{
	void Start()
	{
		UIWidget widget = GetComponent<UIWidget>();
		UILabel font = widget as UILabel;
		if (font != null)
			font.text = string.Format("{0}", LaunchEnv.bundleInfo.version);
	}
}
