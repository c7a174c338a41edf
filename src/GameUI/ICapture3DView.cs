namespace GameUI
{
	/// <summary>
	/// An object that keeps the setup it is rendered with into a UI texture.
	/// </summary>
	public interface ICapture3DView
	{
		CaptureSetup Get3DCaptureSetup();
	}
}
