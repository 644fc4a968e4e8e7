/*
 * Controls one segment of the combo bonus gauge, covering the combo range min to max. Play
 * animates the blue fill and a light overlay toward a target, and every outcome is reported to the
 * parent through OnSlideEnd so it can chain the next segment.
 */
using UnityEngine;

public class ComboBonusGaugeUI : MonoBehaviour
{
    [SerializeField]
	private UISliderAnimation blue;
    [SerializeField]
	private UISliderAnimation light;

	private TweenAlpha lightTween;

	private ComboBonusUI parent;
	private int myIndex;
	private int minValue;
	private int maxValue;

	void Start()
	{
		blue.Play(0f, 0f, 0, true);
		light.Play(0f, 0f, 0, true);
		lightTween = light.GetComponent<TweenAlpha>();
	}

	public void Init(ComboBonusUI ui, int index, int min, int max)
	{
		parent = ui;
		myIndex = index;
		minValue = min;
		maxValue = max;
	}

	public void Play(int to)
	{
		// Turns the current fill back into a combo count. For min 10 and max 30 at fill 0.5, this
		// gives 10 + round(20 × 0.5) = 20.
		int currentValue = minValue + Mathf.RoundToInt((maxValue - minValue) * blue.sliderValue);
		// If the segment is already full or the target is below its range, there is nothing to
		// animate, so the parent is told at once and not maximized.
		if ((currentValue >= maxValue) || (to < minValue))
		{
			parent.OnSlideEnd(myIndex, false);
		}
		else
		{
			light.gameObject.SetActive(true);
	
			// Target fill within this segment: to 25 in range 10–30 gives 15 / 20 = 0.75.
			float updateValue = (float)(to - minValue) / (float)(maxValue - minValue);
	
			blue.PlayFromCurrent(updateValue, 0, true);
			light.PlayFromCurrent(updateValue, 0, true);
		}
	}

	void OnSlideAnimationEnd()
	{
		light.gameObject.SetActive(false);

		// An exact 1 counts as newly maximized. The light's alpha tween is then stopped, and the
		// parent plays the max effect.
		bool justMaximized = (blue.sliderValue == 1f);
		if (justMaximized)
		{
			lightTween.enabled = false;
		}

		parent.OnSlideEnd(myIndex, justMaximized);
	}

	public void OnMaximized()
	{
		UISprite sprite = blue.GetComponent<UISprite>();
		sprite.spriteName = "combo_light02";
		sprite.MakePixelPerfect();
	}
}
