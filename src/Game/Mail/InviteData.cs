/*
 * Plain container for invite fields, passed to the invite mail constructors instead of listing
 * each value.
 */
using System;

namespace Game.Mail
{
    public class InviteData
    {
        public DateTime ActualTo;
        public int MasterServerPort;
        public string MasterServerAddress;
        public string ResponsibleId;
        public string InviteId;
        public string ClientVersion;
        public string Store;
    }
}
