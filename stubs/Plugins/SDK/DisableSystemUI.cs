// Stands in for the DisableSystemUI plug-in, which hides the Android navigation bar: it puts the
// activity stand-in into immersive mode.
public static class DisableSystemUI
{
	public static void DisableNavUI()
	{
		AndroidPlugins.UnityPlayer.currentActivity.EnableImmersiveMode();
	}
}
