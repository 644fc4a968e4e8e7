/*
 * A projectile that Fire launches from an actor. Each frame, Update advances it by a capped step
 * along its local up axis, sphere-casts ahead over that step, and attacks each newly touched
 * Actor, nearest first. Attack either applies an area bomb or makes a single hit through the
 * firing actor's Attack, spending a pass budget held in _enemyPass. Once that budget drops below
 * zero, or the travelled distance reaches _maxDistance, the missile destroys itself. Fire adds one
 * to the firer's missile count and DestroyMissile subtracts one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Missile : MonoBehaviour
{
    private int _maxDistance = 0;
    /// <summary>
    /// This is a hit budget, and the missile ends once it goes below zero: 0 allows one enemy hit,
    /// and 2 allows three.
    /// </summary>
    private int _enemyPass = 0;
    private string _dmgSound = null;
    private string _destroyEffect = null;

    private Actor _trigger = null;
    private Vector3 _startPosition = Vector3.zero;
    private Vector2 _dirVector = Vector2.zero;
    private bool _isBomb = false;
    private float _bombRadius = 0.0f;
    private float _bombPower = 0.0f;
    private float _bombDamagePercent = 0.0f;
    private bool _piercingArrow = false;

    public GameObject hitEffect = null;

    TeamSide _side = TeamSide.NeutralTeam;
    private GameObject _dustEffect = null;
    public int speed = 40;
    private AttackInfo.SubAttackType _subAttackType = AttackInfo.SubAttackType.None;

    public void SetSubAttackType(AttackInfo.SubAttackType subAttackType)
    {
        _subAttackType = subAttackType;
    }

    /// <summary>
    /// The collider is a trigger so physics does not push the missile; hits are found by the sphere
    /// cast in Update instead. The dust child stays hidden until Fire.
    /// </summary>
    void Awake()
    {
        tag = "Missile";
        gameObject.collider.isTrigger = true;
        Transform dustTransform = transform.Find("MissileDustEffect");
        if (dustTransform)
        {
            _dustEffect = dustTransform.gameObject;
            _dustEffect.SetActive(false);
        }
    }

    float totaldistance;
    /// <summary>
    /// Holds actors already hit or marked ignorable, so each is attacked at most once per missile.
    /// </summary>
    List<Actor> _collisionobjlist = new List<Actor>();

    /// <summary>
    /// Orders actors by distance from the missile in ascending order, so nearer actors are attacked
    /// first.
    /// </summary>
    public int CompareEntries(Actor left, Actor right)
    {
        float disLeft = (gameObject.transform.position - left.gameObject.transform.position).magnitude;
        float disRight = (gameObject.transform.position - right.gameObject.transform.position).magnitude;
        if (disLeft > disRight)
        {
            return 1;
        }
        else if (disLeft < disRight)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }


    void Update()
    {
        if (totaldistance < _maxDistance)
        {
            // The step is speed × deltaTime × 50; with speed 40 at 0.02 s that gives 40 units. It
            // is clamped so totaldistance never passes _maxDistance.
            float amount = speed * Time.deltaTime * 50;
            if (totaldistance + amount >= _maxDistance)
            {
                amount = _maxDistance - totaldistance;
            }

            totaldistance += amount;

            // Movement is along local up, which Fire aligned to the direction, while the cast uses
            // _dirVector in world space.
            Vector2 moveVector = Vector2.up * amount;

            Vector3 dir = new Vector3(_dirVector.x, _dirVector.y, 0);

            float radius = gameObject.collider.GetComponent<SphereCollider>().radius;
            // The cast starts from the current position before Translate, so it covers the segment
            // about to be travelled.
            RaycastHit[] hits = Physics.SphereCastAll(gameObject.transform.position, radius, dir.normalized, amount);

            List<Actor> actors = new List<Actor>();
            for (int i = 0; i < hits.Length; ++i)
            {
                Actor actor = hits[i].collider.gameObject.GetComponent<Actor>();
                if (actor)
                {
                    actors.Add(actor);
                }
            }

            actors.Sort(CompareEntries);

            // Unity defers Destroy, so this loop keeps running after a hit ends the missile; the
            // remaining actors reach Attack, which returns early because _enemyPass is below zero.
            for (int i = 0; i < actors.Count; i++)
            {
                bool isExist = false;
                foreach (Actor obj in _collisionobjlist)
                {
                    if (obj.gameObject.GetInstanceID() == actors[i].gameObject.GetInstanceID())
                    {
                        isExist = true;
                    }
                }

                if (!isExist)
                {
                    Attack(actors[i]);
                    // The actor is recorded even when Attack returned early, so it is never tried
                    // again.
                    _collisionobjlist.Add(actors[i]);
                }

            }

            transform.Translate(moveVector);
        }
        else
        {
            if (!string.IsNullOrEmpty(_destroyEffect))
            {
                GameObject dest = EffectManager.PlayFxEffect(_destroyEffect, transform.localPosition, true);
                if (dest)
                {
                    CommonTools.ResetParticleSystemShader(dest);
                }
            }

            DestroyMissile();
        }
    }

    /// <summary>
    /// Call once after instantiation. It places and orients the missile, stores its settings, plays
    /// the attack sound, shows the dust effect and raises the firer's missile count.
    /// </summary>
    public void Fire(Actor trigger, int maxEnemyPassCount,int maxDistance, Vector2 dirVector, Vector3 startPosition,
        bool isBomb, float bombRadius, float bombPower, float bombDamagePercent, string atkSound, string dmgSound, string destroy_effect=null, bool piercingArrow = false)
    {
        _trigger = trigger;
        _side = trigger.side;
        _enemyPass = maxEnemyPassCount; 
        _maxDistance = maxDistance;
        _dirVector = dirVector;
        _startPosition = startPosition;
        this.gameObject.transform.position = _startPosition;
        this.gameObject.transform.up = _dirVector.normalized;
        _isBomb = isBomb;
        _bombRadius = bombRadius;
        _bombPower = bombPower;
        _bombDamagePercent = bombDamagePercent;
        _destroyEffect = destroy_effect;
        _piercingArrow = piercingArrow;
        _dmgSound = dmgSound;

        SoundManager.Inst.Play(atkSound);
        if (_dustEffect)
        {
           _dustEffect.SetActive(true);
        }

        _trigger.AddMissileCount(1);
    }

    void Attack(Actor target)
    {
        if (_enemyPass < 0)
        {
            return;
        }

        // Piercing arrows ignore map objects entirely. Otherwise the map object's destroy count is
        // updated, and the budget drops only when the object is destroyed. The side check below
        // still runs for map objects.
        if (target.tag == "MapObject")
        {
            if (_piercingArrow)
            {
                return;
            }

            MapObject mapObject = (MapObject)target;
            bool isDestroyedObj = mapObject.UpdateDestroyCount(_trigger);
            if (isDestroyedObj)
            {
                _enemyPass -= 1;
            }
        }

        if (target.side != _side && !target.IsUnbeatable())
        {
            if (_isBomb)
            {
                // 폭탄은 일단 한번만 타겟의 측의 캐릭터들에게 데미지줌.
                Collider[] hit_colliders = Physics.OverlapSphere(transform.localPosition, _bombRadius);
                foreach (Collider hit_collider in hit_colliders)
                {
                    if (hit_collider.gameObject.rigidbody)
                    {
                        hit_collider.gameObject.rigidbody.AddExplosionForce(_bombPower*10000.0f, transform.localPosition, _bombRadius);
                    }

                    Actor actor = hit_collider.GetComponent<Actor>();
                    if (actor && actor.side != _trigger.side)
                    {
                        int calcDamage = (int)(actor.maxHp * _bombDamagePercent * 0.01f);
                        actor.Damage(null, AttackType.AttackType_MapObjectMissile, calcDamage, new AttackInfo());
                    }
                }

                if (hitEffect)
                {
                    GameObject go = EffectManager.Inst.PlayFxEffect(hitEffect, transform.localPosition, true);
                    CommonTools.ResetParticleSystemShader(go);
                }

                // A bomb always ends after its first eligible hit.
                _enemyPass = -1;
            }
            else
            {
                // The distance from the launch point is passed on to the firer's Attack.
                float distance = (target.transform.position - _startPosition).magnitude;

                AttackInfo attackInfo;
                attackInfo = new AttackInfo();
                attackInfo.atkSound = string.Empty;
                attackInfo.dmgSound = _dmgSound;
                attackInfo.subAttack = _subAttackType;

                if (_trigger.tag == "MapObject")
                {
                    _trigger.Attack(target, AttackType.AttackType_MapObjectMissile, attackInfo, distance);
                }
                else
                {
                    _trigger.Attack(target, AttackType.AttackType_Missile, attackInfo, distance);
                }

                if (hitEffect)
                {
                    GameObject go = EffectManager.Inst.PlayFxEffect(hitEffect, transform.localPosition, true);
                    CommonTools.ResetParticleSystemShader(go);
                }

                _enemyPass -= 1;
                // If any MissilePassZero skill on the target meets its condition, the budget drops
                // to -1 and the missile stops at this target.
                List<Skill> skills = target.GetSkillsByType(SkillType.MissilePassZero);
                foreach (Skill skill in skills)
                {
                    float damage = 0;
                    if (SkillHelper.CheckSkillResultIf_V1(out damage, skill, target, null, target, AttackType.AttackType_All, ComboType.All, BuffType.All))
                    {
                        _enemyPass = -1;
                        break;
                    }
                }
            }
        }

        if (_enemyPass < 0)
        {
            DestroyMissile();
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------
    void DestroyMissile()
    {
        _trigger.AddMissileCount(-1);
        Destroy(gameObject);
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void AddIgnorableActor(Actor target)
    {
        // Putting an actor in the hit list means Update never attacks it.
        _collisionobjlist.Add(target);
    }
}
