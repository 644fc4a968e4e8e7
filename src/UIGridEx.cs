/// <summary>
/// A grid that calls onReposition once it has laid out its children, so a caller can scroll to an item.
/// </summary>
public class UIGridEx : UIGrid
{
	public delegate void OnReposition();

	public OnReposition onReposition;

	public new void Reposition()
	{
		base.Reposition();
		if (onReposition != null)
		{
			onReposition();
		}
	}
}
