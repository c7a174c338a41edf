/*
 * Flag icon asset that forwards the selection of any icon through one shared signal and can append
 * icons at run time.
 */
using BattleMechs.Client.Message.balance;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Environment = Game.Environment;
using strange.extensions.signal.impl;

namespace GameUI
{

    [CreateAssetMenu(fileName = "FlagIconCollection", menuName = "ScriptableObject/FlagIconCollection")]
    public class FlagIconCollection : IconCollectionBase<FlagIconInfo>
    {
        public Signal<string> OnSelected = new Signal<string>();

        /// <summary>
        /// Wires the callback of each icon to the collection signal; icons appended later by
        /// FillIconInfo are not wired here.
        /// </summary>
        private void Awake()
        {
            if (_icons != null)
            {
                foreach (var icon in _icons)
                {
                    icon.OnSelected += OnSelected.Dispatch;
                }
            }
        }

        /// <summary>
        /// Removes the same handlers that Awake added.
        /// </summary>
        private void OnDestroy()
        {
            if (_icons != null)
            {
                foreach (var icon in _icons)
                {
                    icon.OnSelected -= OnSelected.Dispatch;
                }
            }
        }

        public FlagIconInfo GetIconInfo(string iconName)
        {
            return GetIconInfoOrDefault(iconName) as FlagIconInfo;
        }

        /// <summary>
        /// Appends the given icons after the existing ones, so three icons plus two new ones become
        /// five, with slots 3 and 4 taking items 0 and 1.
        /// </summary>
        public void FillIconInfo(List<FlagIconInfo> iconInfo)
        {
            if (_icons == null)
            {
                _icons = new FlagIconInfo[0];
            }
            var count = _icons.Length;
            Array.Resize(ref _icons, _icons.Length + iconInfo.Count);
            for (int i = count, j = 0; i < _icons.Length; i++, j++)
            {
                _icons[i] = iconInfo[j];
            }
        }
    }
}
