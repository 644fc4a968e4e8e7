// Stand-in for the Unity engine: audio. No sound: sources keep their clip, volume and play state.

namespace UnityEngine
{
	/// <summary>A sound asset: its name and length.</summary>
	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Plays clips in simulated time: isPlaying until the clip's length has passed (looping clips until stopped).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool m_Playing, m_Paused;
		float m_StartedAt;

		float Length { get { return clip == null ? 0f : clip.length; } }

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !m_Paused && !loop && Time.time - m_StartedAt >= Length)
					m_Playing = false;
				return m_Playing && !m_Paused;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_StartedAt = Time.time;
		}

		public void Pause()
		{
			m_Paused = m_Playing;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		/// <summary>A one-shot plays alongside the clip and leaves the source's state alone.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }

		/// <summary>Makes a temporary object with a source playing the clip, destroyed after the clip's length.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Destroy(go, clip == null ? 0f : clip.length);
		}
	}

	/// <summary>The listener: its switch and the global volume.</summary>
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	/// <summary>Audio output settings; dspTime follows the simulated real time.</summary>
	public static class AudioSettings
	{
		public static int outputSampleRate = 44100;
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}
