using System.Collections.Generic;
using UnityEngine;

public class AssetBundleContainer
{

	// store url
	public string url;
	
	// store current version of this url
	public int version;

	// store assetbundle
	// NOTE : since version 4, this class does not load assetbundle
	// Your should add your own handler for url, version to fill assetbundle
	public AssetBundle assetBundle;
	
	private Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

	public Object loadAsset(string assetName)
	{
	    // Assets are cached per name; names the bundle lacks return null and are not cached.
	    if (loadedAssets.ContainsKey(assetName))
	    {
	        return loadedAssets[assetName];
	    }

	    if (assetBundle == null || !assetBundle.Contains(assetName))
	    {
	        return null;    
	    }

	    Object asset = assetBundle.Load(assetName);
	    loadedAssets[assetName] = asset;

	    return asset;
	}
    
	public void unLoadassets()
	{
	    // Unload(true) also destroys the loaded assets, so the cache is cleared to drop its
	    // references to them.
	    loadedAssets.Clear();
	    if (assetBundle)
	    {
	        assetBundle.Unload(true);
	        assetBundle = null;
	    }
	}
};
