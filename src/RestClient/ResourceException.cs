/*
 * Carries the status, error code and error message of a failed request; no message text is passed
 * to the Exception base.
 */
using System;
using BattleMechs.Client.Message;

namespace RestClient
{
	public class ResourceException : Exception
	{
		public ResponseError Code;
		public int Status;
		public ErrorMessage ErrorMessage;

		public ResourceException(int status, ResponseError code, ErrorMessage message)
		{
			Code = code;
			Status = status;
			ErrorMessage = message;
		}
	}
}
