/*
 * Pulls each actor entering the trigger toward the zone's position with a single velocity change,
 * at half the speed used by ChangeDirectionZone. Instance IDs of actors inside are kept, so a
 * repeat enter event before the matching exit does not push the same actor again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagnetZone : MonoBehaviour
{
    private static readonly float speed = (float)CameraManager.CameraHalfWidthDistance / 0.8f / 2f;

    List<int> actorList = new List<int>();

    void OnTriggerEnter(Collider other)
    {
        var actor = other.gameObject.GetComponent<Actor>();

        foreach(int i in actorList)
        {
            if(actor.GetInstanceID() == i)
                return;
        }

        if(actor.rigidbody != null)
        {
            Vector3 targetDirection = this.gameObject.transform.position - other.gameObject.transform.position;
            actor.rigidbody.velocity = Vector3.zero;
            actor.rigidbody.AddForce(targetDirection.normalized * speed, ForceMode.VelocityChange);
        }

        actorList.Add(actor.GetInstanceID());
    }

    void OnTriggerExit(Collider other)
    { 
        var actor = other.gameObject.GetComponent<Actor>();
        actorList.Remove(actor.GetInstanceID());
    }

}
