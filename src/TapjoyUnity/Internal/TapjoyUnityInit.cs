/*
 * Installs the Android API binding when this component's object awakes.
 */
using UnityEngine;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		// Main initialization callback
		private void Awake()
        {
            ApiBindingAndroid.Install();
        }
	}
}
