/*
 * Popup that picks the game mode and map for the current duel. Create starts from the duel's
 * stored preferences and builds both lists. Choosing a mode clears the chosen map and rebuilds the
 * map list for that mode after a one-second animation. OnSelectMapClick sends the pair through
 * DuelManager.SetLocation, unless it is unchanged, and shows a loading splash meanwhile. The
 * returned Holder is released on success, on error or when the popup is destroyed, whichever comes
 * first.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class DuelChangePreferencesPopup : Window
    {
        [Header("Common"), SerializeField]
        private Button _selectBtn;

        [Header("Mode content"), SerializeField]
        private RectTransform _contentMode;
        [SerializeField]
        private ToggleGroup _togglesMode;

        [Header("Map content"), SerializeField]
        private RectTransform _contentMap;
        [SerializeField]
        private ToggleGroup _togglesMap;
        [SerializeField]
        private GameObject _animation;
	
        private string                 _selectedMap;
        private GameMode?              _selectedGameMode;
        /// <summary>
        /// Handle for the pending SetLocation request. It is null when no request is outstanding.
        /// </summary>
        private Holder                 _holder;

        public static DuelChangePreferencesPopup Create()
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/DuelChangePreferencesPopup").GetComponent<DuelChangePreferencesPopup>();
            popup._selectedMap = PlayerContext.DuelManager.Duel.State.DuelPreferences.Location;
            popup._selectedGameMode = PlayerContext.DuelManager.Duel.State.DuelPreferences.GameMode;
            popup.RefreshLists();
            return popup;
        }

        public override void OnShow()
        {
            // The select button is enabled only if some map toggle is on when the popup is shown.
            _selectBtn.interactable = _togglesMap.AnyTogglesOn();
        }

        public void OnSelectMapClick()
        {
            if(!DuelManager.HasValidDuel)
            {
                return;
            }

            // An unchanged mode and map just closes the popup, with no request and no splash.
            if(string.Equals(_selectedMap, PlayerContext.DuelManager.Duel.State.DuelPreferences.Location)
                && _selectedGameMode == PlayerContext.DuelManager.Duel.State.DuelPreferences.GameMode)
            {
                Close();
                return;
            }

            MenuContext.CoreGameUI.ShowLoadingSplash();
            // Both callbacks release _holder by ref, so the field is cleared however the request
            // ends.
            _holder = PlayerContext.DuelManager.SetLocation(
                _selectedMap,
                _selectedGameMode,
                () =>
                {
                    Holder.SafeRelease(ref _holder);
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    Close();
                },
                (status, code, message) =>
                {
                    DuelErrorPopup.Create(code);
                    Holder.SafeRelease(ref _holder);
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    Close();
                });
        }

        public override void OnDestroy()
        {
            Holder.SafeRelease(ref _holder);
            base.OnDestroy();
        }

        #region Mode and map lists

        private void RefreshLists()
        {
            if(!DuelManager.HasValidDuel)
            {
                return;
            }

            RefresModeList();
            RefreshMapList();
        }

        private void RefresModeList()
        {
            var dict = PlayerContext.DuelManager.Duel.State.LocationConfig.GameModeLocations;
            if(dict == null || dict.Count <= 0)
            {
                return;
            }

            // This first entry carries a null mode. Choosing it makes RefreshMapList show the maps
            // of every mode.
            var random = DuelModeListElement.Create(
                null,
                _togglesMode,
                OnModeToggleValueChanged);
            random.GetComponent<RectTransform>().SetParent(_contentMode, false);

            for(int i = 0; i < dict.Count; i++)
            {
                var element = DuelModeListElement.Create(
                    dict[i].GameMode,
                    _togglesMode,
                    OnModeToggleValueChanged);
                element.GetComponent<RectTransform>().SetParent(_contentMode, false);
            }
        }

        private void ClearMapList()
        {
            _contentMap.sizeDelta = Vector2.zero;
            // Unity's Destroy takes effect at the end of the frame, so the old rows are still
            // children while this loop iterates.
            foreach(var transform in _contentMap)
            {
                UnityEngine.Object.Destroy(((RectTransform)transform).gameObject);
            }
        }

        private void RefreshMapList()
        {
            ClearMapList();

            var dict = PlayerContext.DuelManager.Duel.State.LocationConfig.GameModeLocations;
            if(dict == null || dict.Count <= 0)
            {
                return;
            }

            var maps = new List<string>();
            // The null entry becomes a "no map" row. string.Equals(null, null) is true, so this
            // row starts selected when no map is chosen.
            maps.Add(null);
            if(_selectedGameMode == null)
            {
                for(int k = 0; k < dict.Count; k++)
                {
                    // Union drops duplicates, so a map listed under several modes appears once and
                    // null stays first. For example, [null] ∪ [A, B] ∪ [B, C] gives [null, A, B,
                    // C].
                    maps = maps.Union(dict[k].Location).ToList();
                }
            }
            else
            {
                // If no entry has this mode, Find gives null and only the "no map" row is built.
                var mods = dict.Find(prefs => prefs.GameMode == _selectedGameMode);
                if(mods != null)
                {
                    maps.AddRange(mods.Location);
                }
            }

            for(int j = 0; j < maps.Count; j++)
            {
                var element = DuelMapListElement.Create(
                    maps[j],
                    string.Equals(maps[j], _selectedMap),
                    _togglesMap,
                    OnMapToggleValueChanged);
                element.GetComponent<RectTransform>().SetParent(_contentMap, false);
            }
        }

        private void OnMapToggleValueChanged(string mapName, bool state)
        {
            // An event for the map already held is ignored whatever its state. Any other map
            // becomes the selection when switched on and clears it when switched off.
            if (string.Equals(_selectedMap, mapName))
            {
                return;
            }

            _selectedMap = state ? mapName : null;
        }

        private void OnModeToggleValueChanged(GameMode? gameMode, bool state)
        {
            if (_selectedGameMode == gameMode)
            {
                return;
            }

            // Switching a mode off leaves the mode as null, which lists the maps of all modes.
            _selectedGameMode = state ? gameMode : null;
            StartCoroutine(ClearAndRefreshMapList());
        }

        private IEnumerator ClearAndRefreshMapList()
        {
            // The previous map is dropped, because it may not belong to the newly chosen mode.
            _selectedMap = null;

            _animation.SetActive(true);
            _contentMap.gameObject.SetActive(false);

            // The animation shows and the map list stays hidden for one second before the list is
            // rebuilt.
            yield return new WaitForSeconds(1f);
            _animation.SetActive(false);
            RefreshMapList();

            _contentMap.gameObject.SetActive(true);
        }

        #endregion
    }
}
