using UnityEngine;

/// <summary>
/// Map test scene.
/// </summary>
public class MapTestScene : MonoBehaviour
{
	/// <summary>
	/// First Map
	/// </summary>
	void Map1()
	{
		CommonTools.LoadLevel("Level1"); 
	}

	/// <summary>
	/// Second Map
	/// </summary>
	void Map2()
	{
		CommonTools.LoadLevel("Level2");
	}

	/// <summary>
	/// Third Map
	/// </summary>
	void Map3()
	{
		CommonTools.LoadLevel("Level3");
	}

	/// <summary>
	/// Henshin Map
	/// </summary>
	void MapDifficult()
	{
		CommonTools.LoadLevel("LevelDifficult");
	}

	/// <summary>
	/// Returns to the previously loaded scene rather than to a fixed scene.
	/// </summary>
	void MainMenu()
	{
		CommonTools.BackToLastLevel();
	}
}
