/*
 * Paged popup listing the characters rewarded for opening a given slot. Show resolves the reward
 * IDs into character info, creates the popup and fills it. The left and right handlers slide a
 * fixed window of cells one reward at a time between 0 and lastIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitOpenNewSlotRewards : MonoBehaviour
{
	[SerializeField]
	private UnitSlot[] unitInfos = new UnitSlot[6];
	[SerializeField]
	private GameObject rightButton;
	[SerializeField]
	private GameObject leftButton;

	private int currentIndex;
	private int lastIndex;
	private List<GameDB.CharacterInfo> rewardCharInfos;

	public static void Show(int slot)
	{
		List<int> slotRewards = GameDB.instance.GetSlotOpenRewards(slot);
		if(slotRewards == null)
		{
			CommonTools.Log("Cannot GetSlotOpenRewards " + slot);
			return;
		}

		List<GameDB.CharacterInfo> charRewardsInfo = new List<GameDB.CharacterInfo>();
		for(int i = 0; i < slotRewards.Count; i++ )
		{
			GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(slotRewards[i]);
			if(charInfo == null)
			{
				CommonTools.Log("not exist CharInfo " + slotRewards[i]);
				// If any reward lacks character info, the popup is not created at all.
				return;
			}

			charRewardsInfo.Add( charInfo );
		}

		GameObject resObj = Resources.Load("Prefabs/UnitOpenNewSlotRewards") as GameObject;
		if( resObj != null )
		{
			UIRoot root = UIRoot.list[0];
			Camera fuiCamera = root.GetComponentInChildren<Camera>();
			
			GameObject obj = CommonTools.AddChild( fuiCamera.gameObject, resObj, false );
			if( obj != null)
			{
				obj.transform.localPosition = new Vector3( 0, 0, -100 );

				UnitOpenNewSlotRewards rewardsMgr = obj.GetComponent<UnitOpenNewSlotRewards>();
				rewardsMgr.rewardCharInfos = charRewardsInfo;
				// This is the last window start. 9 rewards in 6 cells gives 3, so the window runs
				// from rewards 0-5 to rewards 3-8. Fewer rewards than cells give a negative value.
				rewardsMgr.lastIndex = rewardsMgr.rewardCharInfos.Count - rewardsMgr.unitInfos.Length;
				rewardsMgr.Refresh();
			}
		}
		
	}

	private void Refresh()
	{
		leftButton.SetActive( currentIndex != 0 );
		// With 4 rewards lastIndex is -2, so the Count > 6 test is what keeps the right button
		// hidden. Cells past the end of the list are hidden below.
		rightButton.SetActive( currentIndex != lastIndex && rewardCharInfos.Count > 6);

		for(int i = 0; i < unitInfos.Length; i++ )
		{
			if(currentIndex + i < rewardCharInfos.Count)
			{
				unitInfos[i].gameObject.SetActive( true );
				unitInfos[i].SetCharacter( rewardCharInfos[currentIndex + i], 0, 1 );
			}
			else
			{
				unitInfos[i].gameObject.SetActive( false );
			}
		}

	}

	void OnRight(GameObject go)
	{
		if(currentIndex < lastIndex)
		{
			currentIndex++;
			Refresh ();
		}
	}

	void OnLeft(GameObject go)
	{
		if(currentIndex > 0)
		{
			currentIndex--;
			Refresh ();
		}
	}

	
	void OnClose(GameObject go)
	{
		DestroyObject( gameObject );
	}
}
