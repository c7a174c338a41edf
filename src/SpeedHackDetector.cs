/*
 * Watches Photon server time each frame and counts backward jumps larger than a share of the
 * server time fetch period. Server parameters, when present, replace the default barrier and
 * inaccuracy. Each time the count reaches the barrier, it resets and sends ServerTimeDivergence to
 * all clients through the server. Subclasses can override the RPC handler.
 */
using Game.Match;
using UnityEngine;

public class SpeedHackDetector : MonoBehaviour
{
    private double _prevServerTime;
    private int barrier = 3;
    private float allowedInaccuracy = 0.16f;
    private int count = 0;

    private PhotonView photonView = null;

    void Awake()
    {
        if (Player.serverCustomParamsData != null)
        {
            barrier = Player.serverCustomParamsData.speedHackClientBarrier;
            allowedInaccuracy = (float)Player.serverCustomParamsData.speedHackAllowedInaccuracy;
        }
    }

    void Start()
	{
        photonView = gameObject.GetComponent<PhotonView>();
        if (photonView == null)
        {
            enabled = false;
        }
    }

    void Update()
	{
        // Zeroing the previous time makes the first valid reading after reconnect its own
        // baseline, so it gives no false jump.
        if ((!PhotonNetwork.connected) || (PhotonNetwork.time == 0))
        {
            _prevServerTime = 0;
            return;
        }


        var currentServerTime = PhotonNetwork.time;

        if (_prevServerTime == 0)
            _prevServerTime = currentServerTime;

        float delta = (float)(currentServerTime - _prevServerTime);

        if (delta < 0)
        {
            // For example, with a fetch period of 5 and an inaccuracy of 0.16, only backward jumps
            // longer than 0.8 count.
            if (Mathf.Abs(delta) > NetworkMatch.fetchServerTimeFrequency * allowedInaccuracy)
            {
                count++;

                if (count >= barrier)
                {
                    count = 0;
                    SendRPC(delta);
                }
            }
        }

        _prevServerTime = currentServerTime;
    }

    void SendRPC(float delta)
    {
        if (photonView == null)
            return;

        // The delta is negative here, so a jump of -1.25 s is sent as -1250.
        long deltaMiliseconds = (long)(delta * 1000);
        photonView.RPC("ServerTimeDivergence", PhotonTargets.AllViaServer, deltaMiliseconds);
    }

    [RPC]
    protected virtual void ServerTimeDivergence(long deltaTime) { }
}
