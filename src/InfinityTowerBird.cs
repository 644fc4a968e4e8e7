using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 새 하나하나를 대표합니다.
/// </summary>
public class InfinityTowerBird : MonoBehaviour
{
    /// <summary>
    /// 새의 Sprite입니다.
    /// </summary>
    [SerializeField]
    private UISprite sprite;

    private List<string> spriteList;

    /// <summary>
    /// 새의 Sprite 옵셋입니다.
    /// </summary>
    [SerializeField]
    private int offsetSprite;

    /// <summary>
    /// 새의 FPS 입니다.
    /// </summary>
    [SerializeField]
    private float fps;

    /// <summary>
    /// 새의 점진적 바뀜 범위입니다.
    /// </summary>
    [SerializeField]
    private float steerRange;

    private Transform cachedXform;

    #region Interface

    /// <summary>
    /// 초기화합니다.
    /// </summary>
    /// <param name="aSpriteList">그려질 새의 Sprite Name List</param>
    /// <param name="aFps">Sprite FPS</param>
    /// <param name="aSteerRange">점진적 바뀜 범위</param>
    public void Init(List<string> aSpriteList, float aFps, float aSteerRange)
    {
        spriteList = aSpriteList;

        // The int overload of Random.Range excludes its upper bound, so the last sprite is never a
        // starting offset. A list of one sprite gives the range (0, 0), which returns 0.
        offsetSprite = Random.Range(0, spriteList.Count - 1);

        fps = aFps;
        steerRange = aSteerRange;

        if (this.cachedXform == null)
        {
            this.cachedXform = this.transform;
        }

        cachedXform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 시각 경과에 따른 상태를 시뮬레이트합니다.
    /// </summary>
    /// <param name="time">시간</param>
    public void Simulate(float time)
    {
        Vector3 prevLocalPos = cachedXform.localPosition;

        /* Sprite */
        int frame = (offsetSprite + Mathf.FloorToInt(fps * time));

        // Wraps the frame over the list. Example: offset 2, fps 10, time 0.55 gives 2 + 5 = 7, and
        // with 4 sprites that is sprite 3.
        frame = frame % spriteList.Count;
        sprite.spriteName = spriteList[frame];

        sprite.MakePixelPerfect();

        /* Position */
        float x = Random.Range(-steerRange, steerRange);
        float y = Random.Range(-steerRange, steerRange);

        // A new random target every call, weighted 0.9 toward it, so the bird jitters within about
        // steerRange around its origin instead of drifting away.
        cachedXform.localPosition = Vector3.Lerp(prevLocalPos, new Vector3(x, y), 0.9f);
    }

    /// <summary>
    /// 새을 나타내는 Sprite를 반환합니다.
    /// </summary>
    /// <returns>새를 나타내는 Sprite</returns>
    public UISprite GetSprite()
    {
        return this.sprite;
    }
    #endregion
}
