/*
 * Keeps one background music player alive across scene loads on its own AudioSource, outside the
 * global listener volume and pause. The on/off choice is stored in PlayerPrefs so it lasts between
 * runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Background music that persists across scenes listed in scenesForThisMusic; only the first
/// instance survives while the new scene is in its list.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
    public bool isMusicEnabled
    {
        get { return _isSoundEnable; }
    }

    public string[] scenesForThisMusic;
    public bool continuousPlay = true;

    public static MusicController instance
    {
        get { return _instance; }
    }

    private static readonly string SaveKey = "MusicController_isSoundEnable";
    private static MusicController _instance;
    private AudioSource _playSource;
    private bool _isSoundEnable = true;

    void Awake()
    {
        // A second controller loaded into a scene that the running one also plays in is dropped,
        // so the music continues without restarting. Otherwise the old controller is replaced by
        // this one.
        if (_instance != null)
        {
            if (System.Array.IndexOf(_instance.scenesForThisMusic, gameObject.scene.name) >= 0)
            {
                Destroy(gameObject);
                return;
            }
            Destroy(_instance.gameObject);
        }

        _instance = this;
        _playSource = GetComponent<AudioSource>();
        // Music ignores AudioListener.volume and AudioListener.pause, so turning down or pausing
        // other game audio leaves it untouched.
        _playSource.ignoreListenerVolume = true;
        _playSource.ignoreListenerPause = true;

        LoadSoundOptions();
        _playSource.enabled = _isSoundEnable;
        // Playing only when not already playing keeps a source set to play on awake from
        // restarting.
        if (!_playSource.isPlaying)
        {
            _playSource.Play();
        }

        if (continuousPlay)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        bool shouldStop = true;
        // The check uses the active scene's name, not the scene argument; with additive loads
        // these can differ.
        foreach (var scena in scenesForThisMusic)
        {
            if (scena.Equals(SceneManager.GetActiveScene().name))
            {
                shouldStop = false;
            }
        }

        if (shouldStop)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        _playSource = null;
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Disabling the AudioSource silences it. UpdateMusic follows because a re-enabled source may
    /// not be playing. The flag is saved at once.
    /// </summary>
    public void MuteMusic(bool mute)
    {
        _isSoundEnable = !mute;
        _playSource.enabled = _isSoundEnable;
        UpdateMusic();

        SaveSoundOptions();
    }

    public void UpdateMusic()
    {
        if (_isSoundEnable && !_playSource.isPlaying)
        {
            _playSource.Play();
        }
    }

    private void SaveSoundOptions()
    {
        PlayerPrefs.SetInt(SaveKey, _isSoundEnable ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key means music on, and a stored 0 means off.
    /// </summary>
    private void LoadSoundOptions()
    {
        if (!PlayerPrefs.HasKey(SaveKey))
        {
            _isSoundEnable = true;
        }
        else
        {
            _isSoundEnable = PlayerPrefs.GetInt(SaveKey) > 0;
        }
    }    

    /// <summary>
    /// Resuming the app or regaining focus restarts playback if it stopped while away.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            UpdateMusic();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            UpdateMusic();
        }
    }
}
