/*
 * Service that passes its Begin and End calls on to the application's shared
 * DynamicQualitySwitcher.
 */
using Game.Core;

namespace Game.LOD
{
  public class DynamicQualitySwitcherServiceStarter : Service
  {
    public override void Begin()
    {
      ApplicationContext.DynamicQualitySwitcher.Begin();
    }

    public override void End()
    {
      ApplicationContext.DynamicQualitySwitcher.End();
    }
  }
}
