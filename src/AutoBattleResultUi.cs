/*
 * Creates a BattleResultUI the first time it is read by cloning a prefab under a root transform,
 * then caches it so later reads reuse that same instance.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoBattleResultUi {
	[SerializeField] GameObject prefab;
	[SerializeField] Transform root;

	BattleResultUI _instance;
	public BattleResultUI instance {
		get {
			if (_instance != null)
				return _instance;
			var clone = NGUITools.AddChild(root.gameObject, prefab);
			var ct = clone.transform;
			ct.parent = root;
			ct.localPosition = new Vector3(0, 0, -50);
			_instance = clone.GetComponent<BattleResultUI>();
			return _instance;
		}
	}
}
