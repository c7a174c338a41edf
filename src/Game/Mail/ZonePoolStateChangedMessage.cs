/*
 * Mail message carrying a KingOfTheHillCaptureZoneController; unlike its siblings here it uses the
 * base default constructor rather than an explicit storage type.
 */
namespace Game.Mail {
  public class ZonePoolStateChangedMessage : MailMessage {
    public KingOfTheHillCaptureZoneController ZoneController { get; private set; }
    public ZonePoolStateChangedMessage(KingOfTheHillCaptureZoneController zoneController) {
      ZoneController = zoneController;
    }
  }
}
