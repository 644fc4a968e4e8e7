/*
 * Places direction-guide objects around a centre point along the directions encoded in a string.
 * ControlGuideDirection needs Init before its first UpdateControlGuide. It creates one guide per
 * '1' in the string on that first call, then reuses and repositions those guides on every later
 * call. HideControlGuide only deactivates the guides.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class IControlGuide
{
	public abstract void UpdateControlGuide(Vector3 centerPos, Vector3 dirVector);
	public abstract void HideControlGuide();
}

public class ControlGuideDirection : IControlGuide
{
	private List<GameObject> guideList = new List<GameObject>();

	private string prefabName;
	private string directionString;
	private float radius;

	public void Init(string _prefabName, string _directionStr, float _radius)
	{
		prefabName = _prefabName;
		directionString = _directionStr;
		radius = _radius;
	}

	public override void UpdateControlGuide(Vector3 centerPos, Vector3 dirVector)
	{
		if (guideList.Count == 0)
		{
			string[] strDirection = directionString.Split(new char[] { '1' });

			// Splitting on '1' yields one more piece than there are '1' characters, so this is the
			// count of '1's.
			int guideCount = strDirection.Length - 1;
			if (guideCount == 0)
				return;

			GameObject guideSource = Resources.Load(prefabName) as GameObject;

			dirVector = dirVector.normalized;
			for (int i = 0; i < guideCount; ++i)
			{
				GameObject newObj = Object.Instantiate(guideSource, Vector3.zero, Quaternion.identity) as GameObject;
				
				guideList.Add(newObj);
			}
		}

		// Each set bit among the low 8 takes the next guide, so guideList must hold at least as
		// many objects as there are set bits.
		int angleBitFlag = BattleUltimateSkill.ConvertDirection(directionString);

		int currentAngleDirection = 0;
		for (int i = 0; i < 8; ++i)
		{
			if ((angleBitFlag & (1 << i)) == 0)
				continue;

			GameObject newObj = guideList[currentAngleDirection++];
			if (newObj.activeSelf == false)
				newObj.SetActive(true);

			newObj.transform.position = centerPos;

			Vector3 dir = BattleUltimateSkill.RotateDirection(dirVector, (BattleUltimateSkill.Direction)i);
			// Each guide sits two radii out from the centre along its rotated direction and points
			// its up axis that way.
			newObj.transform.position += dir * radius * 2f;
			newObj.transform.up = dir.normalized;
		}
	}

	public override void HideControlGuide()
	{
		foreach(GameObject obj in guideList)
		{
			obj.SetActive(false);	
		}
	}
}
