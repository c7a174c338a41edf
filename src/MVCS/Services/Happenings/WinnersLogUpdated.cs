/*
 * Parameterless signal dispatched when new winner-log entries are queued.
 */
using strange.extensions.signal.impl;
namespace MVCS.Services.Happenings
{
    public class WinnersLogUpdated : Signal
    {
        
    }
}
