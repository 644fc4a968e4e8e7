/*
 * Shows a titled list of localized rule texts. Show removes any existing popup, loads the normal
 * or small prefab under the UI camera, and builds rule keys from a prefix plus a 1-based index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRolePopup : MonoBehaviour
{
	public ArenaRuleGridView gridView;
	public UILabel title;

	public static ArenaRolePopup instance;

	/// <summary>
	/// small picks the compact prefab, and a ruleCount of 0 gives an empty list.
	/// </summary>
	public static void Show(string titleKey, string ruleKeyPrefix, int ruleCount, bool small = false)
	{
		if(instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}

		string prefabPath = small ? "Prefabs/ArenaRulePopupSmall" : "Prefabs/ArenaRulePopup";
		UIRoot ui_base = UIRoot.list[0];
		Camera ui_camera = ui_base.GetComponentInChildren<Camera>();
		GameObject ArenaRulePopup = CommonTools.AddChild(ui_camera.gameObject,
		                                                 (GameObject)Resources.Load(prefabPath),
		                                                 true);
		ArenaRolePopup arenaRankingPopup = ArenaRulePopup.GetComponent<ArenaRolePopup>();
		arenaRankingPopup._implShow(titleKey, ruleKeyPrefix, ruleCount);
	}

	private void Awake()
	{
		// Later Show calls use this reference to find and destroy the open popup.
		instance = this;
	}

	private void _implShow(string titleKey, string ruleKeyPrefix, int ruleCount)
	{
		title.text = Localization.Localize(titleKey);

		List<string> rules = new List<string>();
		// The prefix ARENA_RULE_DESC_ with a count of 3 gives ARENA_RULE_DESC_1 to
		// ARENA_RULE_DESC_3.
		for(int i = 1; i <= ruleCount; ++i)
		{
			rules.Add(ruleKeyPrefix + i);
		}

		gridView.Init(rules);
		gridView.ResetPosition();
	}

	public void Clear()
	{
		ArenaRankingItem[] slots = gameObject.GetComponentsInChildren<ArenaRankingItem>(true);
		foreach(ArenaRankingItem s in slots) NGUITools.Destroy(s.gameObject);
	}
	
	public void OnClose()
	{
		instance = null;
		Destroy(gameObject);
	}
}
