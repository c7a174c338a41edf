// Stand-in for the Photon client library's peer (ExitGames.Client.Photon.PhotonPeer). It speaks
// only to the game server stand-in (stubs/GameServer) on a loopback address: an operation that
// carries a route id (a string under parameter 1) is sent to that server and answered from its
// reply files; other operations (pings) are acknowledged at once. Answers, status changes and
// events reach the listener from Service(), on the caller's thread, as with the real peer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ExitGames.Client.Photon
{
	public class PhotonPeer
	{
		/// <summary>Parameter that names the hangar route of an operation.</summary>
		protected const byte RouteKey = 1;
		/// <summary>Parameter that carries an operation's payload and its reply's payload.</summary>
		protected const byte DataKey = 3;
		/// <summary>Bytes counted for the acknowledgements of one service call on a live connection.</summary>
		private const int AckBytes = 12;

		private static readonly HttpClient _http = new HttpClient();

		private readonly ConcurrentQueue<KeyValuePair<int, Action>> _deliveries = new ConcurrentQueue<KeyValuePair<int, Action>>();
		private readonly Stopwatch _clock = Stopwatch.StartNew();
		private int _connection;

		public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
		{
			Listener = listener;
			UsedProtocol = protocolType;
			TrafficStatsIncoming = new TrafficStats();
			TrafficStatsOutgoing = new TrafficStats();
			TrafficStatsGameLevel = new TrafficStatsGameLevel();
		}

		public IPhotonPeerListener Listener { get; protected set; }

		public ConnectionProtocol UsedProtocol { get; private set; }

		public PeerStateValue PeerState { get; private set; }

		public string ServerAddress { get; private set; }

		public int RoundTripTime { get; private set; }

		public long BytesIn { get; private set; }

		public long BytesOut { get; private set; }

		public int ServerTimeInMilliSeconds
		{
			get { return (int)_clock.ElapsedMilliseconds; }
		}

		public bool TrafficStatsEnabled { get; set; }

		public TrafficStats TrafficStatsIncoming { get; private set; }

		public TrafficStats TrafficStatsOutgoing { get; private set; }

		public TrafficStatsGameLevel TrafficStatsGameLevel { get; private set; }

		public void TrafficStatsReset()
		{
			TrafficStatsIncoming = new TrafficStats();
			TrafficStatsOutgoing = new TrafficStats();
			TrafficStatsGameLevel = new TrafficStatsGameLevel();
		}

		/// <summary>
		/// Starts connecting to "host:port". Only loopback hosts are reached; any other address
		/// fails to connect, as an unreachable server would.
		/// </summary>
		public virtual bool Connect(string serverAddress, string applicationName)
		{
			if (PeerState != PeerStateValue.Disconnected || string.IsNullOrEmpty(serverAddress))
				return false;

			int colon = serverAddress.LastIndexOf(':');
			int port;
			if (colon <= 0 || !int.TryParse(serverAddress.Substring(colon + 1), out port))
				return false;
			string host = serverAddress.Substring(0, colon);

			ServerAddress = serverAddress;
			PeerState = PeerStateValue.Connecting;
			int connection = ++_connection;

			if (!IsLoopback(host))
			{
				Deliver(connection, ConnectFailed);
				return true;
			}

			var started = _clock.ElapsedMilliseconds;
			Task.Run(async () =>
			{
				bool reached;
				try
				{
					using (var client = new TcpClient())
					{
						await client.ConnectAsync(host, port);
						reached = true;
					}
				}
				catch (Exception)
				{
					reached = false;
				}

				int rtt = (int)(_clock.ElapsedMilliseconds - started);
				Deliver(connection, reached ? (Action)(() => Connected(rtt)) : ConnectFailed);
			});
			return true;
		}

		private static bool IsLoopback(string host)
		{
			if (host == "localhost")
				return true;
			IPAddress address;
			return IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
		}

		private void Connected(int rtt)
		{
			RoundTripTime = Math.Max(1, rtt);
			PeerState = PeerStateValue.Connected;
			Listener.OnStatusChanged(StatusCode.Connect);
			OnConnected();
		}

		private void ConnectFailed()
		{
			PeerState = PeerStateValue.Disconnected;
			Listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
		}

		/// <summary>Called after the Connect status has reached the listener.</summary>
		protected virtual void OnConnected()
		{
		}

		public virtual void Disconnect()
		{
			if (PeerState == PeerStateValue.Disconnected)
				return;

			PeerState = PeerStateValue.Disconnecting;
			int connection = ++_connection;
			Deliver(connection, () =>
			{
				PeerState = PeerStateValue.Disconnected;
				OnDisconnected();
				Listener.OnStatusChanged(StatusCode.Disconnect);
			});
		}

		/// <summary>Called when the connection has ended, before the listener hears of it.</summary>
		protected virtual void OnDisconnected()
		{
		}

		/// <summary>Delivers what has arrived since the last call to the listener.</summary>
		public virtual void Service()
		{
			if (PeerState == PeerStateValue.Connected)
				CountIn(AckBytes, false);

			int pending = _deliveries.Count;
			KeyValuePair<int, Action> delivery;
			while (pending-- > 0 && _deliveries.TryDequeue(out delivery))
			{
				// Whatever belonged to an earlier connection is dropped, as a real peer would.
				if (delivery.Key == _connection)
					delivery.Value();
			}
		}

		public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
		{
			return OpCustom(customOpCode, customOpParameters, sendReliable, 0);
		}

		public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId)
		{
			if (PeerState != PeerStateValue.Connected)
				return false;

			var parameters = customOpParameters ?? new Dictionary<byte, object>();
			object payload;
			parameters.TryGetValue(DataKey, out payload);
			var body = payload as byte[] ?? new byte[0];
			CountOut(body.Length);

			// The reply echoes the operation's parameters, its payload slot replaced by the reply's.
			var echoed = parameters.Where(p => p.Key != DataKey).ToDictionary(p => p.Key, p => p.Value);
			int connection = _connection;

			object routeValue;
			var route = parameters.TryGetValue(RouteKey, out routeValue) ? routeValue as string : null;
			if (route == null)
			{
				Deliver(connection, () => Answer(customOpCode, 0, echoed, null));
				return true;
			}

			string url = string.Format("http://{0}/{1}{2}", ServerAddress, "_hangar/",
				string.Join("/", route.Split('/').Select(Uri.EscapeDataString)));
			Task.Run(async () =>
			{
				try
				{
					using (var reply = await _http.PostAsync(url, new ByteArrayContent(body)))
					{
						var data = await reply.Content.ReadAsByteArrayAsync();
						short returnCode = 404;
						IEnumerable<string> codes;
						if (reply.Headers.TryGetValues("X-RETURN-CODE", out codes))
							short.TryParse(codes.First(), out returnCode);
						Deliver(connection, () => Answer(customOpCode, returnCode, echoed, data));
					}
				}
				catch (Exception)
				{
					Deliver(connection, Dropped);
				}
			});
			return true;
		}

		private void Answer(byte operationCode, short returnCode, Dictionary<byte, object> parameters, byte[] data)
		{
			if (data != null && data.Length > 0)
				parameters[DataKey] = data;
			CountIn(data == null ? 0 : data.Length, true);
			Respond(new OperationResponse
			{
				OperationCode = operationCode,
				ReturnCode = returnCode,
				Parameters = parameters
			});
		}

		/// <summary>Hands an operation's answer to the listener.</summary>
		protected virtual void Respond(OperationResponse response)
		{
			Listener.OnOperationResponse(response);
		}

		private void Dropped()
		{
			PeerState = PeerStateValue.Disconnected;
			OnDisconnected();
			Listener.OnStatusChanged(StatusCode.DisconnectByServer);
		}

		/// <summary>Queues an answer of the current connection for the next Service call.</summary>
		protected void Deliver(Action action)
		{
			Deliver(_connection, action);
		}

		private void Deliver(int connection, Action action)
		{
			_deliveries.Enqueue(new KeyValuePair<int, Action>(connection, action));
		}

		private void CountIn(int bytes, bool message)
		{
			BytesIn += bytes;
			if (!TrafficStatsEnabled)
				return;
			TrafficStatsIncoming.TotalPacketBytes += bytes;
			TrafficStatsIncoming.TotalPacketCount++;
			if (message)
				TrafficStatsGameLevel.TotalIncomingMessageCount++;
		}

		private void CountOut(int bytes)
		{
			BytesOut += bytes;
			if (!TrafficStatsEnabled)
				return;
			TrafficStatsOutgoing.TotalPacketBytes += bytes;
			TrafficStatsOutgoing.TotalPacketCount++;
			TrafficStatsGameLevel.TotalOutgoingMessageCount++;
		}
	}
}
