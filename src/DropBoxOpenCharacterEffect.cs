/*
 * Switches the effects of a character reveal. bottomFx shows only for grade 2 and above,
 * ShowOpening replaces the idle glow with the open burst, and openigTime reports a fixed 1.0 s.
 */
using UnityEngine;

public class DropBoxOpenCharacterEffect : MonoBehaviour {

	[SerializeField] GameObject normalFx;
	[SerializeField] GameObject openFx;
	[SerializeField] GameObject bottomFx;

	public bool visible{
		set{
			this.gameObject.SetActive(value);
		}
	}

	public void InitWithGrade(int grade){
		// For example, grade 1 hides bottomFx and grade 2 shows it.
		bool visible = grade >= 2;
		bottomFx.SetActive(visible);
	}

	public float openigTime{
		get{
			return 1.0f;
		}
	}

	public void ShowOpening(){
		CloseNormalEffect();
		openFx.SetActive(true);
	}

	public void CloseOpening(){
		normalFx.SetActive(false);
		openFx.SetActive(false);
	}
	
	public void ShowNormalEffect(){
		normalFx.SetActive(true);
		openFx.SetActive(false);
	}

	public void CloseNormalEffect(){
		if(normalFx.activeSelf){
			normalFx.SetActive(false);
		}
	}

	
}
