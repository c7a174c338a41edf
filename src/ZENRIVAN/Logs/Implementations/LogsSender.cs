/*
 * SendLogFile has an empty body, so calling it does nothing.
 */
namespace ZENRIVAN.Logs.Implementations
{
  public class LogsSender
  {
    public static void SendLogFile(int sessionOffset = 0)
    {
    }
  }
}
