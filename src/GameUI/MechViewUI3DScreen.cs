/*
 * 3D UI screen that holds the workshop scene controller; Awake only calls the base.
 */
namespace GameUI
{
  public class MechViewUI3DScreen : UI3DScreen
	{
		public WorkshopSceneController WorkshopController;

    protected override void Awake()
    {
      base.Awake();
      
    }
	}
}
