/*
 * Shows a stat-decrease popup. Play sets the icon sprites for ATK, DEF or SPD and writes the
 * localized stat name with the ratio as a percent. Any other clip name keeps the current sprites
 * and the attack wording. EffectFinish destroys the popup's GameObject.
 */
using UnityEngine;

public class StateBuffDownEffect : MonoBehaviour
{
    public UISprite         buffIcon;
    public UISprite         buffIconWhite;
    public UISprite         wordIcon;
    public UISprite         wordIconSub;
    public UILabel          ratioLabel;

    void Awake()
    {
    }

    public void Play(string clipName, float ratio)
    {
        string stateStr = Localization.Localize("HELPERCLASS_ATTACK");
        if (clipName == "ATK")
        {
            buffIcon.spriteName = "APKcon";
            wordIcon.spriteName = "APK";
            stateStr = Localization.Localize("HELPERCLASS_ATTACK");
        }
        else if (clipName == "DEF")
        {
            buffIcon.spriteName = "DEFcon";
            wordIcon.spriteName = "DEF";
            stateStr = Localization.Localize("HELPERCLASS_DEFENCE");
        }
        else if (clipName == "SPD")
        {
            buffIcon.spriteName = "SPDcon";
            wordIcon.spriteName = "SPD";
            stateStr = Localization.Localize("HELPERCLASS_SPEED");
        }
        // The ratio is printed as given with no sign added. Example: 15 gives the stat name
        // followed by "15%".
        ratioLabel.text = stateStr + " " + ratio.ToString() + "%";
    }

    private void EffectFinish() {
        Destroy( this.gameObject );
    }
}
