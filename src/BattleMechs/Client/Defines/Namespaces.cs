// Namespaces that the code imports, with no types of their own yet.
namespace BattleMechs.Client.Defines
{
}
