/// <summary>
/// The game's grid; it lays out its children as NGUI's UIGrid.
/// </summary>
public class UIGridMod : UIGrid
{
}
