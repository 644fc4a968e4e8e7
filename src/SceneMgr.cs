/*
 * Lazily creates one SceneMgr on a new "@SceneMgr" object, registers it via
 * DontDestroyableOnLoad.Join, and logs each loaded scene name.
 */
using UnityEngine;
 
public class SceneMgr : MonoBehaviour
{
    static SceneMgr _instance;
    public static SceneMgr instance
    {
        get
        {
            // Unity's null check also treats a destroyed instance as missing.
            if (_instance == null)
            {
                GameObject go = new GameObject();
                _instance = go.AddComponent<SceneMgr>();
                go.name = "@SceneMgr";
                DontDestroyableOnLoad.Join(_instance);
            }
            return _instance;
        }
    }

    string lastSceneName = string.Empty;

    public void Create()
    {
    }

    void OnLevelWasLoaded()
    {
        CommonTools.Log("OnLevelWasLoaded LevelName : " + Application.loadedLevelName);
    }
}
