/*
 * Drives the guild screen's three tabbed panels: guild list, search and create. Start loads the
 * "mainmenu_0" background and opens the list tab. Each Display method activates exactly one panel
 * object and updates the tab buttons to match.
 */
using UnityEngine;

public class GuildScene : MonoBehaviour {
	public UITexture	bg;

	public GameObject	objGuildListPanel;
	public GameObject	objSearchGuildPanel;
	public GameObject	objCreateGuildPanel;
	public GuildListPanel	guildListPanel;
	public UIImageButton	tab_0;
	public UIImageButton	tab_1;
	public UIImageButton	tab_2;

	// Use this for initialization
	private void Start () {
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		DisplayGuildListPanel();
	}
	
	/// <summary>
	/// Of the three tabs, only the list tab reloads its content, asking for page 1 every time it is
	/// shown.
	/// </summary>
	private void DisplayGuildListPanel()
	{
		objGuildListPanel.SetActive(true);
		objSearchGuildPanel.SetActive(false);
		objCreateGuildPanel.SetActive(false);
		UpdateTabButton(0);
		guildListPanel.ChangePage(1);
	}
	
	private void DisplaySearchGuildPanel()
	{
		objGuildListPanel.SetActive(false);
		objSearchGuildPanel.SetActive(true);
		objCreateGuildPanel.SetActive(false);
		UpdateTabButton(1);
	}

	private void DisplayCreateGuildPanel()
	{
		objGuildListPanel.SetActive(false);
		objSearchGuildPanel.SetActive(false);
		objCreateGuildPanel.SetActive(true);
		UpdateTabButton(2);
	}

	/// <summary>
	/// Disables the active tab's button and enables the other two; an index outside 0 to 2 leaves
	/// all three buttons unchanged.
	/// </summary>
	private void UpdateTabButton(int index)
	{
		switch(index){
		case 0:
			tab_0.isEnabled = false;
			tab_1.isEnabled = true;
			tab_2.isEnabled = true;
			break;
		case 1:
			tab_0.isEnabled = true;
			tab_1.isEnabled = false;
			tab_2.isEnabled = true;
			break;
		case 2:
			tab_0.isEnabled = true;
			tab_1.isEnabled = true;
			tab_2.isEnabled = false;
			break;
		}

	}
}
