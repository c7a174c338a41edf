/*
 * Holds the byte counts saved by PeerUtils.CheckConnectionIsInProgress at its last call; Reset
 * zeroes both.
 */
namespace Game.Network
{
    public class PeerStat {

        public long BitesIn;
        public long BitesOut;

        public PeerStat() {}

        public void Reset() {
            BitesIn = 0;
            BitesOut = 0;
        }
    }

}
