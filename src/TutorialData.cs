/*
 * Holds one row of tutorial data parsed from a CSV row. The constructor calls LoadDB, which reads
 * each column by name, converts it, and fills the properties, two animation slots, one non-NGUI
 * object slot and a lockhole rectangle. Numeric, boolean and enum columns go through
 * System.Convert or Enum.Parse, so malformed text throws instead of falling back to a default.
 */
using UnityEngine;

public class TutorialData
{
	/// <summary>
	/// clear_check_timing text is matched to a member by name, so adding or renaming members
	/// changes which CSV values parse.
	/// </summary>
	public enum ClearCheckTiming {
		x,
		Click,
		AppearNewScene,
		ArrangeTutorialMaterial,
		ClickLevelUpBtn,
		StartLevelUp,
		ClickBtn,
		ClickPvEMenu,
		ClickUnitMgrMenu,
		ClickWeaponMenu,
		ClickPvPMenu,
		BattleReadyGame,
		BattlePlayGame,
		BattleUserTurnStart,
		BattleUserCharacterMoveStart,
		BattleAfterUserControllEnd,
		SetCharacterRespawn,
		AppearCharacterInfoUI,
		ClickArrangeBtn,
		ArrangeUnit,
		ClickStrengthBtn,
		ArrangeStrengthMaterial,
		ClickStartStrength,
		StartStrength,
		EndDramaticStrength,
		CloseCharacterResultUI,
		SelectTrainingSlot,
		SetTarget,
		SetMaterial,
		GoTraining,
		StartNewTraining,
		EndDramaticTraining,
		StartRandomCharacter,
		StartOpenCharacter,
		StartSummonSoulStone,
		SelectSoulStoneClass,
		SelectSoulStone,
		StartDramaticSoulStone,
		EndDramaticSoulStone,
		ClickCloseBtn,
		GetSummonStone,
		EndOpenCharacter,
		PvESelectRegion,
		PvESelectBase,
		PvEAttack,
		PvERentalFriendStart,
		ClickAcientWarZone,
		PvESelectDifficult,
		PvEHardMode,
		PvENormalMode,
		ClickPvPExploreButton,
		OpenGamemodePopup,
		OpenPvPExplorePopup,
		ClickDungeon,
		ClickOpenDungeonMain,
		StartDungeonMain,
		ClickStartDungeon,
		IntroCloseControllHelp,
		IntroCallDragonEnd,
		IntroManVsDragonEnd,
		IntroManVsDragonEnd2,
		IntroManVsDragonEnd3,
		StartEvolution,
		SelectEvolutionType,
		ArrangeEvolutionMaterial,
		ClickStartEvolution,
		StartDramaticEvolution,
		EndDramaticEvolution,
		StartWeaponStrength,
		SelectWeaponType,
		AppearWeaponStrengthUI,
		StartDramaticStrengthWeapon,
		EndDramaticStrengthWeapon,
		ClickCancelButton,
		OpenCommonPopup,
		CloseCommonPopup,
		OpenInfinityTowerUnitSelect,
		OpenSkillPopup,
		OpenSkillStrengthPopup,
		EndDramaticSkillStrength,
		CloseSkillStrengthPopup,
		ClickBtnOk,
		SelectEquipWeapon,
		ClickSlideMenuBtn,
		ClickButtonCancel,
	}

	/// <summary>
	/// Sets the length of animationInfo and how many animationN column groups LoadDB reads;
	/// nonNguiObjNum does the same for nonNguiObjInfo.
	/// </summary>
	public const int animationNum = 2;
	public const int nonNguiObjNum = 1;

	public string 			sceneName { get; set; }

	public int				tutorialId { get; set; }
	public int				nextTutorialId { get; set; }
	public int				skipTutorialId { get; set; }
	public int				baseId { get; set; }

	public int				chapterIndex { get; set; }
	public string			chapterImage { get; set; }

	public bool				showScretaryIllust { get; set; }
	public int				secretaryDir { get; set; }
	public float			secretaryZ { get; set; }
	public bool				isEnemy { get; set; }
	public bool				secretaryShake { get; set; }
	public int				illustCharacterId_L { get; set; }
	public int				illustCharacterId_R { get; set; }
	public bool				isTutorial { get; set; }
	public string			secretaryContents { get; set; }

	public string			startFunction { get; set; }
	public string			startFunctionParam1 { get; set; }

	/// <summary>
	/// Created by the field initializer before the constructor body runs, so LoadDB can write into
	/// the slots. Its struct elements are assigned in place.
	/// </summary>
	public AnimationInfo[]	animationInfo = new AnimationInfo[animationNum];

	public AnimationInfo[]	nonNguiObjInfo = new AnimationInfo[nonNguiObjNum];
	
	public float			delayTime { get; set; }

	public ClearCheckTiming clearCheckTiming { get; set; }
	public string clearCheckFunction { get; set; }
	
	public string clearFunction { get; set; }
	public string clearFunctionParam1 { get; set; }

	public Rect lockhole;

	public TutorialData (CSVRow row)
	{
		LoadDB(row);
	}
	
	public void LoadDB(CSVRow row)
	{
		sceneName = row["scene_name"];

		// Convert.ToInt32 on text throws FormatException for non-numeric input and returns 0 for a
		// null string.
		tutorialId = System.Convert.ToInt32(row ["tutorial_id"]);
		nextTutorialId = System.Convert.ToInt32(row ["next_tutorial_id"]);
		skipTutorialId = System.Convert.ToInt32(row["skip_tutorial_id"]);
		baseId = System.Convert.ToInt32 (row ["base_id"]);		// 기지튜토리얼시 기지번호

		chapterIndex = System.Convert.ToInt32 (row ["chapter_index"]);
		chapterImage = row ["chapter_image"];		// 새로운내용 튜토리얼시 이미지 해당 이미지로 교체

		// Convert.ToBoolean accepts "True" or "False" in any letter case; other text throws.
		showScretaryIllust = System.Convert.ToBoolean (row["show_scretary_illust"]);
		isEnemy = System.Convert.ToBoolean(row["is_enemy"]);
		secretaryShake = System.Convert.ToBoolean(row["secretary_shake"]);
		illustCharacterId_L = System.Convert.ToInt32(row["illust_character_id_L"]);
		illustCharacterId_R = System.Convert.ToInt32(row["illust_character_id_R"]);
		isTutorial = System.Convert.ToBoolean(row["isTutorial"]);
		secretaryContents = row["secretary_contents"];

		secretaryDir = System.Convert.ToInt32(row ["secretary_dir"]);
		// Convert.ToSingle parses with the current culture, so the decimal separator follows the
		// device settings.
		secretaryZ = System.Convert.ToSingle(row["secretary_z"]);

		delayTime = System.Convert.ToSingle(row ["delay_time"]);

		startFunction 		= row["start_function"];

		startFunctionParam1	= row["start_function_param1"];

		// Enum.Parse is case-sensitive here and throws ArgumentException when the text names no
		// member.
		clearCheckTiming	= (ClearCheckTiming) System.Enum.Parse(typeof(ClearCheckTiming), row["clear_check_timing"]) ;
		clearCheckFunction 	= row["clear_check_function"];

		clearFunction 		= row["clear_function"];
		clearFunctionParam1	= row["clear_function_param1"];

		for(int i = 0; i < animationNum; i++)
		{
			// Column names are built from the index; for example, i = 1 reads "animation1",
			// "animation1_pos_tag" and "animation1_scale_x".
			animationInfo[i].name = row["animation" + i];
			animationInfo[i].posTag = row["animation" + i + "_pos_tag"];
			// Only x and y come from the row; z is fixed at -10, and below, scale z is fixed at 1.
			animationInfo[i].pos = new Vector3(System.Convert.ToSingle(row["animation" + i + "_x"]), System.Convert.ToSingle(row["animation" + i + "_y"]), -10.0f);
			animationInfo[i].scale = new Vector3(System.Convert.ToSingle(row["animation" + i + "_scale_x"]), System.Convert.ToSingle(row["animation" + i + "_scale_y"]), 1.0f);
			animationInfo[i].rotation = System.Convert.ToSingle(row["animation" + i + "_rotation"]);
		}

		for(int i=0; i<nonNguiObjNum; i++)
		{
			nonNguiObjInfo[i].name = row["nonngui_obj" + i];
			nonNguiObjInfo[i].posTag = row["nonngui_obj" + i + "_pos_tag"];
			// Unlike the animation slots, z is read from the row and scale is fixed at 1 on all
			// axes.
			nonNguiObjInfo[i].pos = new Vector3(System.Convert.ToSingle(row["nonngui_obj" + i + "_x"]), System.Convert.ToSingle(row["nonngui_obj" + i + "_y"]), System.Convert.ToSingle(row["nonngui_obj" + i + "_z"]));
			nonNguiObjInfo[i].scale = new Vector3(1.0f, 1.0f, 1.0f);
			nonNguiObjInfo[i].rotation = System.Convert.ToSingle(row["nonngui_obj" + i + "_rotation"]);
		}		

		// Uses Rect(x, y, width, height), filled from lockhole_l, lockhole_t, lockhole_w and
		// lockhole_h.
		lockhole = new Rect(
			System.Convert.ToSingle(row["lockhole_l"]),
			System.Convert.ToSingle(row["lockhole_t"]),
			System.Convert.ToSingle(row["lockhole_w"]),
			System.Convert.ToSingle(row["lockhole_h"]));
	}

	/// <summary>
	/// A value type, so editing a copy taken out of the array would leave the array unchanged. That
	/// is why LoadDB writes through the index.
	/// </summary>
	public struct AnimationInfo
	{
		public string name;
		public string posTag;
		public Vector3 pos;
		public Vector3 scale;
		public float rotation;
	}

	public enum FETutorialID : int {
		PvETutorial = 2,
	}
}
