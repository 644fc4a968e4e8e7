/*
 * Moves a storm effect through randomly chosen spawn-slot points and keeps damaging nearby player
 * characters. Initialize reads the raid boss skill parameters, builds one timed segment for each
 * pair of consecutive points and places the storm at the first segment's start. Update advances a
 * timer along the current segment and takes the next segment when time runs out, while UpdateMove
 * calls Attack every 0.2 seconds. When no segments are left, the effect is destroyed and
 * stormFinishDelegate is invoked once.
 */
using UnityEngine;
using System.Collections.Generic;

public class StormObj : MonoBehaviour
{
    public delegate void StormFinish();

    public StormObj.StormFinish stormFinishDelegate;

    private List<StormObj.MovePoint> movePointList = new List<StormObj.MovePoint>();
    private StormObj.MovePoint currentMove = default(StormObj.MovePoint);
    private readonly float aTime = 0.2f;
    private float updateTime = 0.0f;
    /// <summary>
    /// attackTime is not reset when a segment changes, so hits keep a steady interval across the
    /// whole path.
    /// </summary>
    private float attackTime = 0.0f;
    private bool finish = false;
    private int skillnum = 0;
    public float radius = 150f;
    private GameObject effect;

    private void Awake()
	{

	}

	private void Start()
	{
	}

	public void Initialize(int _skill)
	{
        skillnum = _skill;

        //스킬 이펙트 갱신
        effect = EffectManager.PlayFxEffect("S_StormEffect", this.transform, new Vector3(0, 0, 0), false, 5.0f, FxEffectPriority.Normal);
        // The effect sits half the radius below the storm's own position.
        effect.transform.localPosition = new Vector3(effect.transform.localPosition.x, effect.transform.localPosition.y - radius * 0.5f, effect.transform.localPosition.z);

        //이동 설계

        //보스 능력 정보
        List<Vector2> posList = new List<Vector2>();

        // The spawn slots are copied, so removing picked slots leaves the manager's list as it was
        // and each point is a different slot.
        List<Vector3> spawnlist = new List<Vector3>(BattleController.instance.spawnSlotManager.GetSpawnSlot());

        GameDB.RaidBossSkill info = GameDB.instance.GetRaidBossSkill(skillnum);

        // Parameters by use: [0] damage, [1] push force, [2] number of points, [3] speed and [4] a
        // per-mille move multiplier.
        int loopCount = info.parameter[2];
        float speed = info.parameter[3];
        float moreMoveRate = info.parameter[4] / 1000.0f; //0.5 , 1, 1.5 등 이동량 조절

        //위치정보 랜덤생성
        for (int i = 0; i < loopCount; i++)
        {
            int ran = Random.Range(0, spawnlist.Count);
            posList.Add(new Vector2(spawnlist[ran].x, spawnlist[ran].y));
            spawnlist.RemoveAt(ran);
        }

        //이벤트 생성
        for (int i = 0; i < posList.Count - 1; i++)
        {
            StormObj.MovePoint mp = default(StormObj.MovePoint);

            mp.positionStart = posList[i];
            mp.positionEnd = posList[i + 1];

            Vector2 dirmove = mp.positionEnd - mp.positionStart;
            float dist = dirmove.magnitude;

            // Segment time grows with distance: a 300 unit segment with parameter 1500 (rate 1.5)
            // and speed 450 takes 1.5 * 300 / 450 = 1 second.
            mp.movetime = (moreMoveRate * dist) / speed;


            movePointList.Add(mp);
        }
        GetNewPoint();

        transform.position = new Vector3(currentMove.positionStart.x, currentMove.positionStart.y, -1000);
    }

    private void Update()
    {
        if (!finish)
        {
            // The switch happens before UpdateMove, so on the frame after a segment's time passes
            // the storm jumps to the next segment's start with the timer reset.
            if (currentMove.movetime < updateTime/*진행다되면 다음으로 이동*/)
            {
                if (GetNewPoint())
                {
                    updateTime = 0f;
                }
                else
                {
                    //최종 발동
                    finish = true;
                    GameObject.Destroy(effect);
                    // finish stops all later Updates, so the effect is destroyed and the delegate
                    // runs only once.
                    stormFinishDelegate.Invoke();
                }
            }

            UpdateMove();

            updateTime += Time.deltaTime;
            attackTime += Time.deltaTime;
        }
    }

    private bool GetNewPoint()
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

    private void Attack()
    {
        GameDB.RaidBossSkill info = GameDB.instance.GetRaidBossSkill(skillnum);

        List<Character> characterlist = new List<Character>(BattleController.instance.userTeam.characters.Values);

        foreach (Character character in characterlist)
        {
            // A character is hit when the distance between the storm and its collider centre, with
            // z dropped, is at most radius plus half the collider's width.
            Vector3 pos1 = new Vector3(this.transform.position.x, this.transform.position.y, 0);
            SphereCollider col2 = character.gameObject.GetComponent<SphereCollider>();

            if (col2)
            {
                Vector3 pos2 = col2.bounds.center;
                pos2.z = 0;
                Vector3 dir = pos1 - pos2;

                // Plain distance; it is compared against the summed radii, not a
                // squared value.
                float distance = dir.magnitude;

                if (distance <= radius + (col2.bounds.size.x / 2))
                {
                    AttackInfo attackInfo = new AttackInfo();

                    Vector3 dir2 = character.transform.position - this.transform.position;

                    float force = info.parameter[1];

                    // Immune characters are not pushed, and their damage is cut by the buff value
                    // as a percent: 200 damage with value 30 becomes 200 - 60 = 140, floored at 0.
                    if (character.buffList.ContainsKey(BuffType.TornadoImmune))
                    {
                        GameObject obj = EffectManager.PlayFxEffect("FX_Shild01", character.transform, Vector3.zero + new Vector3(0, 50, 0), true, 1f, FxEffectPriority.Normal);
                        GameObject.Destroy(obj, 1f);

                        int dmg = info.parameter[0];
                        dmg -= Mathf.FloorToInt((dmg * character.buffList[BuffType.TornadoImmune].value) / 100);
                        if (dmg < 0) dmg = 0;
                        character.Damage(null, AttackType.AttackType_Tornado, dmg, attackInfo, false);
                    }
                    else
                    {
                        // dir2 points from the storm to the character, so the push is away from
                        // the storm.
                        character.MoveByForceSilence(new Vector2(dir2.x, dir2.y), force);
                        character.Damage(null, AttackType.AttackType_Tornado, info.parameter[0], attackInfo, false);
                    }

                    SoundManager.Inst.Play("raid_golem_blizzard_damage");
                }
            }
        }
    }

    private void UpdateMove()
    {
        if (attackTime > aTime)
        {
            Attack();
            attackTime = 0f;
        }

        float percent = updateTime / currentMove.movetime;

        // Clamping holds the storm at the segment end while the timer runs past movetime.
        percent = (percent > 1) ? 1 : percent;

        Vector2 vec = Vector2.Lerp(currentMove.positionStart, currentMove.positionEnd, percent);

        transform.localPosition = new Vector3(vec.x, vec.y, -1000);
    }

    private struct MovePoint
    {
        public Vector2 positionStart;
        public Vector2 positionEnd;
        public float movetime;
    }
}
