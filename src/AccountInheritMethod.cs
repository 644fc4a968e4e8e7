/// <summary>
/// What the player types to take over an account (balance setting "accountSuccession").
/// </summary>
public enum AccountInheritMethod
{
	Name = 1,
	UUID = 2
}
