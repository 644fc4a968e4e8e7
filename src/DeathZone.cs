/*
 * Kills actors by dealing damage equal to their current hp, cycling between a shown phase and a
 * hidden phase on timers. While shown, DoAction kills a target on contact. When the hidden phase
 * ends, every actor in the inherited enteredActors collection is killed and the collection is
 * cleared before the zone reappears. The sprite's alpha is set to 1 or 0 on every frame to match
 * the phase.
 */
using UnityEngine;

public class DeathZone : SpecialZone {
    public enum ZoneState
    {
        ZoneHide,
        ZoneShow,
    }

    public float showTime = 2f;
    public float hideTime = 1f;

    private ZoneState state = ZoneState.ZoneShow;
    private float updateTime = 0f;

    tk2dSprite sprite;

    void Awake()
    {
        state = ZoneState.ZoneShow;
        sprite = GetComponent<tk2dSprite>();
    }

    void Update()
    {
        updateTime += Time.deltaTime;
        if(state == ZoneState.ZoneShow)
        {
            if(updateTime >= showTime)
            {
                // With hideTime of zero or less the zone never leaves the shown state, but the
                // timer still resets after each showTime.
                if(hideTime > 0)
                    state = ZoneState.ZoneHide;
                updateTime = 0f;
            }

            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
        }
        else if(state == ZoneState.ZoneHide)
        {
            if(updateTime >= hideTime)
            {
                state = ZoneState.ZoneShow;
                updateTime = 0f;

                foreach (var a in enteredActors)
                {
                    a.Value.Damage(null, AttackType.AttackType_Death, a.Value.hp, attackInfo);
                }

                enteredActors.Clear();
            }

            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        }
    }


    public override void DoAction(Actor target)
    {
        if(target != null && state == ZoneState.ZoneShow)
        {
            target.Damage(null, AttackType.AttackType_Death, target.hp, attackInfo);    
        }
    }
}
