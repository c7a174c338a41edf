/*
 * Holds named league icon entries and resolves a league name to its tint color.
 */
using UnityEngine;
using System;

namespace GameUI
{
    public class LeagueIconCollection : ScriptableObject
    {
        [Serializable]
        public class IconInfo
        {
            public string name;
            public Sprite sprite;
            public Color color = Color.white;
        }

        public IconInfo[] icons;
        public IconInfo fallbackIcon;

        public Color GetColor(string league)
        {
            foreach (var iconInfo in icons)
            {
                // The first entry whose name starts with league wins, so "Gold" matches "Gold_2".
                // An empty league matches the first entry, and with no match the fallbackIcon
                // color is returned.
                if (iconInfo.name.StartsWith(league))
                {
                    return iconInfo.color;
                }
            }
            return fallbackIcon.color;
        }
    }
}
