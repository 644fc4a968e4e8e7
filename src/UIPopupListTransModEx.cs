/// <summary>
/// The popup list of the guild settings; it works as UIPopupListTransMod.
/// </summary>
public class UIPopupListTransModEx : UIPopupListTransMod
{
}
