/*
 * Keeps the HealerInfoController pointed at the current player's IHealerInfo, found with
 * FindIface. It resolves again on every InstanceChangedEvent and passes null when there is no
 * player, so the view shows false.
 */
using Game;
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace GameUI
{
    public class PlayerHealerInfo : MonoBehaviour
    {
        [SerializeField]
        private HealerInfoController _healerInfoController;

        private void Awake()
        {
            PlayerActor.InstanceChangedEvent += OnPlayerChanged;
            OnPlayerChanged(PlayerActor.instance);
        }

        private void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= OnPlayerChanged;
        }

        private void OnPlayerChanged(IActor player)
        {
            var healerInfo = player != null ? player.FindIface<IHealerInfo>() : null;
            _healerInfoController.SetHealerInfo(healerInfo);
        }
    }
}
