/*
 * Manages the row of training material slots: finds the first free slot, counts filled ones, and
 * clears slots by index or by character serial. Releases by index are reported back to
 * UnitTrainingScene.
 */
using UnityEngine;

public class UnitTrainingMaterialUI : MonoBehaviour {
	public UnitTrainingMaterialSlotItem2[] slotItems = null;
	
	/// <summary>
	/// Scans in array order, so materials fill the lowest free slot first; null means every slot is
	/// taken.
	/// </summary>
	public UnitTrainingMaterialSlotItem2 GetFirstEmptySlot() {
		foreach(UnitTrainingMaterialSlotItem2 slot in slotItems) {
			if(slot.IsEmplty()) return slot;
		}
		
		return null;
	}

	
	
	public int GetFillSlotCount() {
		int cnt = 0;
		
		foreach(UnitTrainingMaterialSlotItem2 slot in slotItems) {
			if(!slot.IsEmplty()) cnt++;
		}
		
		return cnt;
	}
	
	public void Reset() {
		foreach(UnitTrainingMaterialSlotItem2 slot in slotItems) {
			slot.RemoveMaterial();
		}
	}
	
	public void ReleaseMateiral(int slotIdx) {
		if(slotIdx < 0 || slotIdx >= slotItems.Length) {
			CommonTools.LogError("slotIdx (" + slotIdx + ") is invalid value.");
			return;
		}
		
		// The serial is read before RemoveMaterial so the scene still learns which character left
		// the slot.
		long charSrl = slotItems[slotIdx].characterSrl;
		slotItems[slotIdx].RemoveMaterial();
		UnitTrainingScene.instance.OnMaterialSlotItemRelease(charSrl);
	}
	
	public void ReleaseSlot(long charcterSrl) {
		foreach(UnitTrainingMaterialSlotItem2 slot in slotItems) {
			if(slot.characterSrl == charcterSrl) {
				slot.RemoveMaterial();
			}
		}
	}
	
	public void SetDestCharacter(long charSrl) {
	}

}
