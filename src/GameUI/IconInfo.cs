/*
 * Named sprite entry that the icon collections search by Name.
 */
using System;
using UnityEngine;

namespace GameUI
{
    [Serializable]
    public class IconInfo
    {
        public string Name;
        public Sprite Sprite;
    }
}
