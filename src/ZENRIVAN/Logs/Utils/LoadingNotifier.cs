using System;

namespace ZENRIVAN.Logs.Utils
{
	/// <summary>
	/// Tells its subscribers once something has loaded; a subscriber that comes later is told at
	/// once.
	/// </summary>
	public class LoadingNotifier
	{
		private readonly object _lock = new object();
		private Action _loaded;

		public bool IsLoaded { get; private set; }

		public void Subscribe(Action onLoaded)
		{
			lock (_lock)
			{
				if (!IsLoaded)
				{
					_loaded += onLoaded;
					return;
				}
			}
			onLoaded();
		}

		public void NotifyLoaded()
		{
			Action loaded;
			lock (_lock)
			{
				IsLoaded = true;
				loaded = _loaded;
				_loaded = null;
			}
			if (loaded != null)
				loaded();
		}
	}
}
