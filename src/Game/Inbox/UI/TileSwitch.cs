/*
 * Switch over serialized TileToggles. On Awake, each tile is shown or hidden by TilesShowRules for
 * the current localization language, and then every tile is handed to the base as a toggle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Inbox.UI
{
    public class TileSwitch : Switch
    {
        [SerializeField] private List<TileToggle> _toggles;
        [SerializeField] private TilesShowRules _tilesShowRules;

        private void Awake()
        {
            var language = Localization.Localization.Language;

            for (int i = 0; i < _toggles.Count; i++)
            {
                var toggle = _toggles[i];
                UpdateTileVisibility(toggle, language);
            }

            // Hidden tiles are included too, so they still count in ToggleCount and in the
            // indices.
            SetToggles(_toggles.ConvertAll<Toggle>((TileToggle t) => { return t; }));
        }

        private void UpdateTileVisibility(TileToggle toggle, string language)
        {
            toggle.gameObject.SetActive(_tilesShowRules.IsVisibleFor(toggle.Id, language));
        }
    }
}
