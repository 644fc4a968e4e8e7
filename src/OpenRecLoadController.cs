/*
 * A MonoBehaviour whose Awake has an empty body and whose static flag is only declared.
 */
using UnityEngine;

public class OpenRecLoadController : MonoBehaviour
{
    private static bool haveController = false;
    
    void Awake()
    {
    }
}
