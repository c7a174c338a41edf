using UnityEngine;

namespace ZENRIVAN.Common.Unity
{
	/// <summary>
	/// One instance per type, found in the scene or created on a new object on first use.
	/// </summary>
	public class SingletonBehavior<T> : MonoBehaviour where T : SingletonBehavior<T>
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return _instance;
			}
		}

		public static bool HasInstance
		{
			get { return _instance != null; }
		}

		/// <summary>Keeps the instance across scene loads.</summary>
		public void MakePersistent()
		{
			DontDestroyOnLoad(gameObject);
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
