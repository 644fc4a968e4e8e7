/*
 * Stacks the children that LayoutBase collects in one vertical column, using a fresh
 * LinearArranger each pass. The pivot picks which edge or centre of each child lines up on local x
 * = 0, and whether the column starts at y = 0 going up, ends at y = 0 or is centred on it. Items
 * are placed toward increasing y, so the first item in list order is always the lowest, even for
 * top pivots.
 */
using UnityEngine;

/// <summary>
/// An automatic grid that can be positioned vertically.
/// If attached to an object with clipped panel, that panel will auto-update its clipping as well.
/// </summary>
[ExecuteInEditMode]
public class VerticalLayout : LayoutBase
{
    /// <summary>
    /// 항목 사이 간격
    /// </summary>

    public float interSpace;

    /// <summary>
    /// 정렬 피봇
    /// </summary>

    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

    protected override void _ImplReposition(System.Collections.Generic.List<Transform> _transformS)
    {
        // The anchor is the layout's own origin, because children are placed in local coordinates.
        Vector3 _zeroPoint = Vector3.zero;

        LinearArranger _arranger = new LinearArranger();
        _arranger.OnCalculateWidgetBound = OnWidgetBound;
        // Each pass measures every child again, through OnWidgetBound when it is set.
        _arranger.Initialize(_transformS);

        // Example for TopLeft: children 40 and 30 tall with interSpace 10 make a column 80 long,
        // so the first bottom edge goes to -80 and the second to -30, ending at 0.
        switch ( pivot )
        {
            case UIWidget.Pivot.TopLeft:
                _arranger.AlignLeft(_zeroPoint.x);
                _arranger.SpaceFromTop(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.Top:
                _arranger.AlignCenterX(_zeroPoint.x);
                _arranger.SpaceFromTop(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.TopRight:
                _arranger.AlignRight(_zeroPoint.x);
                _arranger.SpaceFromTop(_zeroPoint.y, interSpace);
                break;

            //--------------------------------------------------------------------------
            case UIWidget.Pivot.Left:
                _arranger.AlignLeft(_zeroPoint.x);
                _arranger.SpaceFromCenterY(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.Center:
                _arranger.AlignCenterX(_zeroPoint.x);
                _arranger.SpaceFromCenterY(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.Right:
                _arranger.AlignRight(_zeroPoint.x);
                _arranger.SpaceFromCenterY(_zeroPoint.y, interSpace);
                break;

            //--------------------------------------------------------------------------
            case UIWidget.Pivot.BottomLeft:
                _arranger.AlignLeft(_zeroPoint.x);
                _arranger.SpaceFromBottom(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.Bottom:
                _arranger.AlignCenterX(_zeroPoint.x);
                _arranger.SpaceFromBottom(_zeroPoint.y, interSpace);
                break;

            case UIWidget.Pivot.BottomRight:
                _arranger.AlignRight(_zeroPoint.x);
                _arranger.SpaceFromBottom(_zeroPoint.y, interSpace);
                break;
        }
    }
}
