namespace Game.Camera
{
	/// <summary>
	/// Bits of the change mask a camera controller sends with its transform change event.
	/// </summary>
	public static class UpdateReason
	{
		public const int Position = 1;
		public const int Rotation = 2;
	}
}
