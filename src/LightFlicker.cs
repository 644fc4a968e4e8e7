/*
 * Flickers the light's intensity every frame using two summed sine waves.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		float PerlinNoise = 0.0f;
		PerlinNoise = Mathf.Sin(this.transform.position.x + 15.58213f*Time.time) + Mathf.Sin(this.transform.position.y + 6.4624f*Time.time);
		PerlinNoise *= 0.25f;
		PerlinNoise += 0.5f;
		
		// Intensity stays between 1.5 and 1.85.
		light.intensity = 1.5f + 0.35f*PerlinNoise;
	}
}
