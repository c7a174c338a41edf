using UnityEngine;

/// <summary>
///  Singleton is created automatically after Instance is requested
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance = null;
	
	private static object _lock = new object( );
	
	private static bool applicationIsQuitting = false;

	public static T Instance
	{
		get
		{
			if( applicationIsQuitting )
			{
				// Escape getting when app is quitted or it will cause creation of Singleton object
				return null;
			}

			lock( _lock )
			{
				// If the instance is not yet retrieved
				if( _instance == null )
				{
					// Try to find existing instance
					_instance = FindObjectOfType( typeof( T ) ) as T;
					// When more than one instance exists, the first one found is returned without
					// creating a new one.
					if( FindObjectsOfType( typeof( T ) ).Length > 1 )
					{
						return _instance;
					}
					// If instance not found
					if( _instance == null )
					{
						// Create new
						GameObject singleton = new GameObject( );
						_instance = singleton.AddComponent<T>( );
						singleton.name = "(singleton) " + typeof( T ).ToString( );
						
						// Auto-created instances persist across scene loads.
						DontDestroyOnLoad( singleton );
					}
				}
				
				return _instance;
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		// Any instance being destroyed blocks Instance for the rest of the session, which stops
		// objects from being recreated during shutdown.
		applicationIsQuitting = true;
	}
};
