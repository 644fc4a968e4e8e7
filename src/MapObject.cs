/*
 * Non-living battle object, such as a tower, that takes hits, can count character collisions
 * toward its destruction, fades out on death and may explode. Awake fills the stats from a PvE
 * preset matched by the object's name, keeping the inspector values as fallback, and then calls
 * Actor.Awake. Collisions with characters play effects and decrement the destroy count, and the
 * object dies at zero. OnDie fades the sprites, can push and attack nearby colliders, and destroys
 * the object unless it is a Switch tower, which fades back in instead. The object also evaluates
 * the map's tornado turn condition, can buff the computer team, and shows a killer notice on the
 * UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//전투 중 등장하여 공격하는 비생명체 오브젝트
public class MapObject : Actor {
	public Vector3 collisionSpriteEffectOffset = new Vector3(0, 0, 0);
	public Vector3 collisionFxEffectoffset = new Vector3(0, 0, 0);
	public Vector3 destroyFxEffectoffset = new Vector3(0, 0, 0);

	public TowerType towerType;
	public MapObjectSwitchType mapObjectSwitchComponent;
	public float deathAlphaTime = 1.0f;
	public float bombRadius = 500f;
	public float bombPower = 100f;
	public float bombDamagePercent = 10f;

	public GameObject collisionSpriteEffectPrefab;
	public GameObject collisionFxEffectPrefab;
	public GameObject destroyFxEffectPrefab;
	public AudioClip collision_sound;

	private ShakeObject shakeObject;
	public bool destroyBomb = false;
	private tk2dTweenColor twColor;
	private tk2dSprite sprite;

	public int goalDestroyCount = 0; //미션 타워를 부수기 위해 충돌해야 하는 횟수
	public bool destroyByUserTeam = false;
	public bool destroyByComTeam = false;
	public string destroyByObjectName;

	private int currentDestroyCount = 0; //실제로 부서진 양, 화면에 출력 되는 양
	public int _InitMaxHp = 200;
	public int _InitDefence = 200;
	public int _InitPower = 1;

	public bool blockcguideline;


	protected new void Awake() {
		this.tag = "MapObject";

		Dictionary<string, int> datalist = null;
		GameDB.MapObjectPresetInfo info = null;

		// Presets are only looked up in PvE mode; in every other mode the inspector values are
		// used.
		if(UserDB.instance.selectGameMode == BattleSetupInfo.GameMode.PvE) { //파밍모드일 경우
			GameDB.GamePvEBase gameInfo = GameDB.instance.GetPvEBaseInfo(BattleController.instance.baseID);
			if(gameInfo != null)
				datalist = gameInfo.GetAllMapObjectPresetInfo();
		}

		if(datalist != null) {
			foreach (KeyValuePair<string, int> pair in datalist) {
				// The preset key must equal the GameObject's name exactly.
				if(pair.Key.Equals(this.name)) {
					info = GameDB.instance.GetMapObjectPresetInfo(pair.Value);
					break;
				}
			}
		}

		if(info != null) {
			towerType = info.towerType;
			// Hp, defence and power take only positive preset values, while the bomb values take
			// anything from zero up. A preset value of 0 therefore keeps the default hp but sets a
			// zero bomb radius or power.
			if(info.max_hp > 0) {
				_InitMaxHp = info.max_hp;
			}

			if(info.defence > 0) {
				_InitDefence = info.defence;
			}

			if(info.power > 0) {
				_InitPower = info.power;
			}

			if(info.bomb_radius > -1) {
				bombRadius = info.bomb_radius;
			}

			if(info.bomb_power > -1) {
				bombPower = info.bomb_power;
			}
		}

		statsOriginal[Battle.GP_OFFSET_ATTACK] = _InitPower;
		statsOriginal[Battle.GP_OFFSET_DEFENCE] = _InitDefence;
		statsOriginal[Battle.GP_OFFSET_ATTACK_RANGE] = 1;
		statsOriginal[Battle.GP_OFFSET_MOVE_SPEED] = 0;
		statsOriginal[Battle.GP_OFFSET_MAX_HP] = _InitMaxHp;

		// The buffed stats start as a copy of the originals.
		for(int i = 0; i < Battle.GP_STATS_COUNT; i++) {
			statsBuffed[i] = statsOriginal[i];
		}

		maxHp = _InitMaxHp;
		hp = _InitMaxHp;

		shakeObject = GetComponent<ShakeObject>();
		sprite = GetComponent<tk2dSprite>();

		// Switch towers get a MapObjectSwitchType if they lack one; otherwise the field keeps its
		// inspector value.
		if(towerType == TowerType.Switch && GetComponent<MapObjectSwitchType>() == null) {
			mapObjectSwitchComponent = gameObject.AddComponent<MapObjectSwitchType>();
		}

		base.Awake();

		// The counter starts at the goal, so with goalDestroyCount 3 the object needs three
		// qualifying hits.
		currentDestroyCount = goalDestroyCount;
	}

	public void resetSwitchMapObject() {
		ReAwake();
	}

	protected new void Start() {
		base.Start();
		// Unbeatable objects get no damage flash, so twColor stays null and OnDefence skips it.
		if(!IsUnbeatable()) {
			CreateDamagedTween();
			twColor.enabled = false;
		}
	}

	protected new void Update() {
		base.Update();

	}

	protected override void OnCollisionCommon(Actor target) {
		if(target.isCharacter) {
			PlayCollisionEffect();

			// The return value, true only for a hit that counted, is ignored here.
			UpdateDestroyCount(target);
		}
	}

	public bool UpdateDestroyCount(Actor target) {
		// A hit counts only when the goal and remaining count are both positive and that team's
		// flag is set. If destroyByObjectName is non-empty, the attacker must also have exactly
		// that name.
		if(goalDestroyCount > 0 && currentDestroyCount > 0) {
			if((destroyByComTeam && target.side == TeamSide.ComTeam) || (destroyByUserTeam && target.side == TeamSide.UserTeam)) {
				if(destroyByObjectName != null && !destroyByObjectName.Equals("") && !destroyByObjectName.Equals(target.name)) {
					return false;
				}
				
				currentDestroyCount--;

				if(hpBar && goalDestroyCount > 0) {
					// The health bar shows the remaining share, so a goal of 4 after one counted
					// hit gives a scale of 3/4 = 0.75.
					hpBar.scale = new Vector3(currentDestroyCount / (float)goalDestroyCount, 1.0f, 1.0f);
				}
				PlayCollisionEffect();

				// Once the count reaches zero, the guard above rejects any further hits.
				if(currentDestroyCount <= 0) {
					Die();
				}
				return true;
			}
		}
		return false;
	}

	private void PlayCollisionEffect() {
		if(shakeObject != null) {
			shakeObject.Shake();
		}

		if(collisionSpriteEffectPrefab != null) {
			EffectManager.Inst.PlayEffect(collisionSpriteEffectPrefab, transform.position+collisionSpriteEffectOffset, null);
		}

		if(collisionFxEffectPrefab != null) {
			EffectManager.Inst.PlayFxEffect(collisionFxEffectPrefab, transform.position+collisionFxEffectoffset, true, false, 5);
		}
	}

	//액션 열때 액션
	public virtual void DoAction() {
		// Act is entered and immediately ended, which also clears both collision counters.
		controlState = ControlState.Act;
		EndAction();
	}

	//액션 끝날 때 처리
	protected void EndAction() {
		controlState = ControlState.End;
		collisionCount = 0;
		oppCollisionCount = 0;
	}

	protected override void OnDie() {
		if(destroyFxEffectPrefab != null) {
			GameObject vfx = EffectManager.Inst.PlayFxEffect(destroyFxEffectPrefab, bottomPos + destroyFxEffectoffset, true, false, 5);
			if(vfx) {
				CommonTools.ResetParticleSystemShader(vfx);
			}
		}

		// The collider is switched off at once, so the dying object stops taking collisions during
		// the fade.
		collider.enabled = false;

		StartCoroutine(Explosion());

		if(destroyBomb) {
			// The bitwise NOT excludes the Default and 3DObject layers and includes every other
			// layer.
			int layerMask = ~LayerMask.GetMask("Default","3DObject");
			Collider[] cols = Physics.OverlapSphere(transform.position, bombRadius, layerMask);

			foreach (Collider col in cols) {
				if(col.gameObject.rigidbody) {
					// The force is bombPower × 10000 and falls off over bombRadius, so the default
					// power of 100 gives 1,000,000.
					col.gameObject.rigidbody.AddExplosionForce(bombPower*10000f, transform.position, bombRadius);
				}

				// Actors in range are attacked whether or not they have a rigidbody.
				Actor ac = col.GetComponent<Actor>();
				if(ac) {
					this.Attack(ac, AttackType.AttackType_Bomb, default(AttackInfo), bombDamagePercent);
				}
			}
		}

		//SwitchMapObject는 알파 처리 후 SwitchMapObjectComTeam으로 교체되므로 Destroy 처리를 하지 않고 슬리핑
		if(towerType != TowerType.Switch) {
			// Destruction waits one second beyond the fade so Explosion can finish; with
			// deathAlphaTime 1, the object is destroyed after 2 seconds.
			Destroy(gameObject, deathAlphaTime + 1);
		}
	}

	IEnumerator Explosion() {
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		tk2dSprite baseSprite = null;

		Transform baseXform = transform.Find("Base");
		Transform flag = transform.Find("SwitchMapObjComTeamImg");

		if(baseXform != null) {
			baseSprite = baseXform.GetComponent<tk2dSprite>();
		}

		if(flag != null) {
			flag.GetComponent<TweenAlpha>().enabled = true;
			flag.GetComponent<TweenAlpha>().Reset();
			flag.GetComponent<TweenAlpha>().Play(true);
		}

		float time = 0f;
		// Alpha falls linearly over deathAlphaTime, so at 0.5 s of a 1 s fade it is 0.5. The Base
		// child sprite fades with the main sprite when it exists.
		while(time <= deathAlphaTime) {
			float spriteAlpha = Mathf.Lerp(1f, 0f, time / deathAlphaTime);
			_ApplySpriteAlpha(sprite, spriteAlpha);
			_ApplySpriteAlpha(baseSprite, spriteAlpha);

			time += Time.deltaTime;
			yield return null;
		}
		yield return null;

		// Switch towers are not destroyed; instead they fade back in through ShowMapObject.
		if(towerType == TowerType.Switch) {
			ShowMapObject();
		}
	}

	public void ShowMapObject() {
		// This reuses an existing alpha tween, or else creates a one-shot 0-to-1 tween that lasts
		// half a second and ignores time scale.
		tk2dTweenAlpha comp = GetComponent<tk2dTweenAlpha>();
		if(comp != null) {
			comp.enabled = true;
			comp.Reset();
			comp.duration = 0.5f;
			comp.Play(true);
		}
		else {
			comp = gameObject.AddComponent<tk2dTweenAlpha>();
			comp.ignoreTimeScale = true;
			comp.style = UITweener.Style.Once;
			comp.from = 0.0f;
			comp.to = 1.0f;
			comp.duration = 0.5f;
			comp.Play(true);
		}

		Transform flag = transform.Find("SwitchMapObjComTeamImg");
		if(flag != null) {
			flag.GetComponent<TweenAlpha>().enabled = true;
			flag.GetComponent<TweenAlpha>().delay = 1;
			flag.GetComponent<TweenAlpha>().duration = 2;
			// The flag tween plays in reverse, after a 1 s delay, over 2 s.
			flag.GetComponent<TweenAlpha>().Play(false);
		}
	}

	private static void _ApplySpriteAlpha(tk2dSprite sprite, float alpha) {
		if(sprite == null) { return; }
		Color color = sprite.color;
		color.a = alpha;
		sprite.color = color;
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		if(collision_sound) {
			SoundManager.Inst.Play(collision_sound);
		}
		base.OnCollisionEnter(collision);
	}

	protected override void OnDefence(Actor attacker, AttackType attackType, ref int damage) {
		base.OnDefence(attacker, attackType, ref damage);

		// twColor exists only if Start created it for a beatable object.
		if(twColor) {
			twColor.enabled = true;
			twColor.Play(true);
			twColor.Reset();
		}
	}

	private void CreateDamagedTween() {
		if(twColor == null) {
			twColor = gameObject.AddComponent<tk2dTweenColor>();
			// The curve alternates between 0 and 1 every 0.125, so during the 0.5 s tween the
			// colour peaks four times and ends back on the starting colour.
			twColor.animationCurve = new AnimationCurve(new Keyframe(0f, 0f),
			                                            new Keyframe(0.125f, 1f), 
			                                            new Keyframe(0.250f, 0f), 
			                                            new Keyframe(0.375f, 1f), 
			                                            new Keyframe(0.500f, 0f), 
			                                            new Keyframe(0.625f, 1f), 
			                                            new Keyframe(0.750f, 0f), 
			                                            new Keyframe(0.875f, 1f), 
			                                            new Keyframe(1f, 0f));
			twColor.duration = 0.5f;
			// The start colour comes from the sprite fetched in Awake, so the object needs a
			// tk2dSprite.
			twColor.from = sprite.color;
			twColor.to = new Color32(255, 179, 98, 255);
		}
	}

	public bool checkTornado() {
		bool check = false;
		if(UserDB.instance.selectGameMode == BattleSetupInfo.GameMode.PvE) {
			GameDB.MapFeatureInfo mapFeatureinfo = null;
			GameDB.GamePvEBase gameInfo = GameDB.instance.GetPvEBaseInfo(BattleController.instance.baseID);
			if(gameInfo != null)
				mapFeatureinfo = GameDB.instance.GetMapFeatureInfo(gameInfo.map_feature_id);

			if(mapFeatureinfo != null) {
				if(BattleController.instance.curAttackSide == TeamSide.ComTeam) {
					int turn = BattleController.instance.curTurn;
					int turnSec = 0;
					// The tornado applies only on the computer team's attack turn, when the
					// feature type is 3 and either condition slot has type 5. That slot's minimum
					// value is the turn interval, so an interval of 3 triggers on turns 3, 6 and
					// 9, and an interval of 0 never triggers.
					if(mapFeatureinfo.mapfeature_type == 3) {
						if(mapFeatureinfo.condition_type1 == 5) {
							turnSec = mapFeatureinfo.condition_value_min1;
						}
						else if(mapFeatureinfo.condition_type2 == 5) {
							turnSec = mapFeatureinfo.condition_value_min2;
						}

						if(turnSec != 0 && turn % turnSec == 0) {
							check = true;
						}
					}

				}
			}
		}

		return check;
	}

	public void OnTornadoBuff() {
		BattleController.instance.battleCamera.PlayCameraZoom(1f,0.3f);
		// Reads leader skill 2201 and gives every computer-team character a buff of that type with
		// value 100 and turns from GetTurn(100).
		GameDB.LeaderSkillInfo lsi = GameDB.instance.GetLeaderSkillInfo(2201);
		foreach(KeyValuePair<long,Character> pair in BattleController.instance.comTeam.characters) {
				pair.Value.AttachBuff(new Buff((BuffType)lsi.buff_type, 100, lsi.GetTurn(100), 4254, this.side), true);
		}
	}

	public void showDestroyMsg(Actor _killer, Character _originalKiller) {
		StartCoroutine(showTitle(_killer, _originalKiller));
	}

	IEnumerator showTitle(Actor _killer, Character _originalKiller) {
		// A notice appears only when the killer is a character.
		if(_killer != null && _killer.AsCharacter != null) {
			int characterId = _killer.AsCharacter.characterId;
			//오브젝트를 캐릭터가 파괴한 경우
			//MapObject팀과 destryer팀이 같은 경우 origianlKiller를 가져오고 그렇지 않을 경우 적캐릭터가 파괴한 것(characterId그대로 사용)
			if(team.side == _killer.side && _originalKiller != null) {
				characterId = _originalKiller.characterId;
			}

			GameDB.CharacterInfo _info = GameDB.instance.GetCharacterInfo(characterId);

			GameObject killerNoticePrefab = Resources.Load("Prefabs/UI/Battle/SwitchMapObjectKillerNotice") as GameObject;
			if(killerNoticePrefab != null) {
				UIRoot uiRoot = UIRoot.list[0];
				Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
				GameObject killerNotice = CommonTools.AddChild(uiCamera.gameObject, killerNoticePrefab, false);
				SoundManager.Inst.Play("NAME_CARD");

				//출력 Y값 설정
				int _id = killerNotice.GetInstanceID();
				if(BattleController.instance.killerNoticeList.Contains(_id)){
					if(killerNotice != null)
						Destroy(killerNotice);

					yield break;
				}else{
					BattleController.instance.killerNoticeList.Add(_id);
				}

				// The list size sets the notice's vertical slot.
				int count = BattleController.instance.killerNoticeList.Count;

				float posY = 73.0f;
				// Notices stack downward by 73 each: count 1 sits at y 227, and count 3 sits at
				// 227 - 146 = 81.
				if(count < 2) {
					posY = 0;
				}
				killerNotice.transform.localPosition = new Vector3(15.0f,227.0f-posY*(count-1),0.0f); //skill_info의 개별 notice 출력일 때 처리 
				killerNotice.transform.FindChild("Contents/name").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("TOWER_KILLER_NOTICE1"), _info.name);
				killerNotice.transform.FindChild("Contents/Label").GetComponent<UILabel>().text = Localization.instance.Get("TOTEM_KILLER_NOTICE");
				killerNotice.GetComponentInChildren<UITexture>().mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(_info.illust) as Texture;
				killerNotice.GetComponentInChildren<UITexture>().color = _info.GetIllustRGB();
				yield return new WaitForSeconds(0.16f);
				killerNotice.transform.FindChild("highlight").gameObject.SetActive(true);
				// After a further 3.8 s, the id leaves the list, which frees its slot for later
				// notices.
				yield return new WaitForSeconds(3.8f);

				if(BattleController.instance.killerNoticeList.Contains(_id)){
					BattleController.instance.killerNoticeList.Remove(_id);
				}
			}
		}
		yield return null;
	}
}
