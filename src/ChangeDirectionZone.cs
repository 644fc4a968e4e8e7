/*
 * Redirects an actor with a rigidbody that enters the trigger: its velocity is replaced by a push
 * of fixed speed along the zone's local down axis.
 */
using UnityEngine;

public class ChangeDirectionZone : MonoBehaviour {

    public float speed = (float)CameraManager.CameraHalfWidthDistance / 0.8f;

    Vector3 direction = new Vector3(0, -1, 0);

    void OnTriggerEnter(Collider collision)
    {
        var actor = collision.gameObject.GetComponent<Actor>();

        if(actor.rigidbody != null)
        {
            Quaternion q = gameObject.transform.rotation;
            // Rotating (0,-1,0) by the zone's rotation lets the placed zone's orientation choose
            // the push direction.
            Vector3 force = q * direction;

            actor.rigidbody.velocity = Vector3.zero;
            actor.rigidbody.AddForce(force * speed, ForceMode.VelocityChange);
        }
    }
}
