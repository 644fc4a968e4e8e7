/*
 * Shows a raid boss's name, HP numbers and an HP slider at current/max. Init stores values and
 * labels, and Start uses them for the first slider position, so Init must precede Start. SetHp
 * animates toward the new ratio and also plays the bar's position tween when HP drops.
 */
using UnityEngine;

public class RaidBossHpBar : MonoBehaviour {
	
	public UILabel bossNameLabel;	
	public UISliderAnimation hpSlider;
	
	private TweenPosition twHpBar;
	
	double maxHp;
	double currentHp;
	
	

	// Use this for initialization
	void Start () {
		twHpBar = hpSlider.GetComponent<TweenPosition>();
		float sliderValue = (float)(currentHp / maxHp);
		hpSlider.PlayFromCurrent(sliderValue, 0, true);
	}
	
	public void Init(string bossname, long _maxhp, long _currenthp)
	{
		bossNameLabel.text = bossname;
		maxHp = _maxhp;
		currentHp = _currenthp;
        raidBossHPMax.text = ((long)maxHp).ToString();
        raidBossHP.text = ((long)currentHp).ToString();
	}
	
	public void SetHp(long hp)
	{
		currentHp = hp;
        raidBossHP.text = ((long)currentHp).ToString();
		// E.g. 2500 of 10000 gives 0.25; an unchanged ratio leaves the slider alone.
		float sliderValue = (float)(currentHp / maxHp);
		
		if(sliderValue > hpSlider.sliderValue)
		{
			hpSlider.PlayFromCurrent(sliderValue, 0, true);
		}
		else if(sliderValue < hpSlider.sliderValue)
		{
			hpSlider.PlayFromCurrent(sliderValue, 0, false);
			twHpBar.Play(true);
			twHpBar.Reset();
		}
		
	}
	
	
    public UILabel raidBossHPMax;
    public UILabel raidBossHP;
}
