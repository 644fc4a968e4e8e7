/*
 * Places a list of transforms along one local axis. Initialize records each transform's bounds
 * (from OnCalculateWidgetBound when set, otherwise NGUI widget bounds scaled by localScale) and
 * sums their sizes. The Space methods then chain the items end to end with a gap, starting from,
 * ending at or centred on a pivot. The Align methods put the same edge or centre of every item on
 * one coordinate. Each move rewrites only one component of localPosition, so an X call and a Y
 * call combine, but Initialize must come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LinearArranger
{
    // 좌표 인덱스
    const int _indexX = 0;
    const int _indexY = 1;
    const int _indexZ = 2;

    public Func<Transform, Bounds> OnCalculateWidgetBound;

    sealed class Element
    {
        public Bounds bounds;
        public Vector3 initialLocalPosition;
        public Element(Transform _transform, Bounds _bounds)
        {
            initialLocalPosition = _transform.localPosition;
            bounds = _bounds;

            this._transform = _transform;
        }

        Transform _transform;
        public Transform transform
        {
            get
            {
                return _transform;
            }
        }

        /// <summary>
        /// Bounds are offsets from the item's own origin, so setting the position to _to minus
        /// bounds.min puts the item's lower edge at _to; for example, min x -50 and _to 20 give x
        /// 70.
        /// </summary>
        public void AlignMin(int _index, float _to)
        {
            Vector3 vec = _transform.localPosition;
            vec[_index] = _to - bounds.min[_index];
            _transform.localPosition = vec;
        }

        public void AlignMid(int _index, float _to)
        {
            Vector3 vec = _transform.localPosition;
            vec[_index] = _to - bounds.center[_index];
            _transform.localPosition = vec;
        }

        public void AlignMax(int _index, float _to)
        {
            Vector3 vec = _transform.localPosition;
            vec[_index] = _to - bounds.max[_index];
            _transform.localPosition = vec;
        }
    }

    Element[] _elementS;

    Vector3 _wholeElementSize;
    Bounds _wholeBounds;

    /// <summary>
    /// Relative bounds are scaled by the item's localScale so that sizes match the space the item
    /// takes in its parent; a widget 100 wide at scale 0.5 counts as 50.
    /// </summary>
    private static Bounds CalculateWidgetBound(Transform _xform)
    {
        Bounds _bounds = NGUIMath.CalculateRelativeWidgetBounds(_xform);
        Vector3 _xform__localScale = _xform.localScale;

        _bounds.min = Vector3.Scale(_bounds.min, _xform__localScale);
        _bounds.max = Vector3.Scale(_bounds.max, _xform__localScale);

        return _bounds;
    }

    /// <summary>
    /// Bounds are measured once, here, and the later Space and Align calls reuse them, so call
    /// Initialize again after items change size. An empty list makes every later loop do nothing.
    /// </summary>
    public void Initialize(List<Transform> _transformS)
    {
        _elementS = new Element[_transformS.Count];
        _wholeElementSize = Vector3.zero;

        Func<Transform, Bounds> _func;
        if ( null == OnCalculateWidgetBound )
            _func = CalculateWidgetBound;
        else
            _func = OnCalculateWidgetBound;


        for ( int n = 0; n < _elementS.Length; ++n )
        {
            Element element = new Element(_transformS[n], _func(_transformS[n]));
            _elementS[n] = element;

            // The per-axis total of the sizes; _GetSizeWithPadding uses it to find the length of
            // the whole chain.
            _wholeElementSize += element.bounds.size;
        }
    }

    public void Terminate()
    {
        _elementS = null;
        _wholeElementSize = Vector3.zero;
    }

    public void SpaceFromLeft(float _pivot, float _interSpace)
    {
        SpaceFromMin(_indexX, _pivot, _interSpace);
    }

    public void SpaceFromCenterX(float _pivot, float _interSpace)
    {
        SpaceFromMid(_indexX, _pivot, _interSpace);
    }

    public void SpaceFromRight(float _pivot, float _interSpace)
    {
        SpaceFromMax(_indexX, _pivot, _interSpace);
    }

    public void SpaceFromBottom(float _pivot, float _interSpace)
    {
        SpaceFromMin(_indexY, _pivot, _interSpace);
    }

    public void SpaceFromCenterY(float _pivot, float _interSpace)
    {
        SpaceFromMid(_indexY, _pivot, _interSpace);
    }

    public void SpaceFromTop(float _pivot, float _interSpace)
    {
        SpaceFromMax(_indexY, _pivot, _interSpace);
    }

    public void AlignLeft(float _to)
    {
        AlignMin(_indexX, _to);
    }

    public void AlignCenterX(float _to)
    {
        AlignMid(_indexX, _to);
    }

    public void AlignRight(float _to)
    {
        AlignMax(_indexX, _to);
    }

    public void AlignBottom(float _to)
    {
        AlignMin(_indexY, _to);
    }

    public void AlignCenterY(float _to)
    {
        AlignMid(_indexY, _to);
    }

    public void AlignTop(float _to)
    {
        AlignMax(_indexY, _to);
    }

    public float GetWholeWidthWithPadding(float _interSpace)
    {
        return _GetSizeWithPadding(_indexX, _interSpace);
    }

    /// <summary>
    /// Walks the items in list order, puts each item's min edge at the running pivot, then advances
    /// the pivot by that item's size plus the gap. Pivot 0, sizes 30 and 40 and gap 5 put the edges
    /// at 0 and 35.
    /// </summary>
    public void SpaceFromMin(int _index, float _pivot, float _interSpace)
    {
        float _nowPivot = _pivot;

        for ( int i = 0; i < _elementS.Length; ++i )
        {
            Element _element = _elementS[i];
            _element.AlignMin(_index, _nowPivot);
            _nowPivot += _element.bounds.size[_index] + _interSpace;
        }
    }

    /// <summary>
    /// Starts the chain its full length before the pivot, so the last item's max edge ends exactly
    /// on the pivot.
    /// </summary>
    private void SpaceFromMax(int _index, float _pivot, float _interSpace)
    {
        _pivot -= _GetSizeWithPadding(_index, _interSpace);
        SpaceFromMin(_index, _pivot, _interSpace);
    }

    /// <summary>
    /// Starts half the chain length before the pivot, so the chain is centred on it.
    /// </summary>
    private void SpaceFromMid(int _index, float _pivot, float _interSpace)
    {
        _pivot -= 0.5f * _GetSizeWithPadding(_index, _interSpace);
        SpaceFromMin(_index, _pivot, _interSpace);
    }

    private void SpaceBoth(int _index)
    {
        float _begin;
        float _end;

        _begin = _elementS[0].bounds.min[_index];
        _end = _elementS[_elementS.Length - 1].bounds.max[_index];

        float _interSpace = _end - _begin - _wholeElementSize[_index];
        _interSpace /= (_elementS.Length - 1);

        SpaceFromMin(_index, _begin, _interSpace);
    }

    private void AlignMin(int _index, float _pivot)
    {
        for ( int i = 0; i < _elementS.Length; ++i )
            _elementS[i].AlignMin(_index, _pivot);
    }

    private void AlignMax(int _index, float _pivot)
    {
        for ( int i = 0; i < _elementS.Length; ++i )
            _elementS[i].AlignMax(_index, _pivot);
    }

    private void AlignMid(int _index, float _pivot)
    {
        for ( int i = 0; i < _elementS.Length; ++i )
            _elementS[i].AlignMid(_index, _pivot);
    }

    /// <summary>
    /// Sizes plus one gap between each neighbouring pair; three items of 20 with gap 5 give 70.
    /// </summary>
    private float _GetSizeWithPadding(int _index, float _interSpace)
    {
        return _wholeElementSize[_index] + _interSpace * (_elementS.Length - 1);
    }
}
