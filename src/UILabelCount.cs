/*
 * Animates a UILabel counting up from currentNum to TargetNum. Every countTime seconds, Update
 * adds a step of CountUnit (larger when far from the target), rewrites the text with prefix and
 * suffix, and can scale the object by the current value. At the target it either ends at once or,
 * when WaitingTimeBeforeScale is set, waits and then shrinks for one second; either way it then
 * sends PlayEndFunctionName to Listner. Play or PlayAdd starts a run, and the UILabel must be on
 * this GameObject.
 */
using UnityEngine;

/// <summary>
/// NGUI UILabel 숫자 변경 스크립트.
/// </summary>
public class UILabelCount : MonoBehaviour
{
    public int TargetNum;
    public bool useDuration; // 지정한시간에 숫자가 변경되도록 설정
    public float duration;
    public int CountUnit;
    public float countTime;
    public string PrefixText;
    public string SuffixText;

    public GameObject Listner;
    public string PlayEndFunctionName;
    public int MinScaleNum;
    public int MaxScaleNum;
    public Vector2 ScaleMin;
    public Vector2 ScaleMax;
    public float WaitingTimeBeforeScale;

    /// <summary>
    /// Grows every frame even while stopped, so the first step after Play can come in that same
    /// frame.
    /// </summary>
    private float _deltaTime = 0.0f;
    /// <summary>
    /// Seconds spent in the shrink phase; Play sets it back to 0.
    /// </summary>
    private float timeAfter = 0.0f;
    private State state = State.Stop;

    /// <summary>
    /// 현재 재생중인지 확인.
    /// </summary>
    /// <returns></returns>
    public bool IsPlaying()
    {
        return state == State.Playing ? true : false;
    }

    public int currentNum { get; private set; }

    public UILabel label { get; private set; }

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    public void Show(bool isShow)
    {
        label.enabled = isShow;
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public void CountReset(int count = 0)
    {
        currentNum = count;
        // Formats without group separators, unlike the "n0" format used while counting.
        label.text = PrefixText + string.Format("{0:F0}", currentNum) + SuffixText;
        _deltaTime = 0.0f;
    }

    public void Reset()
    {
        _deltaTime = 0.0f;
        TargetNum = 0;
        // Clearing TargetNum makes the next PlayAdd count up from 0.
        CountReset();
    }

    /// <summary>
    /// 재생.
    /// 숫자 변경.
    /// </summary>
    public void Play()
    {
        // 재생.
        state = State.Playing;
        timeAfter = 0.0f;

        // 시간이 정해졌는지 확인.
        if (useDuration && duration > 0)
        {
            // The tick is fixed at 0.05 s and the step is sized to close the gap in about duration
            // seconds. Counting 0 to 1000 over 2 s gives 1000 / 2 × 0.05 = 25 per step, 40 steps;
            // the step is at least 1.
            countTime = 0.05f;
            CountUnit = Mathf.Max(1, (int)((TargetNum - currentNum) / (float)duration * countTime));
        }

        // 스케일 설정.
        if (MaxScaleNum > 0)
        {
            // Scaling by value starts the label from its minimum scale, kept at least 0.01.
            float x = Mathf.Max(0.01f, ScaleMin.x);
            float y = Mathf.Max(0.01f, ScaleMin.x);

            label.transform.localScale = new Vector3(x, y, 1.0f);
        }
    }

    /// <summary>
    /// 숫자를 추가하고 숫자 변경.
    /// </summary>
    /// <param name="addNum"></param>
    public void PlayAdd(int addNum)
    {
        // Targets add up, so a run already in progress carries on from currentNum toward the new
        // total.
        TargetNum += addNum;
        Play();
    }

    /// <summary>
    /// 연출을 건너뜀.
    /// </summary>
    public void SkipAnimation()
    {
        state = State.Stop;
        CountReset(TargetNum);
    }

    /// <summary>
    /// 정지.
    /// </summary>
    public void Stop()
    {
        state = State.Stop;
    }

    void Update()
    {
        _deltaTime += Time.deltaTime;

        // 숫자 증가.
        if (state == State.Playing && _deltaTime >= countTime)
        {
            // Subtracting instead of zeroing carries leftover time forward, but at most one step
            // happens per frame.
            _deltaTime -= countTime;
            int countUnit = CountUnit;
            // CountUnit must be nonzero because it divides here. With more than 200 steps left,
            // each step becomes a twentieth of the gap; CountUnit 1 and a gap of 1000 give steps
            // of 50.
            if ((TargetNum - currentNum) / CountUnit > 200)
                countUnit = Mathf.Max(CountUnit, (TargetNum - currentNum) / 20);

            currentNum += countUnit;
            if (currentNum >= TargetNum)
            {
                if (WaitingTimeBeforeScale > 0.0f)
                {
                    // 대기시간이 있으면 줄어들도록 설정.
                    state = State.SizeReducing;
                }
                else
                {
                    // 애니메이션 종료
                    Stop();
                    AnimationEndFunctionCall();
                }

                // Clamps any overshoot from a large step to the exact target.
                currentNum = TargetNum;
            }

            label.text = PrefixText + string.Format("{0:n0}", currentNum) + SuffixText;
                
            // 수치에 따른 스케일 변경.
            if (MaxScaleNum > 0 && MaxScaleNum > MinScaleNum)
            {
                // Maps the value linearly into the scale range, clamped at both ends. With
                // MinScaleNum 0, MaxScaleNum 1000 and scale 1 to 2, the value 500 gives 1.5.
                int scaleCountNum = Mathf.Min(MaxScaleNum, Mathf.Max(MinScaleNum, currentNum));
                float scaleX = (ScaleMax.x - ScaleMin.x) / (MaxScaleNum - MinScaleNum) * (scaleCountNum - MinScaleNum) + ScaleMin.x;

                scaleCountNum = Mathf.Min(MaxScaleNum, Mathf.Max(MinScaleNum, currentNum));
                float scaleY = (ScaleMax.y - ScaleMin.y) / (MaxScaleNum - MinScaleNum) * (scaleCountNum - MinScaleNum) + ScaleMin.y;

                scaleX = Mathf.Max(scaleX, 0.001f);
                scaleY = Mathf.Max(scaleX, 0.001f);
                
                transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
            }
        }
        // 크기 변경.
        else if (state == State.SizeReducing)
        {
            // 줄어드는 시간.
            if (timeAfter <= WaitingTimeBeforeScale + 1.0f)
            {
                // 딜레이.
                if (timeAfter > WaitingTimeBeforeScale)
                {
                    // 줄어드는 비율.
                    float percent = 1.0f - ((timeAfter - WaitingTimeBeforeScale) / 1.0f);

                    // Multiplies the current scale by the remaining fraction each frame, so over
                    // the one-second window the size falls faster than linearly.
                    float scaleX = Mathf.Max(transform.localScale.x * percent, 0.001f);
                    float scaleY = Mathf.Max(transform.localScale.x * percent, 0.001f);
                    transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
                }

                // The timer advances after the check, so the first shrink frame comes only once
                // the wait is over.
                timeAfter += Time.deltaTime;
            }
            else
            {
                // Ends once timeAfter passes the wait plus one second, then notifies the listener.
                Stop();
                AnimationEndFunctionCall();
            }
        }
    }

    /// <summary>
    /// 애니메이션 종료.
    /// </summary>
    private void AnimationEndFunctionCall()
    {
        // An empty name sends nothing; a null Listner falls back to this GameObject.
        if (!string.IsNullOrEmpty(PlayEndFunctionName))
        {
            if (Listner == null)
                Listner = gameObject;
            
            Listner.SendMessage(PlayEndFunctionName);
        }
    }

    private enum State
    {
        Playing,
        SizeReducing,
        Stop,
    }
}
