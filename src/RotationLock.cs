using UnityEngine;

public class RotationLock : MonoBehaviour {

  public Vector3 rotation;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    // Rewritten every frame, so the world rotation stays fixed whatever the parent does.
    transform.rotation = Quaternion.Euler(rotation);
  }
}
