using UnityEngine;
using System.Collections;

public class DelaySound : MonoBehaviour
{
	public float delay;		//딜레이 시간
	public AudioClip audio;	//재생할 효과음
	// Use this for initialization
	void Start ()
	{
		StartCoroutine (PlayAudio ());	
	}

	void Update ()
	{
	}
	
	IEnumerator PlayAudio ()
	{
		// Starts counting when the object starts; disabling the object stops the coroutine.
		yield return new WaitForSeconds (delay);
		BGMPlayer.PlayOneShot (audio);
	}
}
