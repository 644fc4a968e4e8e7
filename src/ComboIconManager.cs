/*
 * Shows combo hits as icons and a colour-coded counter, animates those icons out over time, and
 * runs a three-step combo bonus gauge. AddIcon places each new icon in a row for its combo type
 * and hands it to the nested IconAnimator, which queues it against the actor's world position. A
 * coroutine in IconAnimator then pins queued icons to that position and removes them one at a
 * time. ReleaseIcons fades everything out and resets the counters through Init. On the bonus side,
 * RandomComboBonusStepEffect must run first: it picks the three step effects and builds the bonus
 * UI that AddComboGauge updates and AchieveComboBonusStep reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ComboIconManager : MonoBehaviour 
{
	const int maxComboIcon = 20;
	
	public int offset_x = 30;
	public UILabel comboCountLabel;
	/// <summary>
	/// One row height per combo type, so a ComboType cast to int must be 0 to 3 to index this and
	/// _countCombo.
	/// </summary>
	readonly int[] icon_y_pos= new int[]{0,80,160,240};
	public GameObject prefabComboIcon;
	
	private int _countComboTotal;
	private int[] _countCombo = new int[4];
	
	private Transform _leaderSkillGaugeForegroundTrans;
	
	public Vector3 posLeaderSkillGauge {get; set;} /* 콤보의 타격 지점 */
	public int leaderSkillGauge {get; set;} /* 콤보의 리더스킬 게이지 */
	public bool isValidLeaderSkillGauge = false /* 리더스킬 게이지 유효도 */;
	
	private TweenAlpha alphaComboCount;
	private TweenAlpha alphaComboLabel;


	/// <summary>
	/// Gauge thresholds for Step1 to Step3, indexed by the ComboBonusStep value; the last one is
	/// also the gauge's upper bound.
	/// </summary>
	public static readonly int[] stepMaxValue = { 40, 70, 100 };
	private EncodedInt comboGauge = new EncodedInt(0);
	private ComboBonusStep comboBonusStep = ComboBonusStep.None;
	/// <summary>
	/// One entry per bonus step, filled by RandomComboBonusStepEffect; until then entries are null.
	/// </summary>
	private ComboBonusStepEffect[] comboBonusStepEffect = new ComboBonusStepEffect[3];

	private ComboBonusUI comboBonusUI;

	void Start()
	{
		_leaderSkillGaugeForegroundTrans = BattleController.instance.leaderSkillUI.transform.FindChild("LeaderSkillGauge/Foreground").transform;

		alphaComboCount = transform.Find("ComboCountLabel").GetComponent<TweenAlpha>();	//콤보카운트 수치 붙여줌.
		alphaComboLabel = transform.Find("ComboLabel").GetComponent<TweenAlpha>();	//콤보카운트 수치 붙여줌.

		// The animator keeps this manager so it can start its coroutine, so OnStart has to run
		// before any AddIcon call.
		iconAnimator.OnStart(this);
	}
	
	public void AddIcon(ComboType comboType, int addLeaderSkillGauge, Actor attacker, Actor defender)
	{
		// The counter and its label fade in only on the first hit after a reset.
		if (_countComboTotal < 1)
		{
			alphaComboCount.Play (true);

			alphaComboLabel.Play (true);
		}

		int type = (int)comboType;
		if (_countCombo[type] <= maxComboIcon)
		{
			GameObject go = NGUITools.AddChild(this.gameObject, prefabComboIcon) as GameObject;
			go.transform.parent = this.transform;
			ComboIcon comboIcon = go.GetComponentInChildren<ComboIcon>();
			if (comboIcon)
			{
				comboIcon.SetIcon(comboType, addLeaderSkillGauge);
				comboIcon.leaderSkillGauge = _leaderSkillGaugeForegroundTrans;
				comboIcon.isValidLeaderSkillGuage = isValidLeaderSkillGauge;
				// x grows with the hit count for this type, y picks the type's row, and z steps
				// toward the camera with the total count. Example: the third icon of a type (count
				// 2) that is the fifth hit overall sits at x=60 with offset_x 30 and z=-0.04, in
				// front of earlier icons.
				go.transform.localPosition = new Vector3(offset_x * _countCombo[type], icon_y_pos[type], -(_countComboTotal*0.01f));
				
				//위치 애니메이션
				iconAnimator.OnAdd(comboType, comboIcon, attacker, defender);
				
			}
		}

		_countComboTotal ++;
		_countCombo[type] ++;

		// Past 20 hits the label turns red and grows to 250, past 10 it turns orange at 200,
		// otherwise it stays yellow-green at 150.
		if (_countComboTotal > maxComboIcon)
		{
			comboCountLabel.color = new Color32(255, 50, 50, 255);
			comboCountLabel.transform.localScale = new Vector3(250, 250, 1);
		}
		else if (_countComboTotal > 10)
		{
			comboCountLabel.color = new Color32(255, 160, 40, 255);
			comboCountLabel.transform.localScale = new Vector3(200, 200, 1);
		}
		else
		{
			comboCountLabel.color = new Color32(220, 255, 90, 255);
			comboCountLabel.transform.localScale = new Vector3(150, 150, 1);
		}

		comboCountLabel.text = _countComboTotal.ToString();
	}

	public void ReleaseIcons()
	{
		// Skipped when the object is inactive or has no icon children, so repeated calls do
		// nothing once the icons are gone.
		if (gameObject.activeSelf && transform.childCount > 0)
		{
			alphaComboCount.Play (false);

			alphaComboLabel.Play (false);
		
			iconAnimator.OnDisappearAll();
		}
	}

	public void Init()
	{
		_countComboTotal = 0;
		for (int type=0; type<4; type++)
		{
			_countCombo[type] = 0;
		}

		// Only the count label's tween is reversed here; the "Combo" label is faded by
		// ReleaseIcons.
		comboCountLabel.GetComponent<TweenAlpha> ().Play (false); //콤보카운트 수치 붙여줌.
	}


	[Serializable]
	public class IconAnimator
	{
		/// <summary>
		/// While true, the _LazyDisappear coroutine keeps running; the first OnAdd starts it and
		/// OnDisappearAll stops it.
		/// </summary>
		private bool active = false;
		private Camera battleCamera;
		private Camera uiCamera;
		private ComboIconManager parent;
		public float lazyTime = 1f;
		public float minIntervalOfDisappear = 0.1f;

		private List<MapIcon> mapIconQueue = new List<MapIcon>();
		private List<ComboIcon> hudIcons = new List<ComboIcon>();

		public void OnStart(ComboIconManager aParent)
		{
			parent = aParent;
			battleCamera = BattleController.instance.battleCamera.camera;
			uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("2DGUI"));
		}
		
		public void OnAdd(ComboType type, ComboIcon aIcon, Actor attacker, Actor defender)
		{
			if (!active)
			{
				active = true;
				parent.StartCoroutine(_LazyDisappear());
			}
			// The attacker's position is used when present, otherwise the defender's.
			Actor parentActor = attacker ?? defender;
			if (parentActor == null)
			{
				//콤보 아이콘을 표시할 문맥이 없을 경우 HUD에 연대로.
				hudIcons.Add(aIcon);
				return;
			}
			
			// Each icon is due at lazyTime after it arrives, but never sooner than
			// minIntervalOfDisappear after the previous queued icon. This keeps the queue sorted
			// by endLazyTime. Example: with 1 and 0.1, three icons added at t=5 are due at about
			// 6, 6.1 and 6.2.
			float delay = Time.time + lazyTime - float.Epsilon;
			if (mapIconQueue.Count > 0)
			{
				float lastEndLazyTime = mapIconQueue[mapIconQueue.Count-1].endLazyTime;
				delay = Mathf.Max(lastEndLazyTime + minIntervalOfDisappear , delay);
			}

			MapIcon map = new MapIcon
				{
					icon = aIcon,
					iconXform = aIcon.transform,
					position = parentActor.transform.position,
					endLazyTime = delay
				};
			
			mapIconQueue.Add(map);
		}
		
		public void OnDisappearAll()
		{
			active = false;

			float delay = 0;
			// Scaling by timeScale keeps the stagger tied to game speed; at timeScale 2 the delays
			// run 0, 0.2, 0.4.
			float interval = 0.1f * Time.timeScale;

			//매핑된 것
			for (int i=0; i<mapIconQueue.Count; i++)
			{
				mapIconQueue[i].icon.DisappearIconDelay(delay);
				delay += interval;
			}
			mapIconQueue.Clear();

			//나머지
			for (int i=0; i<hudIcons.Count; i++)
			{
				hudIcons[i].DisappearIconDelay(delay);
				delay += interval;
			}
			hudIcons.Clear();

			// Resets the counters so the next hit starts a new combo and fades the labels in
			// again.
			parent.Init();
		}


		IEnumerator _LazyDisappear()
		{
			while(active)
			{
				if (mapIconQueue.Count > 0)
				{
					int disappearingCount = 0;
					// At most one due icon is released per frame, so a burst of overdue icons
					// leaves one frame at a time.
					int disappearCountMax = 1;
					//일정 시간 이상 지나면 해제된다.
					for (int i=0; i<mapIconQueue.Count; ++i)
					{
						MapIcon mapIcon = mapIconQueue[i];
						if (Time.time < mapIcon.endLazyTime)
						{
							// The queue is sorted by endLazyTime, so the first icon that is not
							// yet due means none after it is due either.
							break;
						}
						
						++disappearingCount;
						if (disappearingCount >= disappearCountMax)
						{
							disappearingCount = disappearCountMax;
							break;
						}
					}
					for (int i=0; i<disappearingCount; ++i)
					{
						mapIconQueue[i].icon.DisappearIcon();
					}
					// Icons still waiting are re-pinned every frame so they follow the camera's
					// view of their world point.
					for (int i=disappearingCount; i<mapIconQueue.Count; ++i)
					{
						mapIconQueue[i].StickToMap(battleCamera, uiCamera);
					}
					mapIconQueue.RemoveRange(0, disappearingCount);
				}
				yield return null;
			}
		}

		
		class MapIcon
		{
			public ComboIcon icon;
			public Transform iconXform;
			public Vector3 position;
			
			public float endLazyTime;

			public void StickToMap(Camera battleCamera, Camera uiCamera)
			{
				// The world point is converted to battle-camera viewport coordinates and back out
				// through the UI camera, so the icon overlays the actor's spot on screen.
				Vector3 pos = battleCamera.WorldToViewportPoint(position);
				iconXform.position = uiCamera.ViewportToWorldPoint(pos);

				Vector3 localPos = iconXform.localPosition;
				//콤보 아이콘의 위치가 부드럽지 않아서 점프한다. 그래서 이렇게 꼼수를 부린다.
				localPos.x = Mathf.FloorToInt(localPos.x);
				localPos.y = Mathf.FloorToInt(localPos.y);
				localPos.z = 0f;
				iconXform.localPosition = localPos;
			}
		}
	}

	[SerializeField] 
	IconAnimator iconAnimator = new IconAnimator();


	private enum ComboBonusStep
	{
		None = -1,
		Step1 = 0,
		Step2 = 1,   
		Step3 = 2,
		End = 3,
	}

	private class ComboBonusStepEffect
	{
		public EncodedInt bonusId = new EncodedInt(0);
		public bool isOn = false;
	}

	public void AddComboGauge(int value)
	{
		if (comboBonusStep == ComboBonusStep.Step3) //최대치 이면 추가하지 않는다.
			return;

		// The gauge is clamped to the top threshold, 100.
		comboGauge = (int)System.Math.Min((int)comboGauge + value, stepMaxValue[(int)ComboBonusStep.Step3]);

		// Slide Bar
		comboBonusUI.Slide((int)comboGauge);

		// Thresholds are checked from highest to lowest, so one large gain fires only the highest
		// step reached. Example: a gauge of 30 plus 45 gives 75, which reaches Step2 directly, and
		// Step1's effect is never switched on.
		if ((int)comboGauge >= stepMaxValue[(int)ComboBonusStep.Step3] && comboBonusStep < ComboBonusStep.Step3)
		{
			AchieveComboBonusStep(ComboBonusStep.Step3);
		}
		else if ((int)comboGauge >= stepMaxValue[(int)ComboBonusStep.Step2] && comboBonusStep < ComboBonusStep.Step2)
		{
			AchieveComboBonusStep(ComboBonusStep.Step2);
		}
		else if ((int)comboGauge >= stepMaxValue[(int)ComboBonusStep.Step1] && comboBonusStep < ComboBonusStep.Step1)
		{
			AchieveComboBonusStep(ComboBonusStep.Step1);
		}
	}

	private void AchieveComboBonusStep(ComboBonusStep step)
	{
		comboBonusStep = step;

		Debug.Log("========== AchieveComboBonusStep : " + comboBonusStep);

		int comboBonusStepIndex = (int)comboBonusStep;
		// A bonus is applied only if the step has a picked effect and that id exists in the
		// database; the step value itself is stored either way.
		if (comboBonusStepIndex < 0 || (int)comboBonusStepIndex >= (int)ComboBonusStep.End)
			return;

		if (comboBonusStepEffect[comboBonusStepIndex] == null)
			return;
		
		GameDB.ComboBonusInfo comboBonusInfo = GameDB.instance.GetComboBonusInfo(comboBonusStepEffect[comboBonusStepIndex].bonusId);
		if (comboBonusInfo == null)
			return;

		comboBonusStepEffect[comboBonusStepIndex].isOn = true;

		((UserTeamController)BattleController.instance.userTeam.teamController).AttachComboBonusEffect(comboBonusInfo);
	}

	private struct ComboBunusRandom
	{
		public int bonusId;
		public GameDB.ComboBonusInfo.BonusType bonusType;
		public int probability;
	}

	public void RandomComboBonusStepEffect(BattleSetupInfo.GameMode gameMode)
	{
		List<GameDB.ComboBonusInfo> listComboBunus = GameDB.instance.GetComboBonusList(gameMode);
		if (listComboBunus == null)
			return;

		int totalProbability = 0;
		List<ComboBunusRandom> bunusRandom = new List<ComboBunusRandom>();
		for (int i = 0; i < listComboBunus.Count; ++i)
		{
			GameDB.ComboBonusInfo comboBonusInfo = listComboBunus[i];
			ComboBunusRandom bunus = new ComboBunusRandom();

			bunus.bonusId = comboBonusInfo.id;
			bunus.bonusType = comboBonusInfo.bonusType;
			bunus.probability = comboBonusInfo.probability;
			totalProbability += comboBonusInfo.probability;
			bunusRandom.Add(bunus);
		}

		// Three weighted draws, one per bonus step. Example: weights 10, 30, 60 and a roll of 35
		// give running sums 10 and then 40, so the second entry is picked.
		for (int i = 0; i < 3; ++i)
		{
			int random = UnityEngine.Random.Range(0, totalProbability);

			int index = 0;
			int accumulate = 0;
			for(int j = 0; j < bunusRandom.Count; ++j)
			{
				accumulate += bunusRandom[j].probability;
				if (accumulate > random)
				{
					index = j;
					break;
				}
			}

			ComboBunusRandom bunus = bunusRandom[index];

			//Step Effect Set
			comboBonusStepEffect[i] = new ComboBonusStepEffect();
			comboBonusStepEffect[i].bonusId = bunus.bonusId;
			Debug.Log(string.Format("RandomComboBonusEffect : {0} : {1}, {2}", i, bunus.bonusId, bunus.bonusType));
			

			// Remove
			totalProbability = 0;
			for (int j = 0; j < bunusRandom.Count; )
			{
				if (bunus.bonusType == bunusRandom[j].bonusType)
				{
					bunusRandom.RemoveAt(j);
				}
				else
				{
					totalProbability += bunusRandom[j].probability;
					++j;
				}
			}
		}

		CreateComboBonusUI(gameMode);
	}

	private void CreateComboBonusUI(BattleSetupInfo.GameMode gameMode)
	{
		GameObject goUI = CommonTools.AddChild(BattleController.instance.objPanelTopLeft, Resources.Load("Prefabs/UI/Battle/ComboBonus") as GameObject);
		comboBonusUI = goUI.GetComponent<ComboBonusUI>();

		//부스트 ID
		int[] ids = new int[comboBonusStepEffect.Length];
		for (int i = 0; i < ids.Length; ++i)
			ids[i] = comboBonusStepEffect[i].bonusId;

		comboBonusUI.Init(ids);

		switch(gameMode)
		{
			// Only Arena moves the UI; other modes keep the prefab's own position.
			case BattleSetupInfo.GameMode.Arena: goUI.transform.localPosition = new Vector3(-256 + 429, 169 - 256 , 0); break;
		}
	}

	public string GetComboBonusEffectString()
	{
		string result = string.Empty;

		for (int i = 0; i < comboBonusStepEffect.Length; ++i)
		{
			if (comboBonusStepEffect[i].isOn == false)
				continue;
			
			GameDB.ComboBonusInfo comboBonusInfo = GameDB.instance.GetComboBonusInfo(comboBonusStepEffect[i].bonusId);
			if (comboBonusInfo == null)
				continue;

			if (comboBonusInfo.CanAttachToActor() == true)
				continue;

			// Output is a comma-terminated id list, such as "12,30,", for switched-on effects that
			// cannot attach to an actor; it is empty when there are none.
			result += comboBonusInfo.id.ToString();
			result += ",";
		}

		return result;
	}
}
