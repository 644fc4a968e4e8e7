using UnityEngine;

// 전용 스크립트로서, 외부의 assetbundle로부터 화면의 배경으로 표현될 이미지를 불러옵니다. 
// (언어가 다른 이미지의 교체, 이미지 용량 절약을 위한 목적으로 사용됩니다.)
public class AssetBundleBgLoader : MonoBehaviour
{
	[SerializeField] private UITexture bgUi;

	[SerializeField] private string bgName;


	// Use this for initialization
	void Start()
	{ 
		// With no name set or no texture loaded, the UITexture is left as it is.
		Texture tex =  string.IsNullOrEmpty(this.bgName) ? null : AssetBundleManager.instance.LoadBackgroundImage(this.bgName) as Texture;
		if (tex == null) return;

		this.bgUi = this.bgUi ?? this.GetComponent<UITexture>();
		if (this.bgUi == null) return;
		
		// A texture already assigned in the editor is logged as an error and then replaced.
		if(this.bgUi.mainTexture != null)
		{
			CommonTools.LogError("Please detach texture");
		}
		this.bgUi.mainTexture = tex;

	}
			
	public UITexture GetTexture()
	{
		return this.bgUi;
	}

	// TEST CODE

	[ContextMenu("TEST")]
	void _TEST()
	{
		
	}

	[ContextMenu("Remove")]
	void _REMOVE()
	{
		
	}
}
