using System;

/// <summary>
/// An actor's energy store: its level and cap, and whether it is regenerating.
/// </summary>
public interface IActorEnergy
{
	float maxEnergy { get; }

	float energy { get; }

	bool isEnabled { get; }

	event Action<bool, IActorEnergy> enablingEvent;
}
