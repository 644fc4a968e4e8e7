/*
 * Splash that shows each step object in turn, holds it for duration seconds, fades it out, then
 * hides it.
 */
using System.Collections;
using UnityEngine;

public class LocalizedInitGeneric : LocalizedInitBase
{
    public GameObject[] stepS;
    public float duration;
    public float fadeoutDuration;
    public GameObject logo;

    public override IEnumerator PlaySplash()
    {
        if(stepS == null || stepS.Length == 0)
        {
            yield break;
        }

        // Hiding all steps first leaves only the current one visible.
        for(int i=0; i<stepS.Length; ++i)
        {
            CommonTools.SafeSetActive(stepS[i], false);
        }

        for(int i=0; i<stepS.Length; ++i)
        {
            GameObject step = stepS[i];
            CommonTools.SafeSetActive(step, true);
            yield return new WaitForSeconds(duration);

            // Waiting fadeoutDuration lets the fade from 1 to 0 finish. With duration 2 and
            // fadeoutDuration 0.5, each step takes 2.5 seconds.
            TweenAlpha.Begin(step, fadeoutDuration, 1, 0);
            yield return new WaitForSeconds(fadeoutDuration);

            CommonTools.SafeSetActive(step, false);
        }
    }

    public override GameObject Logo
    {
        get
        {
            return logo;
        }
    }
}
