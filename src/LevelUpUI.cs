/*
 * Plays a level-up popup. The setters fill the level, AP, team-size labels and reward slots, and
 * enabling the object replays the intro tweens. Init adds an effect and loads the illustration
 * only on first use. On every run it rewinds the tweens and hides the bottom section.
 * SetNextReward(null) must run before enabling, because PlayLevelUp reads hasNextLevel to skip the
 * next-reward tweens. The bottom then appears from the current-reward callback instead of the
 * next-reward one.
 */
using UnityEngine;
using System.Collections;

public class LevelUpUI : MonoBehaviour 
{
	[SerializeField] private UITweener[] tweens;
	[SerializeField] private UITexture illust;
	[SerializeField] private GameObject currentReward;
	[SerializeField] private GameObject nextReward;
	[SerializeField] private GameObject bottom;
	[SerializeField] private UILabel labelLevel;
	[SerializeField] private UILabel labelPreAP;
	[SerializeField] private UILabel labelCurAP;
	[SerializeField] private UILabel labelPreMaxTeamChar;
	[SerializeField] private UILabel labelCurMaxTeamChar;

	private bool isInit;
	private EnterRewardSlot currentRewardSlot;
	private EnterRewardSlot nextRewardSlot;
	private bool hasNextLevel = true;

	void OnEnable()
	{
		PlayLevelUp();
	}

	private void PlayLevelUp()
	{
		Init();

		// Without a next level the last two entries of tweens are not played; e.g. 6 tweens play
		// only indices 0–3.
		int length = hasNextLevel == false ? tweens.Length - 2 : tweens.Length;

		for (int i = 0; i < length; i++)
		{
			tweens[i].Play(true);
		}
	}

	private void Init()
	{
		if (isInit == false)
		{
            GameObject fx = Resources.Load("Prefabs/EffectsFx/LevelUp_AddFX") as GameObject;
            GameObject fxobj = CommonTools.AddChild(this.gameObject, fx, true);
            fxobj.SetActive(true);
            Object illust_bg = AssetBundleManager.instance.LoadBackgroundImage("leaderskill_charac");
            if (illust_bg != null) illust.mainTexture = illust_bg as Texture;
			isInit = true;
		}

		bottom.SetActive(false);

		// Besides rewinding, each tween's from position and alpha are written directly, so
		// elements start at their first state before replay. The alpha goes to the first UISprite
		// found among the children.
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].Reset();

			TweenPosition twPos = tweens[i].GetComponent<TweenPosition>();
			if (twPos != null)
			{
				twPos.transform.localPosition = twPos.from;
			}

			TweenAlpha twAlpha = tweens[i].GetComponent<TweenAlpha>();
			if (twAlpha != null)
			{
				Color color = twAlpha.transform.GetComponentInChildren<UISprite>().color;
				color.a = twAlpha.from;
				twAlpha.transform.GetComponentInChildren<UISprite>().color = color;
			}
		}
	}

	private void OnCurrentRewardFinished()
	{		
		currentReward.transform.FindChild("Deco3").gameObject.SetActive(true);
		// With a next level, the bottom waits for OnNextRewardFinished instead.
		if (hasNextLevel == false)
		{
			StartCoroutine(ActivateBottom());
		}
	}

	private void OnNextRewardFinished()
	{
		StartCoroutine(ActivateBottom());
	}

	IEnumerator ActivateBottom()
	{
		yield return new WaitForSeconds(0.2f);
		// The bottom section appears 0.2 seconds after the reward animation finishes.
		bottom.SetActive(true);
	}

	public void SetLevel(int newLevel)
	{
		//  레벨 LL 일때 size 적용 안되느 문제
		labelLevel.text = newLevel.ToString();

		// The callback pins the label's local y to 2 after each layout pass. Assignment replaces
		// any callback from an earlier call, so repeated calls do not stack.
		labelLevel.transform.parent.GetComponent<HorizontalLayout>().OnReposition = (insideLayout)=>{
			Vector3 posY = labelLevel.transform.localPosition;
			posY.y = 2;
			labelLevel.transform.localPosition = posY;
		};
		
	}

	public void SetAP(int pre, int cur)
	{
		labelPreAP.text = pre.ToString();
		labelCurAP.text = cur.ToString();
		// The previous-value group is hidden when nothing changed, leaving only the current value.
		labelPreAP.transform.parent.gameObject.SetActive(pre !=cur);
	}

	public void SetMaxTeamChar(int pre, int cur)
	{
		labelPreMaxTeamChar.text = pre.ToString();
		labelCurMaxTeamChar.text = cur.ToString();
		labelPreMaxTeamChar.transform.parent.gameObject.SetActive(pre !=cur);

	}

	public void SetCurrentReward(GameDB.UserLevelTable userLevelTable)
	{
		// Created once under currentReward from the prefab and reused. Reset clears it before each
		// fill, and the count is fixed at 1.
		if (currentRewardSlot == null)
		{
			GameObject enterRewardPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject;
			GameObject obj = CommonTools.AddChild(currentReward, enterRewardPrefab, true);
			currentRewardSlot = obj.GetComponent<EnterRewardSlot>();
		}
		
		currentRewardSlot.Reset();
		int count = 1; // current default size count = 1
		currentRewardSlot.UpdateRewardSlot((GiftType)userLevelTable.rewardtype, userLevelTable.rewardvalue, count);
	}

	public void SetNextReward(GameDB.UserLevelTable userLevelTable)
	{
		// Null means there is no next level: this sets the flag and hides any existing slot.
		if (userLevelTable == null) 
		{
			hasNextLevel = false;

			if (nextRewardSlot != null)
			{
				nextRewardSlot.gameObject.SetActive(false);
			}
			return;
		} 
		else 
		{
			if (nextRewardSlot == null)
			{
				GameObject enterRewardPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject;
				GameObject obj = CommonTools.AddChild(nextReward, enterRewardPrefab, true);
				nextRewardSlot = obj.GetComponent<EnterRewardSlot>();
			}

			nextRewardSlot.Reset();
			// Reactivated in case an earlier null call hid it.
			nextRewardSlot.gameObject.SetActive(true);

			int count = 1; // current default size count = 1

			nextRewardSlot.UpdateRewardSlot((GiftType)userLevelTable.rewardtype, userLevelTable.rewardvalue, count);
		}
	}
}
