/*
 * Wraps one HTTP request made with Unity's WWW as a task. The constructor starts the request with
 * headers from WWWUtils. OnUpdate waits until the request is done or the timeout passes, and OnEnd
 * turns the outcome into a callback. The status comes from the first run of digits in the error
 * text, or is 200 when there is no error. A 200 needs a non-empty body and a valid signature
 * before ProcessValidRequest runs. Callbacks are delivered through the Holder, and failing
 * statuses are reported to analytics.
 */
using Game.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Scripts.Utils;
using BattleMechs.Client;

namespace Tasks
{
	public class WWWBaseTask : BaseTask
	{
		protected WWW Www;

		protected Holder _holder;
		private readonly ErrorCallback _onError;

		private readonly Action _onSuccess;
		protected string _url;

		/// <summary>
		/// Measured in seconds against the Time.time recorded in OnBegin. Once it passes, the task
		/// completes even though the request is not done, and OnEnd then reports a connection
		/// error.
		/// </summary>
		protected readonly float WwwTaskTimeout = 300.0f;
		private float _startTime;

		public WWWBaseTask(Holder holder, Action onSuccess, ErrorCallback onError, string url, byte[] bytesData, string contentType, Dictionary<string, string> aditionalHeaders)
			: base()
		{
			_url = url;
			Www = new WWW(url, bytesData, WWWUtils.GetHeaders(bytesData, contentType, aditionalHeaders));

			_holder = holder;
			_onSuccess = onSuccess;
			_onError = onError;
			
		}

	    protected override void OnBegin()
		{
			_startTime = Time.time;
		}

	    protected override void OnEnd()
	    {
		    base.OnEnd();

		    // Reached on timeout and also when the manager breaks the task. An unfinished request
		    // is reported as CONNECTION with status 0.
		    if (Www == null || !Www.isDone)
		    {
			    CallOnError(0, BattleMechs.Client.Message.ResponseError.CONNECTION, null);
			    return;
		    }

			//Проверка ошибок коннекта
			int status;
		    if (!string.IsNullOrEmpty(Www.error))
		    {
			    // Example: an error text of "404 Not Found" gives status 404. A text with no
			    // digits gives a DEFAULT error with status 0.
			    var match = Regex.Match(Www.error, @"([0-9]+).*");
			    if (!match.Success)
			    {
				    CallOnError(0, BattleMechs.Client.Message.ResponseError.DEFAULT, null);
				    return;
			    }

			    status = int.Parse(match.Groups[1].Value);
			}
		    else
		    {
			    status = 200;
		    }

		    switch (status)
		    {
			    case 200:
				    // An empty body, or an X-SIGNATURE header that does not match the body's HMAC,
				    // turns a 200 into INCORRECT_DICTIONARY. That case is logged to analytics
				    // here, because the check below skips 200.
				    if (string.IsNullOrEmpty(Www.text) || !WWWUtils.IsSignatureValid(Www))
				    {
						AnalyticsUtils.ProfileServerRequestError(Www.url, status);
						CallOnError(status, BattleMechs.Client.Message.ResponseError.INCORRECT_DICTIONARY, null);
				    }
				    else
				    {
					    ProcessValidRequest();
				    }
				    break;
			    case 404:
				    CallOnError(status, BattleMechs.Client.Message.ResponseError.PAGE_NOT_FOUND, null);
				    break;
			    case 401:
				    CallOnError(status, BattleMechs.Client.Message.ResponseError.UNAUTHORISED, null);
				    break;
			    case 403:
				    CallOnError(status, BattleMechs.Client.Message.ResponseError.FORBIDDEN, null);
				    break;
			    case 400:
			    case 409:
					// For 400 and 409 the body is read as an XML ErrorMessage. If parsing fails,
					// the callback receives null.
					var error = (BattleMechs.Client.Message.ErrorMessage)Deserialize<BattleMechs.Client.Message.ErrorMessage>(Www.text);

					CallOnError(status, BattleMechs.Client.Message.ResponseError.MESSAGE_CONTAINS_ERROR, error);
				    break;
			    default:
				    CallOnError(status, BattleMechs.Client.Message.ResponseError.DEFAULT, null);
				    break;
		    }

		    if (status != 200)
		    {
			    AnalyticsUtils.ProfileServerRequestError(Www.url, status);
		    }
	    }

	    protected virtual void ProcessValidRequest()
	    {
		    string mark;
		    Www.responseHeaders.TryGetValue("X-DATA", out mark);

		    // An X-DATA value of "NO" means success with no body. Any other value, including a
		    // missing header, treats the body as an ErrorMessage even though the status is 200.
		    if ("NO" == mark)
		    {
			    _holder.SafeDeliver(() => { _onSuccess.SafeInvoke(); });
			}
		    else
		    {
			    var error = (BattleMechs.Client.Message.ErrorMessage)Deserialize<BattleMechs.Client.Message.ErrorMessage>(Www.text);
			    // An unreadable body, or a code that ResponseError does not define, keeps the default value.
			    var enumType = default(BattleMechs.Client.Message.ResponseError);
			    if (error != null && error.code != null && Enum.IsDefined(typeof(BattleMechs.Client.Message.ResponseError), error.code))
				    enumType = (BattleMechs.Client.Message.ResponseError)Enum.Parse(typeof(BattleMechs.Client.Message.ResponseError), error.code);

                CallOnError(200, enumType, error);
		    }
	    }

		protected virtual void CallOnError(int status, BattleMechs.Client.Message.ResponseError error, BattleMechs.Client.Message.ErrorMessage errorMessage)
		{
			// Delivery is deferred through the holder. A null handler is skipped inside the
			// delivered action, so the error callback is optional.
			_holder.SafeDeliver(() =>
			{
				if (_onError != null)
				{
					_onError(status, error, errorMessage);
				}
			});
		}

		protected override UpdateResult OnUpdate()
		{
			if (Www.isDone)
			{
				return UpdateResult.Complete;
			}

			if ((Time.time - _startTime) > WwwTaskTimeout)
			{
				return UpdateResult.Complete;
			}

			return UpdateResult.Waiting;
		}

		/// <summary>
		/// Returns the input unchanged when T is string. Returns null for an empty body, for XML
		/// whose root does not match T, and for any parse exception. Callers cast the object result
		/// themselves.
		/// </summary>
		protected object Deserialize<T>(string input)
		{
			if (typeof(T) == typeof(string))
				return input;

			if (input.Length == 0)
				return null;

			object result = null;

			try
			{
				Type outputType = typeof(T);
				XmlSerializer serializer = new XmlSerializer(outputType);

				using (StringReader stringReader = new StringReader(input))
				using (XmlReader reader = XmlReader.Create(stringReader))
				{
					if (serializer.CanDeserialize(reader))
					{
						result = serializer.Deserialize(reader);
					}
				}
			}
			catch (Exception)
			{
			}

			return result;
		}
	}
}
