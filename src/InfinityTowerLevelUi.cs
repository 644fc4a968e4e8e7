/*
 * Fills the detail panel for one tower level. Init builds two reward slots and five enemy slots
 * once, spaced along x, and must run before Show. Show reads the level's data from GameDB and the
 * per-level stats list. From these it sets the level number, challenger count, team power figures,
 * first-clear or repeat rewards, and the last round's enemies with the leader first, then replays
 * the boss tween. Enemy slots are named by serial so the static click handler can look the
 * character up again.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfinityTowerLevelUi : MonoBehaviour
{
	[SerializeField] private Transform levelParentXform;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel levelChallengerCount;
	[SerializeField] private UILabel clearTeamPowerAvg;
	[SerializeField] private UILabel clearTeamPowerMin;
	[SerializeField] private UILabel clearTeamPowerMinName;
	[SerializeField] private UILabel lastRoundTeamPower;
	[SerializeField] private UITweener bossTween;
	
	[SerializeField] private GameObject rewardParent;
	private EnterRewardSlot[] rewardSlotS;
	private const int REWARD_SLOT_COUNT = 2;
	private const float _REWARD_SLOT_STRIDE = 90f;
	private const float _REWARD_SLOT_SIZE = 76f;

	[SerializeField] private GameObject enemyParent;
	private UnitSlot[] enemySlotS;
	private const int _ENEMY_SLOT_COUNT = 5;
	private const float _ENEMY_SLOT_STRIDE = 110f;
	
	public void Init()
	{
		// The null checks make later Init calls reuse the slots built the first time.
		if (this.rewardSlotS == null)
		{
			GameObject prefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject;
			this.rewardSlotS = new EnterRewardSlot[REWARD_SLOT_COUNT];
			Vector3 bgBoxSize = new Vector3(_REWARD_SLOT_SIZE, _REWARD_SLOT_SIZE, 0);
			for (int i = 0; i < rewardSlotS.Length; ++i)
			{
				var go = CommonTools.AddChild(rewardParent, prefab, false);
				go.name = i.ToString();
				go.transform.localPosition = new Vector3(_REWARD_SLOT_STRIDE * i, 0, 0);
				CommonTools.SafeSetActive(go, false);
				this.rewardSlotS[i] = go.GetComponent<EnterRewardSlot>();
				this.rewardSlotS[i].bgBoxCollider.size = bgBoxSize;
			}
		}
		
		if (this.enemySlotS == null)
		{
			var prefab = UnitSlot.prefab;
			var boxCenter = new Vector3(0, 0, -5f);
			var boxSize = new Vector3(105, 143, 0);
			this.enemySlotS = new UnitSlot[_ENEMY_SLOT_COUNT];
			for (int i = 0; i < enemySlotS.Length; ++i)
			{
				var go = CommonTools.AddChild(enemyParent, prefab, false);
				go.name = i.ToString();
				go.transform.localPosition = new Vector3(_ENEMY_SLOT_STRIDE * i, 0, 0);
				CommonTools.SafeSetActive(go, false);

				// A trigger box of 105 by 143 lets each slot receive clicks.
				var boxCollider = go.AddComponent<BoxCollider>();
				boxCollider.center = boxCenter;
				boxCollider.size = boxSize;
				boxCollider.isTrigger = true;
				
				this.enemySlotS[i] = go.GetComponent<UnitSlot>();
			}
		}
		
	}

	public void Show(int level, UserDB.InfinityTowerUserInfo userInfo, List<InfinityTowerScene.LevelStats> stats)
	{
		var levelInfo = GameDB.instance.infinityTowerInfo[level];
		if (levelInfo == null) 
			return;
		
		var scene = InfinityTowerScene.instance;
		// A level is open when it is at most one above the highest cleared level.
		var opened = level <= userInfo.clearLevel + 1;
		
		// level number
		levelLabel.font = opened ? scene.openedFont : scene.lockedFont;
		levelLabel.text = level.ToString();
		levelLabel.color = opened ? new Color32(255, 255, 255, 255) : new Color32(151, 129, 119, 255);
		// Two-digit levels sit 6 units further right.
		var levelX = level >= 10 ? 10f : 4f;
		this.levelParentXform.localPosition = new Vector3(levelX, -3, -5f);
		
		// statistics
		var stat = stats[level];
		// stats is indexed by level and needs an entry at level - 1 too.
		var prevStat = stats[level - 1];
		// Players who cleared the previous level but not this one: if 500 cleared level 2 and 120
		// cleared level 3, level 3 shows 380.
		var challenger = prevStat.clearUserCountS - stat.clearUserCountS;
		if (challenger >= 100000)		//	10만명 이상
		{
			this.levelChallengerCount.text = Localization.Localize("INFINITY_TOWER_MANY_CHALLENGERS");
		}
		else
		{
			this.levelChallengerCount.text =
				Localization.LocalizeFormat("PERSON_COUNT", challenger);
		}
		
		_TeamPowerText(this.clearTeamPowerAvg, stat.teamPowerAvg);
		
		// A minimum of 0 is shown as a dash.
		if (stat.teamPowerMin == 0)
			this.clearTeamPowerMin.text = "-";
		else
			this.clearTeamPowerMin.text = string.Format("{0}/{1}",
				stat.teamPowerMinName,
				CharacterHelper.GetTeamAndSkillPowerString(stat.teamPowerMin));
		
		// rewards
		var rewardS = level <= userInfo.clearLevel ? levelInfo.reward_list : levelInfo.reward_list_first;
		if (rewardS != null)
		{
			for (int i = 0; i < rewardSlotS.Length; ++i)
			{
				// Slots beyond the reward count are hidden.
				var rewardBox = i >= rewardS.Count ? null : rewardS[i];
				
				var slot = this.rewardSlotS[i];
				if (rewardBox != null)
				{
					CommonTools.SafeSetActive(slot.gameObject, true);
					slot.Reset();
					slot.UpdateRewardSlot((GiftType)rewardBox.rewardType, rewardBox.rewardValue, rewardBox.rewardCount, 
						false, 0, false, false, false, 0);
				}
				else
				{
					CommonTools.SafeSetActive(slot.gameObject, false);
				}
			}

		}
		
		var lastRound = levelInfo.last_round;
		if (lastRound != null)
		{
			_TeamPowerText(this.lastRoundTeamPower, lastRound.ai_power);
		}

		// enemies
		var shownSerialS = new List<int>();
		List<int> enemySerialS = lastRound.spawnObjectSerials;
		// The leader is placed first when its index is valid. The loop below then adds the rest,
		// skipping duplicates, until all five slots are used.
		if (0 <= lastRound.leader_index && lastRound.leader_index < lastRound.spawnObjectSerials.Count)
		{
			this._ShowEnemySlot(enemySerialS[lastRound.leader_index], shownSerialS);
		}
		
		for (int i = 0; i < enemySerialS.Count; ++i)
		{
			if (shownSerialS.Count >= this.enemySlotS.Length)
				break;
			this._ShowEnemySlot(enemySerialS[i], shownSerialS);
		}

		// Slots left over after the enemies are placed are hidden.
		for (int i = shownSerialS.Count; i < enemySlotS.Length; ++i)
		{
			CommonTools.SafeSetActive(enemySlotS[i].gameObject, false);
		}

		CommonTools.SafeSetActive(this.bossTween.gameObject, true);
		this.bossTween.Reset();
		this.bossTween.Play(true);
	}
	
	private void _ShowEnemySlot(int serial, List<int> shownSerials)
	{
		var data = GameDB.instance.GetAICharacter(serial);
		// Serials without AI data, or already shown, are skipped without using up a slot.
		if (data == null || shownSerials.Contains(serial))
			return;
		
		var slot = this.enemySlotS[shownSerials.Count];
		slot.gameObject.name = serial.ToString();
		CommonTools.SafeSetActive(slot.gameObject, true);
		slot.SetCharacter(data);
		shownSerials.Add(serial);
		
		// The slot's name holds the serial that the click handler parses.
		UIEventListener.Get(slot.gameObject).onClick = _OnEnenmySlotClick;
	}
	
	private static void _OnEnenmySlotClick(GameObject sender)
	{
		int serial = -1;
		// A name that is not a number, such as an unfilled slot's index name, is not parsed as a
		// serial here only if it fails to parse.
		if (!int.TryParse(sender.name, out serial))
			return;
			
		var data = GameDB.instance.GetAICharacter(serial);
		CharacterInfoUI.Show(data, false, null, null, null);
	}

	private static void _TeamPowerText(UILabel label, int teamPower)
	{
		label.text = teamPower == 0 ? "-" :
				CharacterHelper.GetTeamAndSkillPowerString(teamPower);
	}
	
	private void OnHelpButtonClick()
	{
		ArenaRolePopup.Show("INFINITY_TOWER_RULE_TITLE", "INFINITY_TOWER_RULE_DESC_", 6, false);
	}
}
