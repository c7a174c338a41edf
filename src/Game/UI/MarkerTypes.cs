/*
 * Flags for marker kinds; Friend, Squad and Enemy combine bitwise.
 */
using System;

namespace Game.UI
{
    [Flags]
    public enum MarkerTypes
    {
        Friend = 1,
        Squad = 2,
        Enemy = 4,
    }
}
