using Game.ObjectCache;
using UnityEngine;

namespace Game.Audio
{
	/// <summary>
	/// Plays its audio source each time the pooled object it sits on is activated; while the
	/// sound plays, the object is not handed out again.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class HitSound : MonoBehaviour, ICachedObjectDelegate
	{
		private AudioSource _source;

		public bool IsPlaying
		{
			get { return _source != null && _source.isPlaying; }
		}

		private void Awake()
		{
			_source = GetComponent<AudioSource>();
			var cachedObject = GetComponent<CachedObject>();
			if (cachedObject != null)
				cachedObject.AddDelegate(this);
		}

		public void OnActivate()
		{
			if (_source != null && _source.clip != null)
				_source.Play();
		}
	}
}
