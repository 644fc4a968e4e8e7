/*
 * Drives a battlefield hazard whose behaviour depends on tornadoType. It can stay put, jump
 * between FromPos and ToPos at the user team's turn start, or ping-pong between them with a
 * TweenTransform. It can also walk a random path through spawn slots. For every kind except
 * RandomMove, trigger contact records the actor in enteredActors and starts the Tornado coroutine,
 * which gives the actor's rigidbody a new velocity. RandomMove is set up by setRandMoveTornado,
 * which queues MovePoint legs; Update then takes legs through GetNewPoint, moves the parent in
 * UpdateMove and pulses Attack, then calls TornadoFinishDelegate when the queue is empty.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TornadoObj : MonoBehaviour
{
    public enum TornadoType
    {
        Fix,                // 타일만 차지하는 토네이도
        Switch,             // 두곳을 왕복하며 등장하는 토네이도
        Move,               // 두 지역을 이동하는 토네이도.
        RandomMove,         // 이동하는 토네이도2
    }

    public TornadoType tornadoType;

    /// <summary>
    /// Created at runtime by addTweenTransformPos; Update switches it off once either end transform
    /// is gone.
    /// </summary>
    TweenTransform addMovePos;
    public Transform FromPos;
    public Transform ToPos;
    public float moveDuration = 2.0f;
    public delegate void TornadoFinish();
    public TornadoFinish TornadoFinishDelegate;

    /// <summary>
    /// Seconds spent on the current RandomMove leg. It is reset to 0 when GetNewPoint hands out a
    /// leg, and UpdateMove divides it by movetime to get the lerp factor.
    /// </summary>
    private float updateTime;
    /// <summary>
    /// Seconds since the last Attack pulse; UpdateMove fires Attack once this exceeds aTime and
    /// then resets it.
    /// </summary>
    private float attackTime;

    /// <summary>
    /// Set when the RandomMove leg queue runs out, after which Update does nothing more for that
    /// kind.
    /// </summary>
    public bool finish;

    /// <summary>
    /// Clamp bounds for the speed Tornado gives a pushed character; boostMultiplyFactor scales the
    /// raw value before clamping.
    /// </summary>
    public float boostMinSpeed = 500;
    public float boostMaxSpeed = 5000;
    public float boostMultiplyFactor = 1.5f;

    /// <summary>
    /// Keyed by Unity instance ID, so an actor entering twice is stored once; exitActor removes it.
    /// </summary>
    public Dictionary<int, Actor> enteredActors = new Dictionary<int, Actor>();

    /// <summary>
    /// One RandomMove leg: a straight line from positionStart to positionEnd, covered in movetime
    /// seconds.
    /// </summary>
    private struct MovePoint
    {
        public Vector2 positionStart;
        public Vector2 positionEnd;
        public float movetime;
    }

    /// <summary>
    /// FIFO queue of legs; GetNewPoint always takes from the front.
    /// </summary>
    private List<MovePoint> movePointList = new List<MovePoint>();
    private MovePoint currentMove = new MovePoint();

    /// <summary>
    /// Interval in seconds between Attack pulses while moving.
    /// </summary>
    private readonly float aTime = 0.2f;
    /// <summary>
    /// Damage dealt per Attack hit; Attack resets it to 300 if it is zero or below.
    /// </summary>
    public float shiftpower = 300f;

    /// <summary>
    /// A Move tornado starts its tween here only when both end transforms are already assigned.
    /// </summary>
    public void Awake()
    {
        if (tornadoType == TornadoType.Move)
        {
            if (FromPos != null && ToPos != null)
            {
                
                addTweenTransformPos();
            }
        }
      
    }

    private void Update()
    {
        if (tornadoType == TornadoType.Move)
        {
            if (FromPos == null || ToPos == null)
            {
                if (addMovePos != null)
                    addMovePos.enabled = false;
            }
        }

        if (tornadoType == TornadoType.RandomMove)
        {
            if (finish)
                return;

            // A leg ends once its time exceeds its movetime. The next leg is then fetched and the
            // timer restarted; if none is left, the tornado is marked finished and the delegate is
            // called once.
            if (currentMove.movetime < updateTime)
            {
                if (GetNewPoint())
                {
                    updateTime = 0;
                }
                else
                {
                    finish = true;
                    TornadoFinishDelegate();
                    return;
                }
            }
            // UpdateMove runs before the timers advance, so a new leg's first frame is drawn at
            // factor 0.
            UpdateMove();
            updateTime += Time.deltaTime;
            attackTime += Time.deltaTime;
        }
    }

    public void addTweenTransformPos()
    {
        if (tornadoType != TornadoType.Move)
            return;

        if (FromPos == null)
            return;

        if (ToPos == null)
            return;


        // The children named Tornado_floor_BG under both end points are hidden before the tween
        // starts.
        Transform fromFloor = FromPos.FindChild("Tornado_floor_BG");
        Transform toFloor = ToPos.FindChild("Tornado_floor_BG");
        if (fromFloor != null)
            fromFloor.gameObject.SetActive(false);

        if (toFloor != null)
            toFloor.gameObject.SetActive(false);


        // Ping-pongs between the two transforms, one direction per moveDuration seconds,
        // unaffected by Time.timeScale.
        addMovePos = gameObject.AddComponent<TweenTransform>();
        addMovePos.enabled = false;
        if (addMovePos != null)
        {
            addMovePos.from = FromPos;
            addMovePos.to = ToPos;
            addMovePos.style = UITweener.Style.PingPong;
            addMovePos.duration = moveDuration;
            addMovePos.ignoreTimeScale = true;
            addMovePos.enabled = true;
        }

    }

    /// <summary>
    /// Moves to FromPos unless already exactly there, in which case it moves to ToPos, so
    /// successive calls alternate. The object is switched off during the jump.
    /// </summary>
    private void switchTornadoZone()
    {
        gameObject.SetActive(false);
        if (FromPos.localPosition != transform.localPosition)
        {
            transform.localPosition = FromPos.localPosition;
        }
        else
        {
            transform.localPosition = ToPos.localPosition;
        }
        gameObject.SetActive(true);
    }

    public void OnTurnStart(TeamSide teamSide)
    {
        // Only Switch tornadoes react, and only when the user team's turn starts.
        if (tornadoType != TornadoType.Switch)
            return;

        if (teamSide == TeamSide.UserTeam)
        {
            switchTornadoZone();
        }
               
    }

    #region Tornado

    private void OnTriggerEnter(Collider other)
    {
        // RandomMove tornadoes ignore contacts here and hit through Attack's distance check
        // instead.
        if (tornadoType != TornadoType.RandomMove)
        {
            if (!other.enabled)
                return;

            if (other.rigidbody == null)
                return;

            Actor target = other.transform.GetComponent<Actor>();
            if (target == null)
                return;

            if (target.AsCharacter == null)
                return;

            if (collider.collider == null ||
               other.collider.enabled == false)
                return;

            // Only actors whose spingCollisionCount is below 20 get counted, recorded and pushed.
            if (target.spingCollisionCount < 20)
            {
                target.CollisionSpring();

                if (!enteredActors.ContainsKey(target.GetInstanceID()))
                {
                    enteredActors.Add(target.GetInstanceID(), target);
                }

                DoAction(target);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving removes the actor from enteredActors; a push already under way is not stopped.
        if (tornadoType != TornadoType.RandomMove)
        {
            if (other == null || other.rigidbody == null)
                return;

            Actor target = other.transform.GetComponent<Actor>();
            if (target && collider.collider != null && other.collider.enabled)
            {  
                exitActor(target.GetInstanceID());
            }
        }
    }

    public void exitActor(int instanceID)
    {
        if (enteredActors.ContainsKey(instanceID))
        {
            enteredActors.Remove(instanceID);
        }
    }

    public void DoAction(Actor target)
    {
        // Nothing starts while the tornado object is inactive, since Unity cannot start a
        // coroutine on an inactive object.
        if (target != null && gameObject.activeSelf)
        {
            StartCoroutine(Tornado(target, AttackType.AttackType_Collision));
        }
    }

    // 토네이도가 부스트
    public IEnumerator Tornado(Actor attacker, AttackType attackType)
    {
        if (gameObject.activeSelf == false)
            yield break;

        // The logging scope wraps the whole push, including the 0.1 s wait.
        using (BattleLogger.Scope(this, "Tornado", attackType))
        {
            Character character = attacker.AsCharacter;

            if (character != null)
            {
                SphereCollider collider = character.GetComponent<SphereCollider>();
                if (collider)
                {
                    Vector3 originalVelocity = collider.rigidbody.velocity;
                    // Current speed times boostMaxSpeed times boostMultiplyFactor, clamped. With
                    // the defaults, any speed of at least 5000/7500 ≈ 0.67 gives 5000, and a
                    // resting body gets 500.
                    float magnitude = Mathf.Max(boostMinSpeed, Mathf.Min(boostMaxSpeed, originalVelocity.magnitude * boostMaxSpeed*boostMultiplyFactor));
                    Vector3 speedDir = originalVelocity.normalized;
                    // Immune characters keep their velocity and only get the shield effect.
                    if (character.buffList.ContainsKey(BuffType.TornadoImmune))
                    {
                        DoActionEffect(attacker);                        
                    }
                    else
                    {
                        // 딜레이 이펙트 제어후 이펙트 생성, 0.1 딜레이
                        yield return new WaitForSeconds(0.1f);
                        // Draws a random unit direction. If it lies within 30 degrees of the line
                        // from the tornado to the character, one more draw is made and used
                        // regardless of its angle.
                        float randAngle = UnityEngine.Random.Range(-180f, 180f);
                        Vector2 randomVector = new Vector2(Mathf.Sin(randAngle * Mathf.Deg2Rad), Mathf.Cos(randAngle * Mathf.Deg2Rad));
                        Vector3 originVector = character.transform.position- transform.position;
                        Vector2 OriginNormal = new Vector2(originVector.x, originVector.y);
                        OriginNormal = OriginNormal.normalized;
                        if (Vector2.Angle(randomVector, OriginNormal) < 30)
                        {
                            randAngle = UnityEngine.Random.Range(-180f, 180f);
                            randomVector = new Vector2(Mathf.Sin(randAngle * Mathf.Deg2Rad), Mathf.Cos(randAngle * Mathf.Deg2Rad));
                        }

                        // randomVector has length 1, so with the defaults 1 × 5000 × 1.5 = 7500 is
                        // clamped to 5000, the speed the character leaves with.
                        magnitude = Mathf.Max(boostMinSpeed, Mathf.Min(boostMaxSpeed, randomVector.magnitude * boostMaxSpeed * boostMultiplyFactor));
                        speedDir = randomVector.normalized;

                        collider.rigidbody.velocity = speedDir * magnitude;
                    }
                }
            }
        }
    }

    public void DoActionEffect(Actor target)
    {
        if (target)
        {
            // The shield effect is placed 50 units up on the target's transform and destroyed
            // after one second.
            GameObject fx = EffectManager.PlayFxEffect("FX_Shild01", target.transform, Vector3.zero + new Vector3(0, 50f, 0), true, 1f);
            Destroy(fx, 1);
        }
    }

    public void setRandMoveTornado(GameDB.MapFeatureInfo info)
    {
        // Only map feature type 3 turns this object into a RandomMove tornado.
        if (info == null || info.mapfeature_type != 3)
            return;


        tornadoType = TornadoType.RandomMove;

        var nodes = new List<Vector2>();
        var temp = new List<Vector3>(BattleController.instance.spawnSlotManager.GetSpawnSlot());
        
        // Picks between 10 and temp.Count − 1 spawn slot positions in random order; removing each
        // pick keeps them distinct.
        int ranCnt = UnityEngine.Random.Range(10, temp.Count);
        for (int i = 0; i < ranCnt; i++)
        {
            int pos = UnityEngine.Random.Range(0, temp.Count);
            nodes.Add(new Vector2(temp[pos].x, temp[pos].y));
            temp.RemoveAt(pos);
        }
  
        // 몇 픽셀 움직일지.
        float moveLength = 100f;
        // 슬릿1칸 만큼 움직일때 시간.(1초 움직임)
        float slitTime = 0.03f;

        // Consecutive picks become legs, so n nodes give n − 1 legs. Each leg takes slitTime per
        // moveLength of distance: a 500-unit leg takes 0.03 × 5 = 0.15 s.
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            var mp = new MovePoint();
            mp.positionStart = nodes[i];
            mp.positionEnd = nodes[i + 1];
            var dis = (mp.positionEnd - mp.positionStart).magnitude;

            mp.movetime = (slitTime) * (dis / moveLength);
            movePointList.Add(mp);            
        }

        // 첫번째 좌표 가져옴.
        GetNewPoint();
        // The parent, not this object, is moved to the first leg's start.
        transform.parent.position = new Vector3(currentMove.positionStart.x, currentMove.positionStart.y, -1000);    //1000 : Fx ZOrder값의 위치로 토네이도 오브젝트를 이동)
    }

    /// <summary>
    /// Copies the front leg into currentMove and plays the sound. It returns false and leaves
    /// currentMove unchanged when the queue is empty.
    /// </summary>
    bool GetNewPoint()
    {
        if (movePointList.Count > 0)
        {
            currentMove.positionStart = movePointList[0].positionStart;
            currentMove.positionEnd = movePointList[0].positionEnd;
            currentMove.movetime = movePointList[0].movetime;
            movePointList.RemoveAt(0);

            SoundManager.Inst.Play("raid_golem_blizzard");
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Hits each character of both teams whose SphereCollider centre, in the XY plane, is within
    /// reach. Reach is the parent's x scale times 100 plus half the collider width.
    /// </summary>
    void Attack()
    {
        List<Character> userChars = new List<Character>(BattleController.instance.userTeam.characters.Values);
        List<Character> comChars = new List<Character>(BattleController.instance.comTeam.characters.Values);

        if(shiftpower <= 0)
        {
            shiftpower = 300;
        }

        foreach (Character c in userChars)
        {
            Vector3 a = new Vector3(transform.parent.position.x, transform.parent.position.y, 0);
            SphereCollider collider = c.GetComponent<SphereCollider>();
            if (collider)
            {
                Vector3 b = collider.bounds.center;
                b.z = 0; 
                Vector3 ab = a - b;
                float magnitude = ab.magnitude;
                // Example: with a parent scale of 1 and a collider 60 wide, characters within 100
                // + 30 = 130 units are hit.
                if (magnitude <= (transform.parent.localScale.x * 100) + (collider.bounds.size.x / 2))
                {
                    Actor target = collider.transform.GetComponent<Actor>();

                    if (target != null)
                    {
                        // Every hit also starts a fresh push, so a character inside the reach is
                        // pushed on each pulse.
                        StartCoroutine(Tornado(target, AttackType.AttackType_Collision));
                    }

                    AttackInfo info = new AttackInfo();

                    if (c.buffList.ContainsKey(BuffType.TornadoImmune))
                    {
                        int damageBuff = (int)shiftpower;
                        // The TornadoImmune value works as a percentage cut: shiftpower 300 with
                        // value 40 gives 300 − floor(120) = 180. Values of 100 or more give 0.
                        damageBuff = damageBuff - Mathf.FloorToInt((damageBuff * c.buffList[BuffType.TornadoImmune].value / 100));
                        if(damageBuff < 0)
                        {
                            damageBuff = 0;
                        }
                        c.Damage(null, AttackType.AttackType_Tornado, damageBuff, info);                        
                    }
                    else
                    {
                        c.Damage(null, AttackType.AttackType_Tornado, (int)shiftpower, info);
                    }
                }
            }

        }

        // Same reach test, push and damage for the computer team.
        foreach (Character c in comChars)
        {
            Vector3 a = new Vector3(transform.parent.position.x, transform.parent.position.y, 0);
            SphereCollider collider = c.GetComponent<SphereCollider>();
            if (collider)
            {
                Vector3 b = collider.bounds.center;
                b.z = 0; 
                Vector3 ab = a - b;
                float magnitude = ab.magnitude;

                if (magnitude <= (transform.parent.localScale.x * 100)  + (collider.bounds.size.x / 2))
                {
                    Actor target = collider.transform.GetComponent<Actor>();

                    if (target != null)
                    {
                        StartCoroutine(Tornado(target, AttackType.AttackType_Collision));
                    }

                    AttackInfo info = new AttackInfo();

                    if (c.buffList.ContainsKey(BuffType.TornadoImmune))
                    {
                        int damageBuff = (int)shiftpower;
                        damageBuff = damageBuff - Mathf.FloorToInt((damageBuff * c.buffList[BuffType.TornadoImmune].value / 100));
                        if (damageBuff < 0)
                        {
                            damageBuff = 0;
                        }
                        c.Damage(null, AttackType.AttackType_Tornado, damageBuff, info);
                    }
                    else
                    {
                        c.Damage(null, AttackType.AttackType_Tornado, (int)shiftpower, info);
                    }
                }
            }
        }
    }

    void UpdateMove()
    {
        // Attack fires at most once per frame, when more than aTime has passed.
        if (attackTime > aTime)
        {
            Attack();
            attackTime = 0;
        }

        // The factor is capped at 1, so after overshooting the tornado rests at positionEnd until
        // Update fetches the next leg. At 0.075 s into a 0.15 s leg it sits at the midpoint.
        float factor = updateTime / currentMove.movetime;
        factor = (factor > 1) ? 1 : factor;


        Vector2 newPoint = Vector2.Lerp(currentMove.positionStart, currentMove.positionEnd, factor);

        if(transform != null)
        transform.parent.position = new Vector3(newPoint.x, newPoint.y, -1000);    //1000 : Fx ZOrder값의 위치로 토네이도 오브젝트를 이동)
    }
    #endregion
}
