/*
 * Shows a speech bubble that follows a world target on the NGUI layer and fits its background to
 * the text. Awake caches the tweens and the follow component, then sizes the starting text. Start
 * binds the cameras, SetLabel resizes and pops the bubble in, and Hide plays the scale tween
 * backward.
 */
using UnityEngine;

public class CharacterDialogueBox : MonoBehaviour
{
    public UISprite bg;
    public UILabel label;
    public UIFollowTarget followTarget;
    public int margin = 10;
    private TweenScale _twScale;

    public void Awake()
    {
        _twScale = GetComponent<TweenScale>();
        followTarget = GetComponent<UIFollowTarget>();
        
        SetLabel(label.text, true);
    }
    
	public void Start () 
    {
        Init();
	}

    public void Init()
    {
        followTarget.gameCamera = Camera.main;
        followTarget.uiCamera = UICamera.mainCamera;
    }

    public void SetTarget(Transform targetTransform)
    {
        followTarget.target = targetTransform;
    }
    
    public void SetLabel(string text, bool appearEffect = true)
    {
        label.text = text;
        Vector3 result = CommonTools.GetLabelTextPixelScale(label);
        // Adds padding on each axis, e.g. text of 120×30 pixels with a margin of 10 gives a 130×40
        // background.
        result.x += margin;
        result.y += margin;
        bg.transform.localScale = result;

        if (appearEffect)
        {
            _twScale.Play(true);
            _twScale.Reset();
        }
    }

    public void Hide()
    {
        _twScale.Play(false);
    }
}
