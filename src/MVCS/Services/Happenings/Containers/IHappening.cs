using System;
using BattleMechs.Client.Message.Gacha;

namespace MVCS.Services.Happenings.Containers
{
	/// <summary>
	/// A timed event built from the garage badge the server sends for it.
	/// </summary>
	public interface IHappening : IDisposable
	{
		HappeningSettings Settings { get; }

		void Apply(GarageBadgeMessage gachaParamsMessage);

		bool IsActive();

		float TimeLeftToBegin();

		float TimeLeftToEnd();
	}
}
