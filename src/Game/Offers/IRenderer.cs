/*
 * Renders something and hands the resulting texture to a callback.
 */
using System;
using UnityEngine;

namespace Game.Offers
{
    public interface IRenderer
    {
        void Render(Action<Texture> callback);
    }
}
