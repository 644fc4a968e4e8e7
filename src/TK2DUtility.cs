/*
 * Destroys an animated sprite's GameObject; its (sprite, clip) parameters let it serve as a clip
 * callback.
 */
using UnityEngine;

public static class TK2DUtility
{
    public static void AutoDestoryDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
    {
        GameObject.Destroy(sprite.gameObject);
    }
}
