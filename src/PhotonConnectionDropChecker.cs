/*
 * Watches a Photon peer once per second and raises OnConnectionDropDetected when the peer leaves
 * the Connected state, when it shows no progress for more than six checks in a row, or when the
 * device reports no internet. StartDropDetection runs the coroutine through
 * ApplicationContext.CoroutineRunner and ignores repeat calls.
 */
using Game.Core;
using UnityEngine;

public class PhotonConnectionDropChecker : IPhotonConnectionDropDetection
{
	/// <summary>
	/// Starts with an empty handler, so the event can be raised without a null check.
	/// </summary>
	public event System.Action OnConnectionDropDetected = () => { };

	Coroutine _checkPhotonDropRoutine;
	const int _maxNoChangeRoundtripTries = 6;
	const float _checkConnectionTimeoutSeconds = 1;
	ExitGames.Client.Photon.PhotonPeer _peer;

	public PhotonConnectionDropChecker(ExitGames.Client.Photon.PhotonPeer peer)
	{
		_peer = peer;
	}

	public void StartDropDetection()
	{
		if(_checkPhotonDropRoutine != null)
		{
			return;
		}
		_checkPhotonDropRoutine = ApplicationContext.CoroutineRunner.Start(CheckConnectionCoroutine());
	}

	public void StopDropDetection()
	{
		if(_checkPhotonDropRoutine != null)
		{
			if (ApplicationContext.CoroutineRunner != null) ApplicationContext.CoroutineRunner.Stop(_checkPhotonDropRoutine);
			_checkPhotonDropRoutine = null;
		}
	}

	System.Collections.IEnumerator CheckConnectionCoroutine()
	{
		int noChangeTries = 0;
		Game.Network.PeerStat stat = new Game.Network.PeerStat();
		Game.Network.PeerUtils.CheckConnectionIsInProgress(_peer, ref stat);

		while(true)
		{
			yield return new WaitForSeconds(_checkConnectionTimeoutSeconds);

			if(_peer.PeerState != ExitGames.Client.Photon.PeerStateValue.Connected)
			{
				// The handle is cleared before the event fires, so a handler can call
				// StartDropDetection again.
				_checkPhotonDropRoutine = null;
				OnConnectionDropDetected();
				yield break;
			}

			if(Game.Network.PeerUtils.CheckConnectionIsInProgress(_peer, ref stat))
			{
				noChangeTries = 0;
			}
			else
			{
				noChangeTries++;
				// The counter resets on any progress, so with a one-second wait a drop is reported
				// on the seventh stalled check in a row, about seven seconds.
				if(noChangeTries > _maxNoChangeRoundtripTries || Application.internetReachability == NetworkReachability.NotReachable)
				{
					_checkPhotonDropRoutine = null;
					OnConnectionDropDetected();
					yield break;
				}
			}
		}
	}
}
