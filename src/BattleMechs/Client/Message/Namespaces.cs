// Namespaces of the message library that the callers import; their types are in the
// folders of the same name.

namespace BattleMechs.Client.Message.AdminPanel.Info
{
}

namespace BattleMechs.Client.Message.Arbitration
{
}

namespace BattleMechs.Client.Message.Battle
{
}

namespace BattleMechs.Client.Message.Battle.Event
{
}

namespace BattleMechs.Client.Message.Battle.Stats
{
}

namespace BattleMechs.Client.Message.Buff
{
}

namespace BattleMechs.Client.Message.Chat
{
}

namespace BattleMechs.Client.Message.Chest
{
}

namespace BattleMechs.Client.Message.Clan
{
}

namespace BattleMechs.Client.Message.Common
{
}

namespace BattleMechs.Client.Message.Config
{
}

namespace BattleMechs.Client.Message.Duel
{
}

namespace BattleMechs.Client.Message.Error
{
}

namespace BattleMechs.Client.Message.Event
{
}

namespace BattleMechs.Client.Message.Events
{
}

namespace BattleMechs.Client.Message.Festival
{
}

namespace BattleMechs.Client.Message.Gacha
{
}

namespace BattleMechs.Client.Message.Gacha.Lottery
{
}

namespace BattleMechs.Client.Message.Gacha.Reward
{
}

namespace BattleMechs.Client.Message.Game
{
}

namespace BattleMechs.Client.Message.Inbox
{
}

namespace BattleMechs.Client.Message.Market
{
}

namespace BattleMechs.Client.Message.Matchmaking
{
}

namespace BattleMechs.Client.Message.Mech
{
}

namespace BattleMechs.Client.Message.Mechs
{
}

namespace BattleMechs.Client.Message.Meta
{
}

namespace BattleMechs.Client.Message.Offer
{
}

namespace BattleMechs.Client.Message.Offer.Item
{
}

namespace BattleMechs.Client.Message.Offer.Price
{
}

namespace BattleMechs.Client.Message.Parameter
{
}

namespace BattleMechs.Client.Message.Party
{
}

namespace BattleMechs.Client.Message.Player
{
}

namespace BattleMechs.Client.Message.Popup
{
}

namespace BattleMechs.Client.Message.Purchase
{
}

namespace BattleMechs.Client.Message.Push
{
}

namespace BattleMechs.Client.Message.Reports
{
}

namespace BattleMechs.Client.Message.Restricted
{
}

namespace BattleMechs.Client.Message.Robo
{
}

namespace BattleMechs.Client.Message.Robo.MessageV2
{
}

namespace BattleMechs.Client.Message.Robo.Response
{
}

namespace BattleMechs.Client.Message.Room
{
}

namespace BattleMechs.Client.Message.Server
{
}

namespace BattleMechs.Client.Message.Services
{
}

namespace BattleMechs.Client.Message.Session
{
}

namespace BattleMechs.Client.Message.Shards
{
}

namespace BattleMechs.Client.Message.Skill
{
}

namespace BattleMechs.Client.Message.Upgrade
{
}

namespace BattleMechs.Client.Message.balance
{
}

namespace BattleMechs.Client.Message.battle.League
{
}
