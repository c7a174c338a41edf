using Game.Logger;

namespace MVCS.View.PostCombat
{
	/// <summary>
	/// Told how loading the last match's result goes.
	/// </summary>
	public interface IMatchLoadEventsReceiver
	{
		void StartedLoading();

		void Loading(BattleResultInfo info);

		void Loaded(BattleResultInfo info);

		void LoadingError();
	}
}
