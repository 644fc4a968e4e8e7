/*
 * Configures one SNS share button. Init looks up the normal and pressed sprite names for the
 * network type, applies them to the icon and the UIImageButton, and renames the GameObject to the
 * enum name, which InvitePopup.OnClick compares against.
 */
using UnityEngine;

public class SNSGridItem : MonoBehaviour {
    
    public enum SNSType : int
    {
        FACEBOOK = 0,
        LINE,
        TWITTER,
    }

    public SNSGridItem()
    {
    
    }

    // Use this for initialization
    public void Init(SNSType type)
    {
        UIImageButton button = GetComponent<UIImageButton>() as UIImageButton;
        UISprite icon = GetComponentInChildren<UISprite>() as UISprite;

        string name = GetNormalSpriteName(type);
        string downName = GetPressedSpriteName(type);

        icon.spriteName = name;

        button.normalSprite = name;
        // Hover, pressed and disabled all reuse the pressed sprite; only the normal state differs.
        button.hoverSprite = downName;
        button.pressedSprite = downName;
        button.disabledSprite = downName;

        gameObject.name = type.ToString ();
    }

    public string GetNormalSpriteName(SNSType type)
    {
        switch (type)
        {
            case SNSType.FACEBOOK:
                return "bt_facebook";
            case SNSType.LINE:
                return "bt_line";
            case SNSType.TWITTER:
                return "bt_twitter";
            default:
                break;
        }

        // An unmapped type yields an empty sprite name.
        return string.Empty;
    }

    public string GetPressedSpriteName(SNSType type)
    {
        switch (type)
        {
            case SNSType.FACEBOOK:
                return "bt_facebook_c";
            case SNSType.LINE:
                return "bt_line_down";
            case SNSType.TWITTER:
                return "bt_twitter_down";
            default:
                break;
        }
        
        return string.Empty;
    }
}
