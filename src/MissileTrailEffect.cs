/*
 * A short-lived trail that Fire places at the actor's centre, aims along the direction and scales
 * by 50 times the given scale, and that Update destroys once its elapsed time exceeds the given
 * lifetime.
 */
using UnityEngine;

public class MissileTrailEffect : MonoBehaviour
{
    private float updateTime = 0.0f;
    private float destroyTime = 0.0f;

    void Update()
    {
        updateTime += Time.deltaTime;
        if (updateTime > destroyTime)
        {
            Destroy(gameObject);
        }
    }

    public void Fire(Actor trigger, Vector2 dirVector, Vector3 startPosition, float time, Vector2 scale)
    {
        this.destroyTime = time;
        this.gameObject.transform.position = trigger.centerPos;
        this.gameObject.transform.up = dirVector.normalized;
        this.gameObject.transform.localScale = new Vector3(50.0f * scale.x, 50.0f * scale.y, 1.0f);
    }
}
