/*
 * Reports Awake, Start and OnDestroy of this object to AppMetr. Each event carries the object's
 * name and a scene name.
 */
using System.Collections.Generic;
using Appmetr.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LifecycleAppMatrTracker : MonoBehaviour
{
	/// <summary>
	/// Read once in Awake, so all three events report the scene that was active at Awake, even if
	/// another scene is active when Start or OnDestroy runs.
	/// </summary>
	private string _sceneName;

	private void Awake()
	{
		_sceneName = SceneManager.GetActiveScene().name;
		AppMetr.TrackEvent("lifecycle/awake", new Dictionary<string, object>
		{
			{
				"sceneName",
				_sceneName
			},
			{
				"name",
				base.name
			}
		});
	}

	private void Start()
	{
		AppMetr.TrackEvent("lifecycle/start", new Dictionary<string, object>
		{
			{
				"sceneName",
				_sceneName
			},
			{
				"name",
				base.name
			}
		});
	}

	private void OnDestroy()
	{
		AppMetr.TrackEvent("lifecycle/destroy", new Dictionary<string, object>
		{
			{
				"sceneName",
				_sceneName
			},
			{
				"name",
				base.name
			}
		});
	}
}
