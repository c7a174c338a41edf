/*
 * Immutable holder for a failed request's status code, ResponseError and ErrorMessage, the same
 * three values an ErrorCallback receives.
 */
using BattleMechs.Client.Message;

namespace Game.Cache {
    public class ErrorData {
        public int Code { get; private set; }
        public ResponseError Error { get; private set; }
        public ErrorMessage Message { get; private set; }

        public ErrorData(int code, ResponseError error, ErrorMessage message) {
            Code = code;
            Error = error;
            Message = message;
        }
    }
}
