/*
 * Plays a buff clip on an animated sprite. Any animation event from that sprite starts a
 * two-second transition toward the target's HUD, which shrinks and fades the effect before
 * destroying it. Play must set the target before an event fires, because the transition reads the
 * target's HUD position.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(tk2dAnimatedSprite))]
public class BuffStateEffect : MonoBehaviour
{
    private tk2dAnimatedSprite sprite; 
    private Character target;

    private Vector3 playStartPos;

    void Awake()
    {
        this.sprite = this.GetComponent<tk2dAnimatedSprite>();
        sprite.animationEventDelegate = DisappearAnimation;
    }

    public void Play(string clipName, Character targetCharacter)
    {
        this.target = targetCharacter;
        this.playStartPos = transform.position;
        sprite.Play(clipName);
    }

    private IEnumerator TransitionAnimation()
    {
        float disappearTime = 2f; 
        float time = 0;
        // The offset is measured once, so the effect heads for where the HUD was when the
        // transition started.
        Vector3 moveDistance = target.actorHUD.transform.position - playStartPos;

        while (time < disappearTime)
        {
            float scaleFactor = Mathf.Lerp(0f, 1f, time / disappearTime);
            // Scale and colour are multiplied every frame rather than set, so the shrink
            // compounds. At factor 0.5 the current scale halves on that frame alone.
            transform.localScale *= (1f - scaleFactor);

            sprite.color *= (1f - scaleFactor);
            // Moves linearly from the start point toward the HUD, with z forced to 0.
            transform.position = new Vector3(playStartPos.x + moveDistance.x * scaleFactor, playStartPos.y + moveDistance.y * scaleFactor, 0);
            time += Time.deltaTime;

            yield return null;
        }

        Object.Destroy(this.gameObject);
    }

    private void DisappearAnimation(tk2dAnimatedSprite aniSprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        StartCoroutine(TransitionAnimation()); 
    }
}
