/*
 * Plays background music for the game through one shared player and passes one-shot and looping
 * sounds on to SoundManager. The static instance property builds the player from a Resources
 * prefab on first use, and Awake keeps the first copy and destroys any later one. Music calls
 * either resume the current clip or swap in a clip loaded from Resources or the asset bundle
 * manager, then reapply the user's music setting to the volume. Once quitting begins, the
 * isShuttingDown flag makes most entry points return early.
 */
using UnityEngine;

public class BGMPlayer : MonoBehaviour
{
    #region fields & variables

    private static BGMPlayer _instance;
    /// <summary>
    /// Set only in OnApplicationQuit and checked first, so a call during quit returns before
    /// touching instance, which would otherwise instantiate a fresh player.
    /// </summary>
    public static bool isShuttingDown = false;

    public AudioClip bgm_common;

    #endregion


    // Properties

    public static BGMPlayer instance
    {
        get 
        {
            if (_instance == null)
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/Common/BGM")) as GameObject;
                _instance = go.GetComponent<BGMPlayer>();
                go.name = "@BGMPlayer";

                DontDestroyableOnLoad.Join(_instance);
            }

            return _instance;
		}
    }

    #region MonoBehaviour

	void OnApplicationQuit()
	{
		isShuttingDown = true;
	}

    protected void Awake()
    {
        // The first player to wake becomes the shared one, and any later copy destroys its own
        // GameObject, so one player remains.
        if (_instance == null) 
        {
            _instance = this;
            return;
        }

        Destroy(gameObject);
    }

    #endregion 

    public static void PauseMusic()
    {
        if (BGMPlayer.isShuttingDown)
            return;

        BGMPlayer.instance.audio.Pause();
    }

    public static void StopMusic()
    {
        if (BGMPlayer.isShuttingDown)
            return;

        BGMPlayer.instance.audio.Stop();
    }
    
    public static void PlayMusic()
    {
        if (BGMPlayer.isShuttingDown)
            return;

        BGMPlayer.instance.audio.Play();
        CheckMusicEnable();
    }

    public static void PlayCommon()
    {
        if (BGMPlayer.isShuttingDown)
            return;

        _Play(BGMPlayer.instance.bgm_common);
    }

    public static void PlayBattle()
    {
        PlayAssetBundleMusic("BGM_INGAME");
    }

	public static void PlayInfinityTowerBattle()
	{
		PlayAssetBundleMusic ("BGM_TOWER");
	}

	public static void PlayGuildDungeonBattle()
	{
		PlayAssetBundleMusic ("BGM_GUILD_BATTLE");
	}

    public static void PlayAssetBundleMusic(string bgmName)
    {
        if(isShuttingDown)
            return;

        if(string.IsNullOrEmpty(bgmName))
            return;

        AudioClip clip = AssetBundleManager.instance.LoadBGM(bgmName) as AudioClip;
        _Play(clip);
    }

    private static void _Play(AudioClip clip)
    {
        if (clip == null)
            return;

        // A clip with the same name as the current one is not restarted: it only resumes if it is
        // not playing, so calling PlayBattle twice keeps the track's position.
        if (clip.name == BGMPlayer.instance.audio.clip.name)
        {
            if (!BGMPlayer.instance.audio.isPlaying)
                BGMPlayer.instance.audio.Play();
        }
        else
        {
            BGMPlayer.instance.audio.clip = clip;
            BGMPlayer.instance.audio.Play();
        }

        CheckMusicEnable();
    }

    public static void PlayOneShot(AudioClip audioClip)
    {
        if (BGMPlayer.isShuttingDown)
            return;
        
        SoundManager.Inst.Play(audioClip);
    }

    public static void PlayOneShot(string clipName)
    {
        if (BGMPlayer.isShuttingDown)
            return;
        
        AudioClip clip = Resources.Load("SoundClip/"+ clipName) as AudioClip;
        if(clip)
            SoundManager.Inst.Play(clip);
    }
    
    public static void PlayLoop(string clipName, Vector3 v)
    {
        if (BGMPlayer.isShuttingDown)
            return;
        
        AudioClip clip = Resources.Load("SoundClip/" + clipName) as AudioClip;
        SoundManager.Inst.PlayLoop(clip);
    }

	/// <summary>
	/// Unlike _Play, this always assigns the clip and starts it from the beginning, even when the
	/// same track is already playing.
	/// </summary>
	public static void PlayBGM(string clipName)
	{
		if (BGMPlayer.isShuttingDown)
			return;
		
        AudioClip clip = AssetBundleManager.instance.LoadBGM(clipName) as AudioClip;
		BGMPlayer.instance.audio.clip = clip;
		BGMPlayer.instance.audio.Play();

        CheckMusicEnable();
	}

	/// <summary>
	/// The clip plays through SoundManager, but CheckMusicEnable sets the volume of this player's
	/// own source, not of that sound.
	/// </summary>
	public static void PlayBGMOneshot(string clipName)
	{
		AudioClip clip = AssetBundleManager.instance.LoadBGM(clipName) as AudioClip;
		SoundManager.Inst.Play(clip);

        CheckMusicEnable();
	}


    /// <summary>
    /// Called after music starts so the volume follows the user settings: musicVol when music is
    /// enabled, otherwise 0, which leaves the clip playing silently.
    /// </summary>
    private static void CheckMusicEnable()
    {
        if (UserDB.instance.musicEnable)
            BGMPlayer.instance.audio.volume = UserDB.instance.musicVol;
        else
            BGMPlayer.instance.audio.volume = 0.0f;
    }


    /// <summary>
    /// A clip is stored only if it loads, and nothing starts playing here; the new track is heard
    /// on the next PlayCommon.
    /// </summary>
    public static void SetCommonBGM(string name)
    {
        AudioClip clip = AssetBundleManager.instance.LoadBGM(name) as AudioClip;
        if (clip != null)
            BGMPlayer.instance.bgm_common = clip;
    }
}
