/*
 * Shows one event notice popup whose image is downloaded once and cached in persistentDataPath
 * under the URL's file name. Show closes any open notice, defaults the parent to the first
 * UIRoot's camera, instantiates the prefab and records it as instance; Close destroys it and
 * clears the record. On Start a coroutine downloads the image only when no cached file exists,
 * saves it as PNG, then loads that file into eventTexture.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class OpenEventNotice : MonoBehaviour {

	private string imageUrl = "http://images.example/events/images/01.jpg"; 
	/// <summary>
	/// The cache file name is the last segment of the URL.
	/// </summary>
	private string imagename { get {return Path.GetFileName (imageUrl);}}
	private string datapath { get { return Application.persistentDataPath + "/" + imagename;}}
		
	public UITexture eventTexture;

	#region instance
	private static OpenEventNotice _instance;
	public static OpenEventNotice instance
	{
		get{ 
			return _instance; 
		}
		set{ 
			_instance = value;
		}
	}
	#endregion

	// Use this for initialization
	void Start () {
		StartCoroutine(DownloadEventData());
	}

	public static void Close()
	{
		if( instance ) instance.OnClose();
		instance = null;
	}
	
	void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public static OpenEventNotice Show(Transform parentUI = null)
	{
		if( instance != null )
		{
			Close();
		}
		
		if( parentUI == null )
		{
			UIRoot rootGO = UIRoot.list[0];
			Camera cam = rootGO.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		GameObject prefabGo = (GameObject)Resources.Load("Prefabs/UI/Events/OpenEventNotice");
		// The z offset of -20 is written on the loaded prefab before instantiation, so the new
		// copy starts at that depth.
		prefabGo.transform.localPosition = new Vector3(prefabGo.transform.localPosition.x , prefabGo.transform.localPosition.y , -20f);
		OpenEventNotice eventGO = CommonTools.AddChild(parentUI.gameObject , prefabGo  , true).GetComponent<OpenEventNotice>();
		instance = eventGO;

		return eventGO;
	}

	//이미지 다운로드
	IEnumerator DownloadEventData()
	{
		yield return StartCoroutine(Download());
		AttachTexture(datapath);
		yield return null;
	}

	IEnumerator Download( )  //도메인 별 이미지. 버튼은 따로 만들 필요가 없음
	{
		// An existing file with this name is used as is, with no request.
		if(!File.Exists(datapath))	
		{
			if(imageUrl.Length>0)
			{
				CommonTools.Log("Download file : " + imageUrl + " -> " + datapath);
				WWW www = new WWW (imageUrl);
				yield return www;
				
				if( www.isDone && string.IsNullOrEmpty(www.error) )
				{
					Texture2D Savetx = www.texture;//원본 이미지를 가져옵니다.
					
					
					bool bsave = true;
					if(bsave)
					{
						// The downloaded texture is re-encoded as PNG before it is written;
						// CreateNew fails if the file already exists, which the check above rules
						// out.
						byte[] bytes = Savetx.EncodeToPNG();
						FileStream fs = new FileStream(datapath, FileMode.CreateNew);
						fs.Seek(0, SeekOrigin.Begin);
						fs.Write(bytes, 0 , bytes.Length);
						fs.Close();
						//임시 파일 저장
					}
				}
        	}
		}
		else
		{
			CommonTools.Log("Skip Download : " + imageUrl + " -> " + datapath);
		}
        yield return null;
	}
	
	void  AttachTexture(string imagepath)
	{
		//텍스쳐 붙이기
		if(imagepath.Length > 0)
		{
			// LoadImage replaces this size and format with those of the stored image.
			Texture2D tex = new Texture2D (905,455 , TextureFormat.ARGB32, false); //용량 큰게 들어 올 시 버퍼 부족 이슈가 ios에서 생김

			using(BinaryReader br = new BinaryReader(File.Open(imagepath , FileMode.Open))) 
			{
				int fileLength = (int)br.BaseStream.Length;
				byte[] imageBinary = new byte[fileLength];
				
				imageBinary = br.ReadBytes (fileLength);
				tex.LoadImage(imageBinary);
				
			}

			if(tex) { 
				eventTexture.gameObject.SetActive(true);
				eventTexture.mainTexture = tex;
			}
			else
			{ 
				eventTexture.gameObject.SetActive(false);
			}			
		}
		else
		{
			eventTexture.gameObject.SetActive(false);
		}
	}
}
