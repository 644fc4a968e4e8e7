/*
 * Shows a unit slot card for a battle character. On damage it shakes and flashes a cover tween; on
 * death it switches to a dark cover with a dead marker. Instantiate builds it with a UnitSlot
 * child scaled to 0.7. Once set, isDead keeps the dead look in place.
 */
using UnityEngine;

public class AutoBattleCharacterUI : MonoBehaviour
{
	public TweenColor coverTween;
	public GameObject deadMarker;
	public ShakeObject shakeObject;
	public UnitSlot unitSlot;
	
	private bool isDead = false;
	
	public static AutoBattleCharacterUI Instantiate(GameObject parent)
	{
		GameObject goPrefab = Resources.Load ("AutoBattleCharacterUI") as GameObject;
		GameObject go = CommonTools.AddChild( parent, goPrefab, false );
		
		// UnitSlot 을 생성
		AutoBattleCharacterUI ui = go.GetComponent<AutoBattleCharacterUI>();
		
		GameObject goUnitSlot = CommonTools.AddChild( go, UnitSlot.prefab, false );
		goUnitSlot.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		
		ui.unitSlot = goUnitSlot.GetComponent<UnitSlot>();
		
		return ui;
	}
	
	public void SetCharacter(UserDB.UserOwnedCharacter character)
	{
		unitSlot.SetCharacter(character);
	}
	
	public void OnDamage()
	{
		shakeObject.Shake();
		
		coverTween.gameObject.SetActive(true);
		coverTween.Reset();
		coverTween.Play(true);
	}
	
	public void OnDead()
	{
		isDead = true;
		_showAsDead();
	}

	/// <summary>
	/// If the flash ends after death, the dead cover is reapplied rather than hidden.
	/// </summary>
	public void OnDamageEffectEnd()
	{
		if (isDead)
		{
			_showAsDead();
		}
		else
		{
			coverTween.gameObject.SetActive(false);
		}
	}
	
	private void _showAsDead()
	{
		// Clearing the finish callback and disabling the tween keeps the fixed black cover at 0.78
		// alpha from being overwritten.
		coverTween.callWhenFinished = string.Empty;
		coverTween.Reset();
		coverTween.enabled = false;
		coverTween.gameObject.SetActive(true);
		coverTween.GetComponent<UISprite>().color = new Color(0.0f, 0.0f, 0.0f, 0.78f);
		deadMarker.SetActive(true);
	}
}
