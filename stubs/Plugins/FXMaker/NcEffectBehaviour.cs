// Stand-in for FXMaker (NcEffect scripts): the base of the effect scripts and its speed change.
using UnityEngine;

/// <summary>Base of the NcEffect scripts: told when the effect's speed changes.</summary>
public class NcEffectBehaviour : MonoBehaviour
{
	/// <summary>Called with the new speed rate; bRuntime when the change happens while playing.</summary>
	public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
	}

	/// <summary>Passes a speed change to every effect script under the object.</summary>
	public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
	{
		if (target == null)
			return;
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnUpdateEffectSpeed(fSpeedRate, true);
	}
}
