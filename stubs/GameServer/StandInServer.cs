// Stand-in for the game's servers: the profile REST API (XML over HTTP, answered with X-SIGNATURE,
// X-ZIPPED and X-DATA headers) and the hangar server reached through Photon operations. A plain
// loopback server on 127.0.0.1 that keeps no game rules: each route is answered with the reply
// file kept for it in the replies folder the run gives (see README.md), or with an error reply;
// an event file kept beside a hangar route's reply is pushed to the peer after that route's answer;
// the body of the last request each route took is kept, for a test to read what the client sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Reply files, by route (the URL path under the API URL, e.g. "login/byidentity"):
	///   route.xml          REST reply, sent as it is (an empty file answers X-DATA: NO, with a one-line body);
	///   route.zipped.xml   REST reply, sent gzipped with X-ZIPPED: YES;
	///   route.NNN.xml      REST reply sent with HTTP status NNN (e.g. 409 with an error message);
	///   route.bin          hangar reply (protobuf bytes) with return code 0;
	///   route.NNN.bin      hangar reply with return code NNN (the bytes hold the error message);
	///   route.event.bin    hangar event pushed to the peer after the route is answered: the bytes
	///                      of a chat channel message envelope (event 198, parameter 255);
	///   route.event.NNN.bin  hangar notification of type NNN pushed after the route is answered
	///                      (event 198, the type under parameter 254, the bytes under 245).
	/// A route with no file gets 404 over REST and return code 404 with no data over Photon.
	/// "${SERVER_HOST}" and "${SERVER_PORT}" in a text reply become this server's host and port.
	/// </summary>
	public sealed class StandInServer : IDisposable
	{
		public const string Host = "127.0.0.1";
		/// <summary>URL path prefix under which the Photon peer stand-in sends hangar operations.</summary>
		public const string HangarPrefix = "_hangar/";

		private readonly string[] _folders;
		private readonly byte[] _key;
		private readonly HttpListener _listener;
		private readonly Thread _thread;

		public int Port { get; }

		/// <summary>The body of the last request each route took (a hangar route under HangarPrefix), as the client sent it.</summary>
		public readonly ConcurrentDictionary<string, byte[]> Received = new ConcurrentDictionary<string, byte[]>();

		/// <summary>The URL to give the build config as its profile API URL.</summary>
		public string ApiUrl => $"http://{Host}:{Port}";

		/// <summary>The folder of replies that a new player's start needs, shipped with the stand-in.</summary>
		public static string ShippedReplies => Path.Combine(AppContext.BaseDirectory, "GameServer", "Replies");

		/// <summary>
		/// Starts a server answering from the given folders (the first that holds a route's reply
		/// wins) and signing every REST reply with HMAC-MD5 keyed with signingKey.
		/// </summary>
		public static StandInServer Start(string repliesFolder, string signingKey, params string[] moreFolders)
		{
			var folders = new List<string> { repliesFolder };
			if (moreFolders != null)
				folders.AddRange(moreFolders);
			return new StandInServer(folders.ToArray(), signingKey);
		}

		private StandInServer(string[] folders, string signingKey)
		{
			_folders = folders;
			_key = Encoding.UTF8.GetBytes(signingKey ?? string.Empty);

			HttpListener listener = null;
			int port = 0;
			for (int attempt = 0; listener == null; attempt++)
			{
				port = FreePort();
				var candidate = new HttpListener();
				candidate.Prefixes.Add($"http://{Host}:{port}/");
				try
				{
					candidate.Start();
					listener = candidate;
				}
				catch (HttpListenerException) when (attempt < 10)
				{
					candidate.Close();
				}
			}
			_listener = listener;
			Port = port;

			_thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer:" + Port };
			_thread.Start();
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			try
			{
				_listener.Stop();
				_listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var response = context.Response;
			try
			{
				// The request body is kept as the route's last (Received) and acted on by no game rule.
				string route = context.Request.Url.AbsolutePath.Trim('/');
				using (var sink = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(sink);
					Received[route] = sink.ToArray();
				}
				if (route.StartsWith(HangarPrefix, StringComparison.Ordinal))
					AnswerHangar(route.Substring(HangarPrefix.Length), response);
				else
					AnswerRest(route, response);
			}
			catch (Exception)
			{
				response.StatusCode = 500;
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		private void AnswerRest(string route, HttpListenerResponse response)
		{
			byte[] body;
			bool zipped = false;
			int status = 200;

			string file = FindReply(route, ".xml", out int fileStatus);
			if (file == null)
			{
				status = 404;
				body = Encoding.UTF8.GetBytes("404 no reply kept for " + route);
			}
			else
			{
				status = fileStatus;
				zipped = file.EndsWith(".zipped.xml", StringComparison.Ordinal);
				body = Encoding.UTF8.GetBytes(Fill(File.ReadAllText(file, Encoding.UTF8)));
				if (body.Length == 0)
				{
					// A reply with no data still carries a body: the client refuses an empty one.
					response.AddHeader("X-DATA", "NO");
					body = Encoding.UTF8.GetBytes("\n");
				}
				else if (zipped)
					body = GZip(body);
			}

			response.StatusCode = status;
			response.ContentType = "application/xml; charset=utf-8";
			if (zipped)
				response.AddHeader("X-ZIPPED", "YES");
			response.AddHeader("X-SIGNATURE", Sign(body));
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>
		/// A hangar operation: the reply carries its return code in the X-RETURN-CODE header and
		/// the reply's bytes as its body; an event kept for the route rides along in X-EVENT
		/// (base64 bytes) and, for a notification, X-EVENT-TYPE.
		/// </summary>
		private void AnswerHangar(string route, HttpListenerResponse response)
		{
			string file = FindReply(route, ".bin", out int returnCode);
			byte[] body = Array.Empty<byte>();
			if (file == null)
			{
				returnCode = 404;
			}
			else
			{
				body = File.ReadAllBytes(file);
				if (returnCode == 200)
					returnCode = 0;
			}

			response.StatusCode = 200;
			response.ContentType = "application/octet-stream";
			response.AddHeader("X-RETURN-CODE", returnCode.ToString());
			string eventFile = FindReply(route + ".event", ".bin", out int eventType);
			if (eventFile != null)
			{
				response.AddHeader("X-EVENT", Convert.ToBase64String(File.ReadAllBytes(eventFile)));
				if (!eventFile.EndsWith(".event.bin", StringComparison.Ordinal))
					response.AddHeader("X-EVENT-TYPE", eventType.ToString());
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>
		/// The reply file kept for the route, or null; status is the NNN of a "route.NNN.ext"
		/// file and 200 otherwise.
		/// </summary>
		private string FindReply(string route, string extension, out int status)
		{
			status = 200;
			if (route.Length == 0 || route.Contains(".."))
				return null;

			foreach (string folder in _folders)
			{
				if (string.IsNullOrEmpty(folder))
					continue;
				string stem = Path.Combine(folder, route.Replace('/', Path.DirectorySeparatorChar));
				if (File.Exists(stem + extension))
					return stem + extension;
				if (extension == ".xml" && File.Exists(stem + ".zipped.xml"))
					return stem + ".zipped.xml";

				string dir = Path.GetDirectoryName(stem);
				if (!Directory.Exists(dir))
					continue;
				string prefix = Path.GetFileName(stem) + ".";
				foreach (string candidate in Directory.GetFiles(dir, prefix + "*" + extension))
				{
					string middle = Path.GetFileName(candidate);
					middle = middle.Substring(prefix.Length, middle.Length - prefix.Length - extension.Length);
					if (int.TryParse(middle, System.Globalization.NumberStyles.None, null, out int code))
					{
						status = code;
						return candidate;
					}
				}
			}
			return null;
		}

		private string Fill(string text)
		{
			return text.Replace("${SERVER_HOST}", Host).Replace("${SERVER_PORT}", Port.ToString());
		}

		private string Sign(byte[] body)
		{
			using (var hmac = new HMACMD5(_key))
			{
				byte[] hash = hmac.ComputeHash(body);
				var hex = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
					hex.AppendFormat("{0:x2}", b);
				return hex.ToString();
			}
		}

		private static byte[] GZip(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var gzip = new GZipStream(output, CompressionLevel.Optimal, true))
					gzip.Write(data, 0, data.Length);
				return output.ToArray();
			}
		}
	}
}
