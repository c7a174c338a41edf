/*
 * Receives drag input as a 2D vector value.
 */
using UnityEngine;

namespace Game.UI
{
    public interface IDraggable
    {
        void OnDrag(Vector2 value);
    }
}
