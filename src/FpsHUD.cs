/*
 * Shows an average frame rate together with loading info on a UILabel, refreshing every
 * updateInterval and colouring the text by fps band. Every frame adds timeScale/deltaTime, and the
 * sum is divided by the frame count when the interval runs out.
 */
using UnityEngine;

[RequireComponent (typeof(UILabel))]
public class FpsHUD : MonoBehaviour
{

	private UILabel label;
	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval


	void Start ()
	{
		label = GetComponent<UILabel> ();
		timeleft = updateInterval;
		// Deactivates its own object on start. Update does not run until something activates it
		// again.
		this.gameObject.SetActive (false);
	}
	
	void Update ()
	{
		timeleft -= Time.deltaTime;
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if (timeleft <= 0.0f) {
			float fps = accum / frames;
			string format = string.Format ("{0:F2} FPS / {1} / {2}", fps, CommonTools.loadedmapname, CommonTools.loadTargetLevel);
			label.text = format;
			if (fps < 10)
				label.color = Color.red;
			else if (fps < 30)
				label.color = Color.yellow;
			else
				label.color = Color.green;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
