/*
 * Shows a stat-increase popup. Play sets the ATK, DEF or SPD sprites and a "+ratio%" label under
 * the localized stat name. Two special clip names then overwrite that label and hide the icons.
 * EffectFinish destroys the popup's GameObject.
 */
using UnityEngine;

public class StateBuffUpEffect : MonoBehaviour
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
            buffIcon.spriteName = "APKbuf";
            wordIcon.spriteName = "APK";
            stateStr = Localization.Localize("HELPERCLASS_ATTACK");
        }
        else if (clipName == "DEF")
        {
            buffIcon.spriteName = "DEFbuf";
            wordIcon.spriteName = "DEF";
            stateStr = Localization.Localize("HELPERCLASS_DEFENCE");
        }
        else if (clipName == "SPD")
        {
            buffIcon.spriteName = "SPDbuf";
            wordIcon.spriteName = "SPD";
            stateStr = Localization.Localize("HELPERCLASS_SPEED");
        }
        // Example: ratio 20 gives the stat name followed by "+20%". The checks below may replace
        // this text.
        ratioLabel.text = stateStr + " +" + ratio.ToString() + "%";

		// These names match none of the stat branches, so the generic label is built first and
		// then replaced. The buff icon's parent and the word icon are hidden.
		if (clipName == "TornadoImmune")
		{
			buffIcon.transform.parent.gameObject.SetActive(false);
			wordIcon.gameObject.SetActive(false);
			// The localized text is used as a format string, with the ratio filling its {0} slot.
			ratioLabel.text = string.Format(Localization.Localize("TORNADO_DEFENCE"), ratio);
		}
		else if (clipName == "TowerDefence")
		{
			buffIcon.transform.parent.gameObject.SetActive(false);
			wordIcon.gameObject.SetActive(false);
			ratioLabel.text = Localization.Localize("TOWER_DEFENCE");
		}
    }

    private void EffectFinish() {
        Destroy( this.gameObject );
    }
}
