/*
 * Parameterless signal that makes HappeningService fetch fresh happening settings.
 */
using strange.extensions.signal.impl;
namespace MVCS.Services.Happenings
{
    public class RequireFetchHappenings : Signal
    {
        
    }
}
