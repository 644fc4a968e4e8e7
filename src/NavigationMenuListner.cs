/*
 * Drives one icon in the navigation menu: its selected look and the scene loads its buttons
 * trigger. Awake caches the image button, the button message, and their original sprite and
 * function name. Clicking an icon with isSelectedWhenClick set asks NavigationMenuManager.inst to
 * call OnSelected on it and OnUnselected on the other such icons. Update then applies the pending
 * look once. Most Load methods pass a scene name to CommonTools.LoadLevel, some after a tutorial
 * check, a balance check or a server request.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationMenuListner : MonoBehaviour
{
    public bool isSelectedWhenClick;
    public string sceneNameForSelectedIcon;

    private UIImageButton imageButton; //이미지 버튼
    private UIButtonMessage buttonMessage; //메세지
    private UISprite bgSprite;   //배경 스프라이트?
    private string normalSpriteName;
    private string functionName;
    private bool isSelected;   //선택 되었는지?
    /// <summary>
    /// Starts true so Update changes nothing until OnSelected or OnUnselected marks a change as
    /// pending.
    /// </summary>
    private bool isUpdated = true;

    private void Awake()
    {
        imageButton = GetComponent<UIImageButton>();
        buttonMessage = GetComponent<UIButtonMessage>();

        if (imageButton)
        {
            // Requires a child named Background that carries a UISprite. Update keeps its sprite
            // equal to the button's normal sprite.
            bgSprite = imageButton.transform.FindChild("Background").GetComponent<UISprite>();
            // The original sprite and function name are saved because Update overwrites both while
            // selected and restores them when deselected.
            normalSpriteName = imageButton.normalSprite;
        }

        if (buttonMessage)
        {
            functionName = buttonMessage.functionName;
        }
    }

    private void OnClick()
    {
        if (isSelectedWhenClick)
        {
            // Passes this object's name, and the manager matches icons by name, so icon names must
            // be unique within the grid.
            NavigationMenuManager.inst.OnSelectedItem(name);
        }
    }

    private void Update()
    {
        // Work happens only once per change, because isUpdated is set again at the end.
        if (imageButton && !isUpdated)
        {
            if (isSelected)
            {
                // While selected, the normal and hover sprites both use the pressed sprite, and
                // the button message is left with an empty function name.
                imageButton.normalSprite = imageButton.pressedSprite;
                imageButton.hoverSprite = imageButton.pressedSprite;
                if (bgSprite)
                    bgSprite.spriteName = imageButton.normalSprite;
                if (buttonMessage)
                    buttonMessage.functionName = string.Empty;
            }
            else
            {
                imageButton.normalSprite = normalSpriteName;
                imageButton.hoverSprite = normalSpriteName;
                if (bgSprite)
                    bgSprite.spriteName = imageButton.normalSprite;
                if (buttonMessage)
                    buttonMessage.functionName = functionName;
            }

            isUpdated = true;
        }
    }

    public void OnSelected()
    {
        isUpdated = false;
        isSelected = true;
    }

    public void OnUnselected()
    {
        isUpdated = false;
        isSelected = false;
    }





    public void LoadPvEScene()
    {
        // The PvE tutorial clear check runs only while a tutorial is active.
        if (FETutorial.IsActive())
        {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickPvEMenu);
        }

        CommonTools.LoadLevel("PvE");
    }

    public void LoadTestScene()
    {
        CommonTools.LoadLevel("UnitMgrScene_old");
    }

    public void LoadPvPWarScene()
    {
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickPvPMenu);
        CommonTools.LoadLevel("PVPWarMainScene");
    }

    public void LoadBossRaidScene()
    {
        // 117892 에서 보스 ID가 0으로 처리되는것이 확인되어 아마도 붉은 보스를 죽이면 배틀 서버가 죽었을때 같은 에러(-10002) 일꺼라고 추측 
        if (UserDB.instance.bossRaidInfo.raid_srl < 0)
        {
            // A negative raid_srl keeps the player in place with an error popup instead of loading
            // the raid scene.
            CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_UNKNOWN"), UIPopupType.OK);
            
            return;
        }

        CommonTools.LoadLevel("BossRaidScene");
    }

    public void LoadArenaScene()
    {
        // Only a value of exactly 1 opens the arena; any other value shows the coming-soon popup.
        if (GameDB.instance.GetBalanceSettingValue("arena_enabled") != 1)
        {
            CommonTools.MessageBox(Localization.instance.Get("UPDATE_COMING_SOON"), UIPopupType.OK);
            return;
        }

        CommonTools.LoadLevel("ArenaMainScene");
    }

    public void LoadItemShopScene()
    {
        ItemShopUI.Show(ITEMSHOPCATEGORY.CRYSTAL);
    }

    public void LoadMazeScene()
    {
        CommonTools.LoadLevel("Maze");
    }

    public void LoadMyFriendScene()
    {
        CommonTools.LoadLevel("Friend");
    }

    public void LoadGiftBoxScene()
    {
        CommonTools.LoadLevel("GiftBox");
    }

    public void GoHomeScene()
    {
        // Both saved keys are removed before loading MainMenu with its extra flags.
        MemPlayerPrefs.instance.DeleteKey("LastBattleRegion");
        MemPlayerPrefs.instance.DeleteKey("UnitManager.OpenCharacterSrl");
        CommonTools.LoadLevel("MainMenu", false, true);
    }

    public void LoadGuildShopScene()
    {
        ItemShopUI.Show(ITEMSHOPCATEGORY.GUILD);
    }

	public void LoadHonorShopScene()
	{
		ItemShopUI.Show(ITEMSHOPCATEGORY.HONOR_SHOP);
	}

    #region 캐릭터 메뉴
    public static void ShortCutSellCharacterScene()
    {
        CommonTools.LoadLevel("UnitSellingScene");
    }

    public static void ShortCutCharacterTrainingScene()
    {
        CommonTools.LoadLevel("UnitTrainingScene");
    }

    public static void ShortCutWeaponScene()
    {
        CommonTools.LoadLevel("Weapon");
    }
    
    public void Back()
    {
        CommonTools.BackToLastLevel();
    }

    private void LoadUnitMgrScene()
    {
        string s1 = Application.loadedLevelName;

        // From the four unit sub-scenes, the manager scene loads with false and skips the tutorial
        // check. From anywhere else, the check runs before the default load.
        if (s1 == "UnitSellingScene" || s1 == "UnitTrainingScene" || s1 == "CharacterStrength" || s1 == "CharacterFusion")
        {
            CommonTools.LoadLevel("UnitMgrScene", false);
        }
        else
        {
            if (FETutorial.IsActive())
            {
                FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickUnitMgrMenu);
            }

            CommonTools.LoadLevel("UnitMgrScene");
        }
    }

    private void LoadSellCharacterScene()
    {
        CommonTools.LoadLevel("UnitSellingScene", false);
    }

    private void LoadCharacterTrainingScene()
    {
        CommonTools.LoadLevel("UnitTrainingScene", false);
    }
    #endregion
    #region 무기 메뉴
    private void LoadWeaponScene()
    {
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickWeaponMenu);
        CommonTools.LoadLevel("Weapon");
    }

    /// <summary>
    /// Differs from LoadWeaponScene only by passing false as LoadLevel's second argument, as do the
    /// other paired loaders.
    /// </summary>
    private void LoadWeaponSceneWithoutPush()
    {
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickWeaponMenu);
        CommonTools.LoadLevel("Weapon", false);
    }

    private void LoadSoulStoneScene() {
        CommonTools.LoadLevel("SoulStone");
    }
    #endregion
    #region 캐릭터 메뉴
    private void LoadRandomCharacterScene()
    {
        CommonTools.LoadLevel("RandomCharacter");
    }

    private void LoadRandomCharacterSceneWithoutPush()
    {
        CommonTools.LoadLevel("RandomCharacter", false);
    }


    // 무기 강화(No leveling scene)
    private void LoadCharacterStrengthScene()
    {
        CommonTools.LoadLevel("CharacterStrength", false);
    }

    // 마석 융합 (No leveling scene)
    private void LoadCharacterFusionScene()
    {
        CommonTools.LoadLevel("CharacterFusion", false);
    }
    #endregion
    #region 고대 전쟁 지대

    // 고대 전쟁 지대
    private void LoadAncientWarZone()
    {
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickAcientWarZone);
        CommonTools.LockInputForNGUI();
        // Input stays locked until OnDungeonProgressResult runs for this request.
        StartCoroutine(NetworkManager.instance.RequestDungeonProgress(OnDungeonProgressResult));
    }

    private void OnDungeonProgressResult(Dictionary<string, object> result, string error)
    {
        // Unlocking comes first so that the error return also frees input. On error the scene does
        // not change.
        CommonTools.UnlockInputForNGUI();
        if (string.IsNullOrEmpty(error) == false)
            return;

        // The game mode is set to Dungeon before the list scene loads.
        UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.Dungeon;

        if (result.ContainsKey("DUNGEON_PROGRESS"))
        {
			// Each progress value is optional. Convert.ToInt32 accepts whichever boxed numeric
			// type the parsed response holds.
			int dungeon_progress = System.Convert.ToInt32(result["DUNGEON_PROGRESS"]);
			UserDB.instance.dungeonInfo.dungeon_progress = dungeon_progress;
        }

        if (result.ContainsKey("CLR_DUNGEON_PROGRESS"))
        {
			int clr_dungeon_progress = System.Convert.ToInt32(result["CLR_DUNGEON_PROGRESS"]);
			UserDB.instance.dungeonInfo.clr_dungeon_progress = clr_dungeon_progress;
        }

        CommonTools.LoadLevel("DungeonList");
    }
    #endregion
    #region 무한의 탑
    private void LoadInfinityTowerScene()
    {
        CommonTools.LoadLevel("InfinityTower");
    }
#endregion
}
