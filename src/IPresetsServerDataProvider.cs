/*
 * Read-only preset settings from the server, such as counts, limits and level.
 */
using BattleMechs.Client.Message;

public interface IPresetsServerDataProvider 
{
	bool Enabled { get; }
	bool Available { get; }
	int Count { get; }
	int MaxPresetsInStore { get; }
	int MinLevel { get; }
	HangarPresetsConfig Config  { get; }
}
