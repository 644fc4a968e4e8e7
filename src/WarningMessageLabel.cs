/*
 * Sets the attached label's text. Warning messages also play the scale tween forward and then call
 * Reset on it, while plain messages leave the tween untouched.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[RequireComponent(typeof(TweenScale))]
public class WarningMessageLabel : MonoBehaviour
{
    private UILabel label;
    private TweenScale twScale;

    private void Awake()
    {
        label = GetComponent<UILabel>();
        twScale = GetComponent<TweenScale>();
    }

    public void SetMessage(string message, bool isWarning = false)
    {
        label.text = message;
        if (isWarning)
        {
            twScale.Play(true);
            twScale.Reset();
        }
    }
}
