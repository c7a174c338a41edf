// Namespaces that the code imports, with no types of their own yet.
namespace BattleMechs.Client.Model
{
}

namespace BattleMechs.Client.Model.BattleServices
{
}

namespace BattleMechs.Client.Model.Entity.Map
{
}
