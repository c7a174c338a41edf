/*
 * Reports an active duel every time. Rejoin passes only the success callback to
 * ExecuteAfterSeconds with 1, returning a new SimpleHolder.
 */
using Game.Core;
using System;
using MVCS.Services.Duel;
using BattleMechs.Client;

namespace Mock
{
	public class MockDuelService : IDuelService
	{
		public bool HasActive
		{
			get
			{
				return true;
			}
		}

		public Holder Rejoin(Action onRejoinSuccess, ErrorCallback onRejoinFailed)
		{
			ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(onRejoinSuccess, 1);
			return new SimpleHolder();
		}
	}
}
