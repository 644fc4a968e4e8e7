/*
 * Forwards log messages, warnings, errors and exceptions to Unity's Debug only while the static
 * OPENREC_DEBUG flag is true; otherwise each call does nothing.
 */
using System;
using UnityEngine;

public class OpenRecDebug {

    /// <summary>
    /// False by default, so all logging stays silent until some code sets it to true.
    /// </summary>
    public static bool OPENREC_DEBUG = false;

    public static void Log(object message) {
        if ( OPENREC_DEBUG ) {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message) {
        if ( OPENREC_DEBUG ) {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message) {
        if ( OPENREC_DEBUG ) {
            Debug.LogError(message);
        }
    }

    public static void LogException(Exception exception) {
        if ( OPENREC_DEBUG ) {
            Debug.LogException(exception);
        }
    }

}
