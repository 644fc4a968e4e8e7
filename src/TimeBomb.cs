/*
 * A bomb that arms on its first collision with anything but a MovementObj. Arming also runs its
 * scale tween over explosiontime. After explosiontime the bomb explodes: it plays the destroy
 * effect, disables its collider, fades its sprite, pushes rigidbodies and attacks actors within
 * bombRadius, and then destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeBomb : MapObject
{
    /// <summary>
    /// Set once the explosion starts, so Update never triggers it twice.
    /// </summary>
    private bool destroyed = false;
    public float explosiontime;
    private bool startExplosion;
    private float updateTime;
    private TweenScale scale;
    // Use this for initialization
    new protected void Awake()
    {
        base.Awake();
    }

    protected new void Start()
    {
        destroyBomb = false;
        base.Start();
        scale = GetComponent<TweenScale>();
    }

    protected new void Update()
    {
        if(startExplosion && !destroyed)
        {
            // The timer only counts after arming.
            updateTime += Time.deltaTime;

            if(updateTime >= explosiontime)
            {
                StartExplosion();
            }
        }
        base.Update();
    }
   
    private IEnumerator Explosion()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();

        float time = 0;
        // Alpha fades from 1 to 0 over deathAlphaTime.
        while (time <= deathAlphaTime)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Lerp(1, 0, time / deathAlphaTime));

            time += Time.deltaTime;
            yield return null;
        }
    }

    private void StartExplosion()
    {
        destroyed = true;

        if (destroyFxEffectPrefab != null)
        {
            EffectManager.Inst.PlayFxEffect(destroyFxEffectPrefab, centerPos + destroyFxEffectoffset);
        }

        collider.enabled = false;

        StartCoroutine(Explosion());

        // The overlap sphere is centred on the world position.
        Collider[] colliders = Physics.OverlapSphere(transform.position, bombRadius);

        foreach (Collider coll in colliders)
        {
            if (coll.gameObject.rigidbody)
            {
                // The force is scaled by 10000, so bombPower 2 pushes with 20000, falling off
                // across bombRadius.
                coll.gameObject.rigidbody.AddExplosionForce(bombPower * 10000f, transform.position, bombRadius);
            }

            Actor act = coll.GetComponent<Actor>();
            if (act)
            {
                // Every overlapping collider that has an Actor is attacked, with bombDamagePercent
                // as the damage share.
                Attack(act, AttackType.AttackType_TimeBomb, new AttackInfo(), bombDamagePercent);
            }
        }

        // The object is removed one second after the fade should finish.
        Destroy(gameObject, deathAlphaTime + 1f);
    }

    override protected void OnCollisionEnter(Collision collision)
    {
        MovementObj movementObj = collision.collider.GetComponent<MovementObj>();

        // Collisions with moving platforms are ignored, so riding one does not arm the bomb.
        if (movementObj != null)
            return;
        if (!startExplosion)
        {
            startExplosion = true;
        }
        // The sound, tween enable and duration reset run on every collision that is not ignored,
        // not only the first. A TweenScale component must be present.
        if (collision_sound)
        {
            SoundManager.Inst.Play(collision_sound);
        }

        scale.enabled = true;
        scale.duration = explosiontime;
    }
}
