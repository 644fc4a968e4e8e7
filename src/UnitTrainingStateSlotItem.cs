/*
 * Displays one training slot, filled by SetTrainingInfo from a training record and its owned
 * character or cleared by Empty. While training runs, a coroutine counts down each second; at the
 * end the slot turns complete and a second coroutine counts down a one-hour bonus window. Both
 * coroutine handles are stopped before any refill. The complete buttons send a completion request
 * whose handler updates crystals, experience and the illustration book, then notifies the training
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitTrainingStateSlotItem : MonoBehaviour {
  public GameObject              emptyPanel;
  public GameObject              unitInfoPanel;
  public GameObject              remainTimePanel;

  public UITexture               illust;
  public ClassGrade              gradeUI;
  public UIAnimationCharacter    charAniSprite;
  public UILabel                 charNameLabel;

  public GameObject              completeMark;
  public GameObject              completeButton;
  public GameObject              ImmCompleteButton;

  /// <summary>
  /// Kept for the immediate-complete handlers, which recompute the remaining time from it.
  /// </summary>
  private UserDB.UserCharacterTraining mTrainingInfo;
  /// <summary>
  /// Stored so StopSlotCoroutines can halt the countdowns when the slot is refilled or emptied.
  /// </summary>
  private Coroutine mRemainCoroutine;
  private Coroutine mBonusCoroutine;

  public long characterSrl { get; private set; }

  public void SetTrainingInfo(UserDB.UserCharacterTraining info) {
    // Stop old countdowns first so a previous record's timers cannot overwrite this slot's labels.
    StopSlotCoroutines();
    if (info == null) {
      Empty();
      return;
    }

    emptyPanel.SetActive(false);
    unitInfoPanel.SetActive(true);

    mTrainingInfo = info;

    characterSrl = mTrainingInfo.characterSrl;
    UserDB.UserOwnedCharacter ownedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
    if (ownedCharacter == null) {
      Empty();
      return;
    }

    SetCharacterIllust(ownedCharacter.characterInfo.illust, new Color32((byte)128, (byte)128, (byte)128, (byte)255));
    gradeUI.UpdateGrade(ownedCharacter.characterInfo.grade);
    charNameLabel.text = ownedCharacter.characterInfo.name;
    charAniSprite.SetCharacter(ownedCharacter.characterID, ownedCharacter.strengthGrade, 0.55f);


    // End time is start plus trainingPeriod minutes; e.g. start 10:00 with period 90 gives 11:30.
    System.DateTime startDate = System.DateTime.Parse(mTrainingInfo.startTime);
    System.DateTime endDate = startDate.AddMinutes(mTrainingInfo.trainingPeriod);
    TrainingStatus trainingState = mTrainingInfo.GetTrainingStatus();
    if (trainingState == TrainingStatus.Training) {
      mRemainCoroutine = StartCoroutine(UpdateRemainTrainingTime(info));
    }
    else {
      System.TimeSpan ts = System.DateTime.Now - endDate;
      // Only zero-length training that ended under 5 seconds ago gets the tween effect; any other
      // finished record is shown complete without it.
      if (mTrainingInfo.trainingPeriod == 0 && ts.TotalSeconds < 5)
        SetTrainingCompleteState(info, true);
      else
        SetTrainingCompleteState(info, false);
    }
  }

  /// <summary>
  /// Resets the slot to its empty look; characterSrl 0 marks that no character is shown.
  /// </summary>
  public void Empty() {
    StopSlotCoroutines();
    characterSrl = 0;

    emptyPanel.SetActive(true);
    unitInfoPanel.SetActive(false);
    completeMark.SetActive(false);
    completeButton.SetActive(false);
    remainTimePanel.SetActive(false);
  }

  private void StopSlotCoroutines() {
    if (mRemainCoroutine != null) {
      StopCoroutine(mRemainCoroutine);
      mRemainCoroutine = null;
    }
    if (mBonusCoroutine != null) {
      StopCoroutine(mBonusCoroutine);
      mBonusCoroutine = null;
    }
  }

  void SetCharacterIllust(string illustName, Color32 color) {
    // A null name hides the texture instead of loading an asset.
    if (illustName == null)
      illust.enabled = false;
    else {
      illust.enabled = true;
      illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
      illust.color = color;
    }
  }

  IEnumerator UpdateRemainTrainingTime(UserDB.UserCharacterTraining info) {
    remainTimePanel.SetActive(true);
    ImmCompleteButton.SetActive(true);
    UILabel timeLabel = remainTimePanel.transform.FindChild("TimeLabel").GetComponent<UILabel>();
    System.DateTime startTime = System.DateTime.Parse(info.startTime);
    System.DateTime endTime = startTime.AddMinutes(info.trainingPeriod);

    // Refreshes once per second until the end time passes, then switches to the complete state
    // with its effect and exits.
    while (true) {
      System.TimeSpan ts = endTime - System.DateTime.Now;
      if (ts.TotalSeconds >= 0) {
        // Total minutes rather than the minute field, so times over an hour still show: 1h05m07s
        // left prints 65:07.
        timeLabel.text = string.Format("{0:D2}:{1:D2}", (int)ts.TotalMinutes, ts.Seconds);
      }
      else {
        SetTrainingCompleteState(info, true);
        break;
      }

      yield return new WaitForSeconds(1.0f);
    }

  }

  IEnumerator UpdateRemainBonusTime(UserDB.UserCharacterTraining info) {
    Transform bonusUI = completeButton.transform.FindChild("BonusExp");
    UILabel timeLabel = bonusUI.FindChild("TimeLabel").GetComponent<UILabel>();
    System.DateTime startTime = System.DateTime.Parse(info.startTime);
    System.DateTime endTime = startTime.AddMinutes(info.trainingPeriod);
    // The bonus window lasts one hour past the training end.
    System.DateTime bonusEndTime = endTime.AddHours(1);

    bonusUI.gameObject.SetActive(true);
    CommonTools.Log(bonusUI);

    while (true) {
      System.TimeSpan ts = bonusEndTime - System.DateTime.Now;
      if (ts.TotalSeconds >= 0) {
        // Under an hour remains, so the minutes field suffices: 45m10s left prints 45:10. A window
        // already over hides the bonus UI on the first pass.
        timeLabel.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
      }
      else {
        bonusUI.gameObject.SetActive(false);
        break;
      }

      yield return new WaitForSeconds(1);
    }
  }

  void SetTrainingCompleteState(UserDB.UserCharacterTraining info, bool effect = false) {
    remainTimePanel.SetActive(false);
    ImmCompleteButton.SetActive(false);
    completeMark.SetActive(true);
    completeButton.SetActive(true);

    // Enables the mark's scale and alpha tweens so completion animates.
    if (effect)	{
      completeMark.GetComponent<TweenScale>().enabled = true;
      completeMark.GetComponent<TweenAlpha>().enabled = true;
    }

    // Stops any running bonus countdown before starting a new one, so two loops never write the
    // same label.
    if (mBonusCoroutine != null)
      StopCoroutine(mBonusCoroutine);
    mBonusCoroutine = StartCoroutine(UpdateRemainBonusTime(info));
  }

  void OnCompleteButton() {
    // Plain completion passes 0 as the second argument; the paid path passes 1.
    StartCoroutine(NetworkManager.instance.RequestTrainingComplete(characterSrl, 0, OnTrainingCompleteResult));
  }

  void OnImmediateCompleteButton() {
    // Remaining whole minutes set the crystal cost; e.g. 30m40s left truncates to 30.
    System.DateTime startTime = System.DateTime.Parse(mTrainingInfo.startTime);
    System.DateTime endTime = startTime.AddMinutes(mTrainingInfo.trainingPeriod);
    System.TimeSpan ts = endTime - System.DateTime.Now;
    int cost = UnitSlotHelper.GetImmediateTrainingCost((int)ts.TotalMinutes);

    // 인증 또는 서버 시간이 이상한 경우
    if (ts.TotalMinutes < 1 || cost <= 0) {
      // Under one minute left or a nonpositive cost blocks the paid path with a short warning at
      // the cursor.
      CommonTools.ShortWarningMsg(Localization.instance.Get("UNITTRAININGSTAGESLOT_MSG01"), Input.mousePosition);
      return;
    }

    CommonTools.CostMessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG04"),
                               ITEMSALETYPE.CRYSTAL, cost,
                               UIPopupType.YN, OnImmediateTrainingMessageBoxDelegate);
  }

  void OnImmediateTrainingMessageBoxDelegate(UIPopupState state) {
    if (state == UIPopupState.SUBMIT) {
      // Recomputed because time keeps running while the box is open, so the cost and the
      // one-minute check may differ.
      System.DateTime startTime = System.DateTime.Parse(mTrainingInfo.startTime);
      System.DateTime endTime = startTime.AddMinutes(mTrainingInfo.trainingPeriod);
      System.TimeSpan ts = endTime - System.DateTime.Now;
      int cost = UnitSlotHelper.GetImmediateTrainingCost((int)ts.TotalMinutes);

      // 인증 또는 서버 시간이 이상한 경우
      if (ts.TotalMinutes < 1 || cost <= 0) {
        CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSTAGESLOT_MSG01"), UIPopupType.OK, null, null);
        return;
      }

      // The request is sent only if CheckMoney accepts the crystal cost.
      if (CommonTools.CheckMoney(MoneyType.Crystal, cost)) {
        StartCoroutine(NetworkManager.instance.RequestTrainingComplete(characterSrl, 1, OnTrainingCompleteResult));
      }
    }
  }

  void OnTrainingCompleteResult(Dictionary<string, object> result, string error) {
    // Errors return without touching local data, leaving the slot as it was.
    if (!string.IsNullOrEmpty(error))
      return;

    Dictionary<string, object> trget = result["RESULT"] as Dictionary<string, object>;

    long trCharSrl = System.Convert.ToInt64(trget["CHARACTER_SRL"]);
    int deltaExp = System.Convert.ToInt32(trget["DELTA_EXP"]);
    int deltaBonus = System.Convert.ToInt32(trget["BONUS"]);
    // Reward type and value stay -1 when the response carries no reward keys.
    int rewardType = -1;
    int rewardValueId = -1;

    if (trget.ContainsKey("COST_CRYSTAL")) {
      int cost = System.Convert.ToInt32(trget["COST_CRYSTAL"]);
      // The crystal charge is applied locally only when the server reports one.
      UserDB.instance.crystal -= cost;
    }

    // 운명의 선택 보상
    if (trget.ContainsKey("LEVELUP_EVENT_REWARD_TYPE")) {
      rewardType = System.Convert.ToInt32(trget["LEVELUP_EVENT_REWARD_TYPE"]);
    }

    if (trget.ContainsKey("LEVELUP_EVENT_REWARD_VALUE")) {
      rewardValueId = System.Convert.ToInt32(trget["LEVELUP_EVENT_REWARD_VALUE"]);
    }

    // 훈련 완료
    UserDB.instance.RemoveTrainingCharacter(trCharSrl);

    // 경험치 갱신
    UserDB.UserOwnedCharacter ownchar = UserDB.instance.GetUserOwnedCharacter(trCharSrl);
    if (ownchar != null) {
      ownchar.exp += deltaExp;
    }

    // 최대 레벨 달성시 보상 획득
    if (trget.ContainsKey("NEW_MAX_LEVEL")) {
      bool isNewMaxLv = System.Convert.ToBoolean(trget["NEW_MAX_LEVEL"]);

      if (isNewMaxLv) {
        UserDB.UserCharacterIllustBook bookinfo = UserDB.instance.GetUserCharacterIllustBook(ownchar.characterID);
        if (bookinfo != null) {
          bookinfo.isNew = true;
          UserDB.instance.SetUserCharacterIllustBook(bookinfo);
        }
      }

      // When NEW_MAX_LEVEL is present, its reward keys are read even if the flag is false, and
      // they replace any level-up event reward.
      rewardType = System.Convert.ToInt32(trget["MAX_LEVEL_REWARD_TYPE"]);
      rewardValueId = System.Convert.ToInt32(trget["MAX_LEVEL_REWARD_VALUE"]);
    }

    // Reports the slot's own characterSrl; Convert.ToBoolean turns any nonzero BONUS into true,
    // e.g. 2 gives true and 0 false.
    UnitTrainingStateScene.instance.OnTrainingComplete(characterSrl, deltaExp, System.Convert.ToBoolean(deltaBonus),
                                                       rewardType, rewardValueId);
  }
}
