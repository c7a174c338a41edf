/*
 * Row data for squad player lists: the relation that added the player, plus a display state.
 */
using BattleMechs.Client.Api.V1.Squads2;
using Game.Core;

public class SquadListElementData : BasePlayerListElementData
{
    public Relation ElementType;

    public SquadListElementState State;

    public enum SquadListElementState
    {
        Default,
        Waiting,
        Ready,
        Disabled
    }
}
