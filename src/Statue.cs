/*
 * Swaps the renderer material's shader for the assigned one at start.
 */
using UnityEngine;

public class Statue : MonoBehaviour
{
    public Shader shader;

    void Start()
    {
        renderer.material.shader = shader;
    }
}
