/*
 * Per-frame update items carry next and prev links, so they can be chained into a doubly linked
 * list. A queue exposes the head of that chain and a current item.
 */
namespace Game.Common
{
    public interface IUpdatable
    {
        IUpdatable next
        {
            get;
            set;
        }

        IUpdatable prev
        {
            get;
            set;
        }

        void DoUpdate();
    }

    public interface IUpdateQueue
    {
        IUpdatable head
        {
            get;
            set;
        }

        IUpdatable current
        {
            get;
            set;
        }
    }
}
