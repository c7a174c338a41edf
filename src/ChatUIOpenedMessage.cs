/*
 * Carries whether the chat UI is open, and its width, as an immediate-notification mail message
 * whose id is generated from the type name.
 */
using Game.Core;
using Game.Mail;

public class ChatUIOpenedMessage : MailMessage
{
    public bool IsOpened;
    public float ChatWidth;

    public ChatUIOpenedMessage(bool isOpened, float chatWidth = 0.0f) 
        : base(StorageType.IMMEDIATE_NOTIFICATION, 
               GenMessageId(typeof(ChatUIOpenedMessage).ToString()))
    {
        IsOpened = isOpened;
        ChatWidth = chatWidth;
    }
}
