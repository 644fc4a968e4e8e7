/*
 * Stages the scripted intro battle. Start loads the intro map and spawns a fixed five-member user
 * team and five computer-team knights. It leaves the map's dead decoration objects in their death
 * pose, and LoadDragon brings in the boss after a one-second delay. The public Intro* methods and
 * the IntroCallDragonAction coroutine are cue points that drive dialogue, enemy-actor effects,
 * camera zoom and shakes, and the dragon's entrance. They work on the state that Start and
 * LoadDragon leave behind: myTeam, myTeamOrgPosition, objBlueDragon and dragon. Outside callers
 * reach these cues through the static inst, and the dragon cues only work once LoadDragon has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroActionManager : MonoBehaviour {
	/// <summary>
	/// Serializable so each shake can be tuned in the Inspector; its three fields are passed in
	/// order as the time, delta_x and speed arguments of battleCamera.PlayShake.
	/// </summary>
	[System.Serializable]
	public class ShakeInfo
	{
		public float time; // sec
		public float delta_x;
		public int speed;
	}	
	/// <summary>
	/// Number of dead map objects to freeze; Start looks up names for i = 1 through this count.
	/// </summary>
	const int deadManCount = 2;
	/// <summary>
	/// Used as a numeric format string for the loop counter, so its trailing zeros are digit
	/// placeholders: i = 1 yields "MapObject_Dead_DP_01" and i = 2 yields "MapObject_Dead_DP_02".
	/// </summary>
	const string deadmanObjectName = "MapObject_Dead_DP_00";
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one reachable here.
	/// </summary>
	public static IntroActionManager inst;
	public GameObject destroyObjects;
	/// <summary>
	/// Filled by Start with exactly five characters; slot order is the order used by dialogue and
	/// the push-back tween, not the respawn order.
	/// </summary>
	public Character[] myTeam;	
	/// <summary>
	/// Assigned in the Inspector; index 0 is used by IntroBeelzebubWarpIn and index 1 by
	/// IntroAstarothAction and DisappearActor1, so at least two entries are needed.
	/// </summary>
	public GameObject[] enemyActors;	
	public GameObject characterDialogueBoxPrefab;

	// for dragon
	public GameObject roarEffect;

	public ShakeInfo ImpactShake;
	public ShakeInfo AppearShake;
	public ShakeInfo RoarShake;
	public ShakeInfo EarthQuakeShake;
	public ShakeInfo FireShake;

	private GameObject objBlueDragon;
	private Dragon dragon;	
	/// <summary>
	/// World positions of myTeam captured right after spawning, indexed like myTeam;
	/// IntroCallDragonAction tweens the team toward them after the dragon lands.
	/// </summary>
	private Vector3[] myTeamOrgPosition;
	private Map map;
	
	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		//Map Load
		string mapId = "IntroMap01";
		// The loaded asset is only a template; the Map component is taken from the instantiated
		// copy.
		GameObject go = AssetBundleManager.instance.LoadMapAsset (mapId) as GameObject;
		map = (Instantiate (go) as GameObject).GetComponent<Map>();
		go.name = mapId;

		BattleController.instance.objPanelTopLeft.SetActive (false);
		BattleController.instance.objPanelBottomRight.SetActive (false);
		
		// Processes game play.
		map = GameObject.FindGameObjectWithTag ("Map").GetComponent<Map> ();

		Character tempChar = null;
		Transform compos = GameObject.FindGameObjectWithTag ("UserTeam").transform.FindChild ("Characters");
		// Each member is loaded, placed at a user respawn point, parented under the UserTeam
		// Characters node, initialized at level 50 on the user side and turned to face -1
		// horizontally. Respawn indices go 0, 3, 2, 4, 1 for slots 0 to 4.
		myTeam = new Character[5];
				
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_archangel"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetUserTeamRespawn (0);
		myTeam [0] = tempChar;
		tempChar.transform.parent = compos;
		//                                Charid,charOid,  teamSide,     level,  tier, add, transcend_cnt, skill_level, is_remain 
		tempChar.InitializeCharacterBasicInfo (2595, 0L, TeamSide.UserTeam, 50, 1, 0, 0, 0, false, 0, null);
		tempChar.SetCharacterHDirection (-1f);
		tempChar.name = "MyCharacter0";
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_blackwizard_cassiopeia"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetUserTeamRespawn (3);
		myTeam [1] = tempChar;
		tempChar.transform.parent = compos;
		
		//                                Charid,charOid,  teamSide,     level,  tier, add, transcend_cnt, skill_level, is_remain 
		tempChar.InitializeCharacterBasicInfo (1164, 0L, TeamSide.UserTeam, 50, 1, 0, 0, 0, false, 0, null);
		tempChar.SetCharacterHDirection (-1);
		tempChar.name = "MyCharacter1";
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_wizard_sif"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetUserTeamRespawn (2);
		myTeam [2] = tempChar;
		tempChar.transform.parent = compos;
		
		//                                Charid,charOid,  teamSide,     level,  tier, add, transcend_cnt, skill_level, is_remain 
		tempChar.InitializeCharacterBasicInfo (1294, 0L, TeamSide.UserTeam, 50, 1, 0, 0, 0, false, 0, null);
		tempChar.SetCharacterHDirection (-1);
		tempChar.name = "MyCharacter2";
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_pedasus"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetUserTeamRespawn (4);
		myTeam [3] = tempChar;
		tempChar.transform.parent = compos;
		
		//                               Charid,charOid,  teamSide,     level,  tier, add, transcend_cnt, skill_level, is_remain 
		tempChar.InitializeCharacterBasicInfo (1014, 0L, TeamSide.UserTeam, 50, 1, 0, 0, 0, false, 0, null);
		tempChar.SetCharacterHDirection (-1);
		tempChar.name = "MyCharacter3";
		
		
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_wizard_titan"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetUserTeamRespawn (1);
		myTeam [4] = tempChar;
		tempChar.transform.parent = compos;
		
		//                               Charid,charOid,  teamSide,     level,  tier, add, transcend_cnt, skill_level, is_remain 
		tempChar.InitializeCharacterBasicInfo (2584, 0L, TeamSide.UserTeam, 50, 1, 0, 0, 0, false, 0, null);
		tempChar.SetCharacterHDirection (-1);
		tempChar.name = "MyCharacter4";
		
		//  컴퓨터팀 생성
		Transform comEnemycompos = GameObject.FindGameObjectWithTag ("ComTeam").transform.FindChild ("Characters");
		// Five identical computer-team knights fill respawns 0 to 4; they are not kept in myTeam
		// or enemyActors, so the intro cues never address them directly.
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_spectreknight"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetComTeamRespawn (0);
		tempChar.transform.parent = comEnemycompos;
		tempChar.InitializeCharacterBasicInfo (20732, 0L, TeamSide.ComTeam, 0, 1, 0, 0, 0, false, 0, null);
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_spectreknight"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetComTeamRespawn (1);
		tempChar.transform.parent = comEnemycompos;
		tempChar.InitializeCharacterBasicInfo (20732, 0L, TeamSide.ComTeam, 0, 1, 0, 0, 0, false, 0, null);
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_spectreknight"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetComTeamRespawn (2);
		tempChar.transform.parent = comEnemycompos;
		tempChar.InitializeCharacterBasicInfo (20732, 0L, TeamSide.ComTeam, 0, 1, 0, 0, 0, false, 0, null);
		
		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_spectreknight"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetComTeamRespawn (3);
		tempChar.transform.parent = comEnemycompos;
		tempChar.InitializeCharacterBasicInfo (20732, 0L, TeamSide.ComTeam, 0, 1, 0, 0, 0, false, 0, null);

		tempChar = ((GameObject)Instantiate (AssetBundleManager.instance.LoadCharacterAsset ("prefab_knight_spectreknight"))).AddComponent<Character> ();
		tempChar.transform.localPosition = map.GetComTeamRespawn (4);
		tempChar.transform.parent = comEnemycompos;
		tempChar.InitializeCharacterBasicInfo (20732, 0L, TeamSide.ComTeam, 0, 1, 0, 0, 0, false, 0, null);

		// Recorded after every member is placed and parented, so these are the final spawn
		// positions.
		myTeamOrgPosition = new Vector3[myTeam.Length];

		for (int i = 0; i < myTeamOrgPosition.Length; i++) 
		{
			myTeamOrgPosition [i] = myTeam [i].transform.position;
		}

		// The respawn markers are hidden once all characters have been placed from them.
		GameObject respawns = map.transform.Find ("Respawns").gameObject;
		if (respawns)
		{
			respawns.SetActive(false);
		}

		// Looks up each numbered dead object by name and leaves it in its death pose; names not
		// found in the scene are skipped.
		for (int i = 1; i <= deadManCount; i++) 
		{
			string objName = i.ToString(deadmanObjectName);

			GameObject objMapObject = GameObject.Find(objName);
			if (null != objMapObject)
			{
				UIAnimationCharacter ani = objMapObject.GetComponent<UIAnimationCharacter>();
				ani.PlayDeadAnimationAndStay();
			}
		}
		
		BattleController.instance.SetWinConditionText(Localization.Localize ("BATTLE_WINCONDITION_DEFAULT"));

		// The dragon loads in the background; Start returns before it exists.
		StartCoroutine (LoadDragon ());
		
		// Reports the prologue tutorial step to the Tapjoy and AppsFlyer SDKs through
		// ExternalSDKManager.
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Player", "Tutorial prologue", 1L);
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("af_tutorial_completion", "Tutorial prologue", 1L);
	}

	/// <summary>
	/// Waits one second, then instantiates the tutorial blue dragon boss and caches its Dragon
	/// component; until this finishes, objBlueDragon and dragon are null and the dragon cues cannot
	/// run. If an "EsTest" object exists, it is sent "SM" before and after the load.
	/// </summary>
	IEnumerator LoadDragon()
	{
		GameObject estest = GameObject.Find ("EsTest");
		yield return new WaitForSeconds (1f);
		if (null != estest)
		{
			CommonTools.Log("LoadDragon 1");
			estest.SendMessage ("SM");
		}
		objBlueDragon = Instantiate (AssetBundleManager.instance.LoadBossAsset("prefab_raidboss_bluedragon_tutorial")) as GameObject;
		dragon = objBlueDragon.GetComponent<Dragon> ();
		if (null != estest)
		{
			CommonTools.Log("LoadDragon 2");
			estest.SendMessage ("SM");
		}
	}	
	
	/// <summary>
	/// Lazily creates one dialogue box per character under the HUD root and reuses it on later
	/// calls. The text and follow target are re-set on each call; empty or destroyed slots are
	/// skipped.
	/// </summary>
	void CharacterDialogue(int myTeamIndex, string text)
	{
		if (myTeam [myTeamIndex]) {
			if(myTeam[myTeamIndex].dialogueBox == null)
			{
				GameObject box = NGUITools.AddChild(HUDRoot.go,characterDialogueBoxPrefab);
				myTeam[myTeamIndex].dialogueBox = box.GetComponent<CharacterDialogueBox>();
			}
			myTeam[myTeamIndex].dialogueBox.SetLabel(text, true);
			myTeam[myTeamIndex].dialogueBox.SetTarget(myTeam[myTeamIndex].transform);
		}
	}
	
	/// <summary>
	/// The shake, the roar effect and the roar animation all start on the same frame; the effect is
	/// parented to the battle camera so it moves with the shaking view.
	/// </summary>
	void DragonRoar()
	{
		BattleController.instance.battleCamera.PlayShake (RoarShake.time, RoarShake.delta_x, RoarShake.speed, false);

		// effect
		CommonTools.AddChild(BattleController.instance.battleCamera.gameObject, roarEffect, true);
		dragon.Roar ();
	}	
	
	/// <summary>
	/// Plays the buff effect on enemy actor 1 and enables its alpha tween; IntroCallDragonAction
	/// calls this first, so the actor's effect plays as the dragon is summoned.
	/// </summary>
	void DisappearActor1()
	{
		if (enemyActors [1] != null) 
		{
			EffectManager.PlayFxEffect("BuffEffect", enemyActors[1].transform, Vector3.zero, true);

			tk2dTweenAlpha tw = enemyActors [1].GetComponent<tk2dTweenAlpha> ();
			tw.enabled = true;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	
	public void IntroCharacterAction01()	
	{
		// Shows "! ! !" over every present team member, which also creates the dialogue boxes that
		// IntroHideCharacterDialogue relies on.
		for (int i=0; i< myTeam.Length; i++) 
		{
			CharacterDialogue(i, "! ! !");
		}		
	}

	public void IntroHideCharacterDialogue()
	{
		// Must follow IntroCharacterAction01, because a present member whose dialogueBox was never
		// created has no box to hide.
		for (int i=0; i<myTeam.Length; i++) 
		{
			if ( myTeam[i] )
				myTeam[i].dialogueBox.Hide();
		}
	}
	
	public void IntroBeelzebubWarpIn()
	{
		// Same effect-and-tween pattern as DisappearActor1, applied to enemy actor 0.
		if (enemyActors [0] != null) 
		{
			EffectManager.PlayFxEffect("BuffEffect", enemyActors[0].transform, Vector3.zero, true);
			
			tk2dTweenAlpha tw = enemyActors [0].GetComponent<tk2dTweenAlpha> ();
			tw.enabled = true;
		}		
	}
	
	/// <summary>
	/// Switches enemy actor 1 to its "ready" animation; the actor must be present and carry a
	/// tk2dAnimatedSprite.
	/// </summary>
	public void IntroAstarothAction()
	{
		tk2dAnimatedSprite ani1 = enemyActors[1].GetComponent<tk2dAnimatedSprite>();
		ani1.Play("ready");
	}	
	
	/// <summary>
	/// Must be run with StartCoroutine and needs LoadDragon to have finished. Timeline: actor 1's
	/// effect and tween start at 0 s, the camera zooms at 1.2 s, and the dragon is activated and
	/// appears at 2.7 s. The landing shake and team push-back come appearLandTiming later, and the
	/// roar 0.3 s after that; with appearLandTiming = 1 the roar is at 4.0 s.
	/// </summary>
	public IEnumerator IntroCallDragonAction()
	{
		DisappearActor1 ();
		
		yield return new WaitForSeconds(1.2f);
		
		BattleController.instance.battleCamera.PlayCameraZoom (1.5f, 0.3f);
		
		yield return new WaitForSeconds(1.5f);
		objBlueDragon.SetActive (true);
		dragon.Appear ();		
		
		yield return new WaitForSeconds(dragon.appearLandTiming);
		
		BattleController.instance.battleCamera.PlayShake (AppearShake.time, AppearShake.delta_x, AppearShake.speed, false);

		// 아군 캐릭터들은 잠시 밀림 연출
		for (int i = 0; i < myTeam.Length; i++) 
		{
			// Each member plays its damage animation and glides for 0.5 s toward its recorded
			// spawn position; colliders are turned off and are not turned back on here.
			if (myTeam[i])
			{
				myTeam[i].collider.enabled = false;
				myTeam[i].SetCharacterHDirection( -1f );
				myTeam[i].aniSprite.Play("damage");

				TweenPosition twPos = TweenPosition.Begin(myTeam[i].gameObject, 0.5f, myTeamOrgPosition[i]);
				twPos.method = UITweener.Method.EaseIn;
			}
		}
	
		yield return new WaitForSeconds(0.3f);
		DragonRoar ();

		// Reports the end of the dragon cue so the tutorial controller can check its clear
		// condition; skipped when no tutorial controller is set.
		if (null != BattleController.instance.tutorialController)
		{
			BattleController.instance.tutorialController.ClearCheck(TutorialData.ClearCheckTiming.IntroCallDragonEnd);
		}

	}
}
