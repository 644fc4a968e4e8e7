// Stand-in for NGUI 2.x (Tasharen): NGUITools and NGUIMath, the helpers the game calls.
using UnityEngine;

/// <summary>NGUI's object helpers: children, destruction, lookups up the hierarchy, cameras and depths.</summary>
public static class NGUITools
{
	/// <summary>The first component of the type on the object itself, never adding one (placeholders add on GetComponent).</summary>
	internal static T Find<T>(GameObject go) where T : Component
	{
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>A new empty child at the parent's origin, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab as a child at the parent's origin, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>The component on the object or its nearest ancestor that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = Find<T>(t.gameObject);
			if (comp != null)
				return comp;
		}
		return null;
	}

	/// <summary>The first enabled camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0)
				return cam;
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>One more than the highest widget depth under the object.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}
}

/// <summary>NGUI's maths: the bounds of the widgets under a transform.</summary>
public static class NGUIMath
{
	/// <summary>Bounds of the widgets under the transform, in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(trans, null);
	}

	/// <summary>Bounds of the widgets under the transform, in its own local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		return Calculate(root, root);
	}

	static Bounds Calculate(Transform trans, Transform space)
	{
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			Vector2 size = w.relativeSize;
			Vector2 off = w.pivotOffset;
			float x0 = -off.x * size.x, y0 = -off.y * size.y;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = w.transform.TransformPoint(new Vector3(x0 + (i & 1) * size.x, y0 + (i >> 1) * size.y, 0f));
				if (space != null)
					p = space.InverseTransformPoint(p);
				if (!any)
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
				else
					b.Encapsulate(p);
			}
		}
		return b;
	}
}
