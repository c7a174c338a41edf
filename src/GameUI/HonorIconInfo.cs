/*
 * Honor icon entry that adds a localization key to the name and sprite.
 */
using System;

namespace GameUI
{
    [Serializable]
    public class HonorIconInfo : IconInfo
    {
        public string LocKey;
    }
}
