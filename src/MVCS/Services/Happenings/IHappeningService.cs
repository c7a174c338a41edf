/*
 * Looks up current happenings by entry point, preset type or id, typed to the caller's happening
 * class. It also finds festival infos by id and lists the preset types that are active.
 */
using System.Collections.Generic;
using MVCS.Services.Happenings.Containers;

namespace MVCS.Services.Happenings
{
	/// <summary>
	/// The current happenings (events) and festival infos.
	/// </summary>
	public interface IHappeningService
	{
		IHappening GetByEntryPoint(string entryPoint);

		T GetHappeningByPreset<T>(HappeningPreset.Type type) where T : class, IHappening;

		T GetActiveHappeningByPreset<T>(HappeningPreset.Type type) where T : class, IHappening;

		T GetHappeningById<T>(string happeningId) where T : class, IHappening;

		FestivalInfo GetFestivalInfoById(string festivalId);

		HashSet<HappeningPreset.Type> GetActiveTypes();
	}
}
