/*
 * Each frame reads the Photon ping and shows a warning panel, with an exclamation mark for a slow
 * connection and a cross for a critical one.
 */
using UnityEngine;

public class ConnectionStateIndicator : MonoBehaviour
{
	public enum ConnectionState
	{
		Good,
		Poor,
		NoSignal
	}

	[SerializeField]
	private GameObject _panel;

	[SerializeField]
	private GameObject _cross;

	[SerializeField]
	private GameObject _exclamation;

	[SerializeField]
	int _criticalPing = 400;

	[SerializeField]
	int _slowConnectionPing = 200;

	ConnectionState _connectionState;

	private void Awake()
	{
		_panel.SetActive(false);
		_exclamation.SetActive(false);
		_cross.SetActive(false);
	}

	private void Update()
	{
		ConnectionState connectionState = CheckConnectionState();
		_panel.SetActive(connectionState == ConnectionState.Poor || connectionState == ConnectionState.NoSignal);
		_exclamation.SetActive(connectionState == ConnectionState.Poor);
		_cross.SetActive(connectionState == ConnectionState.NoSignal);
	}

	/// <summary>
	/// Thresholds are checked from lowest up. With the defaults of 200 and 400, ping 150 gives
	/// Good, 250 gives Poor and 400 or more gives NoSignal, so _slowConnectionPing must stay below
	/// _criticalPing for Poor to be reachable.
	/// </summary>
	public ConnectionState CheckConnectionState()
	{
		int ping = PhotonNetwork.GetPing();

		if (ping < _slowConnectionPing)
		{
			return ConnectionState.Good;
		}
		else if (ping < _criticalPing)
		{
			return ConnectionState.Poor;
		}
		else
		{
			return ConnectionState.NoSignal;
		}
	}
}
