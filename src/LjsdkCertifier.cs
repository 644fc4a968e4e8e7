/*
 * Certifies the account through LjsdkManager's login. Its user ID, token and channel ID serve as
 * account ID, access token and sub-parameter. Start sets isCertified from the login result before
 * forwarding it.
 */
using System;

public class LjsdkCertifier : AccountCertifierImpl
{

	public LjsdkCertifier()
	{

	}

	public override bool Start(System.Action<AccountCertifyError> callback)
	{
		LjsdkManager.UniqueInstance.Login(
			delegate(AccountCertifyError error) {
				isCertified = error == AccountCertifyError.None;
				if(callback != null)
				{
					callback(error);
				}
			});
		return true;
	}

	public override string accountId
	{
		get
		{
			return LjsdkManager.UniqueInstance.uId;
		}
	}
	public override string accessToken
	{
		get
		{
			return LjsdkManager.UniqueInstance.token;
		}
	}
	public override string accountSubParam
	{
		get
		{
			return LjsdkManager.UniqueInstance.channelId;
		}
	}
}
