namespace Game.Actor.Stats
{
	public interface IActorStats
	{
		/// <summary>
		/// Including all (team / platoon / mech)
		/// </summary>
		float OutgoingDamageMod { get; }

		/// <summary>
		/// Takes a delta, so callers adjust the modifier relative to its current value.
		/// </summary>
		void ChangeOutgoingDamage(float delta);
	}
}
