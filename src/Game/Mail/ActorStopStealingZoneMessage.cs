/*
 * Distinct message type for stealing stop; it passes the actor and zone unchanged to the base
 * class.
 */
using Game.Actor;

namespace Game.Mail {
  public class ActorStopStealingZoneMessage : ActorInteractionWithZoneMessage {
    public ActorStopStealingZoneMessage(IActor actor, ICaptureZoneController zoneController) : base(actor, zoneController) {
    }
  }
}
