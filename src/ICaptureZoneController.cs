/// <summary>
/// One capture zone of a King of the Hill match, driven locally or from the server.
/// </summary>
public interface ICaptureZoneController
{
	ZoneState State { get; }

	int Id { get; }

	string Name { get; }

	float CaptureValue { get; }

	bool IsCaptured { get; }

	CaptureZone captureZone { get; }

	bool IsActorInZone(Game.Actor.IActor actor);

	bool RemoveActor(Game.Team.ITeamMember teamActor, Game.Team.Team team);

	void Destroy();

	int GetTeamOwnerId();

	void Update(float dt);

	void SetState(float captureVal, bool captured);
}
