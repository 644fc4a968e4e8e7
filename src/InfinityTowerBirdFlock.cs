/*
 * Moves a flock of bird sprites across the view in repeating passes. Play gives each bird the
 * sprite-name list, frame rate and steer range, then starts a coroutine. Every frame the coroutine
 * measures the time since Play and lets ResetLoop pick a direction and speed once per pass. It
 * then wraps that time by flockDuration, places the flock transform and calls Simulate on each
 * bird with the wrapped time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfinityTowerBirdFlock : MonoBehaviour
{
	[SerializeField] private List<InfinityTowerBird> birds;
	[SerializeField] private List<string> spriteList;
	[SerializeField] private string spritePrefix;
	[SerializeField] private float flockDuration;
	
	[SerializeField] private float birdSteerRange = 0.5f;
	[SerializeField] private float birdFps = 10f;
	[SerializeField] private Vector3 flockSpeed = new Vector3(-20,0,0);
	[SerializeField] private Vector3 flockSpeedSteer = new Vector3(2,2,0);
	private Vector3 flockBegin = new Vector3(-700,0,0);
	
	private float beginTime;
	private Transform cachedXform;
	private System.Collections.IEnumerator iterator;

	private Vector3 activeFlockSpeed;
	private Vector3 activeFlockBegin;
	private int loopCount;
	
	public void Start()
	{
		this.Play();
	}
	
	public void Play()
	{
		if (cachedXform == null)
		{
			cachedXform = transform;
			// Taken only on the first Play, so later Play calls start from the original spot
			// rather than wherever the flock was left.
			flockBegin = transform.localPosition;
		}
		// -1 never equals a pass number from ResetLoop, so the first frame always picks a
		// direction.
		loopCount = -1;
		
		for (int i = 0; i < birds.Count; ++i)
		{
			birds[i].Init(spriteList, birdFps, birdSteerRange);
		}
		beginTime = Time.timeSinceLevelLoad;
		iterator = _Iterate();
		StartCoroutine(iterator);
	}
	
	public void Stop()
	{
		StopCoroutine(iterator);
	}

	private System.Collections.IEnumerator _Iterate()
	{
		yield return null;
		
		for(;;)
		{
			var time = Time.timeSinceLevelLoad - beginTime;
			if (this.flockDuration < float.MaxValue)
			{
				ResetLoop(time);
				time = Mathf.Repeat(time, flockDuration);
			}
			
			Vector3 pos = activeFlockBegin + activeFlockSpeed * time;
			cachedXform.localPosition = pos;
			
			for (int i = 0; i < birds.Count; ++i)
			{
				birds[i].Simulate(time);
			}
			yield return null;
		}
	}
	
	private void ResetLoop(float time)
	{
		// Pass number: with flockDuration 10, time 0 gives 0, time 3 gives 1 and time 12 gives 2.
		// A new direction and speed are drawn only when this number changes.
		var timeInt = Mathf.CeilToInt(time / flockDuration);
		if (timeInt == loopCount)
			return;
		loopCount = timeInt;
		
		// The integer overload returns 0 or 1, so each direction has even odds.
		var leftToRight = (UnityEngine.Random.Range(0, 2) <= 0);
		activeFlockBegin = flockBegin;
		activeFlockSpeed = flockSpeed;
		if (leftToRight)
		{
			cachedXform.localEulerAngles = Vector3.zero;
		}
		else
		{
			// Mirroring negates x of the start and the speed and turns the flock 180 degrees on y
			// so the sprites face the way they move.
			activeFlockBegin = new Vector3(-flockBegin.x, flockBegin.y, flockBegin.z);
			activeFlockSpeed = new Vector3(-flockSpeed.x, flockSpeed.y, flockSpeed.z);
			cachedXform.localEulerAngles = new Vector3(0, 180f, 0);
		}
		
		// With the default steer (2,2,0), x and y speed each shift by up to 2 either way, e.g. a
		// base of -20 on x ends between -22 and -18.
		activeFlockSpeed +=
			new Vector3(UnityEngine.Random.Range(-1f, 1f) * flockSpeedSteer.x,
				UnityEngine.Random.Range(-1f, 1f) * flockSpeedSteer.y,
				0);
	}
	
	[ContextMenu("Load sprite List")]
	private void BuildSpriteList()
	{
		// Takes every sprite of the first bird's atlas, keeps names starting with spritePrefix
		// unless the prefix is empty, and sorts them by name.
		var atlasSpriteS = this.birds[0].GetSprite().atlas.spriteList;
		this.spriteList.Clear();
		for (int i = 0, count = atlasSpriteS.Count; i < count; ++i)
		{
			var sprite = atlasSpriteS[i];
			if (string.IsNullOrEmpty(this.spritePrefix) == false
			    && sprite.name.StartsWith(spritePrefix) == false)
				continue;
			this.spriteList.Add(sprite.name);
		}
		this.spriteList.Sort();
	}
	
	[ContextMenu("Load Bids")]
	private void LoadBirdList()
	{
		var birdS = this.transform.GetComponentsInChildren<InfinityTowerBird>();
		this.birds = new List<InfinityTowerBird>(birdS);
	}
	
	[ContextMenu("Start Play test")]
	private void _StartPlayTest()
	{
		this.Play();
	}
	
	[ContextMenu("Stop Play test")]
	private void _StopPlayTest()
	{
		this.Stop();
	}
	
	private System.Collections.IEnumerator _TestPlay()
	{
		float beginTime = Time.timeSinceLevelLoad;
		float time = 0;
		
		for(;;)
		{
			time = Time.timeSinceLevelLoad;
			for (int i = 0; i < birds.Count; ++i)
			{
				birds[i].Simulate(time - beginTime);
			}
			yield return null;
		}
	}
}
