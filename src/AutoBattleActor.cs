/*
 * Base class for one battle participant. It keeps the actor's hit points, drives a scaled HP bar
 * on its HUD and reacts to action, attack, heal and death events. A subclass calls _InitHpBar to
 * find the bar sprites, colour them by team, set the maximum and lift the HUD above the model's
 * collider. ApplyDamage and ApplyHeal then move hp by the given amount and snap it to the
 * authoritative finalHp. Reaching zero hp calls the virtual FireDead, which subclasses extend.
 */
using UnityEngine;

public class AutoBattleActor : MonoBehaviour
{	
	/// <summary>
	/// Values start at 1, so slot index 0 maps to _0. Mercenaries and towers use separate ranges
	/// starting at 100 and 200.
	/// </summary>
	public enum Slot
	{
		_0 = 1,
		_1 = 2,
		_2 = 3,
		_3 = 4,
		_4 = 5,
		_5 = 6,
		
		MERCENERY_0 = 100,
		
		TOWER_0 = 200,
		TOWER_1 = 201,
		TOWER_2 = 202,
		TOWER_3 = 203,
	}
	
	public TeamSide side {get;set;}
	public Slot slot {get;protected set;}
	public GameObject slotObject {get;set;}
	
	private Transform _cachedXform;
	public Transform cachedXform
	{
		get
		{
			if (_cachedXform == null)
			{
				_cachedXform = transform;
			}
			
			return _cachedXform;
		}
	}
	
	[SerializeField] protected ActorHud hud;
	protected tk2dSprite hpBar;
	protected tk2dSprite hpBarBg;
	protected GameObject skipMark;
	protected string onHitSound;
	protected string actionEffect;
	protected string actionSound;

	private int _maxHp;
	private int _hp;
	protected int hp 
	{
		get 
		{
			return _hp;
		}
		set
		{
			// Clamped to 0.._maxHp, and the bar's x scale becomes the remaining fraction: with
			// _maxHp 200, setting 50 gives a scale of 0.25. hpBar must be assigned before any
			// write.
			_hp = Mathf.Clamp(value, 0, _maxHp);
			
			float percent = (float)_hp;
			percent /= _maxHp;
			
			hpBar.scale = new Vector3(percent, 1, 1);
		}
	}
	
	public void ResetHp(int maxHp)
	{
		_maxHp = maxHp;
		this.hp = maxHp;
	}
	
	protected void _InitHpBar(TeamSide side, int maxHp, Collider collider, Vector3 scale)
	{
		if (hpBar == null)
		{
			Transform hpBarRoot = hud.transform.FindChild("HpBar");
			
			if (hpBarRoot)
			{
				hpBar = hpBarRoot.FindChild("hpbar_foreground").GetComponent<tk2dSprite>();
				hpBarBg = hpBarRoot.FindChild("hpbar_background").GetComponent<tk2dSprite>();
			}
		}
		
		if (side == TeamSide.UserTeam)
		{
			hpBar.spriteId = hpBar.GetSpriteIdByName("InGame_HP_Bar_MyTeam");
			hpBarBg.spriteId = hpBar.GetSpriteIdByName("InGame_HP_BG");
		}
		else
		{
			hpBar.spriteId = hpBar.GetSpriteIdByName("InGame_HP_Bar_Enemy");
			hpBarBg.spriteId = hpBar.GetSpriteIdByName("InGame_HP_BG");
		}
		
		// Refills the bar with the given maxHp and recolours it. The maxHp parameter becomes the
		// new maximum here.
		ResetHp(maxHp);	
		
		float hudHeight = 0.0f;
		
		// The HUD height is the top of the collider in local units. For a sphere it is center.y
		// plus radius, and for a box it is center.y plus half its height. For a capsule it is
		// center.y plus half its height when it lies along Y (direction 1), otherwise plus its
		// radius. Any other collider leaves it at 0.
		if (collider is SphereCollider)
		{
			SphereCollider sphereCollider = collider as SphereCollider;
			hudHeight = sphereCollider.center.y + sphereCollider.radius;
		}
		else if (collider is BoxCollider)
		{
			BoxCollider boxCollider = collider as BoxCollider;
			hudHeight = boxCollider.center.y + boxCollider.size.y * 0.5f;
		}
		else if (collider is CapsuleCollider)
		{
			CapsuleCollider capsuleCollider = collider as CapsuleCollider;
			hudHeight += capsuleCollider.center.y;
			hudHeight += capsuleCollider.direction == 1 ? capsuleCollider.height * 0.5f : capsuleCollider.radius;
		}
		
		// For example, a box with center.y 20 and size.y 60 gives 50; with scale.y 2 the HUD sits
		// at 150.
		hud.transform.localPosition = new Vector3(0.0f, hudHeight * scale.y + 50.0f, -100.0f);
		
		skipMark = CommonTools.AddChild(hud.gameObject, AutoBattleScene.instance.battleEffect.effectActionEndUnit, false);
		skipMark.transform.localPosition = new Vector3(0, 50, -0.25f);
		skipMark.name = "skipMark";
		
		// Stays hidden until FireBeginAction is called with an actionCount of 0.
		skipMark.SetActive(false);
	}
	
	public virtual void FireBeginAction(int actionCount)
	{
		// 행동 끝냈으면 무시
		if (0 == actionCount)
		{
			CommonTools.SafeSetActive(skipMark, true);
			return;
		}
		CommonTools.SafeSetActive(skipMark, false);
		
		AutoBattleScene.instance.PlayActionEffect(side, actionEffect, actionSound);
	}
	
	public virtual void FireEndAction()
	{
		CommonTools.SafeSetActive(skipMark, false);
	}
	
	public virtual void FireAttack(AutoBattleActor target, int damage, int finalHp)
	{
		if (!string.IsNullOrEmpty(onHitSound))
		{
			SoundManager.Inst.Play(onHitSound);	
		}
		target.ApplyDamage(this, damage, finalHp);
	}
	
	public virtual void FireHeal(AutoBattleActor target, int heal, int finalHp)
	{
		target.ApplyHeal(this, heal, finalHp);
	}
	
	public void ApplyHp(int aHp)
	{
		hp = aHp;
		
		if (hp == 0)
		{
			FireDead();
		}
	}
	
	public virtual void ApplyDamage(AutoBattleActor caster, int damage, int finalHp)
	{
		// The setter clamps, so overkill damage lands at 0. If the local result differs from
		// finalHp, the mismatch is logged and finalHp wins: hp 100, damage 30 and finalHp 65 ends
		// at 65.
		hp -= damage;
		
		if (hp != finalHp)
		{
			CommonTools.LogError("Hp mismatch");	
			hp = finalHp;
		}
		
		if (hp == 0)
		{
			FireDead();
		}
	}
	
	public virtual void ApplyHeal(AutoBattleActor caster, int heal, int finalHp)
	{
		hp += heal;
		
		if (hp != finalHp)
		{
			CommonTools.LogError("Hp mismatch");	
			hp = finalHp;
		}
	}
	
	public virtual void FireDead()
	{
		hud.gameObject.SetActive(false);	
	}
	
	public void EnableSlotObject(bool enabled)
	{
		slotObject.SetActive(enabled);
	}
}
