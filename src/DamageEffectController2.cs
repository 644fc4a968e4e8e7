/*
 * Drives one floating number: AddDamage hands the value to the UILabelCount on the same object and
 * starts a bounce, which Update plays in three timed phases (rise along yCurve, the same curve
 * read backwards, then yReboundCurve) while alphaCurve sets the label's alpha. Start derives the
 * phase end times from the curves' last keys. When the counter finishes, it calls EndDamageCount
 * by message, which resets and hides the label.
 */
using UnityEngine;

/// <summary>
/// 피해 카운트 + 튕김 이펙트
/// </summary>
public class DamageEffectController2 : MonoBehaviour
{
    /// <summary>
    /// X 위치 오프셋.
    /// </summary>
    public float xOffset;

    /// <summary>
    /// Y 위치 오프셋.
    /// </summary>
    public float yOffset;

    /// <summary>
    /// 위아래로 튕기는 효과 커브.
    /// </summary>
    public AnimationCurve yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 50));

    /// <summary>
    /// 추가에 의한 핑퐁 애니메이션에 의해 튕겨지는 곡선.
    /// </summary>
    public AnimationCurve yReboundCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 30), new Keyframe(0.4f, 0));

    /// <summary>
    /// 표시/사라짐 알파 곡선.
    /// </summary>
    public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe(1, 1), new Keyframe(3, 0));

    /// <summary>
    /// One shared clock in seconds: Update advances bounceCurrentTime and AddDamage rewinds it.
    /// Start computes the three end times once, so editing the curves after Start does not move the
    /// phases.
    /// </summary>
    private float bounceCurrentTime;
    private float bounceUpEndTime;
    private float bounceDownEndTime;
    private float reboundEndTime;
    private bool isBouncing;

    /// <summary>
    /// 해당 이펙트의 카운터.
    /// </summary>
    public UILabelCount labelCount { get; private set; }

    /// <summary>
    /// Fetched in Awake rather than Start, so Show and AddDamage work even when called before this
    /// component's Start.
    /// </summary>
    void Awake()
    {
        labelCount = GetComponent<UILabelCount>();
    }

    void Start()
    {
        // The counter finds EndDamageCount by this string name, so renaming that method breaks the
        // link.
        labelCount.Listner = gameObject;
        labelCount.PlayEndFunctionName = "EndDamageCount";

        // With the default curves (yCurve ending at time 1, yReboundCurve at 0.4), the phases end
        // at 1 (up), 2 (down) and 2.4 (rebound).
        bounceUpEndTime = yCurve[yCurve.length - 1].time;
        bounceDownEndTime = bounceUpEndTime * 2;
        reboundEndTime = bounceDownEndTime + yReboundCurve[yReboundCurve.length - 1].time;
    }

    public void Show(bool isShow)
    {
        labelCount.Show(isShow);
    }

    public void AddDamage(int damage)
    {
        labelCount.Show(true);
        labelCount.PlayAdd(damage);

        // A hit during a running bounce keeps the label near its height. While rising, it steps
        // 0.1 s ahead, capped at the peak. While falling, it mirrors the time, so 1.5 becomes 0.5,
        // the same height on the rising side. During the rebound it restarts from 0.
        if (bounceCurrentTime > 0)
        {
            if (bounceCurrentTime <= bounceUpEndTime) // 위로
            {
                bounceCurrentTime = Mathf.Min(bounceUpEndTime, bounceCurrentTime + 0.1f);
            }
            else if (bounceCurrentTime <= bounceDownEndTime) // 아래로
            {
                bounceCurrentTime = bounceDownEndTime - bounceCurrentTime;
            }
            else
            {
                bounceCurrentTime = 0;
            }
        }

        isBouncing = true;
    }

    void Update()
    {
        if (isBouncing)
        {
            bounceCurrentTime += Time.deltaTime;
            // Alpha follows the same clock; the default alphaCurve holds 1 until time 1 and then
            // falls toward 0 at time 3.
            labelCount.label.alpha = alphaCurve.Evaluate(bounceCurrentTime);

            if (bounceCurrentTime <= bounceUpEndTime) // 위로
            {
                gameObject.transform.localPosition = new Vector3(xOffset, yOffset + yCurve.Evaluate(bounceCurrentTime), 0);
            }
            else if (bounceCurrentTime <= bounceDownEndTime) // 아래로
            {
                // Falls by reading yCurve backwards, so time 1.5 shows the height of time 0.5.
                gameObject.transform.localPosition = new Vector3(xOffset, yOffset + yCurve.Evaluate(bounceDownEndTime - bounceCurrentTime), 0);
            }
            else if (bounceCurrentTime <= reboundEndTime) // 튕기기
            {
                gameObject.transform.localPosition = new Vector3(xOffset, yOffset + yReboundCurve.Evaluate(bounceCurrentTime - bounceDownEndTime), 0);
            }
            else
            {
                // Ending resets the clock, so the next AddDamage starts a fresh bounce from the
                // bottom.
                isBouncing = false;
                bounceCurrentTime = 0;
            }
        }
    }

    /// <summary>
    /// Clearing the count here makes the next hit count up from 0 instead of from the old total.
    /// </summary>
    void EndDamageCount()
    {
        labelCount.Reset();
        labelCount.Show(false);
    }

    // Text Prefix.
    public void SetDamagePrefix(string prefix)
    {
        labelCount.PrefixText = prefix;
    }
}
