namespace Game.Common
{
	/// <summary>
	/// Something in the battle whose parts are looked up by interface (every actor).
	/// </summary>
	public interface IEntity
	{
	}
}
