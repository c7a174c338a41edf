/*
 * A concrete IconCollectionBase asset type for IconInfo that adds no members.
 */
using UnityEngine;

namespace GameUI
{
    public class SimpleIconCollection : IconCollectionBase<IconInfo>
    {
    }
}
