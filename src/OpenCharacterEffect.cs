/*
 * Toggles the effect objects around one character reveal: grade picks the rare set, ShowOpening
 * swaps idle effects for the opening burst, and CloseOpening clears them.
 */
using UnityEngine;

public class OpenCharacterEffect : MonoBehaviour {
	[SerializeField] GameObject rareFx;
	[SerializeField] GameObject normalFx;
	[SerializeField] GameObject openFx;
	[SerializeField] GameObject bottomFx;


	public bool visible {
		set {
			gameObject.SetActive(value);
		}
	}

	public void InitWithGrade(int grade) {
		// Grade 2 and up shows the rare and bottom effects; normalFx is left as it is.
		bool rare = grade >= 2;

		rareFx.SetActive(rare);
		bottomFx.SetActive(rare);
	}

	/// <summary>
	/// Fixed at 1 s; OpenCharacterItem derives its reveal waits from it.
	/// </summary>
	public float openigTime {
		get {
			return 1f;
		}
	}

	public void ShowOpening() {
		if (rareFx.activeSelf) {
			rareFx.SetActive(false);
		}
		if (normalFx.activeSelf) {
			normalFx.SetActive(false);
		}
		openFx.SetActive(true);
	}
	/// <summary>
	/// bottomFx keeps whatever state InitWithGrade gave it.
	/// </summary>
	public void CloseOpening() {
		rareFx.SetActive(false);
		normalFx.SetActive(false);
		openFx.SetActive(false);
	}
}
