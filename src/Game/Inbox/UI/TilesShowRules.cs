/*
 * Asset holding per-tile visibility rules by language; IsVisibleFor decides whether a tile is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Inbox.UI
{
    public class TilesShowRules : ScriptableObject
    {
        [System.Serializable]
        private class Rule
        {
            public string tileId;
            public TileShowRule rule;
            public List<string> exceptions;
        }

        [SerializeField] private List<Rule> _rules;

        public bool IsVisibleFor(string tileId, string language)
        {
            // The first rule with a matching id is used, and a tile with no rule is hidden.
            var rule = _rules.Find(r => tileId == r.tileId);
            if (rule == null)
            {
                return false;
            }

            // HIDE_NEVER shows the tile except for the listed languages, and HIDE_ALWAYS hides it
            // except for them. With HIDE_NEVER and exceptions ["de"], "en" is visible and "de" is
            // hidden. Any other rule value hides the tile.
            return (rule.rule == TileShowRule.HIDE_NEVER && !rule.exceptions.Contains(language))
                || (rule.rule == TileShowRule.HIDE_ALWAYS && rule.exceptions.Contains(language));
        }
    }
}
