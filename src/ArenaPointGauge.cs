/*
 * Shows the player's arena point count and follows changes to UserDB.instance.arenaPoint. A
 * per-frame coroutine compares the stored value with UserDB. After Start it steps the label toward
 * a new value by step per frame; before Start it sets the text in one go.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArenaPointGauge : MonoBehaviour {
	public UILabel _labelArenaPoint; /// 아레나 포인트

	private int _arenaPoint;
	private bool isStarted;

	/// <summary>
	/// Points added or removed per frame while the label counts.
	/// </summary>
	public int step = 17;

	void Start () {
		if (UserDB.instance != null) 
		{
			_arenaPoint = UserDB.instance.arenaPoint;
			
			_labelArenaPoint.text = string.Format("{0:n0}", _arenaPoint);
			isStarted = true;
			
			StopCoroutine (UpdateData ());
			StartCoroutine (UpdateData ());
		}
	}
	
	/// <summary>
	/// OnEnable runs before Start, so the first pass sees isStarted false and writes the value
	/// directly.
	/// </summary>
	void OnEnable() 
	{
		if (UserDB.instance != null && _labelArenaPoint != null)
		{
			StopCoroutine (UpdateData ());
			StartCoroutine (UpdateData ());
		}
	}

	IEnumerator UpdateData()
	{ 
		while(true)
		{
			int arenaPointInLabel = _arenaPoint;

			bool bChanged = false;

			if (UserDB.instance.arenaPoint != _arenaPoint)
			{
				bChanged = true;
				_arenaPoint = UserDB.instance.arenaPoint;
			}
			
			if (bChanged)
			{
				if (isStarted)
				{
					// Moves the shown number toward the target without overshooting: from 100 to
					// 150 with step 17 it shows 117, 134, then 150.
					while (_arenaPoint != arenaPointInLabel)
					{
						if (_arenaPoint > arenaPointInLabel)
						{
							arenaPointInLabel = Mathf.Min (arenaPointInLabel + step, _arenaPoint);
						}
						else
						{
							arenaPointInLabel = Mathf.Max (arenaPointInLabel - step, _arenaPoint);
						}				
						
						_labelArenaPoint.text = string.Format("{0:n0}", arenaPointInLabel);
						
						yield return null;					
					}
				}	
				else
				{
					_labelArenaPoint.text = string.Format("{0:n0}", _arenaPoint);	
				}				
			}
			
			yield return null;
		}
	}		
}
