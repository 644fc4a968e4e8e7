/*
 * Marks a prefab with a star size, defaulting to Small.
 */
using UnityEngine;

public class GradeStarPrefab : MonoBehaviour
{
	public enum StarType : int
	{
		Small,
		Big,
		Smaller,
	}

	public StarType starType = StarType.Small;
}
