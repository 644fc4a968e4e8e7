/*
 * Shows a boss detail popup. Show instantiates the BossInfoUI prefab under the camera of the first
 * UIRoot and passes the boss id to Initialize. Initialize fills the name, short description and
 * story labels from the giant boss record and adds one skill row for each raid boss skill tied to
 * that boss. The close button destroys the whole popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossInfoUI : MonoBehaviour {

    public UILabel bossNameLabel;
    public UILabel bossSimpleDescLabel;
    public UILabel bossDescLabel;
    public UIGrid grid;
    public GameObject bossSkillInfoTemplate;
    public UITexture bossTexture;

	/// <summary>
	/// Set in Awake, so it points at the most recently created popup; nothing here clears it when a
	/// popup is destroyed.
	/// </summary>
	private static BossInfoUI _instance;

	public static BossInfoUI instance 
	{
		get
		{
			return _instance;
		}

		private set
		{
			_instance = value;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

    public static void Show(int bossId)
    {
		UIRoot uiRoot = UIRoot.list [0];
		Camera mainCamera = uiRoot.GetComponentInChildren<Camera> ();
		GameObject pObj = CommonTools.AddChild(mainCamera.gameObject, (GameObject)Resources.Load("BossInfoUI"), true);
		BossInfoUI comp = pObj.GetComponent<BossInfoUI>();
		comp.Initialize(bossId);
    }

    private void Initialize(int bossId)
    {
		UIEventListener.Get (transform.FindChild ("closeButton").gameObject).onClick += OnClick;

        GameDB.BigBossInfo info = GameDB.instance.GetGiantBossInfo(bossId);

        bossTexture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(info.illust_name) as Texture;
        bossNameLabel.text = info.name;
        bossSimpleDescLabel.text = info.desc;
        bossDescLabel.text = info.story;

        List<GameDB.RaidBossSkill> list = GameDB.instance.GetRaidBossSkills();
        // Scans every raid boss skill and keeps only those whose giant_boss_id equals bossId,
        // cloning the template once per match in list order.
        foreach (GameDB.RaidBossSkill skill in list)
        {
            if (skill.giant_boss_id == bossId)
            {
                GameObject obj = CommonTools.AddChild(grid.gameObject, bossSkillInfoTemplate, false);
                obj.transform.FindChild("SkillNameLabel").GetComponent<UILabel>().text = skill.name;
                obj.transform.FindChild("SkillDescLabel").GetComponent<UILabel>().text = skill.description;
            }
        }
    }

	private void OnClick(GameObject sender)
	{
		if(sender.name == "closeButton")
        {
            GameObject.Destroy(this.gameObject);
		}
	}
}
