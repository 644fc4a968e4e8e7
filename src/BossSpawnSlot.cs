/*
 * A spawn slot that also stores a boss's attack direction and rotation.
 */
using UnityEngine;

public class BossSpawnSlot : SpawnSlot
{
    public Vector2 attackDir;
    public Vector3 rotation;

    void Awake()
    {
    }
}
