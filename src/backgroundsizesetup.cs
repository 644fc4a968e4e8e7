using UnityEngine;

public class BackgroundSizeSetup : MonoBehaviour {
	public UILabel label;
	public UISprite sprite;
	public float fMarginSize;
	public bool reposition;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Setting reposition resizes the background once on the next frame, then clears the flag.
		if (reposition)
		{
			SetBackgroundWidth();
			reposition = false;
		}
	}

	public void SetBackgroundWidth()
	{
		if (label == null || sprite == null)
		{
			Debug.LogError("label or sprite is NULL!");
			return;
		}

		// 캐릭터 이름 텍스트의 크기에 따라 배경의 너비를 조절 한다 
		Vector2 realSize = label.relativeSize;
		float fScale = label.transform.localScale.x; // 1.0, 0.5
		// Background width is the label's size times its x scale, plus the margin. For example,
		// 120 at scale 0.5 with a margin of 20 gives 80.
		float fWidth = (realSize.x * fScale);

		Vector3 v = sprite.transform.localScale;
		sprite.transform.localScale = new Vector3(fWidth + fMarginSize, v.y, v.z);
	}
}
