/*
 * Immediate-notification mail carrying the new reachability flag, posted by ConnectionChecker
 * whenever it flips.
 */
using Game.Mail;

public class NetworkReachabilityChanged : MailMessage
{
	public NetworkReachabilityChanged(bool reachable)
		: base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(NetworkReachabilityChanged).ToString()))
	{
		Reachable = reachable;
	}

	public bool Reachable { get; private set; }
}
