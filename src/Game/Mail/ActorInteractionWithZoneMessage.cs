/*
 * Mail message that records which actor interacted with which capture zone. It uses
 * immediate-notification storage, and the private setters let only the constructor assign both
 * values.
 */
using Game.Actor;
namespace Game.Mail {
  public class ActorInteractionWithZoneMessage : MailMessage {
    public IActor Actor { get; private set; }
    public ICaptureZoneController ZoneController { get; private set; }

    public ActorInteractionWithZoneMessage(IActor actor, ICaptureZoneController zoneController)
      : base(StorageType.IMMEDIATE_NOTIFICATION) {
      Actor = actor;
      ZoneController = zoneController;
    }
  }
}
