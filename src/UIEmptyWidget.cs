/*
 * An NGUI widget whose OnStart sets its alpha to zero.
 */
using UnityEngine;

public class UIEmptyWidget : UIWidget
{
    protected virtual void OnStart()
    {
        alpha = 0.0f;
    }
}
