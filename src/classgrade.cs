/*
 * Shows a class grade as a star sprite. It creates the objClassStar prefab as a child the first
 * time it is needed and picks the sprite name by star type.
 */
using UnityEngine;

public class ClassGrade : MonoBehaviour
{
	public GameObject	objClassStar;
	
	[SerializeField] private GradeStarPrefab gradeStar;
	[SerializeField] private UISprite gradeStarSprite;

	private void Awake()
	{
		this.Init();
	}

	/// <summary>
	/// This can safely run more than once, so UpdateGrade still works if it is called before Awake.
	/// </summary>
	private void Init()
	{
		if (this.gradeStar == null)
		{
			this.gradeStar = CommonTools.AddChild(this.gameObject, this.objClassStar, true).GetComponent<GradeStarPrefab>();
			this.gradeStarSprite = this.gradeStar.GetComponent<UISprite>();
		}
	}

	public void UpdateGrade(int classGrade)
	{
		this.Init();

		// Grade 3 gives "Icon_Star_s_3" for Small or "Icon_Star_3" for Big. Any other type uses
		// the small sprite at 0.8 of its pixel-perfect size.
		if (this.gradeStar.starType == GradeStarPrefab.StarType.Small)
		{
			gradeStarSprite.spriteName = "Icon_Star_s_" + classGrade;
			gradeStarSprite.MakePixelPerfect();
		}
		else if (this.gradeStar.starType == GradeStarPrefab.StarType.Big)
		{
			gradeStarSprite.spriteName = "Icon_Star_" + classGrade;
			gradeStarSprite.MakePixelPerfect();
		}
		else
		{
			gradeStarSprite.spriteName = "Icon_Star_s_" + classGrade;
			gradeStarSprite.MakePixelPerfect();
			gradeStarSprite.transform.localScale = gradeStarSprite.transform.localScale * 0.8f;
		}
	}
	
	public void ChangeAlpha(bool isNotGet)
	{
		if(isNotGet)
		{
			// A star the player does not have is tinted dark grey at full opacity.
			gradeStarSprite.color = new Color32(75,75,75,255);
		}
		else
		{
			gradeStarSprite.color = new Color32(255, 255, 255, 255);
		}
	}
}
