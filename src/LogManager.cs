/*
 * Singleton that joins DontDestroyableOnLoad at Start and calls RegisterLogCallback at Start and
 * after every scene load, logging a trace line each time.
 */
using UnityEngine;

public class LogManager : MonoSingleton<LogManager> 
{
	// Use this for initialization	
    void Start()
    {
        DontDestroyableOnLoad.Join(this);
        CommonTools.Log("Start >> RegisterLogCallback");
        RegisterLogCallback();
	}

    void OnLevelWasLoaded()
    {
        CommonTools.Log("OnLevelWasLoaded >> RegisterLogCallback");
        RegisterLogCallback();
    }

    void RegisterLogCallback()
    {
    }

    void OnLogCallback(string log, string StackTrace, LogType type)
    { 
    }

    void HandleException(string condition, string stackTrace, LogType type)
    {
    }
}
