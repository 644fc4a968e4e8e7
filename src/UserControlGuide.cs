/*
 * Builds two parallel guide sets, normal and ultimate, each holding a line, a remaining-line and
 * an arrow instance. Init instantiates them from Resources and hides them all, and callers then
 * take a whole set with GetGuideSet. Init must run before GetGuideSet or HideAll is used, because
 * the arrays start out full of nulls.
 */
using UnityEngine;

public class UserControlGuide {
	/// <summary>
	/// Max is the member count. It sizes both arrays and bounds the HideAll loop, so new kinds must
	/// go before it.
	/// </summary>
	public enum GuideType
	{
		Line=0,
		LineRemain,
		Arrow,
		Max,
	}

	
	private GameObject[] normalGuide = new GameObject[(int)GuideType.Max];
	private GameObject[] ultimateGuide = new GameObject[(int)GuideType.Max];
	
	public UserControlGuide()
	{
		
	}
	
	public void Init()
	{
		
		Object oLineRes= Resources.Load("Prefabs/Etc/GuideLinePrefab");
		Object oArrowRes = Resources.Load("Prefabs/Etc/GuideArrow");	
				
		normalGuide[(int)GuideType.Line] = Object.Instantiate(oLineRes, Vector3.zero, Quaternion.identity) as GameObject;
		// Line and LineRemain are two separate instances of the same line prefab.
		normalGuide[(int)GuideType.LineRemain] = Object.Instantiate(oLineRes, Vector3.zero, Quaternion.identity) as GameObject;
		normalGuide[(int)GuideType.Arrow] = Object.Instantiate(oArrowRes, Vector3.zero, Quaternion.identity) as GameObject;


		Object oLineRes2 = Resources.Load("Prefabs/Etc/GuideLinePrefab2");
		Object oArrowRes2 = Resources.Load("Prefabs/Etc/GuideArrow2");	

		
		ultimateGuide[(int)GuideType.Line] = Object.Instantiate(oLineRes2, Vector3.zero, Quaternion.identity) as GameObject;
		ultimateGuide[(int)GuideType.LineRemain] = Object.Instantiate(oLineRes2, Vector3.zero, Quaternion.identity) as GameObject;
		ultimateGuide[(int)GuideType.Arrow] = Object.Instantiate(oArrowRes2, Vector3.zero, Quaternion.identity) as GameObject;
				
		
		HideAll();
		
		
	}
	
	public GameObject[] GetGuideSet(bool isUltimateSkill)
	{
		if(isUltimateSkill)
		{
			// The stored array itself is returned, so a caller's changes to its entries affect
			// this set.
			return ultimateGuide;
		}
		
		return normalGuide;
		
	}
	
	public void HideAll()
	{
		for(int i=0;i < (int)GuideType.Max;i++){
			normalGuide[i].SetActive(false);
			ultimateGuide[i].SetActive(false);
		}
	}
}
