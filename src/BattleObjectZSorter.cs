/*
 * Sets an object's z from its y position inside the battle map bounds, so a lower y gives a
 * smaller z. Objects with an Actor are sorted again each LateUpdate while their rigidbody moves.
 * Objects without an Actor are sorted once, and the component also turns itself off when there is
 * no rigidbody.
 */
using UnityEngine;

public class BattleObjectZSorter : MonoBehaviour
{
    Actor actor;
    bool inited = false;

    void Start()
    {
        _Init();
        ZOrder();
    }

    void LateUpdate()
    {
        // 소팅은 캐릭터들이 움직일때만.
        if (actor && rigidbody)
        {
            // A resting actor keeps its last z; sorting waits until it moves.
            if (rigidbody.velocity.sqrMagnitude <= 0f)
            {
                return;
            }
        }

        ZOrder();
    }

    void ZOrder()
    {
        if (BattleController.instance == null)
        {
            return;
        }

        if (BattleController.instance.map == null)
        {
            // 튜토리얼 GuideText의 압바에서 발생.
            return;
        }

        if (actor)
        {
            Vector3 myPos = actor.transform.position;
            // Example: map y range 0 to 10 and y of 5 gives z = 0.1 + 0.5 = 0.6.
            myPos.z = 0.1f + (myPos.y - BattleController.instance.map.mapMinSizeY) / (BattleController.instance.map.mapMaxSizeY - BattleController.instance.map.mapMinSizeY);
            actor.transform.position = myPos;
        }
        else if (gameObject)
        {
            Vector3 myPos = gameObject.transform.position;
            myPos.z = 0.1f + (myPos.y - BattleController.instance.map.mapMinSizeY) / (BattleController.instance.map.mapMaxSizeY - BattleController.instance.map.mapMinSizeY);
            gameObject.transform.position = myPos;

            // Static objects need sorting only once.
            enabled = false;
        }
        
        if (rigidbody == null)
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Lets callers sort right away, before Start runs, by looking up the Actor first.
    /// </summary>
    public void ZOrder_Unsafe()
    {
        _Init();
        ZOrder();
    }

    void _Init()
    {
        if (inited)
            return;

        actor = gameObject.GetComponent<Actor>();
    }
}
