/*
 * UI control with a settable state and an event passing two states and the control itself.
 */
using System;

namespace Game.UI
{
    public interface IStatefulUIControl
    {
        UIControlState state { get; set; }

        event Action<UIControlState, UIControlState, IStatefulUIControl> UIControlStateChangedEvent;
    }
}
