/*
 * Shows a loading screen with asset-bundle images and a random tip. It then loads
 * "BattleTestScene" in the background while a bar fills over a fixed two seconds. Scene activation
 * is held back until the bar reads 100%, so the screen stays up at least that long whatever the
 * real load progress. GetMapInfo turns the GAME_MODE preference into the map data for the chosen
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AsyncLoadingScene : MonoBehaviour {

    public UIPanel          lodingPanel;
    public UITexture        bg;
    public UITexture        character;
    public GameObject       indicator;
    public UISlider         slider;
    public UILabel          textScript;
    public UILabel          TipLabel;

	// Use this for initialization
	IEnumerator Start () {
        lodingPanel.gameObject.SetActive(true);
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("loading_bg") as Texture;
		character.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("loading_character") as Texture;
		CommonTools.Log("asyncload");
		#region 로딩 전 음악 정지
		// Music is stopped before the battle scene begins loading.
		BGMPlayer.StopMusic();
		#endregion

		textScript.text = string.Empty;
		slider.sliderValue = 0f;

		yield return StartCoroutine(LoadBattleScene());

	}

	IEnumerator AssetBundleReload()
	{
		yield return StartCoroutine(AssetBundleManager.instance.ReloadAssetbundles());
		yield return new WaitForEndOfFrame();
	}

    IEnumerator LoadBattleScene()
    {
		indicator.SetActive(false);
        List<GameDB.LoadingTip> list = GameDB.instance.GetLoadingTipList();
        // The upper bound is exclusive, so r is a valid index; an empty tip list makes list[r]
        // throw.
        int r = Random.Range(0, list.Count);
        TipLabel.text = list[r].text;

        AsyncOperation async = Application.LoadLevelAsync("BattleTestScene");
        // Holding activation keeps the new scene from replacing this one while the timed bar is
        // still filling.
        async.allowSceneActivation = false;
        #region 로딩화면 속도 조절
        float time = 0;
        while (time < 2f)
        {
            time = time + Time.deltaTime;
            // e.g. 1.0 second elapsed shows 50%. The last frame can overshoot 2 seconds, so the
            // next lines set the display to exactly 100%.
            textScript.text = (int)(time / 2f * 100) + "%";
            slider.sliderValue = time / 2f;
            yield return null;
        }
        #endregion
        textScript.text = "100%";
        slider.sliderValue = 1f;
        yield return null;

        async.allowSceneActivation = true;

        // Waits until the load finishes and the new scene is activated.
        yield return async;
    }

	GameDB.MapInfo GetMapInfo() {
		int mapID = 1;

		// Modes are matched by their enum names as strings; an empty or unknown mode falls through
		// to map 9999.
		string str = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
		if( str == BattleSetupInfo.GameMode.PvE.ToString() )
		{
			int baseID		= MemPlayerPrefs.instance.GetInt("selectedBaseID");
			mapID = GameDB.instance.GetPvEBaseInfo(baseID).mapID;
		}
		else if( str == BattleSetupInfo.GameMode.Maze.ToString() )
		{
			int baseID		= MemPlayerPrefs.instance.GetInt("selectedBaseID");
			mapID = GameDB.instance.GetMazeBase(baseID).mapID;
		}
		else if( str == BattleSetupInfo.GameMode.Dungeon.ToString() )
		{
			int regionID	= MemPlayerPrefs.instance.GetInt("selectedRegionID");
			// The Dungeon difficulty is read from the "selectedBaseID" key.
			int difficulty	= MemPlayerPrefs.instance.GetInt("selectedBaseID");
			mapID = GameDB.instance.GetDungeonStageInfo(regionID, difficulty).map_id;
		}
        //BigBoss		
        else if (str == BattleSetupInfo.GameMode.RaidBossBattle.ToString())
        {
            // The raid map is found in three steps: the boss id gives the giant boss record, that
            // gives its battle setup, and that gives the map id.
            GameDB.BigBossInfo giantBossInfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
            GameDB.BattleSetupInfo battle_id = GameDB.instance.GetBattleSetupInfo(giantBossInfo.battle_id);
            mapID = battle_id.map_id;
        }
		else if( str == BattleSetupInfo.GameMode.GuildDungeon.ToString() )
		{
			int baseID		= MemPlayerPrefs.instance.GetInt("selectedBaseID");
			mapID = GameDB.instance.GetGuildDungeonInfo(baseID).map_id;
		}
		else {
			mapID = 9999;
        }


		return GameDB.instance.GetMapInfo(mapID);

	}
    
}
