namespace Game.Common
{
	/// <summary>
	/// The class constraint lets consumers null-check iface.
	/// </summary>
	public interface IHas<I> where I : class
	{
		I iface { get; }
	}
}
