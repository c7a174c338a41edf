/*
 * Parameterless signal that makes HappeningService refetch festival infos.
 */
using strange.extensions.signal.impl;
namespace MVCS.Services.Happenings
{
    public class RequireFetchFestivalInfos : Signal
    {
        
    }
}
