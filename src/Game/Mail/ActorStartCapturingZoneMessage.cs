/*
 * Distinct message type for capture start; it passes the actor and zone unchanged to the base
 * class.
 */
using Game.Actor;
namespace Game.Mail {
  public class ActorStartCapturingZoneMessage : ActorInteractionWithZoneMessage {
    public ActorStartCapturingZoneMessage(IActor actor, ICaptureZoneController zoneController)
      : base(actor, zoneController) {
    }
  }
}
