/// <summary>
/// Callback interface with a success and a failure method for each operation, each taking a string
/// message.
/// </summary>
public interface KakaoDelegate
{
	void OnLoginSuccess(string msg);
	void OnLoginFail(string msg);

	void OnLocalUserSuccess(string msg);
	void OnLocalUserFail(string msg);

	void OnLogoutSuccess(string msg);
	void OnLogoutFail(string msg);

	void OnUnRegisterSuccess(string msg);
	void OnUnRegisterFail(string msg);

	void OnFriendListSuccess(string msg);
	void OnFriendListFail(string msg);

	void OnSendMessageSuccess(string msg);
	void OnSendMessageFail(string msg);

	void OnSendInviteMessageSuccess(string msg);
	void OnSendInviteMessageFail(string msg);
}
