/*
 * Opens chat panels from prefabs, caching one instance per prefab name under this object, and
 * keeps at most one of them shown. Open hides the current panel before showing the requested one,
 * so reopening the same prefab hides and then shows it again. A null prefab is ignored, and Close
 * hides and forgets the current panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChatUIManager : MonoBehaviour
{
	[SerializeField]
	private RawImage _background;

	private BaseChatUI _currentChatUI = null;
	private Dictionary<string, BaseChatUI> _cachedChatInstance = new Dictionary<string, BaseChatUI>();

	public void Open(GameObject prefab)
	{
		if (prefab == null)
		{
			return;
		}

		if (!_cachedChatInstance.ContainsKey(prefab.name))
		{
			var chatUI = GameObject.Instantiate(prefab).GetComponent<BaseChatUI>();
			chatUI.transform.SetParent(this.transform, false);
			_cachedChatInstance[prefab.name] = chatUI;
		}

		if (_currentChatUI != null)
		{
			_currentChatUI.Hide();
		}

		_cachedChatInstance[prefab.name].Show(_background);
		_currentChatUI = _cachedChatInstance[prefab.name];
	}

	public void Close()
	{
		if (_currentChatUI != null)
		{
			_currentChatUI.Hide();
			_currentChatUI = null;
		}
	}
}
