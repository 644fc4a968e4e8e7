/*
 * Plays a team-power change banner. It shows the old power, a coloured arrow and delta, counts the
 * number up to the new power, optionally flashes a highlight, then fades out. Show instantiates
 * the prefab under a parent and starts Play. Play restarts the _Play coroutine, which runs the
 * tween groups in a fixed order. Each tween group waits for its longest tween through playTween.
 * The tween lists are filled in the editor through the context-menu action.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TeamPowerUpEffect : MonoBehaviour
{
    #region EDITOR ASSIGNMENT
    [SerializeField] private List<UITweener> showUp;
    [SerializeField] private List<UITweener> bgStrech;
    [SerializeField] private List<UITweener> arrowTween;
    [SerializeField] private List<UITweener> highlightShowup;
    [SerializeField] private List<UITweener> fadeout;

    [SerializeField] private GameObject root;

    [SerializeField] private GameObject bg;
    [SerializeField] private GameObject text;
    [SerializeField] private UISprite arrow;
    [SerializeField] private GameObject highlight;

    [SerializeField] private UILabel power;
    [SerializeField] private UILabel powerHighlight;
    [SerializeField] private UILabel delta;
    #endregion


    /// <summary>
    /// The prefab is loaded from Resources on every call, and the new effect always destroys itself
    /// when done.
    /// </summary>
    public static TeamPowerUpEffect Show(int beginPower, int endPower, Transform parent, float zPosition)
    {
        GameObject go = Resources.Load("Prefabs/TeamPowerUpEffect") as GameObject;
        TeamPowerUpEffect effect = CommonTools.AddChild(parent.gameObject, go, true).GetComponent<TeamPowerUpEffect>();
        // Only the z position is replaced, so x and y keep the prefab's local position.
        effect.transform.localPosition = new Vector3(effect.transform.localPosition.x, effect.transform.localPosition.y, zPosition);
        effect.Play(beginPower, endPower);
        return effect;
    }

    public void Play(int beginPower, int endPower,bool autoDestory = true)
    {
        // Stops any running sequence, so a second Play restarts from the reset state instead of
        // running in parallel.
        StopAllCoroutines();
        StartCoroutine(_Play(beginPower,endPower,autoDestory));
    }

    private IEnumerator _Play(int beginPower, int endPower, bool autoDestory)
    {
        // Every tween group is rewound to its start pose before the root becomes visible, so a
        // reused effect does not flash its end state.
        bg.SetActive(false);
        highlight.SetActive(false);
        arrow.gameObject.SetActive(false);
        resetTween(showUp);
        resetTween(bgStrech);
        resetTween(arrowTween);
        resetTween(highlightShowup);
        resetTween(fadeout);

        root.SetActive(true);

        power.text = getTeamPowerText(beginPower);
        powerHighlight.text = endPower.ToString();

        int gap = endPower - beginPower;        

        // An unchanged power shows nothing further; with autoDestory the object is destroyed at
        // once.
        if (gap == 0)
        {
            if (autoDestory)
                Destroy(this.gameObject);

           yield break;
        }

        var arrowParentXform = arrow.transform.parent;
        var arrowParentPostion = arrowParentXform.localPosition;

        if (gap != 0)
        {
            // The sign picks the sound, a blue or red colour, and the arrow's rotation of +90 or
            // -90 degrees. Its tween starts without being waited on.
            if (gap > 0)
            {
                SoundManager.Inst.Play("DISSOLVE_EFFECT");
                delta.text = "+"+gap.ToString();
                delta.color = new Color32(95,190,255,255);

                arrow.color = new Color32(95,190,255,255);
                arrowParentXform.localEulerAngles = new Vector3(0,0,90);
            }
            else
            {
                SoundManager.Inst.Play("DEBUFF");
                delta.text = gap.ToString();
                delta.color = new Color32(245,50,50,255);
                arrow.color = new Color32(245,50,50,255);
                arrowParentXform.localEulerAngles = new Vector3(0, 0, -90);
            }

            arrow.gameObject.SetActive(true);            
            playTween(arrowTween);
        }
        // The text and background groups run one after the other; each yield waits for that
        // group's longest tween.
        yield return playTween(showUp);


        yield return playTween(bgStrech);
        

        // The count-up takes 0.01 seconds per point, capped at 0.5 seconds. A gap of 30 takes 0.3
        // seconds and a gap of 200 takes 0.5. The gap is at least 1 here, so duration is never
        // zero.
        float duration = Mathf.Min(Mathf.Abs(endPower - beginPower) * 0.01f, 0.5f);
        float beginTime = Time.timeSinceLevelLoad;
        float factor = 0;
        int currentPower = 0;
        while (true)
        {
            factor = (Time.timeSinceLevelLoad - beginTime) / duration;
            // Lerp clamps factor to 1, and CeilToInt rounds up, so a rise from 100 to 130 passes
            // through whole numbers and ends at exactly 130.
            currentPower = Mathf.CeilToInt(Mathf.Lerp(beginPower, endPower, factor));
            power.text = getTeamPowerText(currentPower);
            if(arrow.gameObject.activeSelf)
            {
                // The arrow's parent x is pinned to 0 on every frame of the count-up while its y
                // and z are kept.
                arrowParentXform.localPosition = new Vector3(0, arrowParentPostion.y, arrowParentPostion.z);
            }
            
            if (factor >= 1)
                break;


            yield return null;
        }

        // Sets the final value explicitly, whatever the last frame displayed.
        power.text = getTeamPowerText(endPower);

        // The highlight only appears on an increase.
        if (gap > 0)
        {
            highlight.SetActive(true);
            yield return playTween(highlightShowup);
        }
        else
        {
            highlight.SetActive(false);
        }
        yield return playTween(fadeout);
        
        // The root is hidden even when the object is kept for another Play.
        root.SetActive(false);
        if (autoDestory)
            Destroy(this.gameObject);
    }

    private string getTeamPowerText(int teamPower)
    {        
        return CharacterHelper.GetTeamAndSkillPowerString(teamPower);
    }

    /// <summary>
    /// Activates and restarts each tween forward. It returns a wait as long as the longest delay
    /// plus duration in the group, or zero for an empty list.
    /// </summary>
    private WaitForSeconds playTween(List<UITweener> tweenS)
    {
        float maxTime = 0;
        for (int i = 0; i < tweenS.Count; ++i)
        {
            UITweener tween = tweenS[i];
            CommonTools.SafeSetActive(tween.gameObject, true);
            maxTime = Mathf.Max(maxTime, tween.delay + tween.duration);
            tween.Reset();
            tween.Play(true);
        }

        return new WaitForSeconds(maxTime);
    }

    /// <summary>
    /// Sample(0) puts each tween at its starting value without playing it.
    /// </summary>
    private void resetTween(List<UITweener> tweenS)
    {
        for (int i=0;i<tweenS.Count;++i)
        {
            var tween = tweenS[i];
            tween.Reset();
            tween.Sample(0, false);
        }
    }

    /// <summary>
    /// Editor-only helper that fills each list with all UITweener components on its object,
    /// replacing earlier contents.
    /// </summary>
    [ContextMenu("초기화")]
    void _initTween()
    {
        _initTweens(bgStrech,bg);
        _initTweens(showUp,text);
        _initTweens(arrowTween,arrow.gameObject);
        _initTweens(highlightShowup,highlight);
        _initTweens(fadeout,root);       
       
    }

    void _initTweens(List<UITweener> tweenList,GameObject go)
    {
        tweenList.Clear();
        UITweener[] tweens = go.GetComponents<UITweener>();
        for (int i = 0; i < tweens.Length; ++i)
        {
            tweenList.Add(tweens[i]);
        }
    }
}
