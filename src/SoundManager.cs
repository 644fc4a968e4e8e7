/*
 * A lazily created singleton that plays sound effects through its own AudioSource, with volume
 * taken from the user's settings. Awake indexes every AudioClip under Resources/SoundClip by name;
 * the name-based Play falls back to LoadBGM for names not in that set. Each play registers the
 * name in a short-lived list, and a repeat of the same name is dropped while its entry lives, so
 * bursts of one sound don't stack.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(AudioSource))]
class SoundManager : MonoBehaviour
{
	public	static SoundManager Inst
	{
		get{
			if( instance == null )
			{
				// RequireComponent makes AddComponent also add the AudioSource that playback uses.
				GameObject manager = new GameObject("SoundManagerContainer");
				instance = manager.AddComponent<SoundManager>();
			}
			return instance;
		}
	}
	
	public class _SOUNDREF
	{
		public string 	soundname;
		public float 	playtime;
		public bool   	remove;
		
		public _SOUNDREF()
		{
			playtime = 0;
			remove = false;
		}
		
		/// <summary>
		/// The entry is flagged once playtime has reached 0.1 before adding t, so it lives a little
		/// over 0.1 s; at 60 fps that is about seven frames.
		/// </summary>
		public void Update(float t)
		{
			if( 0.1f <= playtime )
				remove = true;
			playtime += t;
		}
	}
	
	private static SoundManager instance;


	
	public Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();
	List<_SOUNDREF> _soundref = new List<_SOUNDREF>();
	
	void Awake()
	{
		// load all from SoundClip
		Object[] arr = Resources.LoadAll("SoundClip", typeof(AudioClip));
		foreach (Object obj in arr) {
			AudioClip clip = obj as AudioClip;
			// When two clips share a name, the later one overwrites the earlier.
			clipDic[obj.name] = clip;
		}
	}
	
	public void Play( string name )
	{
		if( name==null || name == string.Empty) 
			return;
		
		bool snd = true;
		foreach( _SOUNDREF r in _soundref )
		{
			if( r.soundname == name)
			{
				snd = false;
				break;
			}
		}
		
		if(snd==true)
		{
			if( clipDic.ContainsKey(name) )
			{
				if(snd==true)
				{
					if(UserDB.instance.soundEnable)
						audio.volume = UserDB.instance.soundVol;
					else
						audio.volume = 0f;
					
					audio.PlayOneShot( clipDic[ name ] );
				}
			}
			else
			{
				AudioClip clip = 
					AssetBundleManager.instance.LoadBGM( name ) as AudioClip;
				
				if( clip != null )
				{
					if(UserDB.instance.soundEnable)
						audio.volume = UserDB.instance.soundVol;
					else
						audio.volume = 0f;

					audio.PlayOneShot( clip );
				}
			}
			
			// register play list
			_SOUNDREF r = new _SOUNDREF();
			r.soundname = name;
			
			_soundref.Add( r );
		}
	}
	
	public void Play( AudioClip clip )
	{
		if(clip!=null)
		{
			bool snd = true;
			foreach( _SOUNDREF r in _soundref )
			{
				if( r.soundname == clip.name)
				{
					snd = false;
					break;
				}
			}
			
			if(snd==true)
			{
				if(UserDB.instance.soundEnable)
					audio.volume = UserDB.instance.soundVol;
				else
					audio.volume = 0f;

				audio.PlayOneShot( clip );
				
				// register play list
				_SOUNDREF r = new _SOUNDREF();
				r.soundname = clip.name;
				
				_soundref.Add( r );
			}
		}
	}

	public void PlayLoop( AudioClip clip )
	{
		if( clip != null )
		{
			if(UserDB.instance.soundEnable)
				audio.volume = UserDB.instance.soundVol;
			else
				audio.volume = 0f;
			
			// Plays through a temporary source at the world origin at the current volume, not
			// through this AudioSource, and skips the duplicate window.
			AudioSource.PlayClipAtPoint(clip, Vector3.zero, audio.volume);
		}
	}
	
	void Update()
	{
		// Iterating backward lets RemoveAt drop entries without skipping the next one.
		for( int i = _soundref.Count - 1; 0 <= i; --i )
		{
			_soundref[i].Update( Time.deltaTime );
			if( _soundref[i].remove )
				_soundref.RemoveAt(i);
		}
	}
}
