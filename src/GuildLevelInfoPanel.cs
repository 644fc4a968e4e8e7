/*
 * Shows the guild level table. Show closes any open panel, clones the prefab under the first UI
 * root's camera and fills one row per grid child from level data. Awake stores each new panel as
 * instance, and OnClose clears that reference before destroying the panel.
 */
using UnityEngine;

/// <summary>
/// 길드 레벨 안내
/// </summary>
public class GuildLevelInfoPanel : MonoBehaviour {
	/// <summary>
	/// 싱글턴으로 체크해보기
	/// </summary>
	static GuildLevelInfoPanel _instance;
	
	public static GuildLevelInfoPanel instance {
		get { 
			return _instance;
		}
		set {
			_instance = value;
		}
	}

	public GameObject grid;
	
	void Awake() {
		instance = this;
	}
	
	public static void Show() {
		if (instance != null) {
			Close ();
		}
		
		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();
		Transform parentUI = cam.transform;

		GameObject objData = (GameObject)Resources.Load ("GuildLevelInfoPanel");
		GameObject obj = CommonTools.AddChild(parentUI.gameObject, objData, true);
		GuildLevelInfoPanel popup = obj.GetComponent<GuildLevelInfoPanel>();
		popup.Initialize();

	}
	
	public static void Close() {
		if (instance)
		{
			instance.OnClose ();
		}
	}
	
	public void OnClose () {
		instance = null;
		NGUITools.Destroy (gameObject);
	}
	
	public void Initialize() {
        // Rows are found by name, so child i must be named i+1 and hold LevelLabel, ExpLabel and
        // NumberLabel. For example, 3 children read levels 1 to 3.
        for (int i = 0, length = grid.transform.childCount; i < length; ++i)
        {
            int level = i + 1;
            GameDB.GuildLevelInfo info = GameDB.instance.GetGuildLevelInfo(level);

            grid.transform.FindChild(level + "/LevelLabel").GetComponent<UILabel>().text = info.level.ToString();
            grid.transform.FindChild(level + "/ExpLabel").GetComponent<UILabel>().text = info.levelUpExp.ToString();
            grid.transform.FindChild(level + "/NumberLabel").GetComponent<UILabel>().text = info.userNumber.ToString();
        }
	}
}
