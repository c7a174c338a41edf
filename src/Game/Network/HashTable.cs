/*
 * Photon's client Hashtable under the game's network namespace, forwarding both constructors
 * unchanged.
 */
using System.Collections;

namespace Game.Network
{
    public class Hashtable : ExitGames.Client.Photon.Hashtable
    {
        public Hashtable(int x)
            : base(x)
        {
        }

        public Hashtable()
        {
        }
    }
}
