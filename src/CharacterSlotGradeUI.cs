/*
 * Draws a character slot's grade frame from a fixed six-row table of sprite names and inner-frame
 * colours, and shows or hides a "+N" strength label. Each public Apply entry point first picks a
 * CharacterSlotGrade, then ApplyGrade indexes the table by the grade's integer value and
 * ApplySpriteName shows each sprite or hides it when its table name is empty. ApplyOpacity scales
 * the RGB of the widgets that are active. So call it after Apply, because ApplyGrade overwrites
 * the inner-frame colour.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterSlotGradeUI
{
    public UISprite frame;
    public UISprite innerFrame;
    public UISprite decoTop;
    public UISprite decoBottomL;
    public UISprite decoBottomR;

    public GameObject strengthBG;
    public UILabel strengthGradeLabel;

    
    /// <summary>
    /// The grade is derived from both class and strength grade. The label shows only when the
    /// caller allows it and strengthGrade is above zero. For example, strengthGrade 3 shows "+3",
    /// and 0 hides both label and background.
    /// </summary>
    public void Apply(int classGrade, int strengthGrade, bool strengthLabelVisible=true)
    {
        
        var grade = CharacterHelper.GetSlotGrade(classGrade,strengthGrade);

        ApplyGrade(grade);

        // The label and its background share this flag, so they are always shown or hidden
        // together.
        var labelVisible = strengthLabelVisible && strengthGrade > 0;
        if (strengthBG != null)
            CommonTools.SafeSetActive(strengthBG, labelVisible);


        if (strengthGradeLabel != null)
        {
            CommonTools.SafeSetActive(strengthGradeLabel.gameObject,labelVisible);
            if (labelVisible)
            {
                strengthGradeLabel.text = string.Format("+{0}", strengthGrade);
            }
        }
            
    }



    /// <summary>
    /// The grade comes from class grade alone, and the strength background and label are always
    /// hidden.
    /// </summary>
    public void Apply(int classGrade)
    {
        var grade = CharacterHelper.GetSlotGrade(classGrade);
        ApplyGrade(grade);

        if (strengthBG != null)
            CommonTools.SafeSetActive(strengthBG, false);

        if (strengthGradeLabel != null)
        {
            CommonTools.SafeSetActive(strengthGradeLabel.gameObject, false);
        }
    }

    /// <summary>
    /// Uses grade _0, the first table row: frame "Slot_2" with empty decoration names, so all three
    /// decorations are hidden.
    /// </summary>
    public void ApplyEmpty()
    {
        var grade = CharacterSlotGrade._0;

        ApplyGrade(grade);

        if (strengthBG != null)
            CommonTools.SafeSetActive(strengthBG, false);

        if (strengthGradeLabel != null)
        {
            CommonTools.SafeSetActive(strengthGradeLabel.gameObject, false);
        }
    }

    /// <summary>
    /// The colour is multiplied in place rather than taken from a stored base, so two calls with
    /// 0.5 leave the colour at a quarter of its value.
    /// </summary>
    public void ApplyOpacity(float opacity)
    {
        ApplyOpacity(frame, opacity);
        ApplyOpacity(innerFrame, opacity);
        ApplyOpacity(decoTop, opacity);
        ApplyOpacity(decoBottomL, opacity);
        ApplyOpacity(decoBottomR, opacity);
        ApplyOpacity(strengthGradeLabel, opacity);
    }

    private static void ApplyOpacity(UISprite sprite, float opacity)
    {


        // Inactive widgets are skipped. Only r, g and b are scaled and alpha is left alone, so 0.5
        // darkens the widget without making it transparent.
        if (sprite == null || sprite.gameObject.activeSelf == false) return;
        var c = sprite.color;
        c.r *= opacity;
        c.g *= opacity;
        c.b *= opacity;
        sprite.color = c;
    }

    private static void ApplyOpacity(UILabel sprite, float opacity)
    {
        if (sprite == null || sprite.gameObject.activeSelf == false) return;
        var c = sprite.color;
        c.r *= opacity;
        c.g *= opacity;
        c.b *= opacity;
        sprite.color = c;
    }


    /// <summary>
    /// The enum's integer value is the array index, so a grade outside 0 to 5 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private void ApplyGrade(CharacterSlotGrade grade)
    {
        var uiConfig = uiConfigS[(int)grade];

        ApplySpriteName(frame, uiConfig.frameSpriteName);


        ApplySpriteName(innerFrame, uiConfig.innerFrameframeSpriteName);

        // The colour is applied only if ApplySpriteName left the inner frame active, which it does
        // when the row has a non-empty inner-frame name.
        if (innerFrame != null && innerFrame.gameObject.activeSelf)
            innerFrame.color = uiConfig.innerFrameColor;


        ApplySpriteName(decoTop, uiConfig.decoTopSpriteName);

        // The left and right bottom decorations use the same table entry.
        ApplySpriteName(decoBottomL, uiConfig.decoBottomSpriteName);

        ApplySpriteName(decoBottomR, uiConfig.decoBottomSpriteName);
    }

    /// <summary>
    /// An empty or null name deactivates the sprite and keeps its old spriteName. Any other name
    /// activates it and assigns the name.
    /// </summary>
    private static void ApplySpriteName(UISprite sprite, string spriteName)
    {
        if (sprite == null) return;
        var visible = !string.IsNullOrEmpty(spriteName);
        CommonTools.SafeSetActive(sprite.gameObject, visible);
        if (visible)
            sprite.spriteName = spriteName;
    }

    /// <summary>
    /// One table row: sprite names for frame, inner frame, top and bottom decorations, plus the
    /// inner-frame tint.
    /// </summary>
    internal struct UiConfig
    {
        internal string frameSpriteName;
        internal string innerFrameframeSpriteName;
        internal Color32 innerFrameColor;
        internal string decoTopSpriteName;
        internal string decoBottomSpriteName;

        internal UiConfig(string frameSpriteName, string innerFrameframeSpriteName, Color32 innerFrameColor, string decoTopSpriteName, string decoBottomSpriteName)
        {
            this.frameSpriteName = frameSpriteName;
            this.innerFrameframeSpriteName = innerFrameframeSpriteName;
            this.innerFrameColor = innerFrameColor;
            this.decoTopSpriteName = decoTopSpriteName;
            this.decoBottomSpriteName = decoBottomSpriteName;
        }
    }

    /// <summary>
    /// Rows 0 and 1 have empty decoration names, so their decorations are hidden. Rows 2 to 5 show
    /// top and bottom decorations.
    /// </summary>
    private static readonly UiConfig[] uiConfigS=new[]
    {
        new UiConfig("Slot_2","Area_2",new Color32(100,65,45,255),string.Empty,string.Empty),
        new UiConfig("HeroSlotStrengthStep_1","Area_2",new Color32(54,85,20,255),string.Empty,string.Empty),
        new UiConfig("HeroSlotStrengthStep_2","Area_2",new Color32(29,48,123,255),"HeroSlotStrengthStep_Up","HeroSlotStrengthStep_Bottom"),
        new UiConfig("HeroSlotStrengthStep_3","HeroSlot_Up",new Color32(217,0,194,255),"HeroSlotStrengthStep_Up","HeroSlotStrengthStep_Bottom"),
        new UiConfig("HeroSlotStrengthStep_4","HeroSlot_Up",new Color32(255,94,60,255),"HeroSlotStrengthStep_Up1","HeroSlotStrengthStep_Bottom1"),
        new UiConfig("HeroSlotStrengthStep_5","HeroSlot_Up",new Color32(255,162,0,255),"HeroSlotStrengthStep_Up2","HeroSlotStrengthStep_Bottom2")
    };

}
