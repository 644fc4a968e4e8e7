/*
 * Shows the player's guild points in a label. When UserDB.guildPoint changes, the label counts
 * toward the new value by step per frame instead of jumping.
 */
using UnityEngine;
using System.Collections;

public class GuildPointGauge : MonoBehaviour {
	private UILabel _labelGuild;
	private int _guild;
	public int step = 17;

	private void Start () {
		_labelGuild = this.transform.FindChild("LabelGuild").GetComponent<UILabel>();
		if(UserDB.instance) {
			_guild = UserDB.instance.guildPoint;
			_labelGuild.text = string.Format("{0:n0}", _guild);
			StartCoroutine(UpdateData());
		}
	}

	private void OnEnable () {
		if(UserDB.instance && _labelGuild) {
			StopCoroutine(UpdateData());
			StartCoroutine(UpdateData());
		}
	}

	/// <summary>
	/// Polls every frame. A rise of 40 with step 17 shows +17, +34, then +40 over three frames; Min
	/// and Max keep the count from overshooting.
	/// </summary>
	private IEnumerator UpdateData() {
		int guildInLabel = _guild;

		while(true) {
			bool bChanged = false;
			if(UserDB.instance.guildPoint != _guild) {
				bChanged = true;
				_guild = UserDB.instance.guildPoint;
			}

			if(bChanged) {
				while(_guild != guildInLabel) {
					if(_guild > guildInLabel) {
						guildInLabel = Mathf.Min(guildInLabel + step, _guild);
					} else {
						guildInLabel = Mathf.Max(guildInLabel - step, _guild);
					}

					_labelGuild.text = string.Format("{0:n0}", guildInLabel);
					yield return null;
				}
			}
			yield return null;
		}
	}
}
