/*
 * Sets up a battle map when it wakes and then answers map queries for the battle. Awake caches the
 * UserTeam and ComTeam respawn roots and builds camera and outer bounds from the "CameraBound"
 * child or from the "MapPlane" scale. It then swaps the plane's shader, sets its texture tiling,
 * works out world-space map limits, passes the bounds to the main camera's BattleCamera, and
 * registers the SpecialZone and WarpZone components it finds under "SpecialZones". Awake must run
 * before the spawn getters or the zone events are used, because the respawn roots and the zone
 * lists are filled only there.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map : MonoBehaviour
{
    GameObject userTeamRespawn;
    GameObject comTeamRespawn;

    List<SpecialZone> specialZones = new List<SpecialZone>();
    List<WarpZone> WarpZones = new List<WarpZone>();

    /// <summary>
    /// Every child of the UserTeam root counts as a slot.
    /// </summary>
    public int userTeamSpawnSlotCount { get { return userTeamRespawn.transform.childCount; } }
    /// <summary>
    /// A "bossregion" child is left out of the count: with six children, one of them bossregion,
    /// this returns 5.
    /// </summary>
    public int comTeamSpawnSlotCount {
        get {
            Transform bossSpawn = comTeamRespawn.transform.FindChild("bossregion");
            if (bossSpawn == null) {
                return comTeamRespawn.transform.childCount;
            } else {
                return comTeamRespawn.transform.childCount - 1;
            }
        }
    }
    /// <summary>
    /// Builds a new list with the given team's win zone plus every Buff zone. Any team other than
    /// UserTeam is matched to BattleEnd_ComWin.
    /// </summary>
    public List<SpecialZone> GetPositiveZones(TeamSide team) {
        SpecialZone.ZoneType ztype = (team == TeamSide.UserTeam) ? SpecialZone.ZoneType.BattleEnd_UserWin : SpecialZone.ZoneType.BattleEnd_ComWin;
        List<SpecialZone> ret = new List<SpecialZone>();
        foreach (SpecialZone zone in specialZones) {
            if (zone.zoneType == ztype || zone.zoneType == SpecialZone.ZoneType.Buff) {
                ret.Add(zone);
            }
        }
        return ret;
    }
    /// <summary>
    /// Filters by a case-sensitive substring match on the GameObject name.
    /// </summary>
    public List<WarpZone> GetWarpInZones() {
        List<WarpZone> ret = new List<WarpZone>();
        foreach (WarpZone zone in WarpZones) {
            if (zone.name.Contains("WarpZoneIn")) {
                ret.Add(zone);
            }
        }
        return ret;
    }

    /// <summary>
    /// These four limits are set in Awake from the camera bounds multiplied by the map root's local
    /// scale. The map's position is not included.
    /// </summary>
    public float mapMaxSizeX { get; private set; }
    public float mapMinSizeX { get; private set; }
    public float mapMaxSizeY { get; private set; }
    public float mapMinSizeY { get; private set; }
    /// <summary>
    /// The rect starts at the top-left corner, so its height is negative: Y bounds of -5..5 at
    /// scale 1 give y = 5 and height = -10.
    /// </summary>
    public Rect mapRect { get; private set; }
    // Use this for initialization
    void Awake() {
        // MapRoot 라는 태그는 따로 없다 Map으로 바꾼다
        this.tag = "Map";

        // Multi-touch is turned on only on iPhone and Android.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android) {
            Input.multiTouchEnabled = true;
        }

        // Both respawn paths must exist, because .gameObject is read without a null check.
        userTeamRespawn = transform.FindChild("Respawns/UserTeam").gameObject;
        comTeamRespawn = transform.FindChild("Respawns/ComTeam").gameObject;


        Bounds newCameraBounds;
        Bounds newOuterBounds;

        // The bounds are centred on the origin. CameraBound's scale is taken as the full size,
        // while the MapPlane scale is doubled: a plane scale of (10,6,1) gives size (20,12,2) and
        // max (10,6,1).
        Transform trans = transform.FindChild("CameraBound");
        Transform trans2 = transform.FindChild("MapPlane");
        if (trans != null) {
            newCameraBounds = new Bounds(Vector3.zero, trans.localScale);
        } else {
            newCameraBounds = new Bounds(Vector3.zero, trans2.localScale * 2);
        }

        // The outer bounds always come from the doubled MapPlane scale, even when CameraBound
        // exists.
        newOuterBounds = new Bounds(Vector3.zero, trans2.localScale * 2);

        // The shader is changed on the shared material, so every renderer using that material is
        // affected.
        string shaderName = trans2.renderer.sharedMaterial.shader.name;

        if (shaderName.Contains("Alpha")) {
            trans2.renderer.sharedMaterial.shader = Resources.Load("Shaders/Particle Alpha Blend") as Shader;
        } else {
            trans2.renderer.sharedMaterial.shader = Resources.Load("Shaders/Map") as Shader;
        }

        // The map id is read from the stored "SaveMapIDforMapTiling" value. If no map info exists
        // for it, the tiling is derived from the texture size instead.
        GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(MemPlayerPrefs.instance.GetInt("SaveMapIDforMapTiling"));
        if (mapInfo != null) {
            Vector2 tiling = new Vector2(mapInfo.tiling_x, mapInfo.tiling_y);
            trans2.renderer.material.SetTextureScale("_MainTex", tiling);
        } else {
            // 오브젝트의 magnitude (픽셀 단위)
            float mapImgWidth = trans2.renderer.material.mainTexture.width;
            float mapImgHeight = trans2.renderer.material.mainTexture.height;

            // X tiling is the camera max x divided by the texture width, and Y tiling is max y
            // divided by the height, times 1.5. For example, max (10,6) on a 512x256 texture gives
            // about (0.0195, 0.0352).
            Vector2 mapTiling = new Vector2(newCameraBounds.max.x / mapImgWidth, newCameraBounds.max.y / mapImgHeight * 1.5f);
            trans2.renderer.material.SetTextureScale("_MainTex", mapTiling);
        }


        // The bounds are centred on zero, so each min is the negative of its max.
        mapMaxSizeX = newCameraBounds.max.x * transform.localScale.x;
        mapMinSizeX = newCameraBounds.min.x * transform.localScale.x;
        mapMaxSizeY = newCameraBounds.max.y * transform.localScale.y;
        mapMinSizeY = newCameraBounds.min.y * transform.localScale.y;
        mapRect = new Rect(mapMinSizeX, mapMaxSizeY, (mapMaxSizeX - mapMinSizeX), (mapMinSizeY - mapMaxSizeY));

        // The camera gets the unscaled bounds and the scale as separate arguments.
        Camera.main.GetComponent<BattleCamera>().SetMapSize(newCameraBounds, transform.localScale);
        Camera.main.GetComponent<BattleCamera>().SetCameraOutBound(newOuterBounds, transform.localScale);

        // Pulls the zone container to z = -0.01 and keeps its x and y.
        Transform sp = transform.FindChild("SpecialZones");
        if (sp) {
            sp.transform.localPosition = new Vector3(sp.localPosition.x, sp.localPosition.y, -0.01f);
            foreach (SpecialZone it in sp.GetComponentsInChildren<SpecialZone>()) {
                specialZones.Add(it);
            }
        }
        CommonTools.Log("special zone register complete " + specialZones.Count);

        // Warp zones are looked up under the same "SpecialZones" container, so the z adjustment is
        // applied again.
        Transform wp = transform.FindChild("SpecialZones");
        if (wp) {
            wp.transform.localPosition = new Vector3(wp.localPosition.x, wp.localPosition.y, -0.01f);
            foreach (WarpZone it in wp.GetComponentsInChildren<WarpZone>()) {
                WarpZones.Add(it);
            }
        }
        CommonTools.Log("warp zone register complete " + WarpZones.Count);
    }

    /// <summary>
    /// Adds a BattleObjectZSorter to each transform under StaticObjects (the container included)
    /// that is tagged "MapObject" and does not already have one.
    /// </summary>
    void Start() {
        Transform objects = transform.FindChild("StaticObjects");
        if (objects != null) {
            Transform[] trans = objects.GetComponentsInChildren<Transform>();
            for (int i = 0; i < trans.Length; ++i) {
                if (trans[i].tag == "MapObject" && trans[i].GetComponent<BattleObjectZSorter>() == null) {
                    trans[i].gameObject.AddComponent<BattleObjectZSorter>();
                }
            }
        }
    }

    /// <summary>
    /// Forwarded to each SpecialZone registered in Awake.
    /// </summary>
    public void OnStartGame() {
        foreach (var it in specialZones) {
            it.OnStartGame();
        }
    }

    /// <summary>
    /// Zones are notified first. Among the StaticObjects tornadoes, only those tagged "MapObject"
    /// and of Switch type receive the turn start.
    /// </summary>
    public void TurnStart(TeamSide side) {
        foreach (var it in specialZones) {
            it.OnTurnStart(side);
        }

        Transform objects = transform.FindChild("StaticObjects");
        if (objects != null) {
            TornadoObj[] tornadoObjs = objects.GetComponentsInChildren<TornadoObj>();
            foreach (TornadoObj it in tornadoObjs) {
                if (it.tag == "MapObject" && (it.tornadoType == TornadoObj.TornadoType.Switch)) {
                    it.OnTurnStart(side);
                }
            }
        }
    }

    public void OnCharacterActionEnd(TeamSide side) {
        foreach (var it in specialZones) {
            it.OnCharacterActionEnd(side);
        }
    }

    public Vector3 GetUserTeamRespawn(int index) {
        // Index 3 looks up "region03". The result has z forced to 0, and Vector3.zero is returned
        // when the child is missing, so a missing slot cannot be told apart from the origin.
        Transform c = userTeamRespawn.transform.FindChild(string.Format("region{0:D2}", index));
        if (c) {
            Vector3 v = c.position;
            return new Vector3(v.x, c.position.y, 0);
        }
        return Vector3.zero;
    }

    public SpawnSlot GetUserTeamSpawnSlot(int index) {
        // Unlike the respawn getter, this assumes the region child and its SpawnSlot exist. It
        // also writes the index into the shared slot component.
        GameObject go = userTeamRespawn.transform.FindChild(string.Format("region{0:D2}", index)).gameObject;
        SpawnSlot slot = go.GetComponent<SpawnSlot>();
        slot.index = index;
        return slot;
    }

    //////////////
    // ComTeam
    //////////////
    public Vector3 GetComTeamRespawn(int index) {
        Transform c = comTeamRespawn.transform.FindChild(string.Format("region{0:D2}", index));
        if (c) {
            Vector3 v = c.position;
            return new Vector3(v.x, c.position.y, 0);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Returns null when there is no bossregion child or when that child has no BossSpawnSlot.
    /// </summary>
    public BossSpawnSlot GetGiantBossSpawn() {
        Transform bossRegion = comTeamRespawn.transform.FindChild("bossregion");
        if (bossRegion != null) {
            return bossRegion.gameObject.GetComponent<BossSpawnSlot>();
        }
        return null;
    }

    public Vector3 GetComTeamTowerSpawnPoint(int index) {
        // Tower points are named "tower01", "tower02", and so on. The ComTeamDefense container
        // must exist.
        Transform defensePoints = transform.FindChild("Respawns/ComTeamDefense");
        Transform c = defensePoints.FindChild(string.Format("tower{0:D2}", index));
        if (c) {
            Vector3 v = c.position;
            return new Vector3(v.x, c.position.y, 0);
        }
        return Vector3.zero;
    }

    public SpawnSlot GetComTeamSpawnSlot(int index) {
        GameObject go = comTeamRespawn.transform.FindChild(string.Format("region{0:D2}", index)).gameObject;
        SpawnSlot slot = go.GetComponent<SpawnSlot>();
        slot.index = index;
        return slot;
    }

    // 캐릭터 스폰시 생성할 위치에 다른 오브젝트가 존재하는지 체크하자
    public bool IsContectObjects(int id, Vector3 v, float radius) {
        Vector3 start = new Vector3(v.x, v.y, -10000f);
        Vector3 direction = new Vector3(0, 0, 1);
        int battleLayerMask = 1 << LayerMask.NameToLayer("Default");

        RaycastHit[] hits = Physics.SphereCastAll(start, radius, direction, 100000, battleLayerMask);
        if (hits.Length > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only direct children of StaticObjects are checked, and only those tagged "MapObject" that
    /// have a SphereCollider and whose instance ID differs from id. The first match is returned
    /// through actor.
    /// </summary>
    public bool IsOverlapObjects(int id, Vector3 v, float radius, out GameObject actor) {
        Transform objects = transform.FindChild("StaticObjects");
        if (objects != null) {
            float squareDetectRange = radius * radius;
            float squareColliderRadius = 0;
            float squareSpace = 0;

            for (int i = 0; i < objects.childCount; ++i) {
                Transform child = objects.GetChild(i);
                if (child.CompareTag("MapObject")) {

                    if (child.GetInstanceID() != id) {
                        SphereCollider staticObjectCollider = child.collider as SphereCollider;
                        if (staticObjectCollider != null) {
                            Bounds b = staticObjectCollider.bounds;
                            Vector3 colliderCenterPos = b.center;
                            // The collider centre is flattened to z = 0, while v keeps its own z
                            // in the distance.
                            colliderCenterPos.z = 0;
                            Vector3 distVector = v - colliderCenterPos;
                            squareSpace = distVector.sqrMagnitude;
                            // This holds half the collider width first and is squared on the next
                            // line.
                            squareColliderRadius = b.size.x / 2;
                            squareColliderRadius = squareColliderRadius * squareColliderRadius;
                            // A child overlaps if the squared distance is within the detect radius
                            // or within the collider's half-width. With radius 1 and collider
                            // width 4, a point 1.5 away gives 2.25 ≤ 4, so it overlaps.
                            if (squareSpace <= squareDetectRange || squareSpace <= squareColliderRadius) {
                                actor = child.gameObject;
                                return true;
                            }
                        }
                    }
                }
            }
        }

        actor = null;
        return false;
    }
}
