using UnityEngine;

/// <summary>
/// The help page of control type B (prefab Prefabs/UI/Tutorial/TutorialTypeBControlHelp): it holds the battle
/// while it is open, and a tap closes it and records it as seen in the account's tutorial bits, after the nine
/// class-tutorial bits of TutorialClassHelp.
/// </summary>
public class TutorialTypeBControlHelp : MonoBehaviour
{
	private const int CONTROL_TUTORIAL_BIT = 18;

	private static int flag
	{
		get { return 1 << (CONTROL_TUTORIAL_BIT - 1); }
	}

	public static bool IsControlTutorialComplete()
	{
		return 0 != (UserDB.instance.tutorial_bit_flag & flag);
	}

	private void Start()
	{
		BattleController.instance.UserControllLockWithoutNGUI(true);
		BattleController.instance.isOpenBattleMenu = true;
		BattleController.instance.ShowPlayUI(false);
	}

	private void OnClick()
	{
		UserDB.instance.AddConditionalTutorialByNum(flag);
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		BattleController.instance.UserControllLockWithoutNGUI(false);
		BattleController.instance.isOpenBattleMenu = false;
		BattleController.instance.ShowPlayUI(true);
	}
}
