using UnityEngine;

/// <summary>
/// ngUI 유틸치 함수들.
/// </summary>
public class NgAtlas {
}
