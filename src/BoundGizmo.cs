using UnityEngine;

public class BoundGizmo : MonoBehaviour
{
#if UNITY_EDITOR
    void OnDrawGizmos()
    {
        if (null != renderer)
            Gizmos.DrawWireCube(renderer.bounds.center, renderer.bounds.size);
    }
#endif
}
