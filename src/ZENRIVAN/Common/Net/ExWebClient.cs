using System;
using System.Net;

namespace ZENRIVAN.Common.Net
{
	/// <summary>A web client whose requests give up after Timeout milliseconds.</summary>
	public class ExWebClient : WebClient
	{
		public int Timeout { get; set; } = 100000;

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			if (request != null)
				request.Timeout = Timeout;
			return request;
		}
	}
}
