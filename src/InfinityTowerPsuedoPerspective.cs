/*
 * Shifts this object by the drag panel's local position times a per-axis scale, so layers given
 * different scales move at different rates against the dragged content. The position is set on
 * Awake, every Update and one frame after a scroll-bar update.
 */
using System.Collections;
using UnityEngine;

public class InfinityTowerPsuedoPerspective : MonoBehaviour
{
	[SerializeField] private Vector3 scale;
	
	private UIDraggablePanel_ExplictBound root;
	private Transform rootCachedXform;

	private Vector3 origin;
	private Transform cachedXform;
	private Vector3 cachedRootPosition;
	
	void Awake()
	{
		cachedXform = transform;
		origin = transform.localPosition;
		
		root = NGUITools.FindInParents<UIDraggablePanel_ExplictBound>(gameObject);
		rootCachedXform = root.transform;
		
		cachedRootPosition = new Vector3(float.NaN, float.NaN, float.NaN);
		
		_UpdatePostion();
	}
	
	void Update()
	{
		this._UpdatePostion();
	}
	
	void OnUpdateScrollBar(Vector2 min, Vector2 max)
	{
		StartCoroutine(_LazyUpdatePosition());
	}
	
	private IEnumerator _LazyUpdatePosition()
	{
		yield return null;
		_UpdatePostion();
	}
	
	private void _UpdatePostion()
	{
		var rootPosition = rootCachedXform.localPosition;
		if (cachedRootPosition == rootPosition)
			return;
		
		// With scale (0.5,0.5,0), a panel at (0,200,0) puts this object 100 above its origin.
		var offset = new Vector3(rootPosition.x * scale.x, rootPosition.y * scale.y, rootPosition.z * scale.z);
		cachedXform.localPosition = this.origin + offset;
	}
}
