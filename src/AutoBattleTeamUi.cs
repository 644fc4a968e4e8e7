/*
 * Shows one team's header in an auto battle: level, name, team power, a PvP class icon and a row
 * of character cards. Setup fills the labels, builds one card per actor that has character info,
 * stores each card back on its actor's ui field, and pads the grid with empty placeholders up to
 * six. In Arena mode the grade icon is hidden and the turn indicators follow SetTurnActive; other
 * modes leave them untouched. UpdateTeamPower reads the current value back from the label, then
 * either sets the new value at once or runs a coroutine that pops it on a separate label before
 * committing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoBattleTeamUi : MonoBehaviour
{
	[SerializeField]
	private HorizontalLayoutEx userLayout;

	[SerializeField]
	private UILabel userLevel;

	[SerializeField]
	private UILabel userName;

	[SerializeField]
	private HorizontalLayoutEx teamPowerLayout;

	[SerializeField]
	private UILabel teamPower;

	[SerializeField]
	private UISprite pvpGrade;

	[SerializeField]
	private UIGrid charactersLayout;

	[SerializeField]
	private GameObject turnOn;

	[SerializeField]
	private GameObject turnOff;

	[SerializeField]
	private TweenScale teamPowerUpScale;

	[SerializeField]
	private TweenAlpha teamPowerUpAlpha;

	[SerializeField]
	private UILabel teamPowerUp;

	/// <summary>
	/// Defaults to PvP until Setup stores the mode; SetTurnActive reads it, so turn toggling only
	/// takes effect after Setup has been called with Arena.
	/// </summary>
	private BattleSetupInfo.GameMode _gameMode = BattleSetupInfo.GameMode.AutoBattle_PvP;

	public void Setup (AutoBattleTeamInfo teamInfo, Dictionary<AutoBattleActor.Slot, AutoBattleActor> actorS, BattleSetupInfo.GameMode gameMode = BattleSetupInfo.GameMode.AutoBattle_PvP)
	{
		userLevel.text = teamInfo.userLevel.ToString();
		userName.text = teamInfo.userName;
		userLayout.Reposition();
		SetTeamPower(teamInfo.teamPower);

		_gameMode = gameMode;
		// Arena starts with the off indicator shown; the PvP branch leaves turnOn and turnOff as
		// they already are.
		if (_gameMode == BattleSetupInfo.GameMode.Arena)
		{
			pvpGrade.gameObject.SetActive(false);
			turnOn.SetActive(false);
			turnOff.SetActive(true);
		}
		else
		{
			pvpGrade.gameObject.SetActive(true);
			// The sprite name is built from the grade value, e.g. grade 3 gives "ClassIcon_3".
			pvpGrade.spriteName = string.Format("ClassIcon_{0}", teamInfo.pvpGrade);
		}

		this._SetCharacterUis(actorS);
	}

	private void _SetCharacterUis (Dictionary<AutoBattleActor.Slot, AutoBattleActor> actorS)
	{
		GameObject goMaster = null;
		GameObject goCharactersLayout = charactersLayout.gameObject;
		AutoBattleCharacterUI ui = null;
		int validCharactersCount = 0;
		foreach (var pair in actorS)
		{
			var actor = pair.Value as AutoBattleCharacter;
			if (actor == null)
				continue;
			
			// Cleared before the info check, so an actor that gets no card here does not keep a
			// card from an earlier setup.
			actor.ui = null;
			if(actor.characterInfo == null) {
				continue;
			}

			// The first card comes from AutoBattleCharacterUI.Instantiate; every later card is a
			// clone of that first card's GameObject.
			if (goMaster == null)
			{
				ui = AutoBattleCharacterUI.Instantiate(goCharactersLayout);
				goMaster = ui.gameObject;
			}
			else
			{
				ui = CommonTools.AddChild (goCharactersLayout, goMaster, false).GetComponent<AutoBattleCharacterUI>();
			}
			ui.gameObject.name = actor.slot.ToString();
			ui.SetCharacter(actor.characterInfo);
			actor.ui = ui;
			++validCharactersCount;
		}

		// Unfilled slots get placeholders, e.g. 4 cards leave 2 "_empty" children; 6 or more cards
		// add none.
		int maxCharactersCount = 6;
		int emptyCount = maxCharactersCount - validCharactersCount;
		if (0 < emptyCount)
		{
			GameObject emptyPrefab = Resources.Load("AutoBattleCharacterUIEmpty") as GameObject;
			for (int i = 0; i < emptyCount; ++i)
			{
				GameObject emptyUI = CommonTools.AddChild (goCharactersLayout, emptyPrefab, true);
				emptyUI.name = "_empty";
			}
		}
		// Runs after all children are added so cards and placeholders are laid out together.
		charactersLayout.Reposition();
	}

	public void SetTurnActive(bool bActive)
	{
		if (_gameMode == BattleSetupInfo.GameMode.Arena)
		{
			turnOn.SetActive(bActive);
			turnOff.SetActive(!bActive);
		}
	}

	public void UpdateTeamPower (int toTeamPower, float time)
	{
		int fromTeamPower;
		// The start value is read back from the label text; if it does not parse as an int, the
		// start is taken as 0.
		if(!int.TryParse(teamPower.text, out fromTeamPower)){
			fromTeamPower = 0;
		}

		if(fromTeamPower == toTeamPower) {
			return;
		}

		// Only a near-zero time is checked; any positive time runs the animation on a fixed 0.8 s
		// pop and 0.3 s hold.
		if(time < float.Epsilon) {
			SetTeamPower(toTeamPower);
		} else {
			StartCoroutine(_AsyncTeamPower(fromTeamPower, toTeamPower, new float[]{ 0.8f, 0.3f }));
				
			}
		}

	IEnumerator _AsyncTeamPower(int from, int to, params float[] scheduleS) {
		var teampowerTween = TweenAlpha.Begin(teamPower.gameObject, 0.0f, 1.0f);
		teamPowerUpScale.gameObject.SetActive(true);

		// scheduleS[0] is the pop duration and scheduleS[1] the extra hold, so the label switches
		// after their sum, 1.1 s with the values passed from UpdateTeamPower.
		float lapTime = scheduleS[0];
		teamPowerUp.text = to.ToString();
		BeginPowerUpTween(1.3f, 1.0f, 0.8f, 1.0f, lapTime, UITweener.Method.EaseOut);
		teampowerTween.Reset();
		teampowerTween.duration = lapTime;
		teampowerTween.to = 1.0f;
		teampowerTween.to = 0.0f;
		teampowerTween.Play(true);

		yield return new WaitForSeconds(lapTime);
		yield return new WaitForSeconds(scheduleS[1]);
		teamPowerUpScale.gameObject.SetActive(false);

		// SetTeamPower resets the color to white, so the copy from teamPowerUp must come after it
		// for the final number to keep the pop label's tint.
		this.SetTeamPower(to);
		teamPower.color = teamPowerUp.color;
	}

	private void BeginPowerUpTween(float fromScale, float toScale, float fromAlpha, float toAlpha, float time, UITweener.Method method) 
	{
		if (teamPowerUpScale != null)
		{	
			teamPowerUpScale.Reset();
			teamPowerUpScale.from = new Vector3(toScale, fromScale, 1.0f);
			teamPowerUpScale.to = new Vector3(toScale, toScale, 1.0f);
			teamPowerUpScale.duration = time;
			teamPowerUpScale.method = method;
			teamPowerUpScale.Play(true);
		}
		
		if (teamPowerUpAlpha != null)
		{
			teamPowerUpAlpha.Reset();
			teamPowerUpAlpha.from = fromAlpha;
			teamPowerUpAlpha.to = toAlpha;
			teamPowerUpAlpha.duration = time;
			teamPowerUpAlpha.method = method;
			teamPowerUpAlpha.Play(true);
		}
	}

	private void SetTeamPower (int teamPowerNum)
	{
		teamPower.color = Color.white;
		teamPower.text = CharacterHelper.GetTeamAndSkillPowerString(teamPowerNum);
		teamPowerLayout.Reposition();
	}
}
