/*
 * A typed WWWBaseTask that deserializes a successful body into T and passes it to the success
 * callback. ProcessValidRequest first checks X-DATA for a success with no body. It then gunzips
 * the body when X-ZIPPED is "YES" and tries to parse T. If that fails, it parses the raw text as
 * TE, then as ErrorMessage, and reports the code through the error callback with status 200.
 */
using Game.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using Scripts.Utils;
using BattleMechs.Client;
using BattleMechs.Client.Message;

namespace Tasks
{
	public class WWWTask<T, TE> : WWWBaseTask where TE : ErrorMessage
	{
		private readonly Action<T> _onSuccessWithData;

		public WWWTask(Holder holder, Action<T> onSuccess, ErrorCallback onError, string url, byte[] postData, string contentType, Dictionary<string, string> aditionalHeaders) :
			base(holder, null, onError, url, postData, contentType, aditionalHeaders)
		{
			// A null callback becomes a no-op, so the success paths never need to check it.
			_onSuccessWithData = onSuccess ?? (_ => { });
		}

		protected override void ProcessValidRequest()
		{
			string mark;
			Www.responseHeaders.TryGetValue("X-DATA", out mark);

			if ("NO" == mark)
			{
				// Unlike the base class, this callback is invoked directly, guarded by the
				// holder check.
				if (_holder.SafeCheck())
				{
					_onSuccessWithData(default(T));
				}
			}
			else
			{
				Www.responseHeaders.TryGetValue("X-ZIPPED", out mark);

				string txt = Www.text;

				if ("YES" == mark)
				{
					txt = Decompress(Www.bytes);
				}

				object data = Deserialize<T>(txt);
				if (data != null)
				{
					if (_holder.SafeCheck())
					{
						_onSuccessWithData((T)data);
					}
				}
				else
				{
				    // TE is tried first, and the base ErrorMessage is the fallback when the body
				    // does not match TE.
				    var error = (ErrorMessage)Deserialize<TE>(Www.text);

                    if (error == null)
                    {
                        error = (ErrorMessage)Deserialize<ErrorMessage>(Www.text);
                    }

				    var enumType = default(BattleMechs.Client.Message.ResponseError);
				    if (error != null)
				    {
					    // A code missing from ResponseError, or a null code, makes Enum.Parse
					    // throw an ArgumentException (ArgumentNullException derives from it). In
					    // that case enumType keeps its default value.
					    try
					    {
						    enumType = (BattleMechs.Client.Message.ResponseError)Enum.Parse(typeof(BattleMechs.Client.Message.ResponseError), error.code);
					    }
					    catch (ArgumentException)
					    {
					    }
					}

					CallOnError(200, enumType, error);
				}
			}
		}

		/// <summary>
		/// Reads the gzip stream in 2048-byte chunks through one UTF-8 Decoder. The decoder keeps
		/// state between reads, so a multi-byte character split across two chunks is still decoded
		/// whole.
		/// </summary>
		private static string Decompress(byte[] dataIn)
		{
			var data = dataIn;

			// На самом деле, ответ либо в gzip либо вообще без сжатия
			using (var stream = new System.IO.MemoryStream(data))
			{
				using (var unzipper = new GZipInputStream(stream))
				{
					byte[] buf = new byte[2048];
					char[] chars = new char[2048];

					Decoder decoder = Encoding.UTF8.GetDecoder();

					StringBuilder sb = new StringBuilder();
					while (true)
					{
						int readBytes = unzipper.Read(buf, 0, buf.Length);
						if (readBytes == 0)
						{
							break;
						}

						int charCount = decoder.GetChars(buf, 0, readBytes, chars, 0);
						sb.Append(chars, 0, charCount);
					}

					var response = sb.ToString();
					return response;
				}
			}
		}
	}
}
