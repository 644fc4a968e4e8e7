/*
 * Fills one reward table row with a name label and up to three reward slots laid out horizontally.
 */
using UnityEngine;

public class ArenaRewardInfoItem : MonoBehaviour
{
	public UILabel label;
	public GameObject enterRewardSlotPrefab;
	public Vector3 rewardSlotPos	= new Vector3(-25.0f, 3.0f, -4.0f);
	public Vector3 rewardSlotGap	= new Vector3(83f, 0f, 0f);
	
	public void Init(GameDB.ArenaRewardInfo info)
	{
		label.text = info.name;
		
		for(int i=0; i<3; ++i)
		{
			// -1 marks an empty reward. That slot is skipped, but its position stays reserved
			// because placement uses i.
			if(info.reward_type[i] == -1) continue;
			GameObject dropItemSlotObj = CommonTools.AddChild(gameObject, enterRewardSlotPrefab, true);
			dropItemSlotObj.GetComponent<EnterRewardSlot>().
					UpdateRewardSlot((GiftType)info.reward_type[i], info.reward_value[i], 
					                 info.reward_count[i], false, 0, false, false, false, 0);
			// Slot 2 lands at (-25 + 166, 3, -4) = (141, 3, -4).
			dropItemSlotObj.transform.localPosition = rewardSlotPos + (i * rewardSlotGap);
			// The collider is turned off so the slot does not react to taps.
			dropItemSlotObj.GetComponent<BoxCollider>().enabled = false;
		}
	}
}
