/*
 * A map object that fires a missile whenever something collides with it, aimed along the first
 * contact normal. Start loads the missile prefab by missilename. Each collision starts its own
 * Attack coroutine, which fires one missile with this tower's bomb and sound settings, sets the
 * missile's speed to 50, and plays the optional shake and fire effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MapObjectReactionTower : MapObject
{
    public string missilename;
    public int maxEnemyPassCount = 5;
	public int range = 1000;
    public float fireDelay = 0.5f;

    public GameObject fireEffect;

    GameObject missilePrefab;
	public string atkSound;
    public string dmgSound;

    bool bombMissile;
    bool fireShake;

    // Use this for initialization
    new protected void Awake()
    {
        base.Awake();
    }

    protected new void Start()
    {
        // Unlike the other towers, this Start loads the prefab without calling base.Start.
        missilePrefab = Resources.Load("Prefabs/Missile/" + missilename) as GameObject;
    }

    IEnumerator Attack(Vector2 dir)
    {
        Vector2 dirVec = dir;
        GameObject missileObject = Instantiate(missilePrefab) as GameObject;

        missileObject.GetComponent<Missile>().Fire(this, maxEnemyPassCount, range, dirVec.normalized, centerPos, bombMissile, bombRadius, bombPower, bombDamagePercent, atkSound, dmgSound);
        Missile missile = missileObject.GetComponent<Missile>();
        missile.speed = 50;
        
        if (fireShake)
        {
            ShakeObject so = GetComponent<ShakeObject>();
            so.Shake();
        }

        if (fireEffect)
        {
            EffectManager.Inst.PlayFxEffect(fireEffect, centerPos);
        }

        yield return new WaitForSeconds(fireDelay);
    }

    override protected void OnCollisionEnter(Collision collision)
    {
        // Only contacts[0] is used, so a collision with several contact points still fires a
        // single missile.
        StartCoroutine(Attack(collision.contacts[0].normal));
    }
}
