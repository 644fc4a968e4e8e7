/*
 * Groups the UI over one unit: a damage counter and a recovery counter (each a
 * DamageEffectController2), a skill-effect label and a miss sprite. Init points the UIFollowTarget
 * on this object at a target and cameras, hides every part and sets the "-" and "+" prefixes, so
 * it should run before the Add calls. Update keeps the skill label just below the damage number,
 * at 0.4 of its counter's scale.
 */
using UnityEngine;

// 피해 표시 + 회복 이펙트 - DamageUIController <-> DamageEffectController2
public class DamageUIController : MonoBehaviour
{
    [SerializeField]
    private DamageEffectController2 damage;
    [SerializeField]
    private DamageEffectController2 recovery;

    public UILabel SkillEffectLabel;      // 스킬효과 레이블
    public UISprite MissEffectSprite;     // 회피효과 이미지

    public Color SkillEffectLabelMinColor = Color.white;
    public Color SkillEffectLabelMaxColor = Color.red;
    private TweenScale twScaleMissEffectSprite;
    private TweenPosition twPosMissEffectSprite;

    // -----------------------------------------------------------[ Initialzie ]---------------
    void Awake()
    {
        // Both tweens must sit on the MissEffectSprite object, because PlayMissEffect uses them
        // without a null check.
        twScaleMissEffectSprite = MissEffectSprite.GetComponent<TweenScale>();
        twPosMissEffectSprite = MissEffectSprite.GetComponent<TweenPosition>();
    }

    /// <summary>
    /// Needs a UIFollowTarget on this GameObject. The two counters start hidden and the skill and
    /// miss effects start off.
    /// </summary>
    public void Init(Camera uiCamera, Camera gameCamera, Transform followTarget)
    {
        UIFollowTarget followTargetUIComponent = GetComponent<UIFollowTarget>();
        followTargetUIComponent.uiCamera = uiCamera;
        followTargetUIComponent.gameCamera = gameCamera;
        followTargetUIComponent.target = followTarget;

        damage.Show(false);
        recovery.Show(false);
        StopDamageWeight();

        damage.SetDamagePrefix("-");
        recovery.SetDamagePrefix("+");

        SkillEffectLabel.enabled = false;
    }

    // -----------------------------------------------------------[ Public Function ]----------
    public void AddDamage(int damageValue, float plusDamageRatio = 0.0f)
    {
        damage.AddDamage(damageValue);       // 데미지

        // A hit with no positive ratio hides an enabled skill label; a positive ratio leaves the
        // label as it is.
        if (plusDamageRatio > 0.0f)          // 스킬 콤보 데미지 있을 경우만
        {
        }
        else
        {
            if (SkillEffectLabel.enabled)
            {
                SkillEffectLabel.enabled = false;
            }
        }
    }

    public void AddRecovery(int recoveryValue)
    {
        recovery.AddDamage(recoveryValue); // 회복
    }

    /// <summary>
    /// CountUnit is the step each counter adds per tick, and both counters get the same value.
    /// </summary>
    public void SetCountUnit(int countUnit)
    {
        damage.GetComponent<UILabelCount>().CountUnit = countUnit;
        recovery.GetComponent<UILabelCount>().CountUnit = countUnit;
    }

    public void PlayMissEffect()
    {
        MissEffectSprite.enabled = true;

        // Playing and then resetting each tween replays it from its start, so a repeated miss
        // animates again.
        twScaleMissEffectSprite.Play(true);
        twScaleMissEffectSprite.Reset();
        twPosMissEffectSprite.Play(true);
        twPosMissEffectSprite.Reset();
    }

    public void StopDamageWeight()
    {
        SkillEffectLabel.enabled = false;
        MissEffectSprite.enabled = false;
    }

    public void SetDamageColor(TeamSide side)
    {
        // The user team gets one color and every other side gets the other; only the damage label
        // is recolored.
        damage.GetComponent<UILabel>().color = (side == TeamSide.UserTeam ? new Color32(67, 200, 244, 255) : new Color32(255, 65, 87, 255));
    }

    void Update()
    {
        if (SkillEffectLabel)
        {
            // Sits 40 units below the damage number, on the same x and z.
            SkillEffectLabel.transform.localPosition = new Vector3(damage.transform.localPosition.x,
                                                                   damage.transform.localPosition.y - 40, damage.transform.localPosition.z);
            SkillEffectLabel.transform.localScale = damage.labelCount.transform.localScale * .4f;
        }
    }
}
