/*
 * Shows one combo icon by type. DisappearIcon fades it out, sends it flying to the leader skill
 * gauge and shows a star. After 0.8 s it adds the stored gauge amount to the user team and
 * destroys the icon. The leaderSkillGauge transform must be set before the icon disappears.
 */
using UnityEngine;

public class ComboIcon : MonoBehaviour
{
    public UISprite spriteIcon;
    public UISprite spriteIcon_additive;
    public UISprite spriteStar;

    /// <summary>
    /// Gauge amount set in SetIcon and only added to the team when the star finishes.
    /// </summary>
    private int _addLeaderSkillgauge;

    public Transform leaderSkillGauge { get; set; }
    public bool isValidLeaderSkillGuage { get; set; }

    /// <summary>
    /// Set when the disappearance has been scheduled with a delay.
    /// </summary>
    public bool isDelayed = false;
    public Vector3 posOffset = new Vector3(0, -30, -30);

    public void SetIcon(ComboType comboType, int addLeaderSkillGauge)
    {
        // Combo types without a case leave both sprites unchanged, but the gauge amount is still
        // stored.
        switch (comboType)
        {
            case ComboType.Assist:
                spriteIcon.spriteName = "InGame_Combo4_Help";
                spriteIcon_additive.spriteName = "help_white";
                break;
            case ComboType.Blow:
                spriteIcon.spriteName = "InGame_Combo0_Multi";
                spriteIcon_additive.spriteName = "multi_white";
                break;
            case ComboType.CrashEnemies:
                spriteIcon.spriteName = "InGame_Combo3_Crash";
                spriteIcon_additive.spriteName = "crash_white";
                break;
            case ComboType.Trap:
                spriteIcon.spriteName = "InGame_Combo2_Trap";
                spriteIcon_additive.spriteName = "trap_white";
                break;
        }
        _addLeaderSkillgauge = addLeaderSkillGauge;
    }

    public void DisappearIcon()
    {
        if (spriteIcon == null)
        { 
            return;
        }
        TweenAlpha tw = spriteIcon.GetComponent<TweenAlpha>();
        if(tw != null)
        {
            tw.Play(false);
        }

        FlyingEffect flyEffect = GetComponent<FlyingEffect>();
        // The goal is the gauge's local position plus posOffset, turned into world space through
        // the gauge's parent, so the icon lands just below and in front of the gauge by default.
        Vector3 pos = leaderSkillGauge.transform.parent.TransformPoint(
            leaderSkillGauge.localPosition.x + posOffset.x, 
            leaderSkillGauge.localPosition.y + posOffset.y, 
            leaderSkillGauge.localPosition.z + posOffset.z);
        flyEffect.SetGoalVector(pos.x, pos.y, pos.z, 0);
        flyEffect.Play();

        this.spriteStar.gameObject.SetActive(true);
        this.spriteStar.GetComponent<TweenAlpha>().Play(true);
        // The gauge is credited and the icon destroyed 0.8 s after the flight starts.
        this.Invoke("OnDisappearStar", 0.8f);
    }

    public void DisappearIconDelay(float delay)
    {
        // The icon is only scheduled here; isDelayed is set at once, before it actually
        // disappears.
        Invoke("DisappearIcon", delay);
        isDelayed = true;
    }

    private void OnDisappearStar()
    {
        BattleController.instance.userTeam.AddLeaderSkillGague(_addLeaderSkillgauge, true);
        Destroy(gameObject);
    }
}
