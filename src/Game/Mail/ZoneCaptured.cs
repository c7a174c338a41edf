/*
 * Immediate-notification message that records a captured zone's id, a team id and a list of
 * invaders; the list reference is stored as passed, not copied.
 */
using System.Collections.Generic;

namespace Game.Mail {
  public class ZoneCaptured : MailMessage {
    public int ZoneID { get; private set; }
    public int TeamId { get; private set; }
    public List<string> Invaders { get; private set; }

    public ZoneCaptured(int zoneID, int teamId, List<string> invaders)
      : base(StorageType.IMMEDIATE_NOTIFICATION) {
      ZoneID = zoneID;
      TeamId = teamId;
      Invaders = invaders;
    }
  }
}
