// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip and AudioListener. Nothing is
// heard; a source reports playing for its clip's length after Play, as the engine does.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float _playStarted = float.NegativeInfinity;
        float _volume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

        public bool isPlaying
        {
            get { return clip != null && Time.time - _playStarted < clip.length; }
        }

        public void Play()
        {
            _playStarted = Time.time;
        }

        public void Stop()
        {
            _playStarted = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class AudioListener
    {
        static float _volume = 1f;

        public static float volume { get { return _volume; } set { _volume = value; } }
        public static bool pause { get; set; }
    }
}
