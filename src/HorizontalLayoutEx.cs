using UnityEngine;

/// <summary>
/// An automatic grid that can be positioned on both horizontally.
/// If attached to an object with clipped panel, that panel will auto-update its clipping as well.
/// </summary>

[ExecuteInEditMode]
public class HorizontalLayoutEx : LayoutBase
{
    public enum Spread
    {
        Any,
        Left,
        Center,
        Right
    }

    public enum Align
    {
        Any,
        Top,
        Center,
        Bottom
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

        // Spreading sets x and aligning sets y, so the two steps do not overwrite each other.
        switch ( spread )
        {
            case Spread.Left:
                _arranger.SpaceFromLeft(_zeroPoint.x, interSpace);
                break;
            case Spread.Center:
                _arranger.SpaceFromCenterX(_zeroPoint.x, interSpace);
                break;
            case Spread.Right:
                _arranger.SpaceFromRight(_zeroPoint.x, interSpace);
                break;
            case Spread.Any:
                break;
        }

        switch ( algin )
        {
            case Align.Top:
                _arranger.AlignTop(_zeroPoint.y);
                break;
            case Align.Center:
                _arranger.AlignCenterY(_zeroPoint.y);
                break;
            case Align.Bottom:
                _arranger.AlignBottom(_zeroPoint.y);
                break;
            case Align.Any:
                break;
        }
    }
}
