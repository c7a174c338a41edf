/*
 * Late-update items carry next and prev links, so they can be chained into a doubly linked list. A
 * queue exposes the head of that chain and a current item.
 */
namespace Game.Common
{
	public interface ILateUpdatable
	{
		ILateUpdatable next
		{
			get;
			set;
		}
		ILateUpdatable prev
		{
			get;
			set;
		}
		void DoLateUpdate();
	}
	public interface ILateUpdateQueue
	{
		ILateUpdatable head
		{
			get;
			set;
		}
		ILateUpdatable current
		{
			get;
			set;
		}
	}
}
