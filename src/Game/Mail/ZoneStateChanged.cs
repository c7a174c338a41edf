/*
 * Immediate-notification message that pairs a capture-zone controller with the id of the team held
 * responsible for its state change; both are set only in the constructor.
 */
namespace Game.Mail {
  public class ZoneStateChanged : MailMessage {
    public ICaptureZoneController ZoneController { get; private set; }
    public int ResponsibleTeamId { get; private set; }

    public ZoneStateChanged(ICaptureZoneController zoneController, int responsibleTeam)
      : base(StorageType.IMMEDIATE_NOTIFICATION) {
      ZoneController = zoneController;
      ResponsibleTeamId = responsibleTeam;
    }
  }
}
