/*
 * Mail message with no data, built by the base default constructor; its type alone identifies it.
 */
namespace Game.Mail {
  public class KingOfTheHillMatchConnectedMessage : MailMessage {}
}
