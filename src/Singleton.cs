/*
 * Lazily builds the shared T the first time instance is read and returns that same object on later
 * reads. T needs a public parameterless constructor, which both creation paths call.
 */
using System;

public class Singleton<T> where T : new()
{
    private static T _instance = default(T);
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = typeof(T).IsValueType ? new T() : Activator.CreateInstance<T>();
            }
            return _instance;
        }
    }
}
