using UnityEngine;

/// <summary>
/// This tiny script serves as an example of how it's possible to quickly implement overhead character dialogue using NGUI.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour {
  public GameObject prefab;   // Prefab that will appear over the speaker's head
  public Transform lookAt;    // Target queried by the text to find out what direction it should look at

  HUDText mText;

  /// <summary>
  /// Remember the text component instance.
  /// </summary>

  public HUDText hudText { get { return mText; } }

  /// <summary>
  /// Create an instance of the HUD entry, parenting it the to HUD.
  /// </summary>

  void Start () {
    // Without a HUD root, the component removes itself and creates no entry.
    if (HUDRoot.go == null) { Destroy(this); return; }

    GameObject ft = NGUITools.AddChild(HUDRoot.go, prefab);
    mText = ft.GetComponentInChildren<HUDText>();

    // The entry lives under the HUD root, so UIFollowTarget keeps it placed over this object.
    UIFollowTarget follow = ft.AddComponent<UIFollowTarget>();
    follow.target = transform;

    // Registration with ChatManager happens only when a manager exists.
    if (ChatManager.instance != null) ChatManager.instance.AddParticipant(this);
  }
}
