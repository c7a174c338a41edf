namespace Game.Weapon
{
	/// <summary>
	/// Aims ahead of a moving target, so it needs the speed of the projectiles it aims for.
	/// </summary>
	public interface IProjectileSpeedDependent
	{
		float projectileSpeed { set; }
	}
}
