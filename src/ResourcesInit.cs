/*
 * Sets up shared services when the scene starts. If no NetworkManager instance exists yet, it
 * initialises the serialized one and then sets its platform from the current build configuration.
 * It also resolves the bots provider object through App.Instance when one is assigned.
 */
using System;
using Game.Core;
using Game.Network;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

public class ResourcesInit : MonoBehaviour
{
    [SerializeField]
    private Object _actorProviderObject;
    [SerializeField]
    private Object _actorConfigProviderObject;
    [SerializeField]
    private Object _hangarEquipProviderObject;
    [SerializeField]
    private Object _hangarMechsProviderObject;
    [SerializeField]
    private Object _equipmentProviderObject;
    [SerializeField]
    private Object _equipmentConfigProviderObject;
    [SerializeField]
    private Object _botsProviderObject;
    [SerializeField]
    private NetworkManager _networkManager;
    [SerializeField]
    private Object _skinProviderObject;

    private void Start()
    {
        if (NetworkManager.instance == null)
        {
            _networkManager.Init();
            _networkManager.platform = BuildSettings.BuildInfo.CurrentConfig.ClientNetworkPlatform;
        }
        // Resolution is skipped when no bots provider object is assigned in the inspector.
        if (_botsProviderObject != null)
        {
            App.Instance.Resolve(_botsProviderObject);
        }
    }
}
