using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's shared helpers: popups, the scene flow with its level stack, GameObject and NGUI
/// helpers, logging and a few game rules.
/// </summary>
public static class CommonTools
{
	/// <summary>
	/// Handlers added with += and run by Fire. A handler that throws is logged and the others
	/// still run.
	/// </summary>
	public class SafeEvent
	{
		public System.Action handler;

		public void Fire()
		{
			if (handler == null)
				return;
			foreach (System.Action h in handler.GetInvocationList())
			{
				try { h(); }
				catch (System.Exception e) { LogError("SafeEvent: " + e); }
			}
		}
	}

	/// <summary>
	/// SafeEvent with one argument.
	/// </summary>
	public class SafeEvent<T>
	{
		public System.Action<T> handler;

		public void Fire(T arg)
		{
			if (handler == null)
				return;
			foreach (System.Action<T> h in handler.GetInvocationList())
			{
				try { h(arg); }
				catch (System.Exception e) { LogError("SafeEvent: " + e); }
			}
		}
	}

	/// <summary>
	/// One-shot event: Fire runs the handlers added so far and forgets them.
	/// </summary>
	public class InstantEvent : SafeEvent
	{
		public new void Fire()
		{
			SafeEvent once = new SafeEvent();
			once.handler = handler;
			handler = null;
			once.Fire();
		}
	}

	#region Popups
	const string popupPath = "Prefabs/UI/UIPopup";
	const string popupBigPath = "Prefabs/UI/UIPopupBig";
	const string popupXBtnPath = "Prefabs/UI/UIPopupXBtn";
	const string popupCostPath = "Prefabs/UI/UIPopupCost";
	const string popupWarningPath = "Prefabs/UI/UIPopupWarning";
	const string popupWarningCostPath = "Prefabs/UI/UIPopupWarningCost";

	/// <summary>NGUI colour prefix for warnings in popup texts; close it with "[-]".</summary>
	public static readonly string redColorStr = "[9B2837]";
	/// <summary>NGUI colour prefix for strengthened skill names; close it with "[-]".</summary>
	public static readonly string strengthColorStr = "[73f055]";

	/// <summary>
	/// Opens a popup under parent (default: the camera of the first UIRoot). onClick gets the
	/// pressed button; innerObject is shown inside the frame. Input is unlocked so the popup can be
	/// answered while a request still holds the lock.
	/// </summary>
	public static UIPopup MessageBox(string text, UIPopupType type = UIPopupType.OK, ClickDelegate onClick = null, Transform parent = null, GameObject innerObject = null, bool isInspectionBanner = false)
	{
		return OpenPopup(popupPath, text, type, onClick, parent, innerObject, isInspectionBanner);
	}

	/// <summary>
	/// The large popup for help texts; pivot aligns the text.
	/// </summary>
	public static UIPopup MessageBoxBig(string text, UIPopupType type = UIPopupType.OK, UIWidget.Pivot pivot = UIWidget.Pivot.Center, ClickDelegate onClick = null, Transform parent = null, GameObject innerObject = null, bool isInspectionBanner = false)
	{
		UIPopup popup = OpenPopup(popupBigPath, text, type, onClick, parent, innerObject, isInspectionBanner);
		popup._messageBox.pivot = pivot;
		popup.SetContentsPivot(pivot);
		return popup;
	}

	/// <summary>
	/// Three-button popup with a close (X) button; the X answers CANCEL.
	/// </summary>
	public static UIPopup MessageBoxWithXBtn(string text, ClickDelegate onClick)
	{
		return OpenPopup(popupXBtnPath, text, UIPopupType.THIRD, onClick, null, null, false);
	}

	/// <summary>
	/// warning goes to the warning labels (a '|' splits it over two lines).
	/// </summary>
	public static UIPopup MessageBoxWarning(string text, string warning, UIPopupType type, ClickDelegate onClick)
	{
		UIPopup popup = OpenPopup(popupWarningPath, text, type, onClick, null, null, false);
		popup.SetWarning(warning);
		return popup;
	}

	/// <summary>
	/// Popup showing the price and the player's balance of that currency.
	/// </summary>
	public static UIPopup CostMessageBox(string text, ITEMSALETYPE saleType, int price, UIPopupType type, ClickDelegate onClick, GameObject innerObject = null)
	{
		UIPopup popup = OpenPopup(popupCostPath, text, type, onClick, null, innerObject, false);
		popup.SetCost((int)saleType, price);
		popup.ResetPosition();
		return popup;
	}

	public static UIPopup MessageBoxWarningCost(string text, string warning, ITEMSALETYPE saleType, int price, UIPopupType type, ClickDelegate onClick, GameObject innerObject)
	{
		UIPopup popup = OpenPopup(popupWarningCostPath, text, type, onClick, null, innerObject, false);
		popup.SetWarning(warning);
		popup.SetCost((int)saleType, price);
		popup.ResetPosition();
		return popup;
	}

	public static UIPopup TutorialSkipMessageBox(string text, UIPopupType type, ClickDelegate onClick)
	{
		return MessageBox(text, type, onClick);
	}

	/// <summary>
	/// Hero inventory full: Yes leaves for the unit manager to make room.
	/// </summary>
	public static void MessageBoxFullCharacter(string text)
	{
		UIPopup popup = null;
		popup = MessageBox(text, UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT)
				popup.OnUnitmgrBtnClick();
		});
	}

	/// <summary>
	/// Weapon inventory full: Yes leaves for the weapon scene.
	/// </summary>
	public static void MessageBoxFullWeapon(string text)
	{
		MessageBox(text, UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT)
				LoadLevel("Weapon", true, false, false);
		});
	}

	/// <summary>
	/// Not enough AP: Yes opens the AP shop.
	/// </summary>
	public static void MessageBoxLackAP()
	{
		MessageBox(Localization.instance.Get("COMMONTOOLS_LACK_AP"), UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT)
				ItemShopUI.Show(ITEMSHOPCATEGORY.AP);
		});
	}

	/// <summary>
	/// Shows the text of GAMEERR_&lt;code&gt; (at least three digits, e.g. GAMEERR_057).
	/// </summary>
	public static void GameErrorMessageBox(int errorCode, ClickDelegate onClick)
	{
		MessageBox(Localization.instance.Get("GAMEERR_" + errorCode.ToString("000")), UIPopupType.OK, onClick);
	}

	/// <summary>
	/// Popup answer that quits the game.
	/// </summary>
	public static void OnExitPopup(UIPopupState state)
	{
		GameApp.UniqueInstance.Quit();
	}

	/// <summary>
	/// Asks to expand the hero inventory for crystals. onResult gets SUBMIT only when the player
	/// agreed and has the crystals; the server then charges.
	/// </summary>
	public static void ExpandCharacterSlot(ClickDelegate onResult)
	{
		int cost = GameDB.instance.GetBalanceSettingValue("character_slot_expand_crystal");
		CostMessageBox(Localization.instance.Get("COMMONTOOLS_EXPAND_SLOT"), ITEMSALETYPE.CRYSTAL, cost, UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT && !CheckMoney(MoneyType.Crystal, cost))
				state = UIPopupState.CANCEL;
			if (onResult != null)
				onResult(state);
		});
	}

	/// <summary>
	/// True when the player has the amount; otherwise shows a popup offering the shop.
	/// </summary>
	public static bool CheckMoney(MoneyType type, int amount)
	{
		bool crystal = type == MoneyType.Crystal;
		if ((crystal ? UserDB.instance.crystal : UserDB.instance.silver) >= amount)
			return true;

		MessageBox(Localization.instance.Get(crystal ? "COMMONTOOLS_LACK_CRYSTAL" : "COMMONTOOLS_LACK_SILVER"), UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT)
				ItemShopUI.Show(crystal ? ITEMSHOPCATEGORY.CRYSTAL : ITEMSHOPCATEGORY.SILVER);
		});
		return false;
	}

	/// <summary>
	/// True (and a popup shown) when the player's VIP level is below requiredLevel. The popup
	/// names the needed VIP level with key, or uses keyMax when no VIP level offers it.
	/// </summary>
	public static bool ShowMessageBoxLackVipIf(int requiredLevel, string key, string keyMax)
	{
		if (requiredLevel >= 0 && UserDB.instance.vipLevel >= requiredLevel)
			return false;

		if (requiredLevel < 0 || UserDB.instance.isLastVipLevel())
			MessageBox(Localization.instance.Get(keyMax));
		else
			MessageBox(string.Format(Localization.instance.Get(key), GetVipLevelName(requiredLevel)));
		return true;
	}

	public static string GetVipLevelName(int level)
	{
		GameDB.VipLevelInfo info = GameDB.instance.GetVipLevelInfoByLevel(level);
		return info != null ? info.name : level.ToString();
	}

	/// <summary>
	/// A short label at a screen position (see ShortMessage).
	/// </summary>
	public static GameObject ShortWarningMsg(string text, Vector2 screenPos)
	{
		return ShortMessage.Show(text, screenPos);
	}

	static UIPopup OpenPopup(string path, string text, UIPopupType type, ClickDelegate onClick, Transform parent, GameObject innerObject, bool isInspectionBanner)
	{
		if (parent == null)
			parent = GetUIRootCamera().transform;

		GameObject go = AddChild(parent.gameObject, Resources.Load(path) as GameObject, true);
		UIPopup popup = go.GetComponent<UIPopup>();
		popup.mainText = text;
		popup.innerObject = innerObject;
		popup.isInspectionBanner = isInspectionBanner;
		popup.SetType(type);
		popup.SetClickDelegate(onClick);
		UnlockInputForNGUI();
		return popup;
	}

	static Camera GetUIRootCamera()
	{
		return UIRoot.list[0].GetComponentInChildren<Camera>();
	}
	#endregion

	#region Scene flow
	public const string InitScene = "Init";
	const string loadingScene = "AsyncLoadingScene";
	const string autoBattleScene = "AutoBattleScene";

	static List<string> levelStack = new List<string>();

	/// <summary>Set by BattleController while a battle scene is up.</summary>
	public static bool isBattleScene = false;
	/// <summary>The last level asked of LoadLevel; null until the first.</summary>
	public static string LastLoadedLevelName { get; private set; }
	/// <summary>The level being left and the level being loaded (shown by FpsHUD).</summary>
	public static string loadedmapname;
	public static string loadTargetLevel;

	/// <summary>
	/// The level BackToLastLevel returns to, or string.Empty.
	/// </summary>
	public static string LastLevelName
	{
		get { return levelStack.Count > 0 ? levelStack[levelStack.Count - 1] : string.Empty; }
	}

	/// <summary>
	/// Loads a level. pushLastLevel keeps the current level (not a battle) for BackToLastLevel;
	/// isAddLoadingScene loads in the background; turnOffNguiCam switches the UI camera off so
	/// the leaving scene takes no more taps.
	/// </summary>
	public static void LoadLevel(string levelName, bool pushLastLevel = true, bool isAddLoadingScene = false, bool turnOffNguiCam = true)
	{
		string current = Application.loadedLevelName;
		Log(string.Format("LoadLevel {0} -> {1}", current, levelName));

		// Going to a level that is on the stack drops it and everything above it.
		int index = levelStack.LastIndexOf(levelName);
		if (index >= 0)
			levelStack.RemoveRange(index, levelStack.Count - index);
		if (pushLastLevel && !isBattleScene && !string.IsNullOrEmpty(current) && current != levelName)
			PushLastLevel(current);

		loadedmapname = current;
		loadTargetLevel = levelName;
		LastLoadedLevelName = levelName;

		if (turnOffNguiCam && UICamera.mainCamera != null)
			UICamera.mainCamera.enabled = false;

		GameApp.UniqueInstance.events.sceneLoad.Fire(levelName);

		if (isAddLoadingScene)
			Application.LoadLevelAsync(levelName);
		else
			Application.LoadLevel(levelName);
	}

	public static void LoadCurrentLevel()
	{
		LoadLevel(Application.loadedLevelName, false);
	}

	/// <summary>
	/// Returns to the level on top of the stack, or MainMenu when it is empty.
	/// </summary>
	public static void BackToLastLevel()
	{
		string level = LastLevelName;
		if (string.IsNullOrEmpty(level))
			level = "MainMenu";
		LoadLevel(level, false);
	}

	public static void PushLastLevel(string levelName)
	{
		levelStack.Add(levelName);
	}

	public static void ClearLastLevel()
	{
		levelStack.Clear();
	}

	public static void ClearLevelStackAndPush(string levelName)
	{
		ClearLastLevel();
		PushLastLevel(levelName);
	}

	/// <summary>
	/// Starts a battle: the mode goes to MemPlayerPrefs "GAME_MODE", then the loading scene loads
	/// BattleTestScene; a server-simulated (auto) battle plays in AutoBattleScene instead.
	/// </summary>
	public static void LoadBattleScene(BattleSetupInfo.GameMode gameMode, bool isAutoBattle = false)
	{
		MemPlayerPrefs.instance.SetString("GAME_MODE", gameMode.ToString());
		LoadLevel(isAutoBattle ? autoBattleScene : loadingScene);
	}

	public static void SceneFadeIn()
	{
		CameraFade.StartAlphaFade(Color.black, true, 0.5f);
	}
	#endregion

	#region GameObject and NGUI
	/// <summary>
	/// Like NGUITools.AddChild: an instance of prefab (named "...(Clone)") under parent with the
	/// parent's layer and identity local transform, or null without a prefab; allLayers gives every
	/// child that layer too.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool allLayers = false)
	{
		if (prefab == null)
			return null;
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (parent == null)
			return go;

		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		if (allLayers)
			SetLayerRecursively(t, parent.layer);
		else
			go.layer = parent.layer;
		return go;
	}

	/// <summary>
	/// Moves child under parent keeping its local position, rotation and scale, with the parent's
	/// layer.
	/// </summary>
	public static GameObject SetParent(GameObject parent, GameObject child)
	{
		Transform t = child.transform;
		Vector3 pos = t.localPosition;
		Quaternion rot = t.localRotation;
		Vector3 scale = t.localScale;
		t.parent = parent.transform;
		t.localPosition = pos;
		t.localRotation = rot;
		t.localScale = scale;
		SetLayerRecursively(t, parent.layer);
		return child;
	}

	public static void SafeSetActive(GameObject go, bool active)
	{
		if (go != null)
			go.SetActive(active);
	}

	public static void ChangeLayersRecursively(Transform t, string layerName)
	{
		SetLayerRecursively(t, LayerMask.NameToLayer(layerName));
	}

	static void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for (int i = 0; i < t.childCount; ++i)
			SetLayerRecursively(t.GetChild(i), layer);
	}

	public static void SetLocalPosZ(Transform t, float z)
	{
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(p.x, p.y, z);
	}

	public static void SetLocalPosXY(GameObject go, float x, float y)
	{
		go.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
	}

	/// <summary>
	/// The product of the local scales of t's ancestors.
	/// </summary>
	public static Vector3 GetParentScale(Transform t)
	{
		Vector3 scale = Vector3.one;
		for (Transform p = t.parent; p != null; p = p.parent)
			scale = new Vector3(scale.x * p.localScale.x, scale.y * p.localScale.y, scale.z * p.localScale.z);
		return scale;
	}

	/// <summary>
	/// The printed text size in the label's parent space (NGUI 2 labels scale by font size).
	/// </summary>
	public static Vector3 GetLabelTextPixelScale(UILabel label)
	{
		Vector2 size = label.relativeSize;
		Vector3 scale = label.transform.localScale;
		return new Vector3(size.x * scale.x, size.y * scale.y, 1f);
	}

	/// <summary>
	/// The screen in NGUI units of the first UIRoot.
	/// </summary>
	public static Rect GetNGUIScreenRect()
	{
		float height = UIRoot.list[0].activeHeight;
		return new Rect(0f, 0f, height * Screen.width / Screen.height, height);
	}

	public static Vector3 WorldPosToNguiPos(Camera worldCamera, Camera uiCamera, Vector3 worldPos)
	{
		Vector3 pos = uiCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(worldPos));
		pos.z = 0f;
		return pos;
	}

	static GameObject inputLock;

	/// <summary>
	/// Blocks taps on the UI while a request runs: a screen-wide collider in front of the UI
	/// camera swallows them until UnlockInputForNGUI (or the next scene). A popup opened meanwhile
	/// unlocks, so it can be answered.
	/// </summary>
	public static void LockInputForNGUI()
	{
		Camera uiCamera = UICamera.mainCamera;
		if (inputLock != null || uiCamera == null)
			return;

		inputLock = new GameObject("InputLock");
		inputLock.layer = uiCamera.gameObject.layer;
		inputLock.transform.parent = uiCamera.transform;
		inputLock.transform.localPosition = new Vector3(0f, 0f, -1000f);
		inputLock.AddComponent<BoxCollider>().size = new Vector3(100000f, 100000f, 1f);
	}

	public static void UnlockInputForNGUI()
	{
		if (inputLock != null)
			Object.Destroy(inputLock);
		inputLock = null;
	}

	/// <summary>
	/// Plays the tween again from its start in the given direction.
	/// </summary>
	public static void TweenReplay(UITweener tween, bool forward)
	{
		tween.Play(forward);
		tween.Reset();
	}

	/// <summary>
	/// Shaders of assets from bundles are looked up again by name.
	/// </summary>
	public static void ResetParticleSystemShader(GameObject go)
	{
		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
			ResetShader(ps.renderer);
	}

	public static void ResetMeshRendereShader(GameObject go)
	{
		foreach (MeshRenderer r in go.GetComponentsInChildren<MeshRenderer>(true))
			ResetShader(r);
	}

	public static void ResetSkinnedMeshRendereShader(GameObject go)
	{
		foreach (SkinnedMeshRenderer r in go.GetComponentsInChildren<SkinnedMeshRenderer>(true))
			ResetShader(r);
	}

	static void ResetShader(Renderer r)
	{
		if (r != null && r.sharedMaterial != null && r.sharedMaterial.shader != null)
			r.sharedMaterial.shader = Shader.Find(r.sharedMaterial.shader.name);
	}

	/// <summary>
	/// Waits in real time, whatever Time.timeScale is.
	/// </summary>
	public static IEnumerator WaitForSecondNonTimescale(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}
	#endregion

	#region Logging
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message, Object context = null)
	{
		Debug.LogError(message, context);
	}
	#endregion

	#region Rules
	/// <summary>
	/// True with the given chance in percent, e.g. 10 is true one time in ten.
	/// </summary>
	public static bool ProbabilityTrueFalse(float percent)
	{
		return Random.Range(0f, 100f) < percent;
	}

	/// <summary>
	/// Maps value linearly from [inMin, inMax] to [outMin, outMax].
	/// </summary>
	public static float RangeScale(float value, float inMin, float inMax, float outMin, float outMax)
	{
		if (inMax == inMin)
			return outMin;
		return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
	}

	/// <summary>
	/// "major.minor.patch" as major*10000 + minor*100 + patch (like BundleInfo.versionCode), or -1
	/// when it does not parse.
	/// </summary>
	public static int ToVersionCode(string version)
	{
		if (version == null)
			return -1;
		string[] parts = version.Split('.');
		int major, minor, patch;
		if (parts.Length != 3 || !int.TryParse(parts[0], out major) || !int.TryParse(parts[1], out minor) || !int.TryParse(parts[2], out patch))
			return -1;
		return major * 10000 + minor * 100 + patch;
	}

	/// <summary>
	/// A table string that names something: not empty and not the "0" the tables write for none.
	/// </summary>
	public static bool IsStringValue(string value)
	{
		return !string.IsNullOrEmpty(value) && value.Trim() != string.Empty && value != "0";
	}

	/// <summary>
	/// Enchanting stones are the weapon items of the rune-stone slot.
	/// </summary>
	public static bool isEnchantingStone(int weaponId)
	{
		GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(weaponId);
		return info != null && info.slot_type == (int)WeaponSlotType.RuneStone;
	}

	/// <summary>
	/// Reads dict[keys[0]][keys[1]]...; false when a level is missing or not a dictionary.
	/// </summary>
	public static bool TryGetNestedDictionary(Dictionary<string, object> dict, out object value, params string[] keys)
	{
		value = dict;
		foreach (string key in keys)
		{
			Dictionary<string, object> d = value as Dictionary<string, object>;
			if (d == null || !d.TryGetValue(key, out value))
			{
				value = null;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The first hit of a sphere cast that is none of the ignored transforms.
	/// </summary>
	public static bool SphereCastFirst(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask, params Transform[] ignore)
	{
		hit = new RaycastHit();
		bool found = false;
		foreach (RaycastHit h in Physics.SphereCastAll(origin, radius, direction, distance, layerMask))
		{
			if (System.Array.IndexOf(ignore, h.transform) >= 0)
				continue;
			if (!found || h.distance < hit.distance)
			{
				hit = h;
				found = true;
			}
		}
		return found;
	}

	/// <summary>
	/// Asks the server for a player's team and shows it in the friend info panel.
	/// </summary>
	public static void RequestFriendUnitInfo(long gsn)
	{
		NetworkManager.instance.StartCoroutine(NetworkManager.instance.RequestFriendUnitInfo(gsn, delegate(Dictionary<string, object> result, string error) {
			ShowFriendInfo(gsn, result, error);
		}));
	}

	/// <summary>
	/// Same as RequestFriendUnitInfo with the player's arena defence team.
	/// </summary>
	public static void RequestFriendArenaDefenseUnitInfo(long gsn)
	{
		NetworkManager.instance.StartCoroutine(NetworkManager.instance.RequestFriendArenaDefenseUnitInfo(gsn, delegate(Dictionary<string, object> result, string error) {
			ShowFriendInfo(gsn, result, error);
		}));
	}

	/// <summary>
	/// Reads NAME, EXP, TEAM_POWER, VISITOR_COUNT, LIKE_COUNT, BOSS_RAID_ICON, CHARACTERS,
	/// SLOTINFO {SLOT_0..SLOT_5} and ACTIVE_UNIT.
	/// </summary>
	static void ShowFriendInfo(long gsn, Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error) || result == null)
			return;

		Dictionary<long, UserDB.UserOwnedCharacter> characters = new Dictionary<long, UserDB.UserOwnedCharacter>();
		foreach (object o in result["CHARACTERS"] as List<object>)
		{
			UserDB.UserOwnedCharacter c = new UserDB.UserOwnedCharacter(o as Dictionary<string, object>);
			characters[c.characterSerial] = c;
		}
		Dictionary<string, object> slots = result["SLOTINFO"] as Dictionary<string, object>;
		List<long> slotInfo = new List<long>();
		for (int i = 0; i < UserDB.CharacterSlotMax; ++i)
			slotInfo.Add(System.Convert.ToInt64(slots["SLOT_" + i]));

		GameObject go = AddChild(GetUIRootCamera().gameObject, Resources.Load("Prefabs/UI/Friend/FriendInfoPanel") as GameObject, true);
		go.GetComponent<FriendInfoPanel>().UpdateFriendInfo(gsn,
			result["NAME"] as string,
			GameDB.instance.GetUserLevelByExp(System.Convert.ToInt32(result["EXP"])),
			System.Convert.ToInt32(result["TEAM_POWER"]),
			System.Convert.ToInt32(result["VISITOR_COUNT"]),
			System.Convert.ToInt32(result["LIKE_COUNT"]),
			result.ContainsKey("BOSS_RAID_ICON") ? System.Convert.ToInt32(result["BOSS_RAID_ICON"]) : 0,
			slotInfo, characters,
			result.ContainsKey("ACTIVE_UNIT") ? System.Convert.ToInt32(result["ACTIVE_UNIT"]) : 0);
	}
	#endregion
}
