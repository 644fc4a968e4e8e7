/*
 * Two static classes with identical app id, key and secret constants; as const values they are
 * compiled into each caller.
 */
using UnityEngine;

internal static class Constants
{
    public const int APP_ID = 1;
    public const string APP_KEY = "test_app_key";
    public const string APP_SECRET = "test_app_secret";
}

internal static class Constants2
{
    public const int APP_ID = 1;
    public const string APP_KEY = "test_app_key";
    public const string APP_SECRET = "test_app_secret";
}
