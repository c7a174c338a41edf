using System;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;

namespace ZENRIVAN.ResourceSystem.Infrastructure
{
	/// <summary>Downloads a file from a URL to a local path.</summary>
	public interface IFileLoader
	{
		void LoadFile(string url, string path, OnProgress onProgress, Action<SimpleResponse> onResponse);
	}
}
