/*
 * Turns incoming string callbacks into HelpshiftStatusMailMessage mail and hands each to
 * MailMessenger.AddMessageToInbox, passing the payload through as Data. Session start and end, new
 * conversation, user reply and survey completion each map to their own status. Every
 * notification-count callback maps to ReceivedAnswer and carries the count as text, which
 * HelpshiftMessagesGameObjectSwitcher parses as an int.
 */
using Game.Mail;
using UnityEngine;

public class HelpshiftEventListener : MonoBehaviour 
{

    public void helpshiftSessionBegan(string json)
    {        
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.SessionStarted, json));
    }

    public void helpshiftSessionEnded(string json)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.SessionEnded, json));
    }

    public void newConversationStarted(string newConversationMessage)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.ConversationStarted, newConversationMessage));
    }

    public void userRepliedToConversation(string newMessage)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.UserReplied, newMessage));
    }

    /// <summary>
    /// Survey completion is reported as TaskCompleted.
    /// </summary>
    public void userCompletedCustomerSatisfactionSurvey(string json)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.TaskCompleted, json));
    }

    public void getNotificationCountFromRemote(int count)
    {
        // The int is turned into its decimal string, so its payload has the same form as the other
        // count callbacks.
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.ReceivedAnswer, count.ToString()));
    }

    public void didReceiveNotificationCount(string count)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.ReceivedAnswer, count));
    }

    public void didReceiveNotification(string count)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.ReceivedAnswer, count));
    }

    public void didReceiveInAppNotificationCount(string count)
    {
        MailMessenger.AddMessageToInbox(new HelpshiftStatusMailMessage(HelpshiftStatusMailMessage.HelpshiftStatus.ReceivedAnswer, count));
    }

    /// <summary>
    /// Metadata updates are accepted and ignored.
    /// </summary>
    public void updateMetaData(string json)
    {
    }
}
