/// <summary>
/// Duel list row data that also records which relation the player comes from.
/// </summary>
public class DuelListElementData : BasePlayerListElementData
{
	public BattleMechs.Client.Api.V1.Duels.Relation ElementType;	
}
