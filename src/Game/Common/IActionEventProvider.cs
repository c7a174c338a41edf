/*
 * Exposes an event whose handlers receive the provider that raised it.
 */
using System;

namespace Game.Common
{
    public interface IActionEventProvider
    {
        event Action<IActionEventProvider> ActionEvent;
    }
}
