/*
 * Represents one character cell, used either as an inventory entry or as a placement slot, as
 * recorded in itemType. SetPanel has to run before a click, and before SetInfo with dungeon data,
 * because both ask the owning GuildDungeonArrangeUnitPanel about slot state. A click is ignored
 * for empty or dead characters, and gives a message for characters already in battle. An inventory
 * cell's selection is toggled only when a slot is free or the cell is already selected, and the
 * item is then handed to the panel.
 */
using UnityEngine;

public class GuildDungeonUnitInvenItem : MonoBehaviour
{
	public enum ItemType {
		Init,
		Inven,
		Slot,
	};
	public GameObject selectedMark;
	public GameObject selectMark; // 이미 이전 배치의 유닛
	public GameObject deadMark;
	public GuildDungeonUnitSlot unitSlot;

	private GuildDungeonArrangeUnitPanel panel;

	public bool selectFlag; // 참가자인지
	public UserDB.UserOwnedCharacter character;
    /// <summary>
    /// Dungeon-side state of the character (current HP, joined, dead), or null when none was passed
    /// in.
    /// </summary>
    Guild.GuildDungeonCharacterInfo dungeonCharacter;
	public ItemType itemType;
	public bool isEmpty = true;
	
	void Start()
	{
		UIEventListener.Get(gameObject).onClick += OnItemClicked;
	}

	public void SetInfo(UserDB.UserOwnedCharacter info, Guild.GuildDungeonCharacterInfo dungeonCharacter = null)
	{
		// Set before the null check, so an empty cell still counts as an inventory cell.
		itemType = ItemType.Inven;

		if (info == null)
		{
			Empty(true);
			return;
		}

		Empty(false);
		selectFlag = false;

		character = info;
        this.dungeonCharacter = dungeonCharacter;
        // The HP shown is the dungeon's currentHp when a record exists, otherwise the character's
        // full HP stat.
        int hp = info.GetHPStat();
        if (dungeonCharacter != null)
            hp = dungeonCharacter.currentHp;
        unitSlot.SetInfo(info, hp);

        if (dungeonCharacter != null)
        {
            // A character already in battle gets the selected mark, which is swapped for the dead
            // mark if it died. One not in battle but already placed in a panel slot is marked as
            // chosen for this arrangement.
            if (dungeonCharacter.isJoinedBattle)
            {
                selectedMark.SetActive(true);
                if (dungeonCharacter.isDead)
                {
                    deadMark.SetActive(true);
                    selectedMark.SetActive(false);
                }
                else
                    deadMark.SetActive(false);
            }
            else if (panel.IsInSlot(dungeonCharacter.srl))
            {
                selectFlag = true;
                selectMark.SetActive(true);
            }
        }
	}

    public void SetSlot(UserDB.UserOwnedCharacter info, Guild.GuildDungeonCharacterInfo dungeonCharacter = null)
    {
		itemType = ItemType.Slot;

        if (info == null)
        {
            Empty(true);
            return;
        }

        Empty(false);

        character = info;
        this.dungeonCharacter = dungeonCharacter;
        int hp = info.GetHPStat();
        if (dungeonCharacter != null)
        {
            hp = dungeonCharacter.currentHp;
            // A slot whose character has dungeon data counts as selected.
            selectFlag = true;
        }

        unitSlot.SetInfo(info, hp);
    }

	public void SetPanel(GuildDungeonArrangeUnitPanel panel)
	{
		this.panel = panel;
	}

	void Init(bool flag)
	{
		selectedMark.SetActive(flag);
		selectMark.SetActive(flag);
		deadMark.SetActive(flag);
	}
	
	public void Empty(bool flag)
	{
		isEmpty = flag;
		// Clears character even when flag is false, which is why SetInfo and SetSlot assign it
		// only after calling Empty.
		character = null;
		Init(false);
		unitSlot.Empty(flag);
	}
	
	void OnItemClicked(GameObject sender)
	{
		if (character == null)
			return;

        if(dungeonCharacter != null)
        {
            if (dungeonCharacter.isDead)
                return;

            // Living characters already in battle get a message and cannot be rearranged.
            if (dungeonCharacter.isJoinedBattle && !dungeonCharacter.isDead)
            {
                CommonTools.MessageBox(Localization.instance.Get("GUILD_DUNGEON_ARRANGE_MSG"), 
                    UIPopupType.OK, null);
                return;
            }
        }

        // Selecting a new inventory character needs a free slot, while deselecting passes this
        // check.
        if (!selectFlag && itemType == ItemType.Inven && panel.GetEmptySlot() == null)
            return;

        if (itemType == ItemType.Inven)
        {
            selectFlag = !selectFlag;
            SelectMark(selectFlag);
        }

        // Unity's bool conversion is false when panel is unset or its object was destroyed.
        if (panel)
        {
            panel.OnUnitItemClicked(this);
        }
	}

	public void SelectedMark(bool flag)
	{
		selectedMark.SetActive(flag);
	}

	// 캐릭터 선택인지 해제인지
	public void SelectMark(bool flag)
	{
		selectFlag = flag;
		selectMark.SetActive(flag);
	}
}
