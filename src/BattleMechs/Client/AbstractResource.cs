/*
 * Base for client API resources: each instance is tied to a folder and sends requests either
 * through the hangar client, keyed by a message id, or as HTTP calls under the REST API URL. HTTP
 * requests serialize the parameter object to XML, wrap it in a WWW task queued on the tasks
 * manager, and return a holder at once. Typed responses then pass through CatchAdditionalData
 * after the caller's callback, which raises the static OnResponse event and forwards any
 * notifications to the mail inbox. Identity, player and session values are static and shared by
 * every resource, and any non-empty SessionId counts as authorised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.GZip;
using System.IO;
using Tasks;
using Game.Core;
using Game.Mail;
using Scripts.Utils;

namespace BattleMechs.Client
{
    public class AbstractResource
    {

        public static string IdentityType;
        public static string IdentityId;
        public static string IdentityTicket;
        public static string PushId;

        /// <summary>
        /// Raised for each typed HTTP response that is an AbstractMessage, after the caller's own
        /// success handler; the hangar-client path does not raise it.
        /// </summary>
        public static event Action<BattleMechs.Client.Message.AbstractMessage> OnResponse;

        /// <summary>
        /// Picks the transport for every DoSendRequest call on every resource; it is read per call,
        /// so changing it affects only later requests.
        /// </summary>
        public static bool photonProxyEnabled{get; set;}

        /// <summary>
        /// Base address for HTTP calls, fixed in the constructor; resource paths are appended to it
        /// as "&lt;_url&gt;/&lt;resource&gt;".
        /// </summary>
        protected string _url;
        private string _folder;
        private static string _playerId;
        private static string _sessionId;

        public AbstractResource(string folder)
        {
            _folder = folder;

            // Example: folder "mech" gives "<API_URL>/mech"; a null or empty folder uses API_URL
            // alone, so resource paths sit directly under the API root.
            if (!string.IsNullOrEmpty(_folder))
                _url = string.Format("{0}/{1}", RestApiClient.API_URL, _folder);
            else
                _url = RestApiClient.API_URL;
        }

        protected Holder DoSendRequest(string resource, object paramObject, Action onSuccess, ErrorCallback onError)
        {
            if (photonProxyEnabled)
            {
                // The message id mirrors the HTTP path relative to the API root: folder "mech" and
                // resource "list" give "mech/list", and an empty folder gives just "list".
                string messageId = string.IsNullOrEmpty(_folder) ? resource : _folder + "/" + resource;
                return ApplicationContext.HangarClient.Request(messageId, paramObject, onSuccess, onError, false);
            }
            else
            {
                // The untyped HTTP path always posts, serializing paramObject as the body.
                return DoPost(resource, paramObject, onSuccess, onError);
            }
        }

        protected Holder DoSendRequest<T>(string resource, object paramObject, Action<T> onSuccess, ErrorCallback onError)
        {
            if (photonProxyEnabled)
            {
                string messageId = string.IsNullOrEmpty(_folder) ? resource : _folder + "/" + resource;
                return ApplicationContext.HangarClient.Request<T>(messageId, paramObject, onSuccess, onError, false);
            }
            else
            {
                // Typed HTTP path: a null paramObject turns the call into a bodyless GET of the
                // same resource path; otherwise the object is posted as XML.
                if(paramObject != null)
                    return DoPost<T>(resource, paramObject, onSuccess, onError);
                else
                    return DoGet<T>(resource, onSuccess, onError);
            }
        }

        protected string Folder
        {
            get{ return _folder; }
        }

        public static string PlayerId
        {
            get{ return _playerId; }
            set { _playerId = value; }
        }

        public static string SessionId
        {
            get{ return _sessionId; }
            set { _sessionId = value; }
        }

        public static bool IsAuthorised
        {
            get { return !string.IsNullOrEmpty(SessionId); }
        }

        protected Holder DoGet<T>(string command, Action<T> action, ErrorCallback onError)
        {
            return DoGet(command, null, action, onError);
        }

        /// <summary>
        /// Example: command "item" with parameter "42" requests "&lt;_url&gt;/item/42"; an empty
        /// parameter requests "&lt;_url&gt;/item". Error bodies are read as the base ErrorMessage
        /// type.
        /// </summary>
        protected Holder DoGet<T>(string command, string parameter, Action<T> action, ErrorCallback onError)
        {
            if (!string.IsNullOrEmpty(parameter))
                command = string.Format("{0}/{1}", command, parameter);

            return Execute<T, BattleMechs.Client.Message.ErrorMessage>(
                null,
                string.Format("{0}/{1}", _url, command),
                "application/xml",
                null,
                action,
                onError);
        }

        /// <summary>
        /// Errors are parsed as the base ErrorMessage; the TE overload below lets a resource name a
        /// more specific error message type.
        /// </summary>
        protected Holder DoPost<T>(string resource, object paramObject, Action<T> action, ErrorCallback onError)
        {
            byte[] body = WWWUtils.GetBytes(Serialize(paramObject));
            return Execute<T, BattleMechs.Client.Message.ErrorMessage>(
                body,
                string.Format("{0}/{1}", _url, resource),
                "application/xml",
                null,
                action,
                onError);
        }

        protected Holder DoPost<T, TE>(string resource, object paramObject, Action<T> action, ErrorCallback onError) 
            where TE : BattleMechs.Client.Message.ErrorMessage
        {
            byte[] body = WWWUtils.GetBytes(Serialize(paramObject));
            return Execute<T, TE>(
                body,
                string.Format("{0}/{1}", _url, resource),
                "application/xml",
                null,
                action,
                onError);
        }

        protected Holder DoPost(string resource, object paramObject, Action action, ErrorCallback onError)
        {
            byte[] body = WWWUtils.GetBytes(Serialize(paramObject));
            return Execute(
                body,
                string.Format("{0}/{1}", _url, resource),
                "application/xml",
                null,
                action,
                onError);
        }


        /// <summary>
        /// Raw variant: the caller supplies body bytes, content type and extra headers, and nothing
        /// is serialized here.
        /// </summary>
        protected Holder DoPost<T>(string resource, byte[] postBody, string contentType, Dictionary<string,string> aditionalHeaders, Action<T> action, ErrorCallback onError)
        {
            return Execute<T, BattleMechs.Client.Message.ErrorMessage>(
                postBody,
                string.Format("{0}/{1}", _url, resource),
                contentType,
                aditionalHeaders,
                action,
                onError);
        }

        /// <summary>
        /// Runs as the last handler of each typed success chain built by Execute&lt;T,TE&gt;, so it
        /// sees the same response object the caller received. A triggered-offer mail is added only
        /// when the notification list is non-null and non-empty.
        /// </summary>
        private void CatchAdditionalData<T>(T data)
        {
            var respMsg = data as BattleMechs.Client.Message.AbstractMessage;
            if (respMsg != null)
            {
                OnResponse.SafeInvoke(respMsg);
            }

            var notifyResp = data as BattleMechs.Client.Message.INotificationMessage;
            if (notifyResp != null)
            {
                var notifications = notifyResp.GetNotifications();
                if(notifications != null && notifications.Count > 0)
                    MailMessenger.AddMessageToInbox(new TriggeredOfferMailMessage(notifications));
            }
        }

        protected Holder Execute<T, TE>(byte[] body, string url, string contentType, Dictionary<string, string> aditionalHeaders, Action<T> onSuccess, ErrorCallback onError)
            where TE : BattleMechs.Client.Message.ErrorMessage
        {
            // Appending keeps the caller's handler first in the chain; with a null onSuccess the
            // chain holds only CatchAdditionalData.
            onSuccess += CatchAdditionalData;

            // The same holder instance is passed to the task and returned to the caller.
            var holder = new SimpleHolder();
            ApplicationContext.TasksManager.Add(new WWWTask<T, TE>(holder, onSuccess, onError, url, body, contentType, aditionalHeaders));
            return holder;
        }

        /// <summary>
        /// Untyped counterpart: no response type is parsed and CatchAdditionalData is not attached,
        /// so OnResponse is not raised for these calls.
        /// </summary>
        protected Holder Execute(byte[] body, string url, string contentType, Dictionary<string, string> aditionalHeaders, Action onSuccess, ErrorCallback onError)
        {
            var holder = new SimpleHolder();
            ApplicationContext.TasksManager.Add(new WWWBaseTask(holder, onSuccess, onError, url, body, contentType, aditionalHeaders));
            return holder;
        }

        /// <summary>
        /// A null callback means the error is dropped without any further action.
        /// </summary>
        protected void CallOnError(ErrorCallback onError, int status, BattleMechs.Client.Message.ResponseError error, BattleMechs.Client.Message.ErrorMessage errorMessage)
        {
            if (onError != null)
            {
                onError(status, error, errorMessage);
            }
        }

        public static string Serialize(object subject)
        {
            // The serializer is built from the runtime type, so a derived object is written with
            // its own members and root element.
            var serializer = new XmlSerializer(subject.GetType());
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding the
            // xsi and xsd namespace declarations to the root element.
            ns.Add(string.Empty, string.Empty);

            var stream = new Utf8StringWriter();
            serializer.Serialize(stream, subject, ns);
            return stream.ToString();
        }

        /// <summary>
        /// When T is string the raw input is returned unchanged, checked before the length test.
        /// Otherwise the result is null for empty input, for XML whose root does not match T, or
        /// when parsing throws, since every exception is swallowed.
        /// </summary>
        public static object Deserialize<T>(string input)
        {
            object deserialized = null;

            if (typeof(T) == typeof(string))
            {
                return input;
            }

            if (input.Length == 0)
            {
                return deserialized;
            }
            try
            {
                Type type = typeof(T);
                XmlSerializer serializer = new XmlSerializer(type);

                using (var textReader = new StringReader(input))
                {
                    using (var xmlReader = System.Xml.XmlReader.Create(textReader))
                    {
                        // CanDeserialize checks the root element against what the serializer
                        // expects for T, so a mismatch yields null rather than an exception.
                        if (serializer.CanDeserialize(xmlReader))
                        {
                            deserialized = serializer.Deserialize(xmlReader);
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            return deserialized;
        }

        /// <summary>
        /// Reads the gzip stream in 2048-byte blocks; one Decoder is kept across reads so a
        /// multibyte UTF-8 character split between two blocks is still joined correctly.
        /// </summary>
        private string Decompress(byte[] dataIn)
        {
            byte[] bytes = dataIn;
            MemoryStream memory = new MemoryStream(bytes);
            GZipInputStream gzip = new GZipInputStream(memory);

            const int size = 2048;
            byte[] buffer = new byte[size];
            char[] chars = new char[size];
            System.Text.Decoder decoder = Encoding.UTF8.GetDecoder();
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int res = gzip.Read(buffer, 0, buffer.Length);
                if (res == 0)
                    break;
                int charNum = decoder.GetChars(buffer, 0, res, chars, 0);
                sb.Append(chars, 0, charNum);
            }

            return sb.ToString();
        }

        public static BattleMechs.Client.Message.Store Store = BattleMechs.Client.Message.Store.VK;
    }

}
