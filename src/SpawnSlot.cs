/*
 * A clickable spawn position for one side of the battle. Awake adds a trigger box sized from range
 * and the parent's scale so that the slot receives OnMouseDown. The manager fields index,
 * spawnSlotManager, arrow and slottedCharacter are filled in by SpawnSlotManager. On the user
 * side, clicks form a two-step swap: the first click on an occupied slot stores its index as the
 * manager's selection and shows the other slots' arrows. The second click moves or swaps
 * characters, clears the selection and hides the arrows.
 */
using UnityEngine;

public class SpawnSlot : MonoBehaviour
{
    public enum Side
    {
        User = 0,
        Com,
    }
    public int index { get; set; }
    public SpawnSlotManager spawnSlotManager { get; set; }
    public Character slottedCharacter { get; set; }
    public GameObject arrow { get; set; }
    public Side side = Side.User;
    public float range = 0.0f;

    /// <summary>
    /// Example: range 100 at parent scale 1 gives width and height 100 and bottom 40. The center is
    /// at y 60 and the size is 200 x 200, so the box spans x -100..100 and y -40..160, shifted
    /// toward the bottom.
    /// </summary>
    void Awake()
    {
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        Vector3 parentScale = CommonTools.GetParentScale(transform);
        float width = range * parentScale.x;
        float height = range * parentScale.y;
        float bottom = height * 0.4f;
        
        boxCollider.center = new Vector3(0, height - bottom, -20);
        boxCollider.size = new Vector3(width * 2, height * 2, 1);
    }
    
    void OnMouseDown()
    {
        // Clicks are ignored while the battle camera locks user control, and com slots never
        // react.
        if (BattleController.instance.battleCamera.userControlLock)
            return;
        
        if (side == Side.Com)
            return;
        
        if (spawnSlotManager)
        {
            int selectedIndex = spawnSlotManager.selectedSlotIndex;
            SoundManager.Inst.Play("Unit_Change");
            // With nothing selected, only an occupied slot can become the selection.
            if (selectedIndex == -1)
            {
                if(slottedCharacter != null)
                {
                    spawnSlotManager.selectedSlotIndex = index;
                    spawnSlotManager.EnableUserTeamArrow(true);
                }
            }
            else
            {
                // An empty target takes the selected character, and the home slot takes this
                // slot's null. Characters are placed at z 0.
                if(slottedCharacter == null)
                {
                    spawnSlotManager.selectedSlotIndex = -1;
                    
                    SpawnSlot homeSpawnSlot = spawnSlotManager.GetHomeSpawnSlot(selectedIndex);
                    Character chr1 = homeSpawnSlot.slottedCharacter;
                    Vector3 newPos = this.transform.position;
                    newPos.z = 0;
                    chr1.transform.position = newPos;
                    homeSpawnSlot.slottedCharacter = slottedCharacter;
                    slottedCharacter = chr1;
                    
                    if (BattleController.instance.tutorialController != null)
                    {
                        BattleController.instance.tutorialController.ClearCheck(TutorialData.ClearCheckTiming.SetCharacterRespawn);
                    }
                }
                else if(slottedCharacter != null && selectedIndex != index)
                {
                    spawnSlotManager.selectedSlotIndex = -1;
                    SpawnSlot homeSpawnSlot = spawnSlotManager.GetHomeSpawnSlot(selectedIndex);
                    Character chr1 = homeSpawnSlot.slottedCharacter;
                    Vector3 newPos;
                    newPos = homeSpawnSlot.transform.position;
                    newPos.z = 0;
                    slottedCharacter.transform.position = newPos;
                    newPos = this.transform.position;
                    newPos.z = 0;
                    chr1.transform.position = newPos;
                    homeSpawnSlot.slottedCharacter = slottedCharacter;
                    slottedCharacter = chr1;
                    
                    if (BattleController.instance.tutorialController != null)
                    {
                        BattleController.instance.tutorialController.ClearCheck(TutorialData.ClearCheckTiming.SetCharacterRespawn);
                    }
                }
                else
                {
                    // Clicking the already selected slot again just cancels the selection.
                    spawnSlotManager.selectedSlotIndex = -1;
                }
                
                spawnSlotManager.EnableUserTeamArrow(false);
            }
        }
    }

    public void EnableArrow(bool enabled)
    {
        // The arrow is the object assigned in AddUserTeamSpawnSlot; only its renderer is toggled.
        arrow.renderer.enabled = enabled;
    }
}
