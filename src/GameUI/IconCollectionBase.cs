/*
 * Asset holding named icon entries, with a fallback entry returned when a name has no match.
 */
using BattleMechs.Client.Message.balance;
using Game.Core.Balance;
using System.Linq;
using UnityEngine;

using Environment = Game.Environment;

namespace GameUI
{
    public class IconCollectionBase<T> : ScriptableObject where T : IconInfo
    {
        [SerializeField]
        protected T[] _icons;

        [SerializeField]
        private T _fallbackIcon;

        public T[] GetIconList
        {
            get 
            {
                return _icons;
            }
        }

        public Sprite GetSpriteOrDefault(string iconName)
        {
            return GetIconInfoOrDefault(iconName).Sprite;
        }

        /// <summary>
        /// Returns the first entry whose Name equals the given name exactly, or else the fallback;
        /// _icons must be assigned, and GetSpriteOrDefault needs a fallback whenever a name may be
        /// missing.
        /// </summary>
        protected IconInfo GetIconInfoOrDefault(string iconName)
        {
            var iconInfo = _icons.FirstOrDefault(x => x.Name == iconName);
            if (iconInfo == null)
            {
                iconInfo = _fallbackIcon;
            }
            return iconInfo;
        }
    }
}
