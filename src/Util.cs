/*
 * Places a GameObject under a shared root named "DontDestroyOnLoad", creating the root on first
 * use. Join runs on the root only when it is created, and on go every time, before go is
 * reparented.
 */
using UnityEngine;

public class Util
{
    public const bool IsMobile = true;

    public static void AddDontDestroyOnLoadObject(GameObject go)
    {
        GameObject gameObject = GameObject.Find("DontDestroyOnLoad");

        if (gameObject == null)
        {
            gameObject = new GameObject("DontDestroyOnLoad");
            DontDestroyableOnLoad.Join(gameObject);
        }

        DontDestroyableOnLoad.Join(go);
        go.transform.parent = gameObject.transform;
    }
}
