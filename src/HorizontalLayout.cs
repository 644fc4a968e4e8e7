/*
 * Lays out the children that LayoutBase collects in one horizontal row, using a fresh
 * LinearArranger each pass. The pivot picks which end of the row sits at local x = 0 (left, centre
 * or right) and which edge of every child sits at local y = 0 (top, centre or bottom). Children go
 * left to right in LayoutBase's list order, interSpace apart.
 */
using UnityEngine;

/// <summary>
/// An automatic grid that can be positioned on both horizontally.
/// If attached to an object with clipped panel, that panel will auto-update its clipping as well.
/// </summary>

[ExecuteInEditMode]
public class HorizontalLayout : LayoutBase
{
    /// <summary>
    /// 항목 사이 간격
    /// </summary>

    public float interSpace;

    /// <summary>
    /// 정렬 피봇
    /// </summary>

    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

    /// <summary>
    /// Each pass measures every child again, through OnWidgetBound when it is set, otherwise
    /// through the arranger's NGUI bounds scaled by the child's localScale.
    /// </summary>
    protected override void _ImplReposition(System.Collections.Generic.List<Transform> _transformS)
    {
        // The anchor is the layout's own origin, because children are placed in local coordinates.
        Vector3 _zeroPoint = Vector3.zero;

        LinearArranger _arranger = new LinearArranger();
        _arranger.OnCalculateWidgetBound = OnWidgetBound;
        _arranger.Initialize(_transformS);

        // Example for Center: children 100 and 60 wide with interSpace 10 form a row 170 wide that
        // starts at -85, so the first left edge lands at -85 and the second at 25.
        switch ( pivot )
        {
            case UIWidget.Pivot.TopLeft:
                _arranger.SpaceFromLeft(_zeroPoint.x, interSpace);
                _arranger.AlignTop(_zeroPoint.y);
                break;

            case UIWidget.Pivot.Top:
                _arranger.SpaceFromCenterX(_zeroPoint.x, interSpace);
                _arranger.AlignTop(_zeroPoint.y);
                break;

            case UIWidget.Pivot.TopRight:
                _arranger.SpaceFromRight(_zeroPoint.x, interSpace);
                _arranger.AlignTop(_zeroPoint.y);
                break;

            //--------------------------------------------------------------------------
            case UIWidget.Pivot.Left:
                _arranger.SpaceFromLeft(_zeroPoint.x, interSpace);
                _arranger.AlignCenterY(_zeroPoint.y);
                break;

            case UIWidget.Pivot.Center:
                _arranger.SpaceFromCenterX(_zeroPoint.x, interSpace);
                _arranger.AlignCenterY(_zeroPoint.y);
                break;

            case UIWidget.Pivot.Right:
                _arranger.SpaceFromRight(_zeroPoint.x, interSpace);
                _arranger.AlignCenterY(_zeroPoint.y);
                break;

            //--------------------------------------------------------------------------
            case UIWidget.Pivot.BottomLeft:
                _arranger.SpaceFromLeft(_zeroPoint.x, interSpace);
                _arranger.AlignBottom(_zeroPoint.y);
                break;

            case UIWidget.Pivot.Bottom:
                _arranger.SpaceFromCenterX(_zeroPoint.x, interSpace);
                _arranger.AlignBottom(_zeroPoint.y);
                break;

            case UIWidget.Pivot.BottomRight:
                _arranger.SpaceFromRight(_zeroPoint.x, interSpace);
                _arranger.AlignBottom(_zeroPoint.y);
                break;
        }
    }
}
