/*
 * Flag entry that adds a selected flag, short and country names, and a selection callback.
 */
using System;
using UnityEngine;

namespace GameUI
{
    [Serializable]
    public class FlagIconInfo : IconInfo
    {
        public bool IsSelected { get; set; }
        public string ShortName;
        public string CountryName;
        public Action<string> OnSelected;
    }
}
