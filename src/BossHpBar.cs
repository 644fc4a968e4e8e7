/*
 * Drives a boss HP bar. One of three Init overloads sets the name and the max and current HP from
 * a Character, a BigBoss or a MapObject, and SetHp then animates the slider toward hp / maxHp.
 * SetHp uses the TweenPosition that Start caches, so Start must run before it.
 */
using UnityEngine;

public class BossHpBar : MonoBehaviour
{	
	public UILabel bossNameLabel;
	public UISliderAnimation hpSlider;
	TweenPosition twHpBar;
	double maxHp;
    double currentHp;

	public UILabel bossHPMax;
	public UILabel bossHP;
	
	void Start()
	{
		twHpBar = hpSlider.GetComponent<TweenPosition>();
	}
	
	public void Init(Character character)
	{
		bossNameLabel.text = character.characterName;
		maxHp = character.maxHp;
		currentHp = character.hp;
		bossHPMax.text = maxHp.ToString();
		bossHP.text = maxHp.ToString();
	}

	public void Init( BigBoss boss)
	{
		bossNameLabel.text = boss.Bossinfo.name;
		maxHp = boss.Bossinfo.hp;
		currentHp = boss.Bossinfo.hp;
		bossHPMax.text = maxHp.ToString();
		bossHP.text = maxHp.ToString();
	}

	public void Init( MapObject mapObj, bool isComTeam)
	{
		bossNameLabel.text = Localization.instance.Get("COMMANDCENTER");
		maxHp = mapObj.maxHp;
		currentHp = mapObj.hp;
		bossHPMax.text = maxHp.ToString();
		bossHP.text = maxHp.ToString();
		UISprite fg = hpSlider.transform.FindChild("Foreground").GetComponent<UISprite>();
		if( isComTeam) {
			fg.spriteName = "hp_boss_gauge";
			fg.color = new Color32(235,0,0,255); 
		} else {
			fg.spriteName = "leaderskill_gauge";
			fg.color = new Color32(255,255,255,255);
		}

	}
	
	public void SetHp( long hp)
	{
		if( hpSlider != null)
		{
			currentHp = hp;
			// The fill is the HP fraction: hp 250 of maxHp 1000 gives 0.25.
			float sliderValue = (float)(currentHp / maxHp);
			// When HP rises, only the fill animates. When it falls, the bar's position tween is
			// also replayed. An unchanged value skips both and only updates the label.
			if( sliderValue > hpSlider.sliderValue)
			{
				hpSlider.PlayFromCurrent( sliderValue, 0, true);
			}
			else if( sliderValue < hpSlider.sliderValue)
			{
				hpSlider.PlayFromCurrent( sliderValue, 0, false);
				twHpBar.Play(true);
				twHpBar.Reset();
			}
			bossHP.text = hp.ToString();
		}
	}
}
