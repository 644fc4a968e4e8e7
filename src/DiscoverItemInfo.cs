/*
 * Shows one row of the discover list. UpdateInfo sets the title, icon and a difficulty marker from
 * a DiscoverTbl row's contents_type, stores the type and shortcut value, and passes them to the
 * DiscoveLock under the move button. A click on the move button hands the stored pair to the
 * delegate set through SetClickDelegate.
 */
using UnityEngine;

public class DiscoverItemInfo : MonoBehaviour
{
	public UILabel titleLabel;
	public UISprite hardSprite;
	public UISprite typeSprite;
	public GameObject moveButton;

	private int contents_type = 0;
	private int shortcut_value = 0;
	
	public delegate void DiscoverItemClickDelegate(int type, int value);

	DiscoverItemClickDelegate clickDelegate = null;

	void Start ()
	{
		UIEventListener.Get(moveButton.gameObject).onClick += OnMoveClick;
	}

	public void UpdateInfo(GameDB.DiscoverTbl discover)
	{
		if(discover.contents_type == 1)
		{
			GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo(discover.shortcut_value);
			if(info == null)
			{
				// Returning here skips storing the pair, so the earlier values and lock state
				// remain.
				return;
			}

			int myCombat = CharacterHelper.MyTeamPower();
			int aiCombat = CharacterHelper.AITeamPower(info.GetAllSpawnObjects());
			
			titleLabel.text = info.name;
			typeSprite.spriteName = "icon_adventure";
			// Marked hard when own power is below half the AI's; for example, 400 against 1000 is
			// under 500.
			hardSprite.enabled = myCombat < aiCombat*0.5? true : false;
		}
		else if(discover.contents_type == 2)
		{
			GameDB.DungeonInfo info = GameDB.instance.GetDungeonInfo(discover.shortcut_value);
			int myCombat = CharacterHelper.MyTeamPower();

			titleLabel.text = info.name;
			typeSprite.spriteName = "icon_adventure";
			// Marked hard unless own power strictly exceeds the last stage's, so equal power, such
			// as 1000 and 1000, counts as hard.
			hardSprite.enabled = myCombat > info.last_stage_ai_power? false : true;
		}
		else if(discover.contents_type == 3)
		{
			titleLabel.text = Localization.instance.Get("HONOR_SHOP");
			typeSprite.spriteName = "Info_HonorPoint_Icon";
			// The Vector2 converts to a Vector3 with z = 0.
			typeSprite.transform.localScale = new Vector2(50, 60);
			hardSprite.enabled = false;
		}
		else if(discover.contents_type == 4)
		{
			titleLabel.text = Localization.instance.Get("BUTTONLABEL_RANDOMCHARACTER");
			typeSprite.spriteName = "Info_Crystal_Icon";
			typeSprite.MakePixelPerfect();
			hardSprite.enabled = false;
		}
		else if(discover.contents_type == 5)
		{
			titleLabel.text = Localization.instance.Get("BUTTONLABEL_RANDOMCHARACTER");
			typeSprite.spriteName = "SummonStone";
			typeSprite.MakePixelPerfect();
			hardSprite.enabled = false;
		}
		else if(discover.contents_type == 6)
		{
		}
		else if(discover.contents_type == 7)
		{
			titleLabel.text = Localization.instance.Get("GUILD_SHOP");
			typeSprite.spriteName = "icon_guild_discover";
			typeSprite.MakePixelPerfect();
			hardSprite.enabled = false;
		}
		else if(discover.contents_type == 8)
		{
			titleLabel.text = Localization.instance.Get("ARENA_SHOP");
			typeSprite.spriteName = "icon_guild_discover";
			typeSprite.MakePixelPerfect();
			hardSprite.enabled = false;
		}
		// Type 6 and values outside 1 to 8 change no visuals but are still stored.
		contents_type = discover.contents_type;
		shortcut_value = discover.shortcut_value;
		if(moveButton.activeSelf)
		{
			DiscoveLock lockScript = moveButton.transform.Find("Lock").GetComponent<DiscoveLock>();
			// contents_type becomes DiscoveLock's lockType, so these numbers are compared with
			// ContentsCode.GameMode values. An inactive button leaves the lock untouched.
			lockScript.UpdateLockInfo(contents_type, shortcut_value);
		}
	}

	void OnMoveClick(GameObject sender)
	{
		// Without a delegate the click does nothing.
		if(clickDelegate != null)
			clickDelegate(contents_type, shortcut_value);
	}


	public void SetClickDelegate(DiscoverItemClickDelegate del)
	{
		clickDelegate = del;
	}
}
