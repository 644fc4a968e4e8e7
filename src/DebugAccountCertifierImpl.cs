/*
 * Certifies at once with the id it was built with. Start marks the backend certified and reports
 * no error before returning true.
 */
using UnityEngine;
using System;

public class DebugAccountCertifierImpl : AccountCertifierImpl
{
    public string _accountId = string.Empty;

    public DebugAccountCertifierImpl(string _id)
    {
        _accountId = _id;
    }

    public override bool Start(Action<AccountCertifyError> callback)
    {
        isCertified = true;
      
        // Because this calls back inside Start, AccountCertifier's stored callback, if any, runs
        // before Start returns.
        callback(AccountCertifyError.None);

        return true;
    }

    public override string accountId { get { return _accountId; } }
}
