/*
 * 3D UI screen that exposes the garage mech list; Awake only calls the base.
 */
namespace GameUI
{
  public class GarageUI3DScreen : UI3DScreen
  {
    public Garage3DMechList MechList;

    protected override void Awake()
    {
      base.Awake();
    }
  }
}
