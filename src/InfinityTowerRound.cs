/*
 * Shows one round of a tower level as a row of enemy slots. Build must run before Show: it grows
 * or trims the slot list to the requested count and lays the slots out from begin by stride. Show
 * fills the slots with the round's leader first, then its other distinct non-zero serials. It
 * hides the remaining slots and sets the round icon, enemy power and boss mark.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfinityTowerRound : MonoBehaviour
{
	[SerializeField] private List<UnitSlot> slotS;
	[SerializeField] private GameObject slotParent;
	[SerializeField] private GameObject slotPrefab;
	[SerializeField] private UISprite roundIcon;
	[SerializeField] private UILabel roundTeamPowerLabel;
	[SerializeField] private GameObject bossMark;
	
	public void Build(int buildCount, Vector3 begin, Vector3 stride)
	{
		// A count of zero or less is raised to one.
		if (buildCount <= 0)
		{
			CommonTools.LogWarning("Build count must be higher than 0.");
			buildCount = 1;
		}

		if (slotS == null)
		{
			this.slotS = new List<UnitSlot>(buildCount);
		}
		if (slotS.Capacity < buildCount)
		{
			slotS.Capacity = buildCount;
		}
		
		int i = 0;
		
		for (i = slotS.Count; i < buildCount; ++i)
		{
			// Slot 0 is the slotPrefab object itself; only further slots are cloned under
			// slotParent.
			var go = i == 0 ? this.slotPrefab : CommonTools.AddChild(this.slotParent, this.slotPrefab, false);
			go.name = i.ToString();
			slotS.Add(go.GetComponent<UnitSlot>());
		}

		// Extras are detached before Destroy, which takes effect later in the frame, so they stop
		// counting as children right away.
		while (slotS.Count > buildCount)
		{
			var lastIndex = slotS.Count - 1;
			var slot = slotS[lastIndex];
			slotS.RemoveAt(lastIndex);
			slot.transform.parent = null;
			Destroy(slot.gameObject);
		}
		
		var xform = begin;
		// Build(4, zero, right*120) puts slots at x 0, 120, 240 and 360.
		for (i = 0; i < buildCount; ++i)
		{
			slotS[i].transform.localPosition = xform;
			xform += stride;
		}
	}
	
	public void Show(int roundIndex, GameDB.GameInfinityTowerRoundInfo roundInfo)
	{
		CommonTools.SafeSetActive(gameObject, true);
		if (null == slotS || slotS.Count == 0)
		{
			CommonTools.LogError("InfinityTowerRound, slotS must be built before Show");
			return;
		}
		
		_ShowSlotS(roundInfo);

		// Round index 0 uses the sprite icon_round_1.
		roundIcon.spriteName = string.Format("icon_round_{0}", roundIndex + 1);
		roundTeamPowerLabel.text = CharacterHelper.GetTeamAndSkillPowerString(roundInfo.ai_power);
		var isBoss = roundInfo.userWinLeaderkill;
		CommonTools.SafeSetActive(this.bossMark, isBoss);
	}

	public void Hide()
	{
		CommonTools.SafeSetActive(gameObject, false);
	}
	
	private void _ShowSlotS(GameDB.GameInfinityTowerRoundInfo roundInfo)
	{
		var spawnObjectSerialS = roundInfo.spawnObjectSerials;
		var shownSerialS = new List<int>(spawnObjectSerialS.Count);
		var showStx = 0;
		var i = 0;
		var serial = 0;
		
		if (0 <= roundInfo.leader_index
			&& roundInfo.leader_index < spawnObjectSerialS.Count)
		{		// leader 우선 표시.
			serial = spawnObjectSerialS[roundInfo.leader_index];
			if (serial != 0)
			{
				shownSerialS.Add(serial);
				_showSlot(showStx++, serial);
			}
		}
		
		// Fills until every slot is used or the serials run out; zeros and repeats are skipped.
		while (showStx < slotS.Count && i < spawnObjectSerialS.Count)
		{
			serial = spawnObjectSerialS[i++];
			if (serial == 0 || shownSerialS.Contains(serial))
				continue;
			
			shownSerialS.Add(serial);
			_showSlot(showStx++, serial);
		}

		for (i = showStx; i < slotS.Count; ++i)
		{
			CommonTools.SafeSetActive(slotS[i].gameObject, false);
		}
	}
	
	private void _showSlot(int index, int serial)
	{
		var data = GameDB.instance.GetAICharacter(serial);
		if (data == null)
		{
			CommonTools.LogError(serial + "  is not found in AI CHARACTER");
			return;
		}
		
		var slot = slotS[index];
		CommonTools.SafeSetActive(slot.gameObject, true);
		// Named as slot index and serial, e.g. 2_1045.
		slot.gameObject.name = string.Format("{0}_{1}", index, serial);
		slot.SetCharacter(data);
	}

	[ContextMenu("TEST BUILD")]
	private void _Test_Build()
	{
		this.Build(4, Vector3.zero, Vector3.right * 120f);
	}
}
