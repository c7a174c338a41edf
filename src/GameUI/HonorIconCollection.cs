/*
 * Honor icon asset whose lookup returns a matching honor entry or the fallback icon.
 */
using UnityEngine;

namespace GameUI
{
    public class HonorIconCollection : IconCollectionBase<HonorIconInfo>
    {
        public HonorIconInfo GetIconInfo(string iconName)
        {
            return GetIconInfoOrDefault(iconName) as HonorIconInfo;
        }
    }
}
