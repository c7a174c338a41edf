/*
 * Distinct message type for stealing start; it passes the actor and zone unchanged to the base
 * class.
 */
using Game.Actor;

namespace Game.Mail {
  public class ActorStartStealingZoneMessage : ActorInteractionWithZoneMessage {
    public ActorStartStealingZoneMessage(IActor actor, ICaptureZoneController zoneController) : base(actor, zoneController) {
    }
  }
}
