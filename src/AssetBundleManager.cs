/*
 * Keeps a registry of downloadable asset bundles and loads assets from them, falling back to
 * Resources. SetUrl builds the base URL. RequestAssetBundleList reads the bundle list from that
 * URL and fills two maps: one from bundle name to container, and one keyed by the part of each
 * name before its first "/". DownLoadAssetBundle or CheckNeedDownload then fill each container's
 * assetBundle from Unity's cache or the server, recording download failures in lastError. The
 * Load* helpers pass a fixed group name to LoadAssetBundle, which searches that group's containers
 * in order and otherwise loads from Resources using resourcePathFormat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	public delegate void OnAssetBundleLoadComplete(string assetName, UnityEngine.Object obj, params object[] args);
	public delegate void OnAssetBundleDownloadProgress(float p);

	/// <summary>
	/// Set either by Awake on the first instance or by the instance getter, which creates a named
	/// GameObject and adds this component when none exists.
	/// </summary>
	private static AssetBundleManager	_instance = null;

	private Dictionary<string, AssetBundleContainer> _assetBundleMap = new Dictionary<string, AssetBundleContainer>();
	/// <summary>
	/// Group lists hold the same container objects as _assetBundleMap, so a bundle loaded through
	/// one map is visible through the other.
	/// </summary>
	private Dictionary<string, List<AssetBundleContainer>> _assetBundleGroup = new Dictionary<string, List<AssetBundleContainer>>();

	[SerializeField]
	private string fileServerUrl = string.Empty;
	public bool cleanCacheInEditor = false;

	private string resourcePathFormat;

	public bool downloadFailed
	{
	    get
	    {
	        // Empty string and null both count as no failure; lastError is reset to empty at the
	        // start of each download of a known bundle.
	        return !string.IsNullOrEmpty(lastError);
	    }
	}

	public string lastError { get; private set; }

	public static AssetBundleManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject();
				_instance = go.AddComponent<AssetBundleManager>();
				go.name = "@AssetBundleManager";
			}
			return _instance;
		}
	}

	public Dictionary<string, AssetBundleContainer> AssetBundles
	{
		get
		{
			return _assetBundleMap;
		}
	}

	public string baseUrl
	{
		get;
		internal set;
	}

	void Awake()
	{
		// Only the first instance registers itself and is kept across scene loads; later instances
		// still run the rest of Awake.
		if (_instance == null)
		{
			_instance = this;
			_instance.lastError = string.Empty;
			DontDestroyableOnLoad.Join(_instance);

		}

		// The value is in bytes, about 1.28 GB of cache space.
		Caching.maximumAvailableDiskSpace = 1280000000;

        // Uses the serialized fileServerUrl only if nothing has set baseUrl yet.
        if (string.IsNullOrEmpty(baseUrl))
        {
            SetUrl(fileServerUrl, string.Empty);
        }
	}

	public void CleanCache()
	{
		Caching.CleanCache();
	}

    public void SetUrl(string serverUrl, string resourceRoot)
    {
        // An empty server URL clears baseUrl and fileServerUrl but leaves resourcePathFormat as it
        // was.
        if (string.IsNullOrEmpty(serverUrl))
        {
            baseUrl = string.Empty;
            fileServerUrl = string.Empty;
            return;
        }

        fileServerUrl = serverUrl;

        // With resourceRoot "R", LoadAssetBundle("map", "tree") falls back to the Resources path
        // "R/map/tree"; with no root the path is "map/tree".
        resourcePathFormat = string.IsNullOrEmpty(resourceRoot) ? "{0}/{1}" : resourceRoot + "/{0}/{1}";

        // if there is a protocol (like http://), it already is a full URI; otherwise it points to the data folder
        bool haveProtocol = Regex.IsMatch(fileServerUrl, @"^(http|https|ftp|file):");

        if (!haveProtocol)
        {
            // A relative value such as "Bundles" becomes a file URI under Application.dataPath. In
            // both branches "/Android/" is appended next, so baseUrl always ends in a slash.
            baseUrl = "file://" + Application.dataPath + "/" + fileServerUrl;
        }
        else
        {
            baseUrl = fileServerUrl;
        }

        baseUrl += "/Android/";
    }

    public IEnumerator RequestAssetBundleList()
    {
        // Only the name map is cleared here; _assetBundleGroup keeps entries from earlier calls.
        _assetBundleMap.Clear();


        using (WWW www = new WWW(baseUrl + "assetBundleList.txt"))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
                throw new Exception("WWW download: " + www.error);

            // The list is a JSON object mapping each bundle name to an integer version.
            IDictionary result = MiniJSON.Json.Deserialize(www.text) as IDictionary;

            IDictionary bundleList = (IDictionary)result;

            foreach (DictionaryEntry entry in bundleList)
            {
                string bundleName = Convert.ToString(entry.Key);
                AssetBundleContainer bundleContainer = new AssetBundleContainer();
                // A key "map/forest" gives the URL baseUrl + "map/forest.unity3d" and the group
                // "map".
                bundleContainer.url = baseUrl + Convert.ToString(entry.Key) + ".unity3d";
                bundleContainer.version = Convert.ToInt32(entry.Value);

                _assetBundleMap.Add(Convert.ToString(entry.Key), bundleContainer);

                // Each key must contain "/"; otherwise IndexOf returns -1 and Substring throws.
                string groupName = bundleName.Substring(0, bundleName.IndexOf("/"));
                if (_assetBundleGroup.ContainsKey(groupName))
                {
                    _assetBundleGroup[groupName].Add(bundleContainer);
                }
                else
                {
                    _assetBundleGroup[groupName] = new List<AssetBundleContainer>();
                    _assetBundleGroup[groupName].Add(bundleContainer);

                }
                CommonTools.Log(bundleContainer.url);

            }

            www.Dispose();
        }
    }

    public bool CheckNeedDownload(string bundleName)
    {
        // Throws if bundleName is not in the list, so RequestAssetBundleList must have run first.
        AssetBundleContainer ab = _assetBundleMap[bundleName];

        bool isCached = Caching.IsVersionCached(ab.url, ab.version);

        if (isCached)
        {
            using (WWW myWWW = WWW.LoadFromCacheOrDownload(ab.url, ab.version))
            {
                // Blocks the calling thread until the cached bundle is read, so the bundle is
                // already loaded when this returns.
                while (!myWWW.isDone)
                    System.Threading.Thread.Sleep(1);

                if (!string.IsNullOrEmpty(myWWW.error))
                    throw new Exception("WWW download: " + bundleName + " " + myWWW.error);

                ab.assetBundle = myWWW.assetBundle;

                myWWW.Dispose();
            }
        }

        // 아직 다운로드 되지 않았다면 다운로드가 필요하다
        return !isCached;
    }

    public IEnumerator DownLoadAssetBundle(string bundleName, OnAssetBundleDownloadProgress progressDelegate)
    {

        // Caching must be ready before LoadFromCacheOrDownload is used.
        while (!Caching.ready)
            yield return null;

        // An unknown name does nothing and leaves lastError untouched.
        if (_assetBundleMap.ContainsKey(bundleName))
        {
            AssetBundleContainer abContainer = _assetBundleMap[bundleName];

            using (WWW www = WWW.LoadFromCacheOrDownload(abContainer.url, abContainer.version))
            {
                instance.lastError = string.Empty;

                while (!www.isDone)
                {
                    // Called once per frame with the current progress, then once more with 1 on
                    // success; progressDelegate must not be null.
                    progressDelegate(www.progress);

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        instance.lastError = www.error;
                        CommonTools.LogError(www.error);
                        yield break;
                    }
                    yield return null;
                }

                // An error can show up only once isDone turns true, so it is checked again after
                // the loop.
                if (!string.IsNullOrEmpty(www.error))
                {
                    instance.lastError = www.error;
                    CommonTools.LogError(www.error);
                    yield break;
                }

                progressDelegate(1f);
                abContainer.assetBundle = www.assetBundle;

                www.Dispose();

            }
        }
        yield return null;
    }

	public void Clear()
	{
		// Each container's assets are unloaded before both maps are emptied.
		foreach(var item in AssetBundles)
		{
			item.Value.unLoadassets();
		}

		_assetBundleMap.Clear();
        _assetBundleGroup.Clear();
	}

	public IEnumerator ReloadAssetbundles()
	{
		while(!Caching.ready)
			yield return null;
		
		foreach(var item in AssetBundles)
		{
			item.Value.unLoadassets();
			// Waits one frame after unloading before the bundle is fetched again from cache or
			// server.
			yield return new WaitForEndOfFrame();
			using(WWW www = WWW.LoadFromCacheOrDownload(item.Value.url, item.Value.version))
			{
				yield return www;
				// A failed reload throws, which ends the coroutine and leaves the remaining
				// bundles unloaded.
				if(!string.IsNullOrEmpty(www.error))
					throw new Exception("asset reload: " + item.Value.url + " " + www.error);
				item.Value.assetBundle = www.assetBundle;
			}
		}

		yield return null ;
	}

	public UnityEngine.Object LoadAssetBundle(string bundleName, string assetName)
	{
		UnityEngine.Object obj;

		List<AssetBundleContainer> containerList;
		// bundleName here is a group name such as "map", not a full bundle key; containers are
		// tried in list order and the first non-null asset wins.
		if(_assetBundleGroup.TryGetValue(bundleName, out containerList))
		{
		    for(int i=0; i<containerList.Count; i++)
		    {
		        obj = containerList[i].loadAsset(assetName);
		        // The UnityEngine.Object bool conversion treats null and destroyed objects as
		        // missing.
		        if((bool)obj)
		            return obj;
		    }
		}

		var path = string.Format(resourcePathFormat, bundleName, assetName);
        obj = Resources.Load(path);

		return obj;
	}

	public UnityEngine.Object LoadLocalAsset(string dirName,string[]subdirNames, string assetName, string[]extensions)
	{
		string path = string.Empty;
		UnityEngine.Object obj = null;

		foreach(string subdir in subdirNames)
		{
			// Parts are joined with no separator, so dirName and each subdir must carry their own
			// trailing "/".
			path = string.Format("{0}{1}{2}",dirName , subdir, assetName);
			obj = Resources.Load(path);
			if(obj)
				return obj;
		}

		// Returns null when subdirNames is empty or no path loads.
		return obj;
	}
	public UnityEngine.Object LoadBackgroundImage(string assetName)
	{
        string bundleName = "backgroundimage";
        var obj = LoadAssetBundle(bundleName, assetName);
        if ((bool)obj)
            return obj;
		return obj;
	}

	public UnityEngine.Object LoadBGM(string assetName)
	{
        string bundleName = "bgm";
        var obj = LoadAssetBundle(bundleName, assetName);
        if ((bool)obj)
            return obj;
		return obj;
	}

	public UnityEngine.Object LoadMapAsset(string assetName)
	{
		string bundleName = "map";

		var obj = LoadAssetBundle(bundleName, assetName);


		if ((bool) obj)
			return obj;


		return obj;
	}

	//현재는 map asset 동일
	public UnityEngine.Object LoadMapObjectAsset(string assetName)
	{
		return LoadMapAsset (assetName);
	}

	//현재는 map asset 동일
	public UnityEngine.Object LoadMapSpecialZoneAsset(string assetName)
	{
		return LoadMapAsset (assetName);
	}

	public GameObject LoadCharacterAsset(string assetName)
	{
		string bundleName = "character";

		var obj = LoadAssetBundle(bundleName, assetName) as GameObject;



		//쉐이더별 처리
		//AssetBundle에서 읽어온 쉐이더들은 현재정보가 안들어가므로 직접 컬러처리가 필요하다.
		if (obj != null)
		{
			// The prefab's shared material gets a shader from Resources: OverlayColor if the
			// current shader name contains "overlaycolor" in any letter case, otherwise
			// BlendVertexColor. Because the material is shared, this changes it for every renderer
			// that uses it.
			string shaderName = obj.renderer.sharedMaterial.shader.name.ToLower();
			
			if(shaderName.Contains("overlaycolor"))
			{
                obj.renderer.sharedMaterial.shader = Resources.Load("OverlayColor") as Shader ;
			}
			else
			{
                obj.renderer.sharedMaterial.shader = Resources.Load("BlendVertexColor") as Shader;
			}

			Character character = obj.GetComponent<Character>();
			if ( character != null )
			{
				// DestroyImmediate with allowDestroyingAssets true removes the Character component
				// from the loaded asset itself.
				UnityEngine.Object.DestroyImmediate(character, true);
			}


		}
		

        return obj;
	}

	public UnityEngine.Object LoadCharacterIllustAsset(string assetName)
	{
        string bundleName = "characterillust";


        var obj = LoadAssetBundle(bundleName, assetName);


        if ((bool)obj)
            return obj;


        return obj;
	}

    public UnityEngine.Object LoadCharacterIconAsset(string assetName)
    {
        string bundleName = "charactericon";

        var obj = LoadAssetBundle(bundleName, assetName);

        if ((bool)obj)
            return obj;


        return obj;
    }

	public UnityEngine.Object LoadWeaponIconAsset(string assetName)
	{
        string bundleName = "weapon";

        var obj = LoadAssetBundle(bundleName, assetName);


        if ((bool)obj)
            return obj;


        return obj;
	}

    public UnityEngine.Object LoadBossAsset(string assetName)
    {
        string bundleName = "boss";

        var obj = LoadAssetBundle(bundleName, assetName);


        if ((bool)obj)
            return obj;


        return obj;
    }

	public UnityEngine.Object LoadAnimationPrefabAsset(string assetName)
	{
		
		string bundleName = "animationprefab";

		
		var obj = LoadAssetBundle(bundleName, assetName);
		
		
		if ((bool) obj)
			return obj;
		
		
		return obj;
	}

	
	public UnityEngine.Object LoadEffectPrefabAsset(string assetName)
	{
		
		string bundleName = "effectprefab";

		
		var obj = LoadAssetBundle(bundleName, assetName);
		
		
		if ((bool) obj)
			return obj;
		
		
		return obj;
	}
	
	public void ReLoadEffectPrefabShader(ref GameObject effectObj)
	{
	}
}
