/*
 * While enabled, spawns a random prefab from the list at this object's position and rotation. It
 * spawns once at once, then every delay seconds, and places each copy under this object's parent.
 */
using UnityEngine;
using System.Collections;

public class SpawnPrefabAfterTimeLimit : MonoBehaviour {
	
	public float delay = 1f;
	public GameObject[] prefabs;

	private IEnumerator _spawnCoroutine;

	private void Start()
	{}

	private void OnEnable()
	{
		StartSpawner();
	}
	
	private void OnDisable()
	{
		StopSpawner();
	}
	
	private void StartSpawner()
	{
		// An empty array starts no coroutine, so StopSpawner has nothing to stop.
		if( prefabs.Length > 0 )
		{
			_spawnCoroutine = SpawnCoroutine();
			StartCoroutine( _spawnCoroutine );
		}
	}
	
	private void StopSpawner()
	{
		if( _spawnCoroutine != null )
		{
			StopCoroutine( _spawnCoroutine );
		}
	}
	
	private IEnumerator SpawnCoroutine()
	{
		// The wait is built once, so changing delay takes effect only after the component is
		// disabled and enabled again.
		YieldInstruction period = new WaitForSeconds( delay );
		int randPrefabIndex = 0;

		while( true )
		{
			// Random.Range with int arguments excludes the maximum, so any index from 0 to Length
			// - 1 can be picked.
			randPrefabIndex = Random.Range( 0, prefabs.Length );
			
			GameObject mech = Instantiate( prefabs[ randPrefabIndex ],
			                              transform.position,
			                              transform.rotation ) as GameObject;
			
			mech.transform.parent = transform.parent;
			
			yield return period;
		}
	}
}
