/*
 * Shows one PvE stage button from its base and region data, with a name, an AP cost, a lock icon,
 * and a grade or event mark. Init caches the region and base ids so that a click can pass them to
 * PvEManager.AttackStage.
 */
using UnityEngine;


public class BaseButton : MonoBehaviour
{
	public GameObject lockImage;
	public GameObject gradeImage;
	public GameObject eventImage;
	public UILabel nameLabel;
	public UILabel apLabel;

	int _regionID = 0;
	int _baseID = 0;

	public int GetRegionID() { return _regionID; }
	public int GetBaseID() { return _baseID; }

	public void Init( int baseID, int grade, bool locked )
	{
		GameDB.GamePvEBase baseInfo = GameDB.instance.GetPvEBaseInfo( baseID );
		GameDB.GamePvERegion regionInfo = GameDB.instance.GetPvERegion( baseInfo.pveRegionID );

		_regionID = baseInfo.pveRegionID;
		_baseID = baseID;

		nameLabel.text = baseInfo.name;

		if ( regionInfo.regionType == PVERegionType.Normal )
		{
			eventImage.SetActive( false );
			gradeImage.SetActive( true );

			// A locked stage or a negative grade hides the grade image, so no sprite such as
			// "Game_Result_Grade-1" is ever requested.
			if ( locked == true || grade < 0 )
			{
				gradeImage.SetActive(false);
			}
			else
			{
				gradeImage.GetComponent<UISprite>().spriteName = "Game_Result_Grade" + grade;
			}			
		}
		else
		{
			eventImage.SetActive( true );
			gradeImage.SetActive( false );
		}

		// The AP cost shows as a negative amount, so ap 6 displays "-6".
		apLabel.text = string.Format( "-{0}", baseInfo.ap );
		lockImage.SetActive( locked );

		// With the collider off, NGUI sends no OnClick, so a locked stage cannot be attacked.
		collider.enabled = !locked;
	}

	void OnClick()
	{
		PvEManager.instance.AttackStage( _regionID, _baseID, gameObject );
	}
}
