/*
 * Distinct message type for capture stop; it passes the actor and zone unchanged to the base
 * class.
 */
using Game.Actor;
namespace Game.Mail {
  public class ActorStopCapturingZoneMessage : ActorInteractionWithZoneMessage {
    public ActorStopCapturingZoneMessage(IActor actor, ICaptureZoneController zoneController)
      : base(actor, zoneController) {
    }
  }
}
