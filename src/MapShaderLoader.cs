/*
 * Reassigns the child mesh's material shader at Start by looking up its own shader name with
 * Shader.Find.
 */
using UnityEngine;

public class MapShaderLoader : MonoBehaviour
{
	void Awake () {
	
	}

	void Start() {
		Material myMat = gameObject.GetComponentInChildren<MeshRenderer>().material;
		myMat.shader = Shader.Find(myMat.shader.name);
	}
}
