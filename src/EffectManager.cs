/*
 * Spawns visual effect prefabs by name or by reference and limits how many FX effects can start
 * within a short window. Init, or the AsyncInit coroutine, loads every GameObject under two
 * Resources folders into two name-keyed dictionaries, and ResetLoad clears them so the next load
 * runs again. PlayEffect instantiates a tk2d animated sprite and plays a clip. The PlayFxEffect
 * overloads instantiate FX prefabs, schedule their destruction and share a counter that each
 * counted spawn raises and a one-second Invoke lowers. SetEffectScript chains the soul-drain
 * effects and heals the target directly when none of them spawns.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Upper bound on counted FX spawns. Each counted spawn releases its slot after one second, so
	/// this allows at most 15 counted starts in any one-second window; High priority spawns skip
	/// the check.
	/// </summary>
	private const int maxEffectCount = 15;

	static EffectManager instance;
	/// <summary>
	/// Creates a new GameObject carrying an EffectManager the first time this is read while
	/// instance is null, and returns that same object afterwards. The static PlayFxEffect overloads
	/// reach the dictionaries and the counter through it.
	/// </summary>
	public static EffectManager Inst
	{
		get
		{
			if ( instance == null )
			{
				GameObject goEffectManager = new GameObject( "EffectManager" );

				instance = goEffectManager.AddComponent<EffectManager>();
			}
			return instance;
		}
	}

	GameObject _damageTextEffect = null;
	/// <summary>
	/// The setter discards any assigned value.
	/// </summary>
	public GameObject damageTextEffect { get { return _damageTextEffect; }	 private set {} }

	/// <summary>
	/// Guards Init and AsyncInit so prefabs load once, until ResetLoad sets it back to false.
	/// </summary>
	bool isLoaded = false;
	public Transform trCaster = null;

	/// <summary>
	/// Prefabs from Prefabs/Effects keyed by asset name; a later asset with the same name
	/// overwrites an earlier one.
	/// </summary>
	readonly Dictionary<string, GameObject> dic = new Dictionary<string, GameObject>();
	/// <summary>
	/// Prefabs from Prefabs/EffectsFx, used by the name-based PlayFxEffect overloads.
	/// </summary>
	readonly Dictionary<string, GameObject> dicFx = new Dictionary<string, GameObject>();

	private int _fxEffectCount;
	/// <summary>
	/// The setter discards values, so the count changes only through IncreaseEffectCount,
	/// DecreaseEffectCount and the loaders' reset to zero.
	/// </summary>
	public int fxEffectCount	{ get { return _fxEffectCount; }
								private set	{}
							}
	#region [Unity infomation Functions]
	void Awake()
	{
	}
	#endregion

	public void Init()
	{
		if( isLoaded == false )
		{
			_fxEffectCount = 0;

			UnityEngine.Object[] effects = Resources.LoadAll( "Prefabs/Effects", typeof( GameObject ) );
			foreach( UnityEngine.Object effect in effects )
			{
				dic[ effect.name ] = effect as GameObject;
			}

			UnityEngine.Object[] fxEffects = Resources.LoadAll( "Prefabs/EffectsFx", typeof( GameObject ) );
			foreach( UnityEngine.Object fxEffect in fxEffects )
			{
				dicFx[fxEffect.name] = fxEffect as GameObject;
			}

			isLoaded = true;
		}
	}

	/// <summary>
	/// Loads the same data as Init, but yields one frame after storing each prefab so the
	/// dictionary fill is spread over frames; both LoadAll calls still run in the first frame. For
	/// 3 effects and 2 FX prefabs it yields 5 times in the loops, plus once at the end.
	/// </summary>
	public IEnumerator AsyncInit(GameObject target)
	{
		if( isLoaded == false )
		{
			_fxEffectCount = 0;

			UnityEngine.Object[] effects = Resources.LoadAll( "Prefabs/Effects", typeof( GameObject ) );
			UnityEngine.Object[] fxEffects = Resources.LoadAll( "Prefabs/EffectsFx", typeof( GameObject ) );

			foreach (UnityEngine.Object effect in effects)
			{
				dic[effect.name] = effect as GameObject;
				yield return null;
			}

			foreach( UnityEngine.Object fxEffect in fxEffects )
			{
				dicFx[fxEffect.name] = fxEffect as GameObject;
				yield return null;
			}

			isLoaded = true;
		}

		yield return null;
	}


	#region PlayEffect
	public GameObject PlayEffect( string name, float x, float y, float z, string clipName = null )	{ return PlayEffect( name, new Vector3( x, y, z ), clipName ); }
	/// <summary>
	/// Reads dic with the indexer, so an unknown name throws KeyNotFoundException instead of
	/// returning null.
	/// </summary>
	public GameObject PlayEffect( string name, Vector3 position, string clipName = null )				{ return PlayEffect( dic[ name ], position, clipName ); }

	public GameObject PlayEffect( GameObject effectPrefab, float x, float y, float z, string clipName = null )	{ return PlayEffect( effectPrefab, new Vector3( x, y, z ), clipName ); }
	/// <summary>
	/// Spawns at the given world position with no rotation and assigns
	/// TK2DUtility.AutoDestoryDelegate as the completion callback, so no timer is set here and the
	/// FX counter is not touched. A null clipName plays the sprite's default clip.
	/// </summary>
	public GameObject PlayEffect( GameObject effectPrefab, Vector3 position, string clipName = null )
	{
		GameObject effect = Instantiate( effectPrefab, position, Quaternion.identity ) as GameObject;

		if( null == effect.GetComponent<tk2dAnimatedSprite>() )
		{
			CommonTools.LogError( "tk2dAnimatedSprite component is not exist. effectPrefab : " + effectPrefab.name );
		}

		effect.GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = TK2DUtility.AutoDestoryDelegate;
		
		if (clipName != null)
		{
			effect.GetComponent<tk2dAnimatedSprite>().Play(clipName);
		}
		else
		{
			effect.GetComponent<tk2dAnimatedSprite>().Play();
		}
		
		return effect;
	}

	/// <summary>
	/// Scales only x and y by range times areaAttackScaleFactor and keeps z at 1; for example,
	/// range 3 with factor 0.5 gives scale (1.5, 1.5, 1). The spawn is flattened to z 0, and
	/// scaling is skipped when the FX cap makes the spawn return null.
	/// </summary>
	public void PlayAreaAttackEffect(GameObject effectPrefab, Vector3 position, float range)
	{
		var size = (range * BattleController.instance.battleEffect.areaAttackScaleFactor);

		var skillEffect = PlayFxEffect(effectPrefab, new Vector3(position.x, position.y, 0f), true, false, 5.0f);

		if (skillEffect != null)
			skillEffect.transform.localScale = new Vector3(size, size, 1);
	}
	#endregion

	#region PlayFXEffect

	/// <summary>
	/// An unknown name logs an error and returns null.
	/// </summary>
	public static GameObject PlayFxEffect(string effectName, Transform parent, Vector3 localPosition, bool isDelayDestroy = true, float delaytime = 5.0f, FxEffectPriority priority = FxEffectPriority.Normal)
	{
		if (Inst.dicFx.ContainsKey(effectName))
		{
			return PlayFxEffect(Inst.dicFx[effectName], parent, localPosition, isDelayDestroy, delaytime, priority);
		}
		else
		{
			CommonTools.LogError(string.Format("PlayFxEffect [{0}] not found", effectName));
		}

		return null;
	}

	/// <summary>
	/// High priority always spawns and is neither checked against the counter nor added to it.
	/// Other priorities spawn only while the count is below maxEffectCount and otherwise return
	/// null. With a parent, the prefab goes through CommonTools.AddChild; without one it is
	/// instantiated at the root. localPosition is applied in both cases.
	/// </summary>
	public static GameObject PlayFxEffect(GameObject prefab, Transform parent, Vector3 localPosition, bool isDelayDestroy = true, float delaytime = 5.0f, FxEffectPriority priority = FxEffectPriority.Normal)
	{
		GameObject fxEffect = null;

		if( priority == FxEffectPriority.High)
		{
			if (parent != null)
			{
				fxEffect = CommonTools.AddChild(parent.gameObject, prefab, true);
			}
			else
			{
				fxEffect = Instantiate(prefab) as GameObject;
			}


			fxEffect.transform.localPosition = localPosition;

			if (isDelayDestroy)
			{
				Destroy(fxEffect, delaytime);
			}
		}
		else if (Inst.fxEffectCount < maxEffectCount)
		{
			if (parent != null )
			{
				fxEffect = CommonTools.AddChild(parent.gameObject, prefab, true );
			}
			else
			{
				fxEffect = Instantiate( prefab ) as GameObject;
			}



			fxEffect.transform.localPosition = localPosition;

			if (isDelayDestroy)
			{
				Destroy( fxEffect, delaytime );
			}

			Inst.IncreaseEffectCount();

			// Releases this spawn's slot after one second, however long the effect lives, so the
			// counter tracks recent starts rather than live objects.
			Inst.Invoke( "DecreaseEffectCount", 1.0f );
		}

		return fxEffect;
	}

	public static GameObject PlayFxEffect(string effectName, Vector3 position, bool isDelayDestroy = true, bool yAxisInverted = false)
	{
		// Unlike the overload that takes a parent, an unknown name returns null without logging.
		if (Inst.dicFx.ContainsKey(effectName))
		{
			return Inst.PlayFxEffect(Inst.dicFx[effectName], position, isDelayDestroy, false, 5.0f );
		}

		return null;
	}

	/// <summary>
	/// Counted against the cap in the same way as the Normal path above, and returns null once
	/// fxEffectCount has reached 15.
	/// </summary>
	public GameObject PlayFxEffect(GameObject effectPrefab, Vector3 position, bool isDelayDestroy = true, bool yAxisInverted = false, float delaytime = 5.0f )
	{
		var spawnPosition = new Vector3(position.x, position.y, position.z);

		GameObject fxEffect = null;

		if (fxEffectCount < maxEffectCount)
		{
			fxEffect = Instantiate(effectPrefab, spawnPosition, Quaternion.identity) as GameObject;

			if( yAxisInverted )
			{
				fxEffect.transform.rotation = new Quaternion(0f, 180f, 0f, 0f);
			}

			if ( isDelayDestroy )
			{
				Destroy(fxEffect, delaytime );
			}

			IncreaseEffectCount();

			Invoke("DecreaseEffectCount", 1.0f );
		}

		return fxEffect;
	}

	public GameObject PlayFxEffect(GameObject effectPrefab, Transform parent, bool isDelayDestroy = true, bool yAxisInverted = false)
	{
		GameObject fxEffect = null;

		if (fxEffectCount < maxEffectCount)
		{
			// Instantiated at the origin, then reparented and given local position (0, 0, 1), so
			// it sits on the parent one unit along z. With isDelayDestroy the lifetime is fixed at
			// 2 seconds.
			fxEffect = Instantiate(effectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			fxEffect.transform.parent = parent;
			fxEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);

			if( yAxisInverted )
			{
				fxEffect.transform.rotation = new Quaternion(0f, 180f, 0f, 0f);
			}

			if (isDelayDestroy)
			{
				Destroy(fxEffect, 2f);
			}

			IncreaseEffectCount();

			Invoke("DecreaseEffectCount", 1.0f);
		}

		return fxEffect;
	}

	public void IncreaseEffectCount()
	{
		_fxEffectCount += 1;
	}

	public void DecreaseEffectCount()
	{
		// Clamped at zero, so a pending decrement after the loaders reset the count to 0 cannot
		// push it negative.
		_fxEffectCount = Mathf.Max( 0, _fxEffectCount-1 );
	}

	#endregion

	/// <summary>
	/// Lets the next Init or AsyncInit load again; the FX counter is left unchanged.
	/// </summary>
	public void ResetLoad()
	{
		dic.Clear();
		dicFx.Clear();

		isLoaded = false;
	}

	/// <summary>
	/// Each case loads its prefab from the asset bundle, adds a script to the prefab asset or
	/// reuses the one already there, so every instance copies its settings, and then spawns it.
	/// recovery stays true when the name matches no case, the prefab is missing or the FX cap
	/// returns null; the target is then healed by nValue directly.
	/// </summary>
	public void SetEffectScript(string effectName, Transform trCaster, Transform trCreate, Actor target, int nValue)
	{
		bool recovery = true;
		switch (effectName)
		{
			case "FX_SoulDrain":
			{
				GameObject drainPrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(effectName) as GameObject;
				if (drainPrefab != null)
				{
					EffectAdditional effectAdditional = drainPrefab.GetComponent<EffectAdditional>();
					if (effectAdditional == null)
					{
						effectAdditional = drainPrefab.AddComponent<EffectAdditional>();
					}
					// Names FX_SoulDrainBall, the next case, as the follow-up effect and passes
					// target and nValue along.
					effectAdditional.SetTarget(trCreate, trCaster, null, "FX_SoulDrainBall", 0.8f , target , nValue );
					GameObject drainEffect = this.PlayFxEffect(drainPrefab, trCreate, true, false);
					if (drainEffect != null)
					{
						recovery = false;
					}
				}
				break;
			}
			case "FX_SoulDrainBall":
			{
				GameObject ballPrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(effectName) as GameObject;
				if (ballPrefab != null)
				{
					EffectHoming effectHoming = ballPrefab.GetComponent<EffectHoming>();
					if (effectHoming == null)
					{
						effectHoming = ballPrefab.AddComponent<EffectHoming>();
					}
					// Names FX_SoulDrainConsume, the third case, as the follow-up effect.
					effectHoming.SetTarget(trCreate, trCaster, "PASSIVESKILL_BLOOD_01", "FX_SoulDrainConsume", 10f, target, nValue);
					effectHoming.gameObject.SetActive(true);
					// Spawned with isDelayDestroy false, so no timer here destroys it.
					GameObject ballEffect = this.PlayFxEffect(ballPrefab, new Vector3(trCreate.position.x, trCreate.position.y, 1f), false, false, 5f);
					if (ballEffect != null)
					{
						recovery = false;
					}
				}
				break;
			}
			// This case never clears recovery, so reaching it always heals the target at the end.
			case "FX_SoulDrainConsume":
			{
				GameObject consumePrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(effectName) as GameObject;
				if (consumePrefab != null)
				{
					GameObject consumeEffect = this.PlayFxEffect(consumePrefab, trCaster, true, false);
					if (consumeEffect != null)
					{
						// The sound plays only when the consume effect actually spawned.
						AudioClip consumeSound = AssetBundleManager.instance.LoadBGM("PASSIVESKILL_BLOOD_02") as AudioClip;
						if (consumeSound != null)
						{
							SoundManager.Inst.Play(consumeSound);
						}
					}
				}
				break;
			}
		}

		if (recovery)
		{
			target.RecoveryHp(nValue, false, true);
		}
	}
}
