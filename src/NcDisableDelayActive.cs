using UnityEngine;

/// <summary>
/// MimeMex/Effect/Scripts/NcDisableDelayActive
/// </summary>
public class NcDisableDelayActive : MonoBehaviour
{
}
