// Stand-in for the Photon client library (ExitGames.Client.Photon): the plain value types,
// codes and the listener interface that src/ uses.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's hashtable: reading a missing key gives null instead of throwing.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable()
		{
		}

		public Hashtable(int x) : base(x)
		{
		}

		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1,
		WebSocket = 4,
		WebSocketSecure = 5
	}

	public enum DebugLevel : byte
	{
		OFF = 0,
		ERROR = 1,
		WARNING = 2,
		INFO = 3,
		ALL = 5
	}

	public enum PeerStateValue : byte
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 3,
		Disconnecting = 4,
		InitializingApplication = 10
	}

	public enum StatusCode
	{
		ExceptionOnConnect = 1023,
		Connect = 1024,
		Disconnect = 1025,
		Exception = 1026,
		TimeoutDisconnect = 1040,
		DisconnectByServer = 1041
	}

	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);

		void OnOperationResponse(OperationResponse operationResponse);

		void OnStatusChanged(StatusCode statusCode);

		void OnEvent(EventData eventData);
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public Dictionary<byte, object> Parameters;

		public object this[byte parameterCode]
		{
			get
			{
				object value;
				if (Parameters != null && Parameters.TryGetValue(parameterCode, out value))
					return value;
				return null;
			}
			set
			{
				if (Parameters == null)
					Parameters = new Dictionary<byte, object>();
				Parameters[parameterCode] = value;
			}
		}

		public override string ToString()
		{
			return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
		}
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key]
		{
			get
			{
				object value;
				Parameters.TryGetValue(key, out value);
				return value;
			}
			set { Parameters[key] = value; }
		}
	}

	/// <summary>Byte and packet counters of one direction of a peer.</summary>
	public class TrafficStats
	{
		public int TotalPacketBytes { get; internal set; }
		public int TotalPacketCount { get; internal set; }
	}

	/// <summary>Message counters of a peer, as the game sees them.</summary>
	public class TrafficStatsGameLevel
	{
		public int TotalIncomingMessageCount { get; internal set; }
		public int TotalOutgoingMessageCount { get; internal set; }
	}
}
