/*
 * Default splash hooks: a splash coroutine that ends at once, and no logo.
 */
using System.Collections;
using UnityEngine;

public class LocalizedInitBase : MonoBehaviour
{
    public virtual IEnumerator PlaySplash()
    {
        yield break;
    }

    public virtual GameObject Logo
    {
        get
        {
            return null;
        }
    }
}
