using System;

namespace ZENRIVAN.Common.Extensions
{
	public static class UriExtensions
	{
		/// <summary>The (unescaped) value of a query parameter, or null when the URI has none by that name.</summary>
		public static string GetUrlParam(this Uri uri, string name)
		{
			string query = uri.Query;
			if (string.IsNullOrEmpty(query))
				return null;
			foreach (string pair in query.TrimStart('?').Split('&'))
			{
				int equals = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
				if (key == name)
					return equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
			}
			return null;
		}
	}
}
