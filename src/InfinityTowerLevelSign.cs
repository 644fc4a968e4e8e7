/*
 * Shows one numbered floor of the tower list. Reposition gives it a level, label, position and
 * click box. CheckStatus sets the font, selection highlight, lock and coming-soon marks from the
 * scene's selected level, the player's cleared level and the tower's level count.
 */
using System;
using UnityEngine;

public class InfinityTowerLevelSign : MonoBehaviour
{
	[SerializeField] private UILabel label;
	[SerializeField] private BoxCollider collider;
	[SerializeField] private Transform cachedXform;

	[SerializeField] private GameObject selected_root;
	[SerializeField] private GameObject selected_1f;
	[SerializeField] private GameObject selected_over1f;
	[SerializeField] private GameObject locked;
	[SerializeField] private GameObject comingSoon;
	
	public Action<int> onClick;

	private int level = -1;

	public void Reposition(int index)
	{
		level = index + 1;
		var levelString = (index + 1).ToString();
		gameObject.name = levelString;
		label.text = levelString;
		cachedXform.localPosition = LevelPosition(level);
		
		var size = new Vector3(280, 105, 0);
		var center = new Vector3(0, -40, -0.25f);
		// The first sign keeps the same top edge but its box reaches 60 units further down: height
		// 165 centred at -70 instead of 105 at -40.
		if (index == 0)
		{
			var topOffset = new Vector3(0, 60, 0);
			collider.size = size + topOffset;
			collider.center = center - topOffset * .5f;
		}
		else
		{
			collider.size = size;
			collider.center = center;
		}
	}
	
	public static Vector3 LevelPosition(int level)
	{
		// Level 1 sits at 0, then 7 plus 97 per step: level 2 at 104, level 3 at 201.
		var y = level == 1 ? 0 : 7 + (level - 1) * 97;
		return new Vector3(0, y, 0);
	}
	
	public void CheckStatus()
	{
		var scene = InfinityTowerScene.instance;
		var selected = level == scene.selectedLevel;
		var newLv = UserDB.instance.infinityTowerUserInfo.clearLevel + 1;
		var lock_ = level > newLv;
		var lastLv = GameDB.instance.infinityTowerInfo.levelCount - 1;
		
		label.font = lock_ ? scene.lockedFont : scene.openedFont;
		
		// Levels past the last playable one get no highlight and no clicks.
		if (level > lastLv)
		{
			CommonTools.SafeSetActive(this.selected_root, false);
			this.collider.enabled = false;
		}
		else if (selected)
		{
			var selected1f = level == 1;
			CommonTools.SafeSetActive(this.selected_root, true);
			CommonTools.SafeSetActive(this.selected_1f, selected1f);
			CommonTools.SafeSetActive(this.selected_over1f, !selected1f);
			this.collider.enabled = false;
		}
		else
		{
			CommonTools.SafeSetActive(this.selected_root, false);
			this.collider.enabled = true;
		}
		
		// Shown only on the level just past the last playable one when it is also the next level
		// to play, which means every level is cleared.
		CommonTools.SafeSetActive(this.comingSoon, (level == newLv) && level == lastLv + 1);
		CommonTools.SafeSetActive(this.locked, lock_);
	}
	
	private void OnClick()
	{
		if (level == InfinityTowerScene.instance.selectedLevel)
			return;
		InfinityTowerScene.instance.OnLevelSelected(this.level);
	}
}
