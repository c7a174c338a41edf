/*
 * Extends an invite mail message with a duel id. One constructor takes the invite fields one by
 * one and the other takes them as InviteData; both set DuelId after the base invite is built.
 */
using System;

namespace Game.Mail {
    public class DuelInviteMailMessage : InviteMailMessage {
        public string DuelId { get; private set; }

        public DuelInviteMailMessage(string duelId, string masterServerAddress, int masterServerPort,
                string responsibleId,
                DateTime actualTo, string inviteId, string clientVersion, string store) : base(masterServerAddress, masterServerPort, responsibleId, actualTo, inviteId, clientVersion, store) {
            this.DuelId = duelId;
        }

        public DuelInviteMailMessage(string duelId, InviteData data) : base(data) {
            this.DuelId = duelId;
        }
    }
}
