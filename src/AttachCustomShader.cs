using UnityEngine;

public class AttachCustomShader : MonoBehaviour 
{
	/// <summary>
	/// These are private and unmarked, so the Inspector does not set them.
	/// </summary>
	Material[] thisMaterial;// 붙여질 머테리얼.
	string[] shaders;// 붙여질 쉐이더.

	void Awake()
	{
	}

	void Start()
	{
	
	}

	void Update()
	{
	}
}
