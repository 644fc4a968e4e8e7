/*
 * Shows a chain of three combo bonus gauges plus a tooltip that appears while the background is
 * pressed. Slide starts the first gauge. Each gauge reports back through OnSlideEnd, which plays a
 * max effect if it just filled, then slides the next gauge to the same stored target, and so on
 * through the last gauge.
 */
using UnityEngine;
using System.Collections;

public class ComboBonusUI : MonoBehaviour
{
    public static readonly int comboBonusCount = 3;

    /// <summary>
    /// Tooltip listing one description per bonus. It is shown on press and faded out on release.
    /// </summary>
    [System.Serializable]
    public class ToolTip
    {
        public TweenAlpha tw;
        public UISprite bg;
        public UILabel[] desc = new UILabel[comboBonusCount];

        /// <summary>
        /// The background is sized only on the first Show, from the text in place at that time.
        /// </summary>
        bool bgResized = false;

        public void Show()
        {
            // The tween is reset and disabled before showing, so a fade-out still in progress from
            // Hide cannot hide the tooltip again.
            tw.Reset();
            tw.enabled = false;
            tw.gameObject.SetActive(true);
            ResizeBg();
        }

        public void Hide()
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        public void SetDesc(int[] bonusIds)
        {
            // Each id fills the description label at the same index.
            for (int i = 0; i < bonusIds.Length; ++i)
            {
                GameDB.ComboBonusInfo ifo = GameDB.instance.GetComboBonusInfo(bonusIds[i]);
                desc[i].text = ifo.desc;
            }
        }

        private void ResizeBg()
        {
            if (bgResized)
            {
                return;
            }
            bgResized = true;

            float maxWidth = 0f;
            for (int i = 0; i < desc.Length; ++i)
            {
                Vector3 size = CommonTools.GetLabelTextPixelScale(desc[i]);
                if (size.x > maxWidth)
                {
                    maxWidth = size.x;
                }
            }

            // If all labels measure zero width, the background keeps its scale.
            if (maxWidth != 0f)
            {
                Vector3 scale = bg.transform.localScale;
                // Adds 15 pixels of padding to the widest label: 200 wide gives 215.
                scale.x = maxWidth + 15f;
                bg.transform.localScale = scale;
            }
        }
    }

    #region FIELD
    [SerializeField]
    UIEventListener bg;
    [SerializeField]
    ComboBonusUI.ToolTip tooltip;

    [SerializeField]
    ComboBonusGaugeUI[] gaugeArray = new ComboBonusGaugeUI[comboBonusCount];
    [SerializeField]
    GameObject gaugeMaxEffect;

    /// <summary>
    /// Last target count, kept so each later gauge in the chain slides to the same value.
    /// </summary>
    int sliderValue = 0;
    #endregion


    #region INIT

    void Start()
    {
        bg.onPress = OnBgPressed;

        for (int i = 0; i < comboBonusCount ; ++i)
        {
            // Each gauge starts where the previous step ends. With step maxima 10, 30, 60, the
            // gauges cover 0–10, 10–30 and 30–60.
            int min = (i == 0) ? 0 : ComboIconManager.stepMaxValue[i - 1];
            int max = ComboIconManager.stepMaxValue[i];
            gaugeArray[i].Init(this, i, min, max);
        }
    }

    public void Init(int[] bonusIds)
    {
        tooltip.SetDesc(bonusIds);
    }
    #endregion



    #region PLAY

    public void Slide(int to, int who = 0)
    {
        sliderValue = to;
        gaugeArray[who].Play(sliderValue);
    }

    public void OnSlideEnd(int who, bool justMaximized)
    {
        StartCoroutine(StartNextSlide(who, justMaximized));
    }

    /// <summary>
    /// Runs after a gauge finishes or is skipped. It advances the chain by calling Slide on the
    /// next index.
    /// </summary>
    IEnumerator StartNextSlide(int cur, bool justMaximized)
    {
        if (justMaximized)
        {
            gaugeMaxEffect.transform.localPosition = gaugeArray[cur].transform.localPosition;
            gaugeMaxEffect.gameObject.SetActive(true);
            UITweener[] tweens = gaugeMaxEffect.GetComponentsInChildren<UITweener>();

            for (int i = 0; i < tweens.Length; ++i)
            {
                TweenAlpha twA = tweens[i] as TweenAlpha;
                if (twA != null)
                {
                    // Each effect tween is returned to its start value before replaying, so the
                    // effect starts from its start state.
                    twA.GetComponent<UISprite>().alpha = twA.from;
                }

                TweenScale twS = tweens[i] as TweenScale;
                if (twS != null)
                {
                    twS.transform.localScale = twS.from;
                }

                tweens[i].Reset();
                tweens[i].Play(true);
            }

            // Gives the max effect 0.7 s before it is hidden and the gauge switches to its
            // maximized sprite.
            yield return new WaitForSeconds(0.7f);

            gaugeMaxEffect.gameObject.SetActive(false);

            gaugeArray[cur].OnMaximized();
        }

        // The chain stops after the last gauge.
        if (cur < comboBonusCount - 1)
        {
            Slide(sliderValue, cur + 1);
        }

    }
    #endregion


    void OnBgPressed(GameObject go, bool state)
    {
        if (state)
        {
            tooltip.Show();
        }
        else
        {
            tooltip.Hide();
        }
    }

}
