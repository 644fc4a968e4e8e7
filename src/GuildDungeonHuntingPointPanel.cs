using UnityEngine;

/// <summary>
/// The bar always starts half full; nothing here changes it afterwards.
/// </summary>
public class GuildDungeonHuntingPointPanel : MonoBehaviour {

    public UISlider bar;

	// Use this for initialization
	void Start () {
        bar.sliderValue = 0.5f;
	}
}
