/*
 * Error codes for account certification, and certification types bounded by Begin and End; kakao
 * shares Begin's value of 0.
 */
using UnityEngine;

public enum AccountCertifyError
{
    None = 0,
    DecliendByUser = 1,
    InsufficientPermission = 2,
    UnknownError = 10000,
}

public enum AccountCertificationType
{
    None = -1,
    Begin = 0,
    kakao = 0, // 이전 버전과의 호환성
    DeviceId,
    facebook,
    ByName,
    Ljsdk,
    End,
}
