/*
 * Moves the object every frame to its start position plus the battle camera's position scaled per
 * axis by offsetByCamera, giving a parallax-style shift.
 */
using UnityEngine;

public class PerspectiveBg : MonoBehaviour
{
	[SerializeField] Vector3 offsetByCamera = Vector3.zero;
	
	Transform battleCameraXform; 
	Transform cachedXform;
	
	Vector3 pivot;
	
	void Start()
	{
		battleCameraXform = BattleController.instance.battleCamera.transform;
		cachedXform = transform;
		
		pivot = cachedXform.position;
		
		_TrackCamera();
	}
	
	
	void Update()
	{
		_TrackCamera();
	}

	void _TrackCamera()
	{
		Vector3 camPos = battleCameraXform.position;
        // The scaling is a per-axis product: a factor x of 0.5 with the camera at x = 4 shifts the
        // object by 2.
        Vector3 offset = new Vector3(camPos.x * offsetByCamera.x,
                                     camPos.y * offsetByCamera.y,
                                     camPos.z * offsetByCamera.z);
        
		cachedXform.position = pivot + offset;
	}
}
