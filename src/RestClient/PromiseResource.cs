/*
 * Promise-based versions of the resource helpers: each GET or POST wraps the base Execute call in
 * an RSG promise that resolves with the parsed reply or rejects with a ResourceException. Each
 * promise stays in _promises from creation until it settles, and Dispose cancels whatever is still
 * pending.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Scripts.Utils;
using RSG;
using Tasks;

namespace RestClient
{
	public class PromiseResource : AbstractResource, IDisposable
	{
		public PromiseResource(string folder) : base(folder) { }

		protected Promise<T> DoGet<T>(string command)
		{
			return DoGet<T>(command, null);
		}

		protected Promise<T> DoGet<T>(string command, string parameter)
		{
			Promise<T> promise = Register(new Promise<T>());
			promise.Finally(() => Release(promise));
			if(!string.IsNullOrEmpty(parameter))
			{
				// A non-empty parameter becomes an extra path segment, e.g. command 'price' with
				// parameter '500' requests price/500 under _url.
				command = string.Format("{0}/{1}", command, parameter);
			}
			// A GET sends a null body and no extra headers.
			Execute<T, ErrorMessage>(null, string.Format("{0}/{1}", _url, command), "application/xml", null, retVal =>
			{
				promise.Resolve(retVal);
			},
			(status, code, message) =>
			{
				promise.Reject(new ResourceException(status, code, message));
			});
			return promise;
		}
			
		protected IPromise<T> DoPost<T>(string resource, object paramObject, string contentType = "application/xml", Dictionary<string, string> aditionalHeaders = null )
		{
			// The object is serialized and converted to bytes; this overload uses ErrorMessage as
			// the error type.
			byte[] postBody = WWWUtils.GetBytes(AbstractResource.Serialize(paramObject));
			return DoPost<T, ErrorMessage>(resource, postBody, contentType, aditionalHeaders);
		}

		protected IPromise<T> DoPost<T, TE>(string resource, object paramObject, string contentType = "application/xml", Dictionary<string, string> aditionalHeaders = null ) where TE : ErrorMessage
		{
			byte[] postBody = WWWUtils.GetBytes(AbstractResource.Serialize(paramObject));
			return DoPost<T, TE>(resource, postBody, contentType, aditionalHeaders);
		}

		protected IPromise<T> DoPost<T, TE>(string resource, byte[] postBody, string contentType = "application/xml", Dictionary<string, string> aditionalHeaders = null) where TE : ErrorMessage
		{
			Promise<T> promise = Register(new Promise<T>());
			// Release runs on resolve or reject, so only unsettled promises remain in _promises.
			promise.Finally(() => Release(promise));

			Execute<T, TE>(postBody, string.Format("{0}/{1}", _url, resource), contentType, aditionalHeaders, retVal =>
				{
					promise.Resolve(retVal);
				},
				(s, c, m) =>
				{
					promise.Reject(new ResourceException(s, c, m));
				});
			return promise;
		}

		void Release(ICancelable promise)
		{
			_promises.Remove(promise);
		}

		readonly List<ICancelable> _promises = new List<ICancelable>();

		protected Promise<T> Register<T>(Promise<T> promise)
		{
			_promises.Add(promise);
			return promise;
		}

		public void Dispose()
		{
			_promises.Foreach(x => x.Cancel());
			_promises.Clear();
		}
	}
}
