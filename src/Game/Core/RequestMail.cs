/*
 * Defines the three mail messages that HangarClient posts. They carry a state change with the
 * previous state, a raw Photon event received outside a peer operation, and a detected connection
 * loss. Each one uses immediate notification and an id generated from its type name, so listeners
 * can tell the kinds apart.
 */
using ExitGames.Client.Photon;
using Game.Mail;

namespace Game.Core
{
	public class HangarClientStateChanged : MailMessage
	{
		public HangarClientStateChanged(HangarClientState state, HangarClientState prevState): base (StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof (HangarClientStateChanged).ToString()))
		{
			State = state;
			PrevState = prevState;
		}

		public HangarClientState State{get; private set;}
		public HangarClientState PrevState{get; private set;}
	}

	public class HangarPhotonEventReceived : MailMessage
	{
		public HangarPhotonEventReceived(EventData eventData) : base (StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof (HangarPhotonEventReceived).ToString()))
		{
			EventData = eventData;
		}

		public EventData EventData{get; private set;}
	}

	public class HangarClientConnectionLost: MailMessage
	{
		public HangarClientConnectionLost(): base (StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof (HangarClientConnectionLost).ToString()))
		{
		}
	}
}
