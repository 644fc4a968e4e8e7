/*
 * A map object that moves its rigidbody back and forth between its start position and targetobj's
 * position, taking movetime seconds per leg. Both endpoints are captured once in Start, so
 * targetobj must be assigned by then.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MovementObj : MapObject
{
    enum MoveMethod
    {
        MOVE_FORWARD,
        MOVE_BACKWARD
    }
    public float movetime;
    public GameObject targetobj;
    public float updateTime;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private MoveMethod moveMethod;
    private Vector3 resultpos;

    // Use this for initialization
    new protected void Awake()
    {
        base.Awake();
    }

    protected new void Start()
    {
        startPosition = transform.position;
        endPosition = targetobj.transform.position;
        base.Start();
    }

    protected void FixedUpdate()
    {
        // Without a rigidbody the object never moves.
        if(rigidbody == null)
        {
            return;
        }
        // When coef passes 1, it wraps, the direction flips and the timer resets. With movetime 2
        // and updateTime 2.1, coef is 1.05, which becomes 0.05 on the reversed leg, and the next
        // step starts again from 0.
        float coef = updateTime / movetime;
        if(coef > 1f)
        {
            coef %= 1f;
            moveMethod = (moveMethod == MoveMethod.MOVE_FORWARD) ? MoveMethod.MOVE_BACKWARD : MoveMethod.MOVE_FORWARD; 
            updateTime = 0f;
        }
        if(moveMethod == MoveMethod.MOVE_FORWARD)
        {
            resultpos = Vector3.Lerp(startPosition, endPosition, coef);
        }
        else
        {
            resultpos = Vector3.Lerp(endPosition, startPosition, coef);
        }
        rigidbody.MovePosition(resultpos);
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        updateTime += Time.deltaTime;
    }
}
