/*
 * Serves as the base for certification backends: subclasses implement Start and accountId and set
 * isCertified. Reset clears the flag and calls back immediately, and the token and sub-parameter
 * default to empty strings.
 */
using System;

public abstract class AccountCertifierImpl
{
    protected AccountCertifierImpl()
    {
        isCertified = false;
    }

    public abstract bool Start(Action<AccountCertifyError> callback);

    public abstract string accountId { get; }

    public virtual void Reset(Action callback)
    {
        isCertified = false;
        if (callback != null)
        {
            callback();
        }
        
    }

    public virtual string accessToken { get { return string.Empty; } }
    public virtual string accountSubParam { get { return string.Empty; } }

    public bool isCertified { get; protected set; }
}
