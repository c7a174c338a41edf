/*
 * In Awake, reads one server feature flag from the current match and enables or disables the
 * listed behaviours and game objects to match it. When there is no match, nothing is changed.
 */
using UnityEngine;

public class ServerFeaturesAdapter : MonoBehaviour
{
	private void Awake()
	{
		global::Game.Match.IMatch instance = global::Game.Match.Match.instance;
		if (instance == null)
		{
			return;
		}
		switch (this._feature)
		{
		case ServerFeaturesAdapter.ServerFeatures.DamageFromPhysicalWeaponModificator:
			this.Set(instance.DamageFromPhysicalWeaponModificator);
			break;
		}
	}

	private void Set(bool enable)
	{
		for (int i = 0; i < this._monoBehaviours.Length; i++)
		{
			this._monoBehaviours[i].enabled = enable;
		}
		for (int j = 0; j < this._gameObjects.Length; j++)
		{
			this._gameObjects[j].SetActive(enable);
		}
	}

	[SerializeField]
	private ServerFeaturesAdapter.ServerFeatures _feature;

	[SerializeField]
	private MonoBehaviour[] _monoBehaviours;

	[SerializeField]
	private GameObject[] _gameObjects;

	private enum ServerFeatures
	{
		DamageFromPhysicalWeaponModificator
	}
}
