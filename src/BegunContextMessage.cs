/*
 * An immediate-notification mail message that carries the Type of a context that has begun.
 */
using System;
using Game.Mail;

public class BegunContextMessage : MailMessage
{
	public BegunContextMessage(Type contextType) : base(StorageType.IMMEDIATE_NOTIFICATION)
	{
		ContextType = contextType;
	}

	public Type ContextType { get; private set; }
}
