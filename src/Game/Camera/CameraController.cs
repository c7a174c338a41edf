using System;

namespace Game.Camera
{
	/// <summary>
	/// The camera controller that drives the battle view; its users hear when another takes
	/// over (or none is left).
	/// </summary>
	public static class CameraController
	{
		private static ICameraController _instance;

		public static event Action<ICameraController> InstanceChangedEvent;

		public static ICameraController instance
		{
			get { return _instance; }
			set
			{
				if (ReferenceEquals(_instance, value))
					return;
				_instance = value;
				if (InstanceChangedEvent != null)
					InstanceChangedEvent(value);
			}
		}
	}
}
