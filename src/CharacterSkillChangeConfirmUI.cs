/*
 * Drives a confirm popup that swaps one added-skill slot of the character open in
 * CharacterSKillMgrUI. Show instantiates the prefab under the first UI root camera and Initialize
 * puts the current skill on the left and a question mark on the right. OnRequestChange checks
 * crystals and asks the server for a change. Its result deducts the cost, runs a two-second reveal
 * of the new skill, then offers retry or decide. A successful decide writes the new skill into the
 * local character's slot, shows a result popup, calls the completion callback and destroys this
 * popup. mSlotIndex and the two skill panels carry state between these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterSkillChangeConfirmUI : MonoBehaviour
{	
    public CharacterSkillInfoPrefab SkillInfoTemplate;
	
	//변경 전
	public GameObject Left;
    /// <summary>
    /// Built in Awake and never replaced, unlike the right panel.
    /// </summary>
    CharacterSkillInfoPrefab Left_SkillInfo;
	
	//변경 후
	public GameObject Right;
    /// <summary>
    /// Rebuilt on every reveal, so it may point to a different object after each change request.
    /// </summary>
    CharacterSkillInfoPrefab Right_SkillInfo;
	
	public GameObject BtnSet_AfterChagne;
	public GameObject BtnSet_BeforeChagne;
	
	public UILabel CostLabel;
	
	private int mSlotIndex;
	/// <summary>
	/// Assigned by Show and called without a null check once a decide succeeds, so callers must
	/// pass a non-null delegate.
	/// </summary>
	private ConfirmDelegate chagneCompleteDelegate;

    //------------------ 기본함수들 ------------------
    // Use this for initialization
    void Awake()
    {
		// Awake runs when the instance is created inside Show, so both panels exist before
		// Initialize fills them.
		Left_SkillInfo = CommonTools.AddChild(Left, SkillInfoTemplate.gameObject).GetComponent<CharacterSkillInfoPrefab>();
		Left_SkillInfo.transform.localPosition = new Vector3(120, 75, 0);
		
		Right_SkillInfo = CommonTools.AddChild(Right, SkillInfoTemplate.gameObject).GetComponent<CharacterSkillInfoPrefab>();
		Right_SkillInfo.transform.localPosition = new Vector3(120, 75, 0);
    }

    //------------------ Static 함수들 ----------------------
    public static void Show(int slotIndex, int skillId, int skillLevel, ConfirmDelegate onChangeComplete)
    {
        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = Resources.Load("Prefabs/CharacterSkillChangeConfirmUI") as GameObject;
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillChangeConfirmUI script = instance.GetComponent<CharacterSkillChangeConfirmUI>();
		script.Initialize(slotIndex, skillId, skillLevel);
		script.chagneCompleteDelegate = onChangeComplete;
		
    }

	
    private void Initialize(int slotIndex, int skillId, int skillLevel)
    {
		mSlotIndex = slotIndex;
		
		// 변경 전
        var skillInfo = GameDB.instance.GetSkillInfo(skillId);
		
		Left_SkillInfo.SetSkillChangeInfo(skillInfo, skillLevel, false);
		
		string skillDesc = SkillHelper.MakeSkillDesc(skillLevel, skillInfo);
		// For a skill that cannot be strengthened, the description shows the level-30 values
		// inside the CANT_STRENGTH2 text instead of the current level.
		if(!skillInfo.enable_skill_strength)
		{
			skillDesc = string.Format(Localization.instance.Get("CANT_STRENGTH2"), SkillHelper.MakeSkillDesc(30, skillInfo));
		}
		Left.transform.Find("SkillDescLabel").GetComponent<UILabel>().text = skillDesc;
		
		// 변경 후
		Right_SkillInfo.Empty();
		Right_SkillInfo.gameObject.SetActive(false);
		Right.transform.FindChild("SkillDescLabel").gameObject.SetActive(false);
		Right.transform.FindChild("QuestionMark").gameObject.SetActive(true);
		
		// 버튼셋
		BtnSet_BeforeChagne.SetActive(true);
		BtnSet_AfterChagne.SetActive(false);
		
		// 금액
		CostLabel.text = GameDB.instance.GetBalanceSettingValue("change_skill_crystal").ToString();
    }
	
	private void OnRequestChange()
	{
		// 잔액확인
		if(CommonTools.CheckMoney(MoneyType.Crystal, GameDB.instance.GetBalanceSettingValue("change_skill_crystal")))
		{
			// The character serial comes from the skill manager singleton, so that popup must be
			// open with an owned character when this runs.
			StartCoroutine(NetworkManager.instance.RequestChangeSkillSlot(CharacterSKillMgrUI.instance.characterSrl, mSlotIndex, OnChangeSkillNetworkResult));
		}
	}
	
	private void OnChangeSkillNetworkResult(Dictionary<string, object> result, string error)
	{
		// On error the method returns before changing anything, and the before-change buttons stay
		// visible.
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		int resultAddedSkillId = Convert.ToInt32(result["ADDED_SKILL_ID"]);
		int resultCrystalCost = Convert.ToInt32(result["CRYSTAL_COST"]);

        //! UserDB 로컬 업데이트
        UserDB.instance.crystal -= resultCrystalCost;

        //! apps flyer
        List<KeyValuePair<string, string>> eventValues = new List<KeyValuePair<string, string>>();
        eventValues.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "CHANGE_SKILL"));
        eventValues.Add(new KeyValuePair<string, string>("COUNT", "1"));
        MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", eventValues);
		
		StartCoroutine(SkillChangeDramatic(resultAddedSkillId));
	}
	
	// 스킬 변경 연출
	IEnumerator SkillChangeDramatic(int newSkillId) 
	{
		// 초기화
		if(Right_SkillInfo)
		{
			// On the first change this destroys the panel built in Awake, and on a retry it
			// destroys the one from the previous reveal.
			Destroy(Right_SkillInfo.gameObject);
		}
		Right_SkillInfo = CommonTools.AddChild(Right, SkillInfoTemplate.gameObject).GetComponent<CharacterSkillInfoPrefab>();
		Right_SkillInfo.transform.localPosition = new Vector3(120, 75, 0);
		
		Right_SkillInfo.Empty();
		Transform skillDesc = Right.transform.FindChild("SkillDescLabel");
		skillDesc.GetComponent<UILabel>().text = string.Empty;
		Right.transform.FindChild("QuestionMark").gameObject.SetActive(false);
		
		// 이펙트
		var glow = CommonTools.AddChild(Right_SkillInfo.gameObject, Right_SkillInfo.StrengthEffect, true);
		// The glow sits 100 units left of the new panel and 5 units nearer the camera.
		glow.transform.localPosition = new Vector3(-100, 0, -5);

		// 버튼셋
		BtnSet_BeforeChagne.SetActive(false);
		// Both button sets stay hidden for the whole reveal, so the player cannot retry or decide
		// mid-animation.
		BtnSet_AfterChagne.SetActive(false);
		

		
		// 2초 대기
		yield return new WaitForSeconds(2.0f);
		
		
        var newSkillInfo = GameDB.instance.GetSkillInfo(newSkillId);
		// A freshly rolled skill is shown at level 0.
		Right_SkillInfo.SetSkillChangeInfo( newSkillInfo, 0, true );
		
		// This re-enables the description label that Initialize hid.
		skillDesc.gameObject.SetActive(true);
		string _skillDesc = SkillHelper.MakeSkillDesc(0, newSkillInfo);
		if(!newSkillInfo.enable_skill_strength)
		{
			_skillDesc = string.Format(Localization.instance.Get("CANT_STRENGTH2"), SkillHelper.MakeSkillDesc(30, newSkillInfo));
		}
		skillDesc.GetComponent<UILabel>().text = _skillDesc;
		// The revealed description is tinted with a fixed red-toned colour.
		skillDesc.GetComponent<UILabel>().color = new Color32(155, 40, 55, 255);

        BtnSet_AfterChagne.SetActive(true);
		
		// 금액
		BtnSet_AfterChagne.transform.FindChild("BtnRetry/CostLabel").GetComponent<UILabel>().text = GameDB.instance.GetBalanceSettingValue("get_skill_crystal").ToString();
		
		
		// Input is unlocked only after the new skill and buttons are shown.
		CommonTools.UnlockInputForNGUI();
		
		yield return null;
    }

	
	private void OnChangeSkillDecide()
	{
		// The buttons are hidden while the decide request is in flight. On error the after-change
		// set comes back so the player can try again.
		BtnSet_BeforeChagne.SetActive(false);
		BtnSet_AfterChagne.SetActive(false);
		StartCoroutine(NetworkManager.instance.RequestChangeSkillSlotDecide(OnChangeSkillDecideNetworkResult));	
	}
	
	private void OnChangeSkillDecideNetworkResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			BtnSet_AfterChagne.SetActive(true);
			return;
		}
		
		int resultAddedSkillId = Convert.ToInt32(result["ADDED_SKILL_ID"]);
		
		// 서버에서 바꿨으면 클라이언트도 새로고침시키자
		long targetCharSrl = CharacterSKillMgrUI.instance.characterSrl;
		UserDB.UserOwnedCharacter targetChar = UserDB.instance.GetUserOwnedCharacter(targetCharSrl);
		// The local copy of the slot takes the server's skill id with level reset to 1, so other
		// screens match without reloading.
		targetChar.added_skill_id[mSlotIndex] = resultAddedSkillId;
		targetChar.added_skill_lv[mSlotIndex] = 1;

        BtnSet_AfterChagne.SetActive(true);
		
		// The effect is placed 10 units in front of this popup on the z axis.
		CharacterHelper.PlayTeamPowerUpEffect(transform.localPosition.z-10);
		
		var skillInfo = GameDB.instance.GetSkillInfo(resultAddedSkillId);
        CharacterSkillInfoPopupUI.Show(skillInfo, 1, 
			Localization.instance.Get("SKILL_CHANGE_SUCCESS_MSG"));
		
		CommonTools.UnlockInputForNGUI();
		
		// The callback runs before Destroy, while this popup still exists.
		chagneCompleteDelegate();
		
        Destroy(this.gameObject);
	}
	
    /// <summary>
    /// Closes the popup without contacting the server or invoking the completion callback.
    /// </summary>
    private void OnOk()
    {
		Destroy(this.gameObject);
    }
    
    private void OnCancel()
    {
		// Behaves the same as OnOk.
		Destroy(this.gameObject);
    }
}
