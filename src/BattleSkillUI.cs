/*
 * Shows short-lived skill banners for battle. Add and LeaderSkillAdd each create a copy of
 * skillInfoTemplate as a child, tint it by team and store an Entry with a countdown in one of two
 * lists. UpdateList runs every frame from Update and again right after each add. It counts down
 * each entry, stacks the panels vertically with regular skills first and leader skills after them,
 * and sets each panel's alpha from its remaining time. Expired entries are destroyed and dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSkillUI : MonoBehaviour 
{
	public GameObject skillInfoTemplate;
	
	//스킬 색상
	static readonly Color32[,] skillColorS = new Color32[,] {
		{new Color32(255,245,215,255), new Color32(215,70,50,255)},
		{new Color32(223,255,255,255), new Color32(75,140,220,255)}
	};
	
	protected class Entry
	{
	    public int skillId;
	    public UIPanel skillInfoPanel;
	    /// <summary>
	    /// Countdown in seconds, set from the interval argument; UpdateList also uses it directly
	    /// as panel alpha.
	    /// </summary>
	    public float time = 3.0f; //초
	}
	
	List<Entry> mList = new List<Entry>();

	List<Entry> mLeaderBuffList = new List<Entry>();

	public void LeaderSkillAdd(int leaderskillID, TeamSide side, float interval = 3.0f)
	{
		// An id already shown is removed first, so re-adding it moves the banner to the end of the
		// stack with a fresh countdown. This removal happens even if the lookup below then returns
		// null.
		var entry = mLeaderBuffList.Find(e => (e.skillId == leaderskillID));
		if (entry != null)
			RemoveLeaderSkillItem (entry);

		GameDB.LeaderSkillInfo info = GameDB.instance.GetLeaderSkillInfo(leaderskillID);
		if (info == null)
			return;

		GameObject obj;
		Transform t;
		obj = CommonTools.AddChild(gameObject,skillInfoTemplate);
		t = obj.transform;
		int attr;
		if(side == TeamSide.ComTeam)
			attr = 0;
		else
			attr = 1;
		t.FindChild("SkillIcon").GetComponent<UISprite>().spriteName = info.icon;
		UILabel lb = t.FindChild("SkillName").GetComponent<UILabel>();
		lb.text = info.name;
		lb.color = skillColorS[attr,0];
		t.FindChild("BG").GetComponent<UISprite>().color = skillColorS[attr,1];
		mLeaderBuffList.Add(new Entry {skillId = leaderskillID, skillInfoPanel = obj.GetComponent<UIPanel>(), time = interval});

		UpdateList ();
	}

	public void Add(int skillId,TeamSide side,float interval = 3.0f)
	{
        var entry = mList.Find(e => (e.skillId == skillId));
        if (entry != null)
            RemoveItem (entry);
            
		GameDB.SkillInfo info = GameDB.instance.GetSkillInfo(skillId);
		if (info.ToString() == string.Empty)
			return;

        GameObject obj;
        Transform t;
		obj = CommonTools.AddChild(gameObject,skillInfoTemplate);
        t = obj.transform;
        int attr;
		if(side == TeamSide.ComTeam)
			attr = 0;
		else
			attr = 1;
        t.FindChild("SkillIcon").GetComponent<UISprite>().spriteName = info.icon;
        UILabel lb = t.FindChild("SkillName").GetComponent<UILabel>();
        lb.text = info.name;
        lb.color = skillColorS[attr,0];
        t.FindChild("BG").GetComponent<UISprite>().color = skillColorS[attr,1];
		
        mList.Add(new Entry {skillId = skillId, skillInfoPanel = obj.GetComponent<UIPanel>(), time = interval});
		
		UpdateList ();
	}
	
	void RemoveItem(Entry e)
	{
		if (e.skillInfoPanel != null)
			Destroy(e.skillInfoPanel.gameObject, 0.01f);
		
		mList.Remove(e);
	}

	void RemoveLeaderSkillItem(Entry e)
	{
		if (e.skillInfoPanel != null)
		    Destroy(e.skillInfoPanel.gameObject, 0.01f);
		
		mLeaderBuffList.Remove(e);
	}

	public void UpdateList()
	{
		// Each panel sits 40 units above the previous one. For example, two skills and one leader
		// skill land at y 0, 40 and 80, because i keeps counting across both lists.
		int margin = 40;
		int i = 0;
		foreach(Entry e in mList)
		{
			e.time -= Time.deltaTime;
			if (e.skillInfoPanel != null)
			{
				e.skillInfoPanel.transform.localPosition = new Vector3(0, margin * i++, 0);
				// With the default time of 3, alpha runs from about 3 down toward 0, so it only
				// drops below 1 during the last second.
				e.skillInfoPanel.alpha = e.time;
			}
		}
		foreach(Entry e in mList)
		{
			if (e.time <= 0)
			{
				RemoveItem(e);
				// Stopping after one removal avoids changing mList while it is being enumerated,
				// so at most one expired entry per list goes per call. Any others go on later
				// frames.
				break;
			}
		}

		foreach (Entry e in mLeaderBuffList) {
			e.time -= Time.deltaTime;
			if (e.skillInfoPanel != null)
			{
				e.skillInfoPanel.transform.localPosition = new Vector3(0, margin * i++, 0);
				e.skillInfoPanel.alpha = e.time;
			}
		}
		foreach(Entry e in mLeaderBuffList)
		{
			if (e.time <= 0)
			{
				RemoveLeaderSkillItem(e);
				break;
			}
		}

	}
	
	void Update()
	{
		UpdateList();
	}
}
