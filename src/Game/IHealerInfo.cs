/*
 * Whether an object is a healer, with an event carrying a bool when that changes.
 */
using System;

namespace Game {
	public interface IHealerInfo {
		bool IsHealer { get; }

		event Action<bool> HealerChanged;
	}
}
