/// <summary>
/// The text field of the new-account screen; it works as NGUI's UIInput.
/// </summary>
public class UIInputEx : UIInput
{
}
