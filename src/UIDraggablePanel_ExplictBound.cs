/// <summary>
/// The infinity tower's draggable panel, whose scroll bounds are given explicitly; it drags as UIDraggablePanel.
/// </summary>
public class UIDraggablePanel_ExplictBound : UIDraggablePanel
{
}
