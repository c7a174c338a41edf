namespace Game.Team
{
	public partial interface ISquadMember
	{
		string SquadId { get; set; }
		bool IsInMySquad { get; set; }
	}
}
