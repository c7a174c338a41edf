/*
 * Creates a single debug canvas from a Resources prefab the first time Instance is read, and keeps
 * it across scene loads. Once a second it moves that canvas to the end of its sibling order.
 */
using UnityEngine;

using System.Collections;

public class DebugCanvas : MonoBehaviour
{
	private const string EmptyCanvas = "UI/DebugCanvas";
	private static GameObject _instance = null;
	public static GameObject Instance
	{
		get
		{
			if (_instance == null)
			{
				var prefab = Resources.Load(EmptyCanvas) as GameObject;
				// If the prefab is missing, null is returned and the next read tries to load it
				// again.
				if (prefab != null)
				{
					_instance = Instantiate(prefab);
					_instance.transform.SetParent(null, false);
					DontDestroyOnLoad(_instance);
				}
			}
			return _instance;
		}

		private set
		{
		}
	}

	private void Awake()
	{
		StartCoroutine(UpdateVisibilityCoroutine());
	}

	private IEnumerator UpdateVisibilityCoroutine()
	{
		// Awake runs inside Instantiate, before _instance is assigned, so the loop waits one frame
		// before using it.
		yield return null;
		while (true)
		{
			_instance.transform.SetAsLastSibling();
			yield return new WaitForSeconds(1);
		}
	}
}
