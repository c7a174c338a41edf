/*
 * Fixed-update entries linked to each other through next and prev, and a queue that holds the head
 * entry and the current one.
 */
namespace Game.Common
{
	public interface IFixedUpdatable
	{
		IFixedUpdatable next { get; set; }

		IFixedUpdatable prev { get; set; }

		void DoFixedUpdate();
	}

	public interface IFixedUpdateQueue
	{
		IFixedUpdatable head { get; set; }

		IFixedUpdatable current { get; set; }
	}
}
