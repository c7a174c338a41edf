/*
 * Distinct plain zone message type that adds nothing to PlainZoneMessage.
 */
namespace Game.Mail {
  public class ZoneCapturingValueChangedMessage : PlainZoneMessage {
    public ZoneCapturingValueChangedMessage(ICaptureZoneController zoneController)
      : base(zoneController) {
    }
  }
}
