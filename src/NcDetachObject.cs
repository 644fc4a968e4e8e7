/*
 * Component added to a parent by Create, which forwards runtime effect speed changes to the linked
 * object.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject m_LinkGameObject = null;
	
	
	public static void	Create( GameObject parentObj, GameObject linkObject )
	{
		NcDetachObject cs = parentObj.AddComponent<NcDetachObject>();
		cs.m_LinkGameObject = linkObject;
	}
	
	
	
	// NcEffectBehaviour
	public override void OnUpdateEffectSpeed( float fSpeedRate, bool bRuntime )
	{
		// Non-runtime speed updates do nothing.
		if ( bRuntime )
		{
			AdjustSpeedRuntime( m_LinkGameObject, fSpeedRate );
		}
	}
}
