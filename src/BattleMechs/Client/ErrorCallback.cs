/*
 * Signature for failure handlers: an integer status, a ResponseError code and an ErrorMessage.
 */
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public delegate void ErrorCallback(int status, ResponseError code, ErrorMessage message);
}
