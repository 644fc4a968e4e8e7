using UnityEngine;

public class DebugSceneButton : MonoBehaviour
{
	// = Editable Fields = //
	[SerializeField]
	private string sceneName;	// 로드할 씬의 이름

	void Awake()
	{
		bool enable = true;
		// The final value is false, so the button is always hidden.
		enable = false;

		this.gameObject.SetActive(enable);
	}

	void OnClick()
	{
		CommonTools.LoadLevel(this.sceneName);	// 로드
	}
}
