using UnityEngine;

/// <summary>
/// An automatic grid that can be positioned vertically.
/// If attached to an object with clipped panel, that panel will auto-update its clipping as well.
/// </summary>

[ExecuteInEditMode]
public class VerticalLayoutEx : LayoutBase
{
    public enum Spread
    {
        Any,
        Top,
        Center,
        Bottom
    }

    public enum Align
    {
        Any,
        Left,
        Center,
        Right
    }

    /// <summary>
    /// 항목 사이 간격
    /// </summary>

    public float interSpace;

    /// <summary>
    /// 정렬 피봇
    /// </summary>

    public Spread spread = Spread.Center;
    public Align algin = Align.Center;

    /// <summary>
    /// Spread and align are chosen on their own; Any leaves that axis at the children's existing
    /// positions.
    /// </summary>
    protected override void _ImplReposition(System.Collections.Generic.List<Transform> _transformS)
    {
        Vector3 _zeroPoint = Vector3.zero;

        LinearArranger _arranger = new LinearArranger();
        _arranger.OnCalculateWidgetBound = OnWidgetBound;
        _arranger.Initialize(_transformS);

        switch ( spread )
        {
            case Spread.Top:
                // Top spreads lay items downward in list order and Bottom spreads lay them upward
                // from the origin.
                _arranger.SpaceFromTop(_zeroPoint.y, interSpace);
                break;
            case Spread.Center:
                _arranger.SpaceFromCenterY(_zeroPoint.y, interSpace);
                break;
            case Spread.Bottom:
                _arranger.SpaceFromBottom(_zeroPoint.y, interSpace);
                break;
            case Spread.Any:
                break;
        }

        switch ( algin )
        {
            case Align.Left:
                _arranger.AlignLeft(_zeroPoint.x);
                break;
            case Align.Center:
                _arranger.AlignCenterX(_zeroPoint.x);
                break;
            case Align.Right:
                _arranger.AlignRight(_zeroPoint.x);
                break;
            case Align.Any:
                break;
        }
    }
}
