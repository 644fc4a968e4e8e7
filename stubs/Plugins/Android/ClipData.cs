// Stands in for android.content.ClipData and the clipboard service the activity returns for
// getSystemService("clipboard"). The clip is kept in memory.
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("android.content.ClipData")]
	public class ClipData
	{
		public string label;
		public string text;

		public static ClipData newPlainText(string label, string text)
		{
			ClipData clip = new ClipData();
			clip.label = label;
			clip.text = text;
			return clip;
		}
	}

	public class ClipboardManager
	{
		public ClipData primaryClip;

		public void setPrimaryClip(ClipData clip)
		{
			primaryClip = clip;
		}
	}
}
