/*
 * Shows the new marker with sprite i_new when any released character's collected soul stones reach
 * its required count. Otherwise it shows i_new_1 when any of the six Getsoulstone_ keys is stored,
 * and it hides the marker when neither case holds.
 */
using UnityEngine;

public class SoulStoneAlram : MonoBehaviour
{
	public UISprite newIcon;

	// Use this for initialization
	void Start ()
	{
		bool bExistNewSoulstone = false;
		for (int i=0; i < 6; ++i)
		{
			foreach (var info in UserDB.instance.soulstoneinfo)
			{
				GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(info.Key);
				if ((int)character.classType == i && character.soulstone_count > 0 && character.is_release)
				{
					if (info.Value >= character.soulstone_count)
					{
						bExistNewSoulstone = true;
						newIcon.spriteName = "i_new";
						// Exits only the inner loop; the outer class loop keeps running, which
						// leaves the result the same.
						break;
					}
				}
			}
		}

		if (bExistNewSoulstone == false)
		{		
			for (int i = 0; i < 6; ++i)
			{
				string getSoulstoneName = "Getsoulstone_" + i.ToString();				
				int iVal = MemPlayerPrefs.instance.GetInt(getSoulstoneName, -1);
				if (iVal != -1)
				{
					bExistNewSoulstone = true;
					newIcon.spriteName = "i_new_1";
					break;
				}
			}
		}


		newIcon.gameObject.SetActive(bExistNewSoulstone);
	}
}
