/*
 * Service that loads the menu debug UI prefab from Resources when it begins and lets callers show
 * or hide it. Show and hide do nothing until Begin has created the canvas. End leaves the canvas
 * in place.
 */
using UnityEngine;
using UnityEngine.UI;

using Photon;

using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Api.V1.Mechs;
using BattleMechs.Client.Api.V1.Missions;
using BattleMechs.Client.Api.V1.Tournaments;
using BattleMechs.Client.Api.V1.Leaderboards;
using BattleMechs.Client.Api.V1.Weapons;
using BattleMechs.Client.Api.V1.Team;
using BattleMechs.Client.Api.V1.Rooms;
using BattleMechs.Client.Api.V1.Battles;
using BattleMechs.Client.Collections;

namespace Game.Core {
    public class MenuDebugUIManager : Service {
        private Coroutine _coroutine;

        private GameObject _canvas;

        public override void Begin() {
            // The path is relative to a Resources folder, and the instance is kept so it can be
            // toggled later.
            _canvas = UnityEngine.MonoBehaviour.Instantiate(Resources.Load<GameObject>("UI/MenuDebugUI"));
        }

        public override void End() {

        }

        public void HideUI() {
            if (_canvas != null) {
                _canvas.SetActive(false);
            }
        }

        public void ShowUI() {
            if (_canvas != null) {
                _canvas.SetActive(true);
            }
        }
    }
}
