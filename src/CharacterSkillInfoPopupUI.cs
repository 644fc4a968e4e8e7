/*
 * Shows one skill card with a title and description in a popup parented to the first UI root's
 * camera. Show fills the card immediately. ShowNewSkill and ShowLevelUpSkill start a coroutine on
 * the new instance that plays the strength effect, hides OK for two seconds and then shows the
 * final state. The SetInfo overloads fill the card and description for normal or leader skills.
 * The card itself is created in Awake under SkillInfoSite, so it exists before any of these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSkillInfoPopupUI : MonoBehaviour
{

    public CharacterSkillInfoPrefab SkillInfoTemplate;
    /// <summary>
    /// Created in Awake. Every SetInfo and reveal coroutine writes into this one card.
    /// </summary>
    CharacterSkillInfoPrefab SkillInfoUI;

    public UILabel SkillDesc;
    public UILabel TitleLabel;
    public GameObject SkillInfoSite;
	
    public GameObject OkButton;


    //------------------ 기본함수들 ------------------
    // Use this for initialization
    void Awake()
    {
        SkillInfoUI = CommonTools.AddChild(SkillInfoSite, SkillInfoTemplate.gameObject).GetComponent<CharacterSkillInfoPrefab>();
    }

    //------------------ Static 함수들 ----------------------
	
    public static void Show(GameDB.SkillInfo skillInfo, int level, string title)
    {
        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        // The popup is parented under the camera of the first registered UI root.
        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = Resources.Load("Prefabs/CharacterSkillInfoPopupUI") as GameObject;
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillInfoPopupUI script = instance.GetComponent<CharacterSkillInfoPopupUI>();
        // The title is set straight from the caller's text, unlike the reveal variants, which use
        // fixed localization keys.
        script.TitleLabel.text = title;
        script.SetInfo(skillInfo, level);
    }

    public static void Show(GameDB.LeaderSkillInfo skillInfo, int level, string title)
    {
        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = Resources.Load("Prefabs/CharacterSkillInfoPopupUI") as GameObject;
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillInfoPopupUI script = instance.GetComponent<CharacterSkillInfoPopupUI>();
        script.TitleLabel.text = title;
        // Same flow as the normal-skill overload, but SetInfo picks the leader-skill description
        // path.
        script.SetInfo(skillInfo, level);
    }
	
    public static void ShowNewSkill(GameDB.SkillInfo skillInfo)
    {
        // 실제로 노드를 추가해주는 부분
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = (GameObject)Resources.Load("Prefabs/CharacterSkillInfoPopupUI");
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillInfoPopupUI script = instance.GetComponent<CharacterSkillInfoPopupUI>();
        script.TitleLabel.text = Localization.instance.Get("SKILL_NEW_GET_SUCCESS_MSG");
        // The coroutine runs on the popup itself, so destroying the popup also stops the reveal.
        script.StartCoroutine(script.NewSkillDramatic(skillInfo));

		// The effect is placed 10 units in front of the popup on the z axis.
		CharacterHelper.PlayTeamPowerUpEffect(script.transform.localPosition.z-10);
    }
	
	public IEnumerator NewSkillDramatic(GameDB.SkillInfo skillInfo)
	{
		// The card is emptied and OK is hidden, so the popup cannot be dismissed with OK during
		// the two-second wait.
		SkillInfoUI.DisplayStrengthEffect(true);
        OkButton.SetActive(false);
		SkillInfoUI.Empty();

		yield return new WaitForSeconds(2.0f);
		
		OkButton.SetActive(true);
		// A new skill is always revealed at level 0.
		SetInfo(skillInfo, 0);
		
		yield return null;
	}

    public static void ShowLevelUpSkill(GameDB.SkillInfo skillInfo, int beforeLevel, int level)
    {
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = (GameObject)Resources.Load("Prefabs/CharacterSkillInfoPopupUI");
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillInfoPopupUI script = instance.GetComponent<CharacterSkillInfoPopupUI>();
        script.TitleLabel.text = Localization.instance.Get("SKILL_LEVELUP_SUCCESS_MSG");
        script.StartCoroutine(script.LevelUpDramatic(skillInfo, beforeLevel, level));
    }

    public IEnumerator LevelUpDramatic(GameDB.SkillInfo skillInfo, int beforeLevel, int level)
    {
		// This path turns the StrengthEffect object on directly, whereas the new-skill path calls
		// DisplayStrengthEffect.
		SkillInfoUI.StrengthEffect.SetActive(true);
        OkButton.SetActive(false);

        // The old level is shown first and swapped for the new one after two seconds. For example,
        // passing 2 and 3 shows level 2, then level 3.
        SetInfo(skillInfo, beforeLevel);
        yield return new WaitForSeconds(2.0f);

        OkButton.SetActive(true);

        SetInfo(skillInfo, level);
        yield return null;
    }



    public static void ShowLevelUpSkill(GameDB.LeaderSkillInfo skillInfo, int beforeLevel, int level)
    {
        UIRoot uiroot = UIRoot.list[0];

        Camera cam = uiroot.GetComponentInChildren<Camera>();
        Transform camT = cam.transform;

        GameObject prefab = (GameObject)Resources.Load("Prefabs/CharacterSkillInfoPopupUI");
        GameObject instance = CommonTools.AddChild(camT.gameObject, prefab, true);

        CharacterSkillInfoPopupUI script = instance.GetComponent<CharacterSkillInfoPopupUI>();
        script.TitleLabel.text = Localization.instance.Get("SKILL_LEVELUP_SUCCESS_MSG");
        script.StartCoroutine(script.LevelUpDramatic(skillInfo, beforeLevel, level));
    }

    public IEnumerator LevelUpDramatic(GameDB.LeaderSkillInfo skillInfo, int beforeLevel, int level)
    {
		SkillInfoUI.StrengthEffect.SetActive(true);
        OkButton.SetActive(false);
        // Same sequence as the normal-skill version, but the description comes from
        // LeaderSkillHelper.
        SetInfo(skillInfo, beforeLevel);
        yield return new WaitForSeconds(2.0f);

        OkButton.SetActive(true);

        SetInfo(skillInfo, level);
        yield return null;
    }



    // 팝업 설정
    public void SetInfo(GameDB.LeaderSkillInfo skillInfo, int currentLevel)
    {
		SkillInfoUI.SetSkillLevelUpInfo(skillInfo, currentLevel);
		// Leader skills have no cannot-strengthen branch, so the description always uses the given
		// level.
		SkillDesc.text = LeaderSkillHelper.MakeSkillDesc(currentLevel, skillInfo);
    }
	
    public void SetInfo(GameDB.SkillInfo skillInfo, int currentLevel)
    {
		SkillInfoUI.SetSkillLevelUpInfo(skillInfo, currentLevel);
		SkillDesc.text = SkillHelper.MakeSkillDesc(currentLevel, skillInfo);
		// For a skill that cannot be strengthened, this overwrites the description with the
		// level-30 text inside CANT_STRENGTH, a different key from the one the change-confirm
		// popup uses.
		if(!skillInfo.enable_skill_strength)
		{
			SkillDesc.text = string.Format(Localization.instance.Get("CANT_STRENGTH"), SkillHelper.MakeSkillDesc(30, skillInfo));
		}
    }


    /// <summary>
    /// OK only destroys the popup and notifies no caller.
    /// </summary>
    private void OnOk()
    {
        //팝업을 지운다.
        Destroy(this.gameObject);
    }
}
