namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Error reply of the server; code holds a ResponseError name.
    /// </summary>
    public class ErrorMessage
    {
        public string error;
        public string code;
        public string message;
    }
}
