// Stand-in for NGUI 2.x (Tasharen): grid, table, draggable (scroll) panel with its spring, anchor,
// stretch, and the "HUD Text" add-on's UIFollowTarget and HUDText.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells, row by row (or column by column), maxPerLine to a line.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the (active) children; before Start it waits for Start.</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = UITable.Children(transform, hideInactive);
		if (sorted)
			list.Sort(SortByName);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null)
			drag.UpdateScrollbars(true);
	}
}

/// <summary>Lays its children out by their widget bounds, columns to a row (0: one row), downward or upward.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	bool mStarted = false;

	internal static List<Transform> Children(Transform parent, bool activeOnly)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform t = parent.GetChild(i);
			if (t != null && (!activeOnly || NGUITools.GetActive(t.gameObject)))
				list.Add(t);
		}
		return list;
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = Children(transform, hideInactive);
		if (sorted)
			list.Sort(UIGrid.SortByName);
		float sign = direction == Direction.Down ? -1f : 1f;
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in list)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 s = t.localScale;
			float w = b.size.x * s.x, h = b.size.y * s.y;
			float top = direction == Direction.Down ? b.max.y * s.y : b.min.y * s.y;
			t.localPosition = new Vector3(x + padding.x - b.min.x * s.x, y + sign * padding.y - top, t.localPosition.z);
			x += w + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, h + padding.y * 2f);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y += sign * rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

/// <summary>Scroll view: moves its panel's content and clip rectangle together, keeps the view inside the content.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>Axes a drag moves along.</summary>
	public Vector3 scale = Vector3.one;
	public bool disableDragIfFits = false;
	public bool repositionClipping = false;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;

	Vector3 mMomentum = Vector3.zero;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	void LateUpdate()
	{
		if (repositionClipping)
		{
			repositionClipping = false;
			ResetPosition();
		}
	}

	/// <summary>Content bounds and view rectangle in the panel's space; false when the panel does not clip.</summary>
	bool View(out Bounds b, out Rect view)
	{
		b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		UIPanel p = panel;
		Vector4 cr = p != null ? p.clipRange : Vector4.zero;
		view = new Rect(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f, cr.z, cr.w);
		return p != null && p.clipping != UIDrawCall.Clipping.None;
	}

	bool Fits()
	{
		Bounds b;
		Rect view;
		return !View(out b, out view) || (b.size.x <= view.width && b.size.y <= view.height);
	}

	/// <summary>Moves the content by the offset; the clip rectangle moves back so the view stays put on screen.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
		UpdateScrollbars(false);
	}

	/// <summary>Brings the view back inside the content (or the content inside the view); true when it had to move.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b;
		Rect view;
		if (!View(out b, out view))
			return false;
		Vector3 off = new Vector3(
			Constrain(b.min.x, b.max.x, view.xMin, view.xMax) * (scale.x != 0f ? 1f : 0f),
			Constrain(b.min.y, b.max.y, view.yMin, view.yMax) * (scale.y != 0f ? 1f : 0f), 0f);
		if (off.sqrMagnitude < 0.0001f)
			return false;
		if (instant)
			MoveRelative(off);
		else
			SpringPanel.Begin(gameObject, transform.localPosition + off, 13f);
		return true;
	}

	static float Constrain(float lo, float hi, float vlo, float vhi)
	{
		if (hi - lo < vhi - vlo)
			return lo < vlo ? vlo - lo : (hi > vhi ? vhi - hi : 0f);
		return lo > vlo ? vlo - lo : (hi < vhi ? vhi - hi : 0f);
	}

	/// <summary>Scrolls to a 0..1 position: x from left, y from top.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b;
		Rect view;
		if (!View(out b, out view))
			return;
		float cx = Mathf.Lerp(b.min.x + view.width * 0.5f, b.max.x - view.width * 0.5f, x);
		float cy = Mathf.Lerp(b.max.y - view.height * 0.5f, b.min.y + view.height * 0.5f, y);
		MoveRelative(new Vector3(view.center.x - cx, view.center.y - cy, 0f));
		if (updateScrollbars)
			UpdateScrollbars(false);
	}

	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>Shows the view's position on the scroll bars.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null && verticalScrollBar == null)
			return;
		Bounds b;
		Rect view;
		if (!View(out b, out view))
			return;
		if (horizontalScrollBar != null && b.size.x > view.width)
		{
			horizontalScrollBar.barSize = view.width / b.size.x;
			horizontalScrollBar.scrollValue = (view.xMin - b.min.x) / (b.size.x - view.width);
		}
		if (verticalScrollBar != null && b.size.y > view.height)
		{
			verticalScrollBar.barSize = view.height / b.size.y;
			verticalScrollBar.scrollValue = (b.max.y - view.yMax) / (b.size.y - view.height);
		}
	}

	/// <summary>A press on the contents; its release settles the view and reports the end of the drag.</summary>
	public void Press(bool pressed)
	{
		if (pressed || !enabled)
			return;
		RestrictWithinBounds(false);
		mMomentum = Vector3.zero;
		if (onDragFinished != null)
			onDragFinished();
	}

	/// <summary>A drag on the contents moves them along the allowed axes.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || (disableDragIfFits && Fits()))
			return;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		mMomentum = offset;
		MoveRelative(offset);
	}
}

/// <summary>Springs a draggable panel's position (and clip rectangle) to target.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.unscaledDeltaTime));
		if ((after - target).magnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		UIDraggablePanel drag = NGUITools.Find<UIDraggablePanel>(gameObject);
		if (drag != null)
			drag.MoveRelative(after - before);
		else
			transform.localPosition = after;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.Find<SpringPanel>(go);
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Keeps its object at a side of the UI camera's screen, offset by pixelOffset.</summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	static readonly float[] s_X = { 0f, 0f, 0f, 0.5f, 1f, 1f, 1f, 0.5f, 0.5f };
	static readonly float[] s_Y = { 0f, 0.5f, 1f, 1f, 1f, 0.5f, 0f, 0f, 0.5f };

	void Update()
	{
		if (uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (uiCamera == null)
			return;
		Rect r = uiCamera.pixelRect;
		Vector3 screen = new Vector3(
			r.x + r.width * (s_X[(int)side] + relativeOffset.x) + pixelOffset.x,
			r.y + r.height * (s_Y[(int)side] + relativeOffset.y) + pixelOffset.y, 0f);
		Vector3 world = uiCamera.ScreenToWorldPoint(screen);
		transform.position = new Vector3(world.x, world.y, transform.position.z);
	}
}

/// <summary>Scales its object to a part of the UI camera's screen.</summary>
public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Camera uiCamera;
	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	void Update()
	{
		if (style == Style.None)
			return;
		Rect r = uiCamera != null ? uiCamera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float unit = root != null && Screen.height > 0 ? (float)root.activeHeight / Screen.height : 1f;
		Vector3 s = transform.localScale;
		if (style == Style.Horizontal || style == Style.Both)
			s.x = r.width * relativeSize.x * unit;
		if (style == Style.Vertical || style == Style.Both)
			s.y = r.height * relativeSize.y * unit;
		transform.localScale = s;
	}
}

/// <summary>"HUD Text" add-on: keeps a UI object over a world object, through the game and UI cameras.</summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	void LateUpdate()
	{
		if (target == null)
			return;
		if (gameCamera == null)
			gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		if (uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (gameCamera == null || uiCamera == null)
			return;
		Vector3 pos = uiCamera.ViewportToWorldPoint(gameCamera.WorldToViewportPoint(target.position));
		transform.position = pos;
		Vector3 local = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(local.x), Mathf.Round(local.y), 0f);
	}
}

/// <summary>"HUD Text" add-on: floating text over an object (the game only finds it).</summary>
public class HUDText : MonoBehaviour
{
}
