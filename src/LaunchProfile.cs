/*
 * Serializable launch profile asset that holds server and asset bundle URLs, bundle info for each
 * platform and a list of external SDK entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public class LaunchProfile : ScriptableObject
{
    [Serializable]
    public class ExtSdk
    {
        public string name;
        public string appId;
        public string optionalString;
    }

    [Serializable]
    public class BundleInfo
    {
        public string id;
        public string version;
        public string productName;

        public int versionCode
        {
            get
            {
                // version must have at least three dot-separated integers. For example, "1.2.3"
                // gives 1*10000 + 2*100 + 3 = 10203, and any parts after the third are ignored.
                var verstring = version.Split(new char[] { '.' });

                int ver = Convert.ToInt32(verstring[0]) * 10000;
                ver += Convert.ToInt32(verstring[1]) * 100;
                ver += Convert.ToInt32(verstring[2]) * 1;

                return ver;
            }
        }
    }

    public string name;
    public string serverUrl;
    public string assetBundleUrl;

    public LaunchProfile.BundleInfo android;
    public LaunchProfile.BundleInfo iOs;
    public List<ExtSdk> extSdkList;

    public ExtSdk FindExtSdk(string name)
    {
        // Linear scan that returns the first entry whose name matches exactly, or null if none
        // does.
        for (int i = 0; i != extSdkList.Count; i++)
        {
            if (extSdkList[i].name == name)
            {
                return extSdkList[i];
            }
        }

        return null;
    }

    public bool Import(object jsonObject)
    {
        try
        {
            // A wrong type or missing key returns false. If "server" was read before "assetBundle"
            // failed, serverUrl keeps the new value.
            var json = (Dictionary<string, object>)jsonObject;
            serverUrl = (string)json["server"];
            assetBundleUrl = (string)json["assetBundle"];
        }
        catch
        {
            return false;
        }

        return true;
    }
    public string assetBundleResourceRoot
    {
        get { return name; }
    }
}
