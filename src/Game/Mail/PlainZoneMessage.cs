/*
 * Immediate-notification mail message that carries only a capture-zone controller. The constructor
 * sets it once, and code outside the class can only read it.
 */
namespace Game.Mail {
  public class PlainZoneMessage : MailMessage {
    public ICaptureZoneController ZoneController { get; private set; }
    public PlainZoneMessage(ICaptureZoneController zoneController)
      : base(StorageType.IMMEDIATE_NOTIFICATION) {
      ZoneController = zoneController;
    }
  }
}
