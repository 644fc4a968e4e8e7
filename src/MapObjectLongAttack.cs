/*
 * A tower that fires missiles at enemy characters in range. DoAction builds a target list and, if
 * it is not empty, starts the Attack coroutine. Attack zooms the battle camera, fires fireCount
 * missiles one at a time, and rebuilds the target list before each shot. It then restores the zoom
 * and calls EndAction. Initialize scales the stats by durability. Start and OnSetTeamSide size and
 * colour the range indicator, OnDie hides it, and OnSwitchTower shows it again after the tower
 * changes team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MapObjectLongAttack : MapObject
{
    /// <summary>
    /// Passed to each missile's Fire call together with range.
    /// </summary>
    public int maxEnemyPassCount = 1;
	public int range = 1000;
    public int fireCount = 1;
    public float fireDelay = 0.1f;

    public GameObject missilePrefab;
    public string dmgSound;
	public string atkSound;
    public bool bombMissile;
    public bool fireShake;
    
    public GameObject fireEffect;

    List<Character> targets = new List<Character>();

    /// <summary>
    /// Shots still left in the current Attack run. DoAction sets it to fireCount.
    /// </summary>
    private int remainFireCount = 0;

    private Transform trRange;
    [SerializeField]
    private Material[] comTeamMaterialS = null;
    [SerializeField]
    private Material[] userTeamMaterialS = null;

    protected new void Start()
    {
        base.Start();

        if( null == trRange)
        {
            trRange = transform.FindChild("FX_CannonArea/offset");
        }

        if( null != trRange )
        {
            // The indicator scales with range, with x 10% wider than y. Range 1000 gives a scale
            // of about 9.17 by 8.33.
            trRange.localScale = new Vector3(range/120.0f * 1.1f, range/120.0f, 1f);
            trRange.position = new Vector3(centerPos.x, centerPos.y, 0f);
            // The world x,y is set from centerPos first. Then the local z is forced to 2 while the
            // local x,y that resulted are kept.
            trRange.localPosition = new Vector3(trRange.localPosition.x, trRange.localPosition.y, 2f);
        }
    }

    public void Initialize(int _hp, int _power, int _cannon_power, int _defense, string _missilePrefab, int durability, int fire_count, TeamSide teamSide)
    {
        // durability is a percentage. Durability 80 turns power 50 into 40, and hp 200 into 160.
        float temp = (float)durability / 100.0f;

        statsOriginal[(int)eStatType.Power] = (int)((float)_power * temp);
        statsOriginal[(int)eStatType.Defence] = (int)((float)_defense * temp);
        statsOriginal[(int)eStatType.Speed] = 1;
        statsOriginal[(int)eStatType.Mass] = 0;
        statsOriginal[(int)eStatType.HP] = (int)((float)_hp * temp);

        // maxHp keeps the unscaled value, so a tower with durability below 100 starts below full
        // health.
        maxHp = _hp;
        hp = statsOriginal[(int)eStatType.HP];

        fireCount = fire_count;
        bombDamagePercent = _cannon_power;
        
        // The buffed stats start as an exact copy of the scaled original stats.
        for (int ii = 0; ii < (int)eStatType.Num; ++ii)
        {
            statsBuffed[ii] = statsOriginal[ii];
        }

        missilePrefab = Resources.Load("Prefabs/Missile/" + _missilePrefab) as GameObject;
    }

    override protected void OnSetTeamSide(Team team)
    {
        if (null == trRange)
        {
            trRange = transform.FindChild("FX_CannonArea/offset");
        }

        if (null != trRange)
        {
            // Renderer order must match the material arrays: CannonAdd takes index 0 and CannonAB
            // takes index 1, so each array needs at least two entries.
            MeshRenderer[] arrRenderer = new MeshRenderer[] { trRange.FindChild("CannonAdd").renderer as MeshRenderer, trRange.FindChild("CannonAB").renderer as MeshRenderer };

            // Any side other than UserTeam gets the com-team materials.
            Material[] materialS = (this.side != TeamSide.UserTeam)? this.comTeamMaterialS : this.userTeamMaterialS;
            for( int loop=0; loop<arrRenderer.Length; ++loop)
            {
                arrRenderer[loop].material = materialS[loop];
            }
        }
    }
    public override void DoAction()
    {
        MakeTargetList();
        // When there are no targets, the action ends at once without moving the camera.
        if (targets.Count > 0)
        {
            remainFireCount = fireCount;
            StartCoroutine(Attack());            
        }
        else
            EndAction();
    }

    void MakeTargetList()
    {
        // Both tagged teams are scanned, and only characters whose side differs from the tower's
        // are kept. Distance uses transform.position, not centerPos. Heavy-armor characters are
        // added in the first pass of each team and again in the second. With one heavy and one
        // other unit in range, the list is [H, H, O], so the random pick chooses H two times out
        // of three.
        targets = new List<Character>();

        Team team = GameObject.FindWithTag("ComTeam").GetComponent<Team>();

        foreach (KeyValuePair<long, Character> character in team.characters)
        {
            Vector3 disVec = character.Value.transform.position - centerPos;

            if (character.Value.side != side && Mathf.Abs(disVec.magnitude) < range && character.Value.classType == CharacterClass.Heavyarmor)
            {
                targets.Add(character.Value);
            }
        }

        foreach (KeyValuePair<long, Character> character in team.characters)
        {
            Vector3 disVec = character.Value.transform.position - centerPos;

            if (character.Value.side != side && Mathf.Abs(disVec.magnitude) < range)
            {
                targets.Add(character.Value);
            }
        }

        team = GameObject.FindWithTag("UserTeam").GetComponent<Team>();

        foreach (KeyValuePair<long, Character> character in team.characters)
        {
            Vector3 disVec = character.Value.transform.position - centerPos;

            if (character.Value.side != side && Mathf.Abs(disVec.magnitude) < range && character.Value.classType == CharacterClass.Heavyarmor)
            {
                targets.Add(character.Value);
            }
        }

        foreach (KeyValuePair<long, Character> character in team.characters)
        {
            Vector3 disVec = character.Value.transform.position - centerPos;

            if (character.Value.side != side && Mathf.Abs(disVec.magnitude) < range)
            {
                targets.Add(character.Value);
            }
        }
    }

    IEnumerator Attack()
    {
        controlState = ControlState.Act;

        BattleCamera battleCamera = BattleController.instance.battleCamera;

        float userCameraSize = battleCamera.PlayCameraZoom(1.0f, 0.3f);
        battleCamera.SetSavedCameraSize(userCameraSize);

        // With maxZoomOut 10 and a saved size of 5, duration is (2 - 1) / 2.5 = 0.4. That is above
        // 0.3, so an extra 0.5 s pause follows the zoom. Values below zero are clamped to zero.
        float duration = (battleCamera.maxZoomOut / battleCamera.savedCameraOrthographicSize) - 1.0f;
        duration = Mathf.Max(duration / 2.5f, 0f);
        battleCamera.duration = duration;

        while (battleCamera.IsZoomPlaying)
        {
            yield return null;
        }

        if (duration > 0.3f)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // The list is rebuilt before every shot so dead or departed units are dropped. A turn with
        // no targets still uses up a shot, without waiting fireDelay.
        while (remainFireCount > 0)
        {
            remainFireCount--;

            MakeTargetList();

            if( targets.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so every list index can be
                // picked.
                Character target = targets[Random.Range(0, targets.Count)];
                Vector2 dirVec = target.centerPos - centerPos;

                GameObject missileObject = Instantiate(missilePrefab) as GameObject;

                missileObject.GetComponent<Missile>().Fire(this, maxEnemyPassCount, range, dirVec.normalized, centerPos, bombMissile, bombRadius, bombPower, bombDamagePercent, atkSound, dmgSound);
                
                // fireShake requires a ShakeObject on the same object.
                if (fireShake)
                {
                    ShakeObject so = GetComponent<ShakeObject>();
                    so.Shake();
                }

                if(fireEffect)
                {
                    EffectManager.Inst.PlayFxEffect(fireEffect, centerPos);
                }

                yield return new WaitForSeconds(fireDelay);
            }
        }

        yield return new WaitForSeconds(0.5f);

        battleCamera.PlaySavedCameraSizeZoom(0.3f);

        while (battleCamera.IsZoomPlaying)
        {
            yield return null;
        }

        EndAction();
    }

    /// <summary>
    /// Hides the range indicator before the base death handling.
    /// </summary>
    override protected void OnDie()
    {        
        trRange.gameObject.SetActive(false);
                
        base.OnDie();
    }

    /// <summary>
    /// Called after a capture. It shows the range indicator again, reapplies the new team's
    /// materials, and turns the capsule collider back on if it is off.
    /// </summary>
    public void OnSwitchTower(Team team)
    {        
        trRange.gameObject.SetActive(true);

        this.OnSetTeamSide(team);

        CapsuleCollider collider = gameObject.GetComponent<CapsuleCollider>();
        if (null != collider && !collider.enabled)
        {
            collider.enabled = true;
        }
    }

    void _setMaterial(ref Material[] materials, string[] pathS)
    {
    }

    public void _AttachMaterials()
    {
    }
}
