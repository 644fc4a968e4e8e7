using UnityEngine;

public class Rotate : MonoBehaviour {
	public Vector3 axis;
	public float rate;
	
	// Update is called once per frame
	void Update () {
		// The axis is not normalized, so its length scales the speed. For example, (0,1,0) with a
		// rate of 90 turns 90 degrees per second.
		transform.Rotate(axis*Time.deltaTime*rate);
	}
}
