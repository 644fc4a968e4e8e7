/*
 * Inspector toggle: when ticked at runtime, it flips GameDB's VIP state, reloads VIP info and
 * writes vipPoint back to itself, then unticks itself.
 */
using UnityEngine;

public class DebugHelper : MonoBehaviour
{
	// = Editable Fields = //
	[SerializeField]
	private bool vipToggle = false;

	void Awake()
	{
		this.vipToggle = false;
	}

	void Update()
	{
		if (this.vipToggle)
		{
			bool enable = !GameDB.instance.vipEnabled;
			GameDB.instance.ReloadVipInfo(enable);

			int vipPoint = UserDB.instance.vipPoint;
			UserDB.instance.vipPoint = vipPoint;

			this.vipToggle = false;
		}
	}
}
