/*
 * Selects one account-certification backend at a time by AccountCertificationType and exposes its
 * id, token and certified flag through properties that read as empty or false when no backend is
 * current. Run takes a backend from _cachedImplMap, or builds one for a supported type, makes it
 * current in _impl, stores the caller's callback and starts it. The backend's completion comes
 * back through _OnEndRun, which records the error and fires the stored callback once. The chosen
 * type can be saved to and reloaded from player preferences under a single key. ResetAll resets
 * every cached backend and calls back after all of them report.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AccountCertifier : Singleton<AccountCertifier>
{
    public AccountCertifier()
    {
        accountCertType = AccountCertificationType.None;
    }

    public AccountCertificationType accountCertType { internal set; get; }
    public bool isCertified { get { return _impl == null ? false : _impl.isCertified; } }

    public string AccountId { get { return _impl == null ? string.Empty : _impl.accountId; } }
    public string AccessToken { get { return _impl == null ? string.Empty : _impl.accessToken; } }
    public string AccountSubParam { get { return _impl == null ? string.Empty : _impl.accountSubParam; } }

    public AccountCertifyError lastError { get { return _lastError; } }
    public AccountCertifierImpl impl { get { return _impl; } }

    public static void ResetPreference()
    {
        PlayerPrefsWrapper.DeleteKey("AccountCertification");
        PlayerPrefsWrapper.Save();
    }

    public void ResetAll(Action callback)
    {
        // The selection is cleared first, so the properties already read as empty while backend
        // resets are still pending.
        accountCertType = AccountCertificationType.None;           
        _impl = null;

        if (_cachedImplMap.Count == 0)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        // The trigger fires the callback after Count reports. With three cached backends, the
        // callback runs on the third Reset callback.
        ResetAllTrigger trigger = new ResetAllTrigger(callback, _cachedImplMap.Count);

        foreach (var item in _cachedImplMap)
        {
            if (item.Value != null)
            {
                item.Value.Reset(trigger.OnOneCallback);
            }
        }

        // The map is cleared only after the loop, because removing entries inside the foreach
        // would throw. Later Run calls then build fresh backends.
        _cachedImplMap.Clear();
    }

    public void SavePerference()
    {
        // A missing key yields -1. The value is written and saved only when it differs from what
        // is stored.
        AccountCertificationType type = (AccountCertificationType)PlayerPrefsWrapper.GetInt("AccountCertification", (int)-1);

        if (type != accountCertType)
        {
            PlayerPrefsWrapper.SetInt("AccountCertification", (int)accountCertType);
            PlayerPrefsWrapper.Save();
        }
    }

    public void RunWithPrefernce(Action cb)
    {
        // A missing key yields -1, which matches no case in Run, so cb runs at once without any
        // certification.
        AccountCertificationType type = (AccountCertificationType)PlayerPrefsWrapper.GetInt("AccountCertification", (int)-1);
        Run(type, cb);
    }

    public void Run(AccountCertificationType type, Action cb)
    {
        // The current backend is reused only when the type matches and one exists. On a miss,
        // TryGetValue sets _impl to null, which the check below relies on before a new backend is
        // built.
        if (accountCertType != type || _impl == null)
        {
            _cachedImplMap.TryGetValue(type, out _impl);
            if (_impl == null)
            {
                switch (type)
                {
                    case AccountCertificationType.facebook:
                        _impl = new FacebookCertifierImpl();
                        break;
                    case AccountCertificationType.DeviceId:
                        _impl = new DeviceIdCertifierImpl();
                        break;
                    case AccountCertificationType.Ljsdk:
                        _impl = new LjsdkCertifier();
                        break;
                    default:
                        _impl = null;
                        break;
                }

                if (_impl != null)
                {
                    // Only types that got a backend are cached, so an unsupported type goes
                    // through the switch again on every call.
                    _cachedImplMap[type] = _impl;
                }
            }
        }

        // 지원하지 않는 인증타입
        if (_impl == null)
        {
            // RunDeviceId_Sync passes a null cb, but DeviceId always gets a backend, so that call
            // never reaches this branch.
            cb();
            return;
        }

        accountCertType = type;
        // The callback is stored before Start, so a backend that completes synchronously inside
        // Start still finds it in _OnEndRun.
        _runCallback = cb;

        // 인증시작
        _impl.Start(_OnEndRun);
    }

    public bool RunByName_Sync(string accountId)
    {
        // accountId is used only when no ByName backend is cached yet. A later call with a
        // different id reuses the first backend. No callback is stored here, so completion only
        // reaches a callback left pending by an earlier Run.
        accountCertType = AccountCertificationType.ByName;

        if (_cachedImplMap.TryGetValue(AccountCertificationType.ByName, out _impl) == false)
        {
            _impl = new DebugAccountCertifierImpl(accountId);

            _cachedImplMap.Add(AccountCertificationType.ByName, _impl);

        }

        _impl.Start(_OnEndRun);

        return true;
    }

    public bool RunDeviceId_Sync()
    {
        // Always returns true. Because the callback is null, _OnEndRun drops the completion and
        // lastError is not updated.
        Run(AccountCertificationType.DeviceId, null);
        return true;
    }

    public bool Restore(AccountCertificationType type)
    {
        // Returns true even when no backend is current, for example Restore(None) right after
        // construction.
        if (accountCertType == type)
        {
            return true;
        }

        AccountCertifierImpl impl = null;
        // Switches only to a backend built earlier. It neither starts it nor changes its certified
        // state.
        if (_cachedImplMap.TryGetValue(type, out impl))
        {
            accountCertType = type;
            _impl = impl;
            return true;
        }

        return false;
    }

    public bool Contains(AccountCertificationType type)
    {
        return _cachedImplMap.ContainsKey(type);
    }

    public bool IsCertified(AccountCertificationType type)
    {
        // The short-circuit keeps the indexer from throwing KeyNotFoundException for an uncached
        // type.
        return _cachedImplMap.ContainsKey(type) && _cachedImplMap[type].isCertified;
    }

    public void Reset(AccountCertificationType type, Action callback)
    {
        // This local shadows the field, so resetting one type leaves the current selection alone.
        // For an uncached type, the callback is never invoked.
        AccountCertifierImpl _impl = null;

        if (_cachedImplMap.TryGetValue(type, out _impl) == true)
        {
            _impl.Reset(callback);
        }
    }

    void _OnEndRun(AccountCertifyError error)
    {
        if (_runCallback == null)
        {
            return;
        }

        Action run = _runCallback;

        // The field is cleared before invoking, so a callback that starts another Run can store
        // its own callback without it being wiped afterwards.
        _runCallback = null;
        _lastError = error;

        run();
    }

    /// <summary>
    /// Counts completion reports and runs the wrapped callback when the count equals totalCount.
    /// Nulling the callback afterwards keeps it from running twice.
    /// </summary>
    internal class ResetAllTrigger
    {
        int resetCount;
        int totalCount;

        Action callback;

        public ResetAllTrigger(Action callback, int totalCount)
        {
            this.callback = callback;
            resetCount = 0;
            this.totalCount = totalCount;
        }

        public void OnOneCallback()
        {
            ++resetCount;

            if (resetCount == totalCount)
            {
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            }

        }
    }

    /// <summary>
    /// Holds one backend per type across Run calls, so switching back to a type reuses its earlier
    /// state until ResetAll clears the map.
    /// </summary>
    Dictionary<AccountCertificationType, AccountCertifierImpl> _cachedImplMap = new Dictionary<AccountCertificationType, AccountCertifierImpl>();

    AccountCertifierImpl _impl = null;
    Action _runCallback = null;
    AccountCertifyError _lastError = AccountCertifyError.None;
}
