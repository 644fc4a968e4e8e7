/*
 * Plays its assigned clip once through SoundManager, delay seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class SoundPlayer : MonoBehaviour
{
	public float delay;
	public AudioClip audioClip;

	void Start() {

		StartCoroutine(PlaySound());
	}

	private IEnumerator PlaySound()
	{
		yield return new WaitForSeconds( delay );
		
		SoundManager.Inst.Play( audioClip );
	}
}
