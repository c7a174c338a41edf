namespace Game.Weapon
{
	/// <summary>
	/// The cone in which a target controller detects targets, as the cosine of its half-angle.
	/// </summary>
	public interface ITargetDetectionAngleSettings
	{
		float cosTargetDetectionAngle { get; }
	}
}
