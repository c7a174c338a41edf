/*
 * Builds request headers and checks response signatures for the task classes. GetHeaders adds
 * content type, cache, client version, OS and session headers, plus an X-SIGNATURE when the body
 * is non-empty. IsSignatureValid recomputes the signature over a response body and compares it
 * with the response's X-SIGNATURE header. Both use HMAC-MD5 keyed with the UTF-8 bytes of four
 * build configuration values joined in order, written as lowercase hex.
 */
using BattleMechs.Client;
using Game.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Tasks
{
	public class WWWUtils
	{
		public static bool IsSignatureValid(WWW response)
		{
			string clientSign = null;
			response.responseHeaders.TryGetValue("X-SIGNATURE", out clientSign);
			if (string.IsNullOrEmpty(clientSign))
			{
				return false;
			}
			var serverSign = getSignature(response.bytes);

			// The header is lowercased because the computed hex is lowercase. For example, a
			// header "AB12…" matches a computed "ab12…".
			return String.Equals(clientSign.ToLower(), serverSign);
		}

		public static Dictionary<string, string> GetHeaders(byte[] data, string contentType, Dictionary<string, string> aditionalHeaders)
		{
			// A given dictionary is filled in place. Dictionary.Add throws if it already holds any
			// added key other than Content-Type.
			var headers = aditionalHeaders ?? new Dictionary<string, string>();

			if (!headers.Keys.Contains("Content-Type"))
				headers.Add("Content-Type", contentType);

			headers.Add("Cache-Control", "no-cache");
			headers.Add("X-ClientVersion", NetworkManager.instance.gameVersion);
			headers.Add("X-OS", SystemInfo.operatingSystem);
			if (!string.IsNullOrEmpty(AbstractResource.SessionId))
			{
				headers.Add("X-RestSession", AbstractResource.SessionId);
			}

			if (data != null && data.Length != 0)
			{
				headers.Add("X-SIGNATURE", getSignature(data));
			}

			return headers;
		}

		private static string getSignature(byte[] data)
		{
			var hmac = new HMACMD5(getKey());
			var hash = hmac.ComputeHash(data);

			return ByteArrayToHexString(hash);
		}

		private static string ByteArrayToHexString(byte[] ba)
		{
			StringBuilder hex = new StringBuilder(ba.Length * 2);
			foreach (byte b in ba)
				hex.AppendFormat("{0:x2}", b);
			return hex.ToString();
		}

		private static byte[] getKey()
		{
			return GetBytes(getFirst() + getSecond() + getThird() + getFourth());
		}

		public static byte[] GetBytes(string str)
		{
			if (String.IsNullOrEmpty(str))
				return null;

			return System.Text.Encoding.UTF8.GetBytes(str);
		}

		private static string getFirst()
		{
			return BuildSettings.BuildInfo.CurrentConfig.ProfileA;
		}

		private static string getSecond()
		{
			return BuildSettings.BuildInfo.CurrentConfig.ProfileB;
		}
		private static string getThird()
		{
			return BuildSettings.BuildInfo.CurrentConfig.ProfileC;
		}
		private static string getFourth()
		{
			return BuildSettings.BuildInfo.CurrentConfig.ProfileD;
		}
	}
}
