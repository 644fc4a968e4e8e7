/*
 * Spawns a copy of effectPrefab at this object's position, turns its up axis along a given
 * direction, applies a 2D scale, switches on one numbered child effect per level up to
 * effectLevel, and destroys the copy after three seconds.
 */
using UnityEngine;

public class ActionEffectLoader : MonoBehaviour
{
    public GameObject effectPrefab;
    public int effectLevel = 0;
    private GameObject missileObject;
    public string levelEffectName = "offset/Fire_Particle/Fire_Lv";

    public void ShowEffect(Character trigger, Actor target, Vector2 goDir, Vector2 scale)
    {
        if (null == effectPrefab)
        {
            CommonTools.LogError("effectPrefab is null.");
            return;
        }

        missileObject = Instantiate(effectPrefab, transform.position, Quaternion.identity) as GameObject;

        if (null == missileObject)
        {
            CommonTools.LogError("missileObject is null.");
            return;
        }

        // A zero-degree rotation leaves goDir unchanged, so the spawned object's up axis ends up
        // equal to goDir.
        Quaternion qr = Quaternion.AngleAxis(0f, Vector3.forward);
        Vector3 pos = qr * (Vector3)goDir;
        
        missileObject.transform.up = pos;
        missileObject.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        missileObject.SetActive(true);
        // Levels count from 1, so effectLevel 0 switches on nothing; with effectLevel 2 the
        // children named levelEffectName + "1" and + "2" are switched on, and any that are missing
        // are skipped.
        for (int i = 1; i <= effectLevel; i++)
        {
            Transform t = missileObject.transform.FindChild(levelEffectName + i);
            if (null != t)
                t.gameObject.SetActive(true);
        }

        Destroy(missileObject, 3.0f);
    }
}
