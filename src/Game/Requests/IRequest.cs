/*
 * Request lifecycle states CREATED, ACTIVE and CLOSED, with start and stop calls and active and
 * closed checks.
 */
namespace Game.Requests
{
    public enum State
    {
        CREATED,
        ACTIVE,
        CLOSED
    }

    public interface IRequest
    {
        State State { get; }
        
        void Start();
        
        void Stop();
        
        bool IsActive();
        
        bool IsClosed();
    }
}
