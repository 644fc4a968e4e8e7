/*
 * Fills a boss warning banner with the name, a description and the large illustration tinted from
 * game data. PlayBack starts every child TweenPosition and returns how long the banner takes to
 * finish.
 */
using UnityEngine;

public class BossWarningEffect : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descLabel;
	public UITexture illust;
	
	public void SetBoss( Character boss, string desc)
	{
		nameLabel.text = boss.characterName;
		descLabel.text = desc;
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(boss.characterId);
        illust.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset(info.illust_large) as Texture;
		illust.color = info.GetIllustRGB();
		illust.MakePixelPerfect();
	}
	
	public float PlayBack()
	{
		float totalTime = 0f;
		
		TweenPosition[] tweens = base.gameObject.GetComponentsInChildren<TweenPosition>();
        for (int i=0;i<tweens.Length;i++)
        {
            TweenPosition tween = tweens[i];
			tween.Play(false);
			// The longest delay plus duration wins: a 0.5 + 1.0 tween beats a 1.2 + 0.2 one. With
			// no tweens the result is 0.
			float time = tween.delay + tween.duration;
			if( totalTime < time)
			{
				totalTime = time;
			}
		}
		return totalTime;
	}
}
