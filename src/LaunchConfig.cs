/*
 * Names a launch profile. Profile loads "<profileName>/launchProfile" from Resources on each
 * access, for example "live/launchProfile" for profile "live".
 */
using UnityEngine;

public class LaunchConfig : ScriptableObject
{
    public string profileName;
    public string profileSubName = null;

    public string resourcePath
    {
        get { return profileName; }
    }

    public LaunchProfile Profile
    {
        get
        {
            string name = resourcePath + "/launchProfile";
            return Resources.Load<LaunchProfile>(name);
        }
    }
}
