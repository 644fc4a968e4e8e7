/*
 * Acts as a computer-team defense tower in an auto battle. SetInfo loads the tower's map object
 * prefab and takes a scale ratio between the shown sprite and the prefab's sprite. It also copies
 * sounds, the fire effect and shake settings from the prefab. That ratio later places hit effects
 * and the fire effect on the tower. SetInfo must run before damage or action callbacks, since they
 * read mapObject and scale.
 */
using UnityEngine;

public class AutoBattleDefenseTower : AutoBattleActor
{
    [SerializeField] private UIMapObject mapObjectUI;
    [SerializeField] private ShakeObject shakeObject;
    MapObject mapObject;
    Vector3 scale;
    public GameObject fireEffect;

    /// <summary>
    /// Subtracts the scaled bound-center offset from the position and pins z at -10; e.g. offset
    /// (0,2,0) with scale (2,2,1) gives position minus (0,4,0).
    /// </summary>
    public Vector3 centerPos {
        get { 
            Vector3 worldCenterOffset = mapObject.boundCenterOffset;
            worldCenterOffset.Scale(scale);
            Vector3 pos = transform.position - worldCenterOffset;
            pos.z = -10.0f;
            return pos;
        }
    }

    public void SetInfo(int index, GameDB.PVPDefenseTowerInfo towerInfo)
    {
        side = TeamSide.ComTeam;
        // Steps along the enum's integer values from TOWER_0, so index 1 picks the value right
        // after it.
        slot = (Slot)((int)Slot.TOWER_0 + index);
        mapObjectUI.SetMapObject(towerInfo.prefab_name);
        GameObject mapObjPrefab = AssetBundleManager.instance.LoadMapObjectAsset(towerInfo.prefab_name) as GameObject;
        mapObject = mapObjPrefab.GetComponent<MapObject>();
        Vector3 originalMapObjectScale = mapObjPrefab.GetComponent<tk2dSprite>().scale;
        scale = mapObjectUI.GetComponent<tk2dSprite>().scale;
        // Divides component-wise, so a UI scale of (2,2,1) over a prefab scale of (4,4,1) gives
        // (0.5,0.5,1).
        scale.Scale(new Vector3(1 / originalMapObjectScale.x, 1 / originalMapObjectScale.y, 1 / originalMapObjectScale.z));

        // Only long-attack map objects supply sounds and a fire effect; otherwise they keep their
        // current values.
        MapObjectLongAttack longAttack = mapObject as MapObjectLongAttack;
        if(longAttack != null) {
            onHitSound = longAttack.dmgSound;
            actionSound = longAttack.atkSound;
            fireEffect = longAttack.fireEffect;
        }

        _InitHpBar(TeamSide.ComTeam, towerInfo.hp, mapObjPrefab.collider, scale);

        if(mapObject != null) {
            _ApplyShakeObject(mapObject);
        }
    }

    /// <summary>
    /// Scales prefab-space offsets by the same ratio as centerPos, but adds them to the transform
    /// position instead.
    /// </summary>
    Vector3 adjustedOffset(Vector3 offset) {
        offset.Scale(scale);
        return offset + cachedXform.position;
    }

    public override void FireDead()
    {
        base.FireDead();
        
        tk2dTweenAlpha.Begin(mapObjectUI.gameObject, 1.0f, 0.0f);
        AutoBattleScene.instance.PlayCharacterDeathEffect(transform);
    }

    public override void ApplyDamage(AutoBattleActor caster, int damage, int finalHp)
    {
        base.ApplyDamage(caster, damage, finalHp);
        // Once hp reaches zero, shake, sound and hit effects are skipped.
        if(hp == 0)return;
        
        if(shakeObject != null) {
            shakeObject.Shake();
        }
        
        if(mapObject.collision_sound) {
            SoundManager.Inst.Play(mapObject.collision_sound);            
        }

        if(mapObject.collisionSpriteEffectPrefab != null) {            
            EffectManager.Inst.PlayEffect(mapObject.collisionSpriteEffectPrefab, adjustedOffset(mapObject.collisionSpriteEffectOffset), null);
        }

        if(mapObject.collisionFxEffectPrefab != null) {            
            EffectManager.Inst.PlayFxEffect(mapObject.collisionFxEffectPrefab, adjustedOffset(mapObject.collisionFxEffectoffset), true, false, 5.0f);
        }
    }

    public override void FireBeginAction(int actionCount)
    {
        base.FireBeginAction(actionCount);

        if(actionCount > 0 && fireEffect != null) {
            EffectManager.Inst.PlayFxEffect(fireEffect, centerPos, true, false, 5.0f);
        }        
    }    

    void _ApplyShakeObject(MapObject fromMapObject) {
        ShakeObject append = fromMapObject.GetComponent<ShakeObject>();
        if(append == null)return;

        // Overwrites this tower's shake settings with the prefab's, but only when the prefab has
        // its own ShakeObject.
        shakeObject.scaleShake = append.scaleShake;
        shakeObject.xPositionShake = append.xPositionShake;
        shakeObject.shakeTime = append.shakeTime;
        shakeObject.shakeSpeed = append.shakeSpeed;
        shakeObject.isLoop = append.isLoop;
        shakeObject.isStartAtOnce = append.isStartAtOnce;
        shakeObject.isRandomShake = append.isRandomShake;
    }
}
