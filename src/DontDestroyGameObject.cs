/*
 * Registers this component through DontDestroyableOnLoad.Join on Awake.
 */
using UnityEngine;

public class DontDestroyGameObject:MonoBehaviour
{
	void Awake()
	{
		DontDestroyableOnLoad.Join(this);
	}
}
