using System.Xml.Serialization;

namespace BattleMechs.Client.Message.Battle.Event
{
    /// <summary>
    /// One thing that happened in a battle, at millis; the battle log carries them to the server.
    /// </summary>
    [XmlInclude(typeof(BattleAbortedEvent))]
    [XmlInclude(typeof(BattleFinishedEvent))]
    [XmlInclude(typeof(CriticalDamageEvent))]
    [XmlInclude(typeof(FlagInstallationEndEvent))]
    [XmlInclude(typeof(FlagInstallationStartEvent))]
    [XmlInclude(typeof(FlagInstalledEvent))]
    [XmlInclude(typeof(FlagStealingEndEvent))]
    [XmlInclude(typeof(FlagStealingStartEvent))]
    [XmlInclude(typeof(FlagStolenEvent))]
    [XmlInclude(typeof(MechDamageEvent))]
    [XmlInclude(typeof(MechDestroyedEvent))]
    [XmlInclude(typeof(SpawnEvent))]
    public class BattleEvent
    {
        public long millis;
    }
}
