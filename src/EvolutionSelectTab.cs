/*
 * Tracks which evolution type tab is selected and refreshes the evolution scene when it changes.
 * Awake subscribes to every tab button's click, and each click updates the scene's character,
 * materials and inventory before reporting the choice to an active conditional tutorial.
 */
using UnityEngine;

public class EvolutionSelectTab : MonoBehaviour
{
	public EvolutionType selectedType;
	private GameObject selectedButton;

	public UnitEvolutionScene unitEvolutionScene;

	void Awake()
	{
		// Passing true also collects buttons under inactive children, so tabs hidden at Awake
		// still get a click handler.
		EvolutionSelectTabButton[] buttons = GetComponentsInChildren<EvolutionSelectTabButton>(true);
		foreach (EvolutionSelectTabButton button in buttons)
		{
			UIEventListener.Get(button.gameObject).onClick += OnTabButtonClick;
		}
	}

	private void OnTabButtonClick(GameObject sender)
	{
		EvolutionSelectTabButton button = sender.GetComponent<EvolutionSelectTabButton>();
		selectedType = button.type;

		unitEvolutionScene.UpdateCharacter(selectedType);
		
		// Materials picked for the previous type are cleared before the material character and
		// inventory are rebuilt for the new type.
		unitEvolutionScene.ClearMaterial();
		
		unitEvolutionScene.UpdateMaterialCharacter();
		unitEvolutionScene.InitInventory();

		if(ConditionalTutorialController.IsActive())
		{
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.SelectEvolutionType);
		}
	}
}
