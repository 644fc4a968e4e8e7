/*
 * Shows the player's action points as a label, a slider and a countdown, and adds recovered points
 * on the client as time passes. Start finds the child widgets by name, reads the recovery period
 * in minutes and draws once. If UserDB exists, it then starts two loops that run about once a
 * second. APRecovery writes ap and apUpdatedTime back to UserDB. UpdateData copies UserDB into the
 * cached fields and redraws when they differ.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class APGaugeUI : MonoBehaviour {
	private UILabel _labelGauge;
	private UILabel _labelTime;
	private UISlider _slider;
	/// <summary>
	/// Cached copies that UpdateData compares against UserDB to spot changes.
	/// </summary>
	private int _ap = 0;
	private int _maxAp = 0;
	public int apRecoveryTime;
	public GameObject itemshopUI;

	// Use this for initialization
	void Start () {
		_labelGauge = transform.FindChild("LabelGauge").GetComponent<UILabel>();
		_slider = transform.FindChild("Slider").GetComponent<UISlider>();
        _labelTime = transform.FindChild("LabelTime").GetComponent<UILabel>();
        apRecoveryTime = GameDB.instance.GetBalanceSettingValue("recovery_ap_period_min");

		if (UserDB.instance) {
			_ap = UserDB.instance.ap;
			_maxAp = UserDB.instance.maxAp;
			
			// Values at or above 9999 are shown capped at "9999" plus a localized word.
			if (_ap >= 9999)
			{
				_labelGauge.text = "9999 " + Localization.Localize("OVER");
			}
			else
			{
				_labelGauge.text = _ap + "/" + _maxAp;
			}
			
			// Uses float division, e.g. 30 of 50 gives 0.6.
			_slider.sliderValue = (float)_ap / _maxAp;
			
			
			_labelTime.text = "FULL";
			if (_ap < _maxAp) {
				TimeSpan recoveryTime = new TimeSpan(0,apRecoveryTime, 0);
				// The time left until the next point, e.g. with a 6-minute period and the last
				// update 2:30 ago, this is 3:30. The format pads seconds to two digits and shows
				// only the minutes component.
				TimeSpan remainTime = UserDB.instance.apUpdatedTime + recoveryTime - DateTime.Now;
				if (remainTime.Seconds > 0) {
					string timeString = string.Format("{0}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
					_labelTime.text = timeString;
				}
			}
			
			
			StartCoroutine(APRecovery());
			StartCoroutine(UpdateData());
		}
        if (Application.loadedLevelName == "MainMenu" && gameObject.activeSelf)
        {
            if (itemshopUI == null)
            {
                this.transform.localPosition = new Vector3(38f, -32f, 0); //itemshopUI가 비어있으면 MainMenu로 AP구매 화면이 이동했으므로 기본 자리로 옮긴다.
            }
        }
	}
	
	void OnClickPlusButton() {
        //AP구매 팝업회수 제한(계정 레벨별)
        if (UserDB.instance.vipLevelInfo.can_buy_ap)
        {
			CommonTools.MessageBoxLackAP();
        }
        else
        {
            ItemShopUI.Show(ITEMSHOPCATEGORY.AP);
        }
	}
	
	IEnumerator APRecovery() {
		while (true) {
			#region 실제로 하는 AP회복
			if (_ap < _maxAp) {
				TimeSpan recoveryTime = new TimeSpan(0, apRecoveryTime, 0);
				// Catches up on several elapsed periods, one point per frame, moving the timestamp
				// by exactly one period each time so leftover time is kept. With a 5-minute period
				// and 12 minutes gone, it adds 2 points, moves the timestamp 10 minutes and
				// carries 2 minutes.
				while (UserDB.instance.ap < UserDB.instance.maxAp && DateTime.Now - UserDB.instance.apUpdatedTime > recoveryTime) {
					UserDB.instance.apUpdatedTime = UserDB.instance.apUpdatedTime + recoveryTime;
					UserDB.instance.ap += 1;
					yield return null;
				}
			}
			#endregion
			
			yield return new WaitForSeconds(1);
		}
	}
	
	// A-facebook 을 테스트할때 데이터가 바뀌어도 ap Gauge는 자동으로 업데이트되지 않아서
	// 임시로 이곳에 UserDB와 비교문을 추가합니다.
	IEnumerator UpdateData() {
		while (true) {
			bool bChanged = false;
			
			if (UserDB.instance.ap != _ap || UserDB.instance.maxAp != _maxAp) {
				bChanged = true;
				
				_ap = UserDB.instance.ap;
				_maxAp = UserDB.instance.maxAp;
			}
			
			if (bChanged) {
				
				if (_ap >= 9999)
				{
					_labelGauge.text = "9999 " + Localization.Localize("OVER");
				}
				else
				{
					// This format puts spaces around the slash, unlike the one in Start.
					_labelGauge.text = _ap + " / " + _maxAp;
				}
				_slider.sliderValue = (float)_ap / _maxAp;
				
				if (_ap >= _maxAp) {
					
					_labelTime.text = "FULL";
				}
			}
			
			// The countdown is recalculated every second, whether or not the values changed.
			if (_ap < _maxAp) {
				TimeSpan recoveryTime = new TimeSpan(0, apRecoveryTime, 0);
				TimeSpan remainTime = UserDB.instance.apUpdatedTime + recoveryTime - DateTime.Now;
				if (remainTime.Seconds > 0) {
					string timeString = string.Format("{0}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
					_labelTime.text = timeString;
				}
			}
			else {
				_labelTime.text = "FULL";
			}
			
			yield return new WaitForSeconds(1);
		} 
	}
}
