/*
 * Places four background bars around a given bounds so they cover the area outside it. Awake
 * publishes the component as a static instance.
 */
using UnityEngine;

public class MapLetterbox : MonoBehaviour {
    public static MapLetterbox instance;
    public GameObject topBG;
    public GameObject bottomBG;
    public GameObject leftBG;
    public GameObject rightBG;

    void Awake() {
        instance = this;
    }

    // Use this for initialization
    void Start() {
    }

    public void Init(Bounds bound) {
        // Each bar is 2000 units thick and twice the bounds size long. Each is centred at 2000
        // plus half the bounds size plus 10% of that size: a bounds height of 10 puts topBG at y =
        // 2006.
        float newWidthScaleX = bound.size.x*2;
        float newHeigtScaleX = 2000;

        float newWidthScaleY = 2000;
        float newHeightScaleY = bound.size.y*2;

        topBG.transform.localPosition = new Vector3(0, newHeigtScaleX + (bound.size.y/2) + ((bound.size.y)*0.1f));
        topBG.transform.localScale = new Vector3(newWidthScaleX, newHeigtScaleX);

        bottomBG.transform.localPosition = new Vector3(0, -(newHeigtScaleX + (bound.size.y/2) + ((bound.size.y)*0.1f)));
        bottomBG.transform.localScale = new Vector3(newWidthScaleX, newHeigtScaleX);

        rightBG.transform.localPosition = new Vector3(newWidthScaleY + (bound.size.x/2) + ((bound.size.x)*0.1f), 0);
        rightBG.transform.localScale = new Vector3(newWidthScaleY, newHeightScaleY);

        leftBG.transform.localPosition = new Vector3(-(newWidthScaleY + (bound.size.x/2) + ((bound.size.x)*0.1f)), 0);
        leftBG.transform.localScale = new Vector3(newWidthScaleY, newHeightScaleY);
    }
}
