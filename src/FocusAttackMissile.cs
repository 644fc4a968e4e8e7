/*
 * Moves its object in a straight line between two points over a set time, then runs an optional
 * callback and destroys itself. Awake tags it as a trigger missile and hides its dust child. Init
 * must run before the first Update, because while runningTime is still 0 that Update destroys the
 * object.
 */
using UnityEngine;

public class FocusAttackMissile : MonoBehaviour
{
    public delegate void endFocusAttackMissile();

    private float updateTime;
    private float runningTime;
    private Vector3 startpos;
    private Vector3 endpos;
    private Vector3 direction;
    private GameObject _dustEffect = null;

    public endFocusAttackMissile _endFocusAttackMissile = null;

    // Use this for initialization
    void Awake()
    {
        tag = "Missile";
        gameObject.collider.isTrigger = true;

        Transform dustEffect = transform.Find("MissileDustEffect");
        if (dustEffect)
        {
            _dustEffect = dustEffect.gameObject;
            _dustEffect.SetActive(false);
        }
    }

    public void Init(Vector3 start, Vector3 end, float time, endFocusAttackMissile endattack = null)
    {
        runningTime = time;
        startpos = start;
        endpos = end;

        direction = (end - start);
        direction.Normalize();
        gameObject.transform.position = startpos;
        gameObject.transform.up = direction;

        _endFocusAttackMissile = endattack;

        if (_dustEffect)
        {
            _dustEffect.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (updateTime >= runningTime)
        {
            DestroyMissile();
        }
        else
        {
            // updateTime grows only after this step, so the first frame sits at start; with a time
            // of 0.5, a frame at 0.25 s is halfway. The frame that reaches the time destroys the
            // object instead of moving it, so end may never be drawn.
            float ratio = updateTime / runningTime;

            Vector3 position = Vector3.Lerp(startpos, endpos, ratio);
            gameObject.transform.position = position;
        }

        updateTime += Time.deltaTime;
    }

    void DestroyMissile()
    {
        if (_endFocusAttackMissile != null)
        {
            _endFocusAttackMissile();
        }

        Destroy(gameObject);
    }
}
