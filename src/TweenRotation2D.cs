/*
 * Tweens the z-axis local rotation by linearly interpolating an angle in degrees between from and
 * to with the tweener's factor.
 */
using UnityEngine;


/// <summary>
/// 2D 전용 Rotation Tweener
/// </summary>
/// 
public class TweenRotation2D : UITweener
{
	public float from;
	public float to;

	private Transform cachedTransform;

	private void Awake ()
	{
		cachedTransform = transform;
	}


	protected override void OnUpdate (float factor, bool isFinished)
	{
		float z = Mathf.Lerp (from, to, factor);
		cachedTransform.localRotation = Quaternion.AngleAxis(z, new Vector3(0f, 0f, 1f));
		
	}

}
