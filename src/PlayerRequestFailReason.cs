/// <summary>
/// Reasons a player request can fail, covering network and server errors, login and version checks,
/// account state, and gameplay limits such as money, upgrade counts and level locks.
/// </summary>
public enum PlayerRequestFailReason
{
	Unknown,
	PlayerNotCreated,
	NetworkError,
	NotLogged,
	RequestNotFound,
	BadRequest,
	OldVersion,
	Money,
	SubmissionTimeExceeded,
	BattleNotYetCalculated,
	AlreadyInUpgrade,
	UpgradesCountExceeded,
	NoNextLevel,
	NoSuchSubscription,
	NotEnoughTimeElapsed,
	NotEnoughFreeRepairs,
	MechBroken,
	LockedByPlayerLevel,
	LockedByMechLevel,
	Forbidden,
	AlreadyAttached,
	NotLoggedInSocialNetwork,
	SocialNetProblem,
	Maintenance,
	AccountSuspended,
	InvalidBuild,
	OldOSVersion,
	EulaNotAccepted,
	Revoked,
	NoConnection,
	ServerError
}
