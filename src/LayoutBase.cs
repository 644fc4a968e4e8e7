using System;
using UnityEngine;

/// <summary>
/// An automatic grid that can be positioned on both horizontally.
/// If attached to an object with clipped panel, that panel will auto-update its clipping as well.
/// </summary>

public class LayoutBase : MonoBehaviour
{
    public enum SortMethod
    {
        ByFunc,
        NameAsc,
        NameVerticalUp = NameAsc,
        NameDesc,
        NameVerticalDown = NameDesc,
    }

    public bool hideInactive = true;

    /// <summary>
    /// Name order is the default comparer until SortFunc is set; setting a non-null function also
    /// switches sortMethod to ByFunc.
    /// </summary>
    Comparison<Transform> _Sort = UIGrid.SortByName;
    public Comparison<Transform> SortFunc
    {
        set 
        {
            _Sort = value ?? UIGrid.SortByName;

            // A null comparer leaves sortMethod unchanged; if it is still ByFunc, the default
            // comparer (name order) is used again.
            if ( null != value )
                sortMethod = SortMethod.ByFunc;
        }
    }

    public Func<Transform, Bounds> OnWidgetBound;

    public bool isStarted
    {
        get { return mStarted; }
    }

    public Transform firstItem
    {
        get;
        internal set; 
    }

    public Transform lastItem
    {
        get; 
        internal set;
    }

    public SortMethod sortMethod;

    public Action<LayoutBase> OnReposition;

    public bool repositionNow = false;

    public bool sorted = false;

    bool mStarted;

    // Use this for initialization
    void Start()
    {
        mStarted = true;
        Reposition();
    }

    // Update is called once per frame
    void Update()
    {
        if ( repositionNow )
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Force the grid to perform all necessary repositioning.
    /// </summary>
    public void Reposition()
    {
        if ( mStarted )
        {
            Transform myTransform = transform;

            System.Collections.Generic.List<Transform> _childS = new System.Collections.Generic.List<Transform>();
            _childS.Capacity = myTransform.childCount;

            for ( int n = 0; n < myTransform.childCount; ++n )
            {
                Transform t = myTransform.GetChild(n);

                // Destroyed children are skipped, and inactive ones too while hideInactive is set,
                // so they take no space.
                if ( !t || (hideInactive && !NGUITools.GetActive(t.gameObject)) )
                    continue;

                _childS.Add(t);
            }

            // Children keep hierarchy order unless sorted is set.
            if ( sorted )
            {
                switch ( sortMethod )
                {
                    case SortMethod.ByFunc:
                        _childS.Sort(_Sort);
                        break;

                    case SortMethod.NameAsc:
                        _childS.Sort(UIGrid.SortByName);
                        break;

                    case SortMethod.NameDesc:
                        _childS.Sort(_SortByNameDesc);
                        break;
                }
            }

            // With no children, firstItem and lastItem keep their earlier values.
            if ( 0 < _childS.Count )
            {
                firstItem = _childS[0];
                lastItem = _childS[_childS.Count - 1];
            }

            _ImplReposition(_childS);

            if ( null != OnReposition )
                OnReposition(this);

            // Laid-out content can change size, so an enclosing draggable panel refreshes its
            // scrollbars.
            UIDraggablePanel _draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if ( _draggablePanel != null )
                _draggablePanel.UpdateScrollbars(true);
        }
        else
        {
            // A call made before Start is deferred; Start runs the first layout and Update clears
            // this flag.
            repositionNow = true;
        }
    }

    protected virtual void _ImplReposition(System.Collections.Generic.List<Transform> _transformS)
    {

    }
    public static int _SortByNameDesc(Transform left, Transform right)
    {
        return string.Compare(right.name, left.name);
    }
}
