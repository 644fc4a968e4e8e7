/*
 * Sets this object's AudioSource volume at Awake from the user's sound volume, or to 0 when sound
 * is disabled.
 */
using UnityEngine;

public class SoundSetting : MonoBehaviour
{
	void Awake()
	{
		// 사운드 옵션에 따른 sound volume 조절. 
		AudioSource source = gameObject.GetComponent<AudioSource>();
		if (source != null)
		{
			if (UserDB.instance.soundEnable == true)
			{
				source.volume = UserDB.instance.soundVol;
			}
			else
			{
				source.volume = 0f;
			}
		}
	}

	void Start()
	{

	}
}
