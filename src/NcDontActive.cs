using UnityEngine;

/// <summary>
/// MimeMex/Effect/Scripts/NcDontActive
/// </summary>
public class NcDontActive : NcEffectBehaviour
{
	void Awake()
	{
		Destroy( gameObject );
	}
	
	void OnEnable()
	{
#if UNITY_3_5
		if ( active )
		{
			active = false;
		}
#endif
	}
}
