using UnityEngine;

/// <summary>
/// 자리 차지용 NGUIWidget
/// </summary>
public class DummyWidget : UIWidget
{
}
