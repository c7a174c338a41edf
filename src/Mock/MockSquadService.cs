/*
 * Acts as a squad service that always reports an active squad and accepts every rejoin, calling
 * the success callback after one second; the failure callback is never called.
 */
using Game.Core;
using MVCS.Services.Player;

namespace Mock
{
    public class MockSquadService : ISquadService
    {
        public bool HasActive { get { return true; } }


        public Holder Rejoin(System.Action onRejoinSuccess, BattleMechs.Client.ErrorCallback onRejoinFailed)
        {
            ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(onRejoinSuccess, 1);
            return new SimpleHolder();
        }


        public void Leave()
        {
        }
    }
}
