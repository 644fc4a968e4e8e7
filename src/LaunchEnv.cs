/*
 * Holds launch settings in static fields that Load copies from a LaunchConfig, and opens the app's
 * store page.
 */
using UnityEngine;

public class LaunchEnv
{
    public static string profileName;
    public static string profileSubName;
    public static LaunchProfile profile;
    public static LaunchProfile.BundleInfo bundleInfo;
    public static string localizedResourcePath;
    public static string marketurl;

    public static void Load (LaunchConfig launchConfig)
    {
        profileName = launchConfig.profileName;
        profileSubName = launchConfig.profileSubName;
        profile = launchConfig.Profile;
        // The Android bundle info is always chosen, whatever the platform.
        bundleInfo = profile.android;
        localizedResourcePath = launchConfig.resourcePath;

    }

    public static void GoMarket()
    {
        // Load does not set marketurl. If nothing else sets it, the store URI is built from the
        // Android bundle id, so Load must run first.
        if (!string.IsNullOrEmpty(marketurl))
        {
            Application.OpenURL(marketurl);
        }
        else
        {
            string url = string.Format("market://details?id={0}", LaunchEnv.bundleInfo.id);
            Application.OpenURL(url);
        }
    }

}
