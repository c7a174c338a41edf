// Namespaces that the code imports, with no types of their own yet.
namespace BattleMechs.Client.Api.Clan
{
}

namespace BattleMechs.Client.Api.Info
{
}

namespace BattleMechs.Client.Api.Info.Entities
{
}

namespace BattleMechs.Client.Api.V1.ApiCommon
{
}

namespace BattleMechs.Client.Api.V1.Arena
{
}

namespace BattleMechs.Client.Api.V1.Battle
{
}

namespace BattleMechs.Client.Api.V1.Battles
{
}

namespace BattleMechs.Client.Api.V1.Duel
{
}

namespace BattleMechs.Client.Api.V1.Equipments
{
}

namespace BattleMechs.Client.Api.V1.Leaderboards
{
}

namespace BattleMechs.Client.Api.V1.Mechs
{
}

namespace BattleMechs.Client.Api.V1.Mechs2
{
}

namespace BattleMechs.Client.Api.V1.Missions
{
}

namespace BattleMechs.Client.Api.V1.Offers
{
}

namespace BattleMechs.Client.Api.V1.Profile
{
}

namespace BattleMechs.Client.Api.V1.Quests
{
}

namespace BattleMechs.Client.Api.V1.Reminder
{
}

namespace BattleMechs.Client.Api.V1.Robots
{
}

namespace BattleMechs.Client.Api.V1.Rooms
{
}

namespace BattleMechs.Client.Api.V1.Squads
{
}

namespace BattleMechs.Client.Api.V1.Team
{
}

namespace BattleMechs.Client.Api.V1.Tournaments
{
}

namespace BattleMechs.Client.Api.V1.Weapons
{
}

namespace BattleMechs.Client.Api.V2.Combats
{
}
