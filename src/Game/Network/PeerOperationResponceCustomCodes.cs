/*
 * Short-typed peer response codes: Ok is 0, Busy 30001 and Banned 30003.
 */
namespace Game.Network
{
    public enum PeerOperationResponceCustomCodes : short
    {
        Ok = 0,
        Busy = 30001,
        Banned = 30003,
    }
}
