/*
 * Shows a popup after soul stones are received. Show instantiates the prefab under the given
 * parent or under the first UI root's camera, fills the reward slot, story text and hero icon,
 * then starts a timed reveal. The buttons either destroy the popup or load the SoulStone scene.
 */
using System.Collections;
using UnityEngine;

public class SoulStoneResultUI : MonoBehaviour
{
	public EnterRewardSlot soulstoneSlot;
	public GameObject closeBtn;
	public GameObject goSoulstoneBtn;
	public GameObject soulstoneInfoPanel;
	public UILabel descLabel;
	public HeroRarityIconAndName heroIconName;

	public static SoulStoneResultUI Show( int _characterId, int _count, Transform parentUI = null)
	{
		if( parentUI == null ){
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}

		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(_characterId);
		// An unknown character id returns null, and nothing is created.
		if (charInfo == null) return null;
	
		GameObject prefabResult = Resources.Load("Prefabs/UI/SoulStone/SoulstoneResultUI") as GameObject;
		// Moves the loaded prefab's z to 20 below the parent's before instantiating, so the copy
		// gets that depth.
		prefabResult.transform.localPosition = new Vector3(prefabResult.transform.localPosition.x, prefabResult.transform.localPosition.y, parentUI.localPosition.z - 20);
		SoulStoneResultUI result = CommonTools.AddChild(parentUI.gameObject, prefabResult, true).GetComponent<SoulStoneResultUI>();
		result.soulstoneSlot.UpdateRewardSlot(GiftType.SOULSTONE, _characterId, _count);
		result.descLabel.text = charInfo.story;
		result.heroIconName.SetHeroRarityUI(charInfo);
		result.StartCoroutine(result.StartDramatic());

		return result;
	}

	/// <summary>
	/// Hides everything; after 0.8 s it shows the slot with a scale tween, after 0.5 s more the
	/// info panel, and after 0.7 s more the buttons, about 2 s in all.
	/// </summary>
	public IEnumerator StartDramatic()
	{
		closeBtn.SetActive(false);
		goSoulstoneBtn.SetActive(false);
		soulstoneSlot.transform.parent.gameObject.SetActive(false);
		soulstoneInfoPanel.SetActive(false);

		yield return new WaitForSeconds(0.8f);
		
		soulstoneSlot.transform.parent.gameObject.SetActive(true);
		soulstoneSlot.transform.parent.GetComponent<TweenScale>().Play(true);
		yield return new WaitForSeconds(0.5f);
		soulstoneInfoPanel.SetActive(true);
		yield return new WaitForSeconds(0.7f);
		
		closeBtn.SetActive(true);
		goSoulstoneBtn.SetActive(true);
	}

	public void OnClose()
	{
		GameObject.Destroy(gameObject);
	}

	public void OnGoSoulstone()
	{
		CommonTools.LoadLevel("SoulStone");
	}
}
