/*
 * Downloads profile images one at a time, saves them as PNG data under persistentDataPath/photo,
 * and keeps loaded textures in memory keyed by URL. GetTexture answers from that map, then from
 * the disk file, and otherwise queues the URL and returns null. Update starts downloadPhoto for
 * the queue head while isPossibleDownload is true; the coroutine clears that flag before its
 * request and sets it again when it removes the URL from the queue, so only one request is in
 * flight. Failed downloads map the URL to defaultTexture, so later lookups stop retrying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfilePhotoManager : MonoBehaviour
{
	/// <summary>
	/// Replaced in Awake by the photo/defaultPhoto resource.
	/// </summary>
	public Texture2D defaultTexture = new Texture2D(110, 110);

    string photoFolder { get { return Application.persistentDataPath + "/photo"; } }

	public static ProfilePhotoManager instance
	{
        get
        {
            if(_instance == null)
            {
                GameObject go = new GameObject();
                _instance = go.AddComponent<ProfilePhotoManager>();
                go.name = "@ProfilePhotoManager";
                DontDestroyableOnLoad.Join(_instance);
            }

            return _instance;
        }
	}

	static ProfilePhotoManager _instance = null; 

	void Awake()
	{
		// The first instance to wake is kept; a later one does not replace it.
		if(_instance == null)
		{
			_instance = this;
		}
		
		defaultTexture = Resources.Load("photo/defaultPhoto") as Texture2D;

        System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(photoFolder);
        // The folder is created here so later file writes have a directory.
        if(!dirInfo.Exists)
        {
            CommonTools.Log(string.Format("[ProfilePhotoManager::Awake] Create Folder[{0}]", photoFolder));
            dirInfo.Create();
        }
	}

	/// <summary>
	/// Clearing the field lets the next instance access build a fresh manager with an empty map and
	/// queue.
	/// </summary>
	public static void Destory()
	{
		if(_instance != null)
		{
            DestroyImmediate(_instance.gameObject);
			_instance = null;
		}
	}

    public void AddWaitDownloadTexture(string profileUrl)
	{
		if(string.IsNullOrEmpty(profileUrl))
            return;

		// Duplicate URLs are ignored, so each appears in the queue only once.
		if(!waitDownloadTextureList.Contains(profileUrl))
			waitDownloadTextureList.Add(profileUrl);
	}

	/// <summary>
	/// Returns the cached texture, a texture read from disk, or null while queued; otherwise queues
	/// the URL and returns null too, so the caller polls again until the download ends.
	/// </summary>
	public Texture2D GetTexture(string profileUrl)
	{
        // 비정상일때는 기본이미지를 나타내줌
        if(string.IsNullOrEmpty(profileUrl))
        {
            CommonTools.Log(string.Format("[ProfilePhotoManager::GetTexture] profileUrl is null. defaultTexture[{0}]", defaultTexture));
            return defaultTexture;
        }

		// The map also holds defaultTexture for failed URLs; a null entry also returns the
		// default.
		if(downloadTextureMap.ContainsKey(profileUrl))
		{
			CommonTools.Log(string.Format("[ProfilePhotoManager::GetTexture] Contains image. profileUrl[{0}]", profileUrl));
			if(downloadTextureMap[profileUrl] == null)
				return defaultTexture;
			else
				return downloadTextureMap[profileUrl];
		}

		// A file saved earlier is loaded and cached by LoadImageFile.
		if(HasPhotoImageFile(profileUrl))
		{
			return LoadImageFile(profileUrl);
		}
		// Already queued: null tells the caller to poll again.
		if(waitDownloadTextureList.Contains(profileUrl))
		{
			return null;
		}
		
		CommonTools.Log(string.Format("[ProfilePhotoManager::SetPhoto] no image. profileUrl[{0}]", profileUrl));
		waitDownloadTextureList.Add(profileUrl);

		return null;
		
	}

    string GetImageLocalPath(string profileUrl)
	{
		// Only the last URL segment names the file, so ".../a/p.jpg" and ".../b/p.jpg" both map to
		// photo/p.jpg.
		string fileName = System.IO.Path.GetFileName(profileUrl);
		
		return photoFolder+"/"+fileName;
	}

	IEnumerator downloadPhoto(string profileUrl)
	{
		CommonTools.Log(string.Format("[ProfilePhotoManager::downloadPhoto] download image. profileUrl[{0}]", profileUrl));

        string imageLocalPath = GetImageLocalPath(profileUrl);
        if(string.IsNullOrEmpty(imageLocalPath))
		{
            if(!downloadTextureMap.ContainsKey(profileUrl))
                downloadTextureMap.Add(profileUrl, defaultTexture);

            waitDownloadTextureList.Remove(profileUrl);
			isPossibleDownload = true;
			yield break;
		}

        // A file already on disk needs no request; GetTexture will load it from disk on its next
        // call.
        if(System.IO.File.Exists(imageLocalPath))
		{
            CommonTools.Log(string.Format("[ProfilePhotoManager::downloadPhoto] File.Exists path [{0}]", imageLocalPath));
            waitDownloadTextureList.Remove(profileUrl);
			isPossibleDownload = true;
			yield break;
		}

		// Cleared before the first yield, so Update starts no second download during this request.
		isPossibleDownload = false;
		WWW www = new WWW(profileUrl);
		yield return www;


		CommonTools.Log(string.Format("[ProfilePhotoManager::downloadPhoto] isdone[{0}] error[{1}] texture[{2}]", www.isDone, www.error, www.texture));
		if(www.error == null && www.isDone)
		{
			Texture2D Savetx = (Texture2D)www.texture;
			bool bsave = true;
			if(bsave)
			{
				// The image is stored as PNG whatever its source format; the file name keeps the
				// URL's extension.
				byte[] bytes = Savetx.EncodeToPNG();
                // CreateNew throws IOException if the file already exists.
                System.IO.FileStream fs = new System.IO.FileStream(imageLocalPath, System.IO.FileMode.CreateNew);
				fs.Seek(0, System.IO.SeekOrigin.Begin);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
				CommonTools.Log(string.Format("[ProfilePhotoManager::downloadPhoto] down complete! path [{0}]", imageLocalPath));

				if(!downloadTextureMap.ContainsKey(profileUrl))
					downloadTextureMap.Add(profileUrl, www.texture);
				waitDownloadTextureList.Remove(profileUrl);
				isPossibleDownload = true;
			}
		}
		else
		{
			// Caching the default for a failed URL stops GetTexture from queuing it again.
			if(!downloadTextureMap.ContainsKey(profileUrl))
				downloadTextureMap.Add(profileUrl, defaultTexture);
			waitDownloadTextureList.Remove(profileUrl);
			isPossibleDownload = true;
		}
	}


	private bool HasPhotoImageFile(string profileUrl)
	{
        string imageLocalPath = GetImageLocalPath(profileUrl);

        if(System.IO.File.Exists(imageLocalPath) == true )
		{
			return true;
		}
		return false;
	}

	private Texture2D LoadImageFile(string profileUrl)
	{
        string imageLocalPath = GetImageLocalPath(profileUrl);

		try
		{
            if(System.IO.File.Exists(imageLocalPath) == true)
			{
				Texture2D texture = new Texture2D(110, 110);

                using(System.IO.BinaryReader binReader = new System.IO.BinaryReader(System.IO.File.Open(imageLocalPath, System.IO.FileMode.Open)) )
				{
					int fileSize = (int)binReader.BaseStream.Length;
					byte[] bytetxt = new byte[fileSize];
					bytetxt = binReader.ReadBytes(fileSize);
					
					// LoadImage resizes the 110×110 placeholder to the image's size; if decoding
					// fails, defaultTexture is returned uncached, so the file is read again next
					// time.
					if (texture.LoadImage(bytetxt))
                    {
                        CommonTools.Log(string.Format("[ProfilePhotoManager::LoadImageFile] path [{0}]", imageLocalPath));

                        if(!downloadTextureMap.ContainsKey(profileUrl))
                            downloadTextureMap.Add(profileUrl, texture);

                        return texture;
                    }
				}
			}
			
			return defaultTexture;
		}
		catch(System.Exception err)
		{
            CommonTools.LogError(err.ToString());
		}
		
		return defaultTexture;
	}

	
	void Update()
	{
		// Runs every frame; only the queue head is started, and it is removed when its coroutine
		// ends.
		if(isPossibleDownload)
		{
			if(waitDownloadTextureList.Count > 0)
				StartCoroutine(downloadPhoto(waitDownloadTextureList[0]));
		}
	}

	/// <summary>
	/// URL to loaded texture, or to defaultTexture after a failure.
	/// </summary>
	Dictionary<string, Texture2D> downloadTextureMap = new Dictionary<string, Texture2D>();
	List<string> waitDownloadTextureList = new List<string>();
	bool isPossibleDownload = true;
}
