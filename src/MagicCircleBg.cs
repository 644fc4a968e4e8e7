/*
 * Animates the magic-circle background of the random character scene with NGUI tweens. Start
 * caches the original circle's tweens, clones three hidden copies of circlePrefab that use its
 * sprite, loads the star prefab and finds RandomCharacterMgr, so the other methods need Start to
 * have run first. Both effect phases run only while the manager's isCompleteEffectSide is false.
 * The second phase swaps in the staggered copies and ends with a white fade that hands control
 * back to the manager.
 */
using UnityEngine;
using System.Collections;

public class MagicCircleBg : MonoBehaviour
{
    public GameObject circlePrefab;
    public GameObject circleOrg;

    private TweenAlpha twAlpha;
    private TweenScale twScale;
    private TweenPosition twPos;
    public float delay = 0.25f;
    public float durationDiff = 0.3f;
    private GameObject[] objCircleBg = new GameObject[3];

    private RandomCharacterMgr mgr;

    private float twAlphaDuration;

    private GameObject starPrefab;

    private void Start()
    {
        twAlpha = circleOrg.GetComponent<TweenAlpha>();
        twScale = circleOrg.GetComponent<TweenScale>();
        twPos = GetComponent<TweenPosition>();

        string spriteName = circleOrg.GetComponent<UISprite>().spriteName;

        for (int i = 0; i < objCircleBg.Length; ++i)
        {
            objCircleBg[i] = CommonTools.AddChild(gameObject, circlePrefab, false);
            objCircleBg[i].SetActive(false);
            objCircleBg[i].GetComponent<UISprite>().spriteName = spriteName;
        }

        // Keeps the prefab's fade duration so that StoneDockingEffect can restore it after
        // StoneOutSlotEffect shortens it to 0.4 s.
        twAlphaDuration = twAlpha.duration;

        starPrefab = Resources.Load("Prefabs/RandomCharacter/StarPrefab") as GameObject;
        mgr = GameObject.Find("RandomCharacterMgr").GetComponent<RandomCharacterMgr>();
    }


    public void StoneDockingEffect()
    {
        twAlpha.style = UITweener.Style.PingPong;
        twAlpha.duration = twAlphaDuration;
        twAlpha.Play(true);
    }

    public void StoneOutSlotEffect()
    {
        twAlpha.style = UITweener.Style.Once;
        twAlpha.duration = 0.4f;
        twAlpha.Play(false);
    }
    

    private void EffectPhase1()
    {
        if (mgr.isCompleteEffectSide == false)
        {
            twAlpha.style = UITweener.Style.Once;
            twAlpha.Reset();
            twAlpha.Play(true);
            twScale.Play(true);
            twPos.Play(true);
            StartCoroutine(MakeStars(50));
        }
    }

    
    public void EffectPhase2()
    {
        if (mgr.isCompleteEffectSide == false)
        {
            circleOrg.SetActive(false);

            for (int i = 0; i < objCircleBg.Length; ++i)
            {
                TweenAlpha tweenAlpha = objCircleBg[i].GetComponent<TweenAlpha>();
                TweenScale tweenScale = objCircleBg[i].GetComponent<TweenScale>();

                objCircleBg[i].SetActive(true);
            
                // Each copy starts later and runs shorter than the one before. On a first call
                // with the defaults, copy 2 waits 0.5 s and its durations drop by 0.6 s.
                tweenAlpha.duration -= durationDiff * i;
                tweenScale.duration -= durationDiff * i;

                tweenAlpha.delay = delay * i;
                tweenScale.delay = delay * i;
              
                tweenAlpha.Play(true);
                tweenScale.Play(true);
            }

            // When the white fade completes, the callback sets isCompleteEffectSide, which blocks
            // both phases from running again, and then loads the next level.
            CameraFade.StartAlphaFade(Color.white, false, 2, 0f, () =>
            {
                mgr.isCompleteEffectSide = true;
                mgr.LoadNextLevel();
            }, true); // 새로운 페이드인 코드
        }
    }

    public IEnumerator MakeStars(int num, bool foward = true)
    {
        for (int i = 0; i < num; ++i)
        {
            GameObject go = CommonTools.AddChild(gameObject, starPrefab, false);
            Vector3 pos = Vector3.zero;

            // Rotating Vector3.one about z keeps its xy length at √2. A random radius of 300 to
            // 500 therefore places the star about 424 to 707 units out, at a random angle, and the
            // star then tweens in to the centre.
            pos = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.one * Random.Range(300f, 500f);
            pos.z = -1f;

            TweenPosition t1 = go.GetComponent<TweenPosition>();
            TweenScale t2 = go.GetComponent<TweenScale>();
            TweenAlpha t3 = go.GetComponent<TweenAlpha>();

            t1.from = pos;
            t1.to = Vector3.zero;

            t1.duration = Random.Range(1f, 1.5f);
            t2.duration = t1.duration;
            t3.duration = t1.duration;

            t1.Play(foward);
            t2.Play(foward);
            t3.Play(foward);

            t1.Reset();
            t2.Reset();
            t3.Reset();
            
            // One star is spawned per wait, so the 50 stars from EffectPhase1 appear over at least
            // half a second.
            yield return new WaitForSeconds(0.01f);
        }
    }

    
}
