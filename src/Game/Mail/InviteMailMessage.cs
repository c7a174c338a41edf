/*
 * Base invite mail holding the server address and port, the responsible id, the ActualTo time, the
 * invite id, the client version and the store, all set only during construction.
 */
namespace Game.Mail
{
    using System;
    public class InviteMailMessage : MailMessage
    {
        /// <summary>
        /// Always an immediate notification with a null id, so MailMessenger hands it straight to
        /// listeners and never stores or deduplicates it.
        /// </summary>
        public InviteMailMessage(string masterServerAddress, int masterServerPort, string responsibleId, DateTime actualTo, string inviteId, string clientVersion, string store)
            : base(MailMessage.StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            MasterServerAddress = masterServerAddress;
            MasterServerPort = masterServerPort;
            ResponsibleId = responsibleId;
            ActualTo = actualTo;
            InviteId = inviteId;
            ClientVersion = clientVersion;
            Store = store;
        }

        /// <summary>
        /// Unpacks each InviteData field into the full constructor; a null data throws before any
        /// property is set.
        /// </summary>
        public InviteMailMessage(InviteData data) :
            this(data.MasterServerAddress, data.MasterServerPort, data.ResponsibleId, data.ActualTo, data.InviteId, data.ClientVersion, data.Store)
        {
        }

        public DateTime ActualTo { get; private set; }
        public int MasterServerPort { get; private set; }
        public string MasterServerAddress { get; private set; }
        public string ResponsibleId { get; private set; }
        public string InviteId { get; private set; }
        public string ClientVersion { get; private set; }
        public string Store { get; private set; }
    }
}
