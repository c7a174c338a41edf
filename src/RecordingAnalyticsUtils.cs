/*
 * Records network requests and responses as entity objects in a static list, which GetCommands
 * returns and Clear empties. Every Register method carries Conditional("CHEATS_ENABLED"), so calls
 * to it are dropped at compile time unless the calling build defines that symbol. Even then,
 * entries are kept only when running in the editor. Payloads are stored as the original objects,
 * not formatted.
 */
using System;
using Game.Core;
using Game.Logs;
using Game.Logger;
using Game.Mail;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

public static class RecordingAnalyticsUtils
{
    private static List<NetworkCommandEntity> _commands;
    private static List<MailMessage> _messages;

    /// <summary>
    /// TryAddCommand repeats the same editor check, so both guards must pass before anything is
    /// stored.
    /// </summary>
    [Conditional("CHEATS_ENABLED")]
    public static void RegisterRequest(string url, object data)
    {
        bool needTrackNetworkLog = Application.isEditor;
        if (!needTrackNetworkLog)
        {
            return;
        }

        TryAddCommand(new NetworkRequestEntity
        {
            Url = url,
            RequestData = data
        });
    }

    [Conditional("CHEATS_ENABLED")]
    public static void RegisterResponse(string url, object data, bool error)
    {
        bool needTrackNetworkLog = Application.isEditor;
        if (!needTrackNetworkLog)
        {
            return;
        }

        TryAddCommand(new NetworkResponseEntity
        {
            Url = url,
            ResponseData = data,
            Error = error
        });
    }

    [Conditional("CHEATS_ENABLED")]
    public static void RegisterTcpClientRequest(string url, object data)
    {
        SubLogger logger = LoggersRepository.Get(typeof(HangarClient));

        bool needTrackNetworkLog = Application.isEditor;
        if (!needTrackNetworkLog)
        {
            return;
        }

        TryAddCommand(new NetworkRequestEntity
        {
            Url = url,
            RequestData = data
        });
        
    }

    [Conditional("CHEATS_ENABLED")]
    public static void RegisterTcpClientResponse(string url, object data, bool error)
    {
        SubLogger logger = LoggersRepository.Get(typeof(HangarClient));

        bool needTrackNetworkLog = Application.isEditor;
        if (!needTrackNetworkLog)
        {
            return;
        }

        TryAddCommand(new NetworkResponseEntity
            {
                Url = url,
                ResponseData = data,
                Error = error
            });
    }

    public static void Clear()
    {
        // Empties the list but keeps the same instance, so a list already returned by GetCommands
        // is emptied too.
        if (_commands != null) 
            _commands.Clear();
    }

    public static List<NetworkCommandEntity> GetCommands()
    {
        // Creates the list on first use, so callers always get a non-null list that later
        // registrations add to.
        return _commands ?? (_commands = new List<NetworkCommandEntity>());
    }

	private static void TryAddCommand(NetworkCommandEntity command)
    {
        bool needTrackNetworkLog = Application.isEditor;
        if (!needTrackNetworkLog)
        {
            return;
        }
        CreateCommandsContainer();
        _commands.Add(command);
    }

    private static void CreateCommandsContainer()
    {
        if (_commands == null)
        {
            _commands = new List<NetworkCommandEntity>();
        }
    }

    /// <summary>
    /// Returns "null" for null data, the XML form when XmlSerializer handles the runtime type, and
    /// ".." when construction or serialization throws.
    /// </summary>
    private static string SafeSerialze(object data)
    {
        if (data == null)
        {
            return "null";
        }

	    try
	    {
		    XmlSerializer xsSubmit = new XmlSerializer(data.GetType());

		    using (StringWriter textWriter = new StringWriter())
		    {
			    xsSubmit.Serialize(textWriter, data);
			    return textWriter.ToString();
		    }
	    }
	    catch (Exception) {}
        

        return "..";
    }

    /// <summary>
    /// Base type for recorded entries. The subclass tells a request from a response, and the url is
    /// stored as given.
    /// </summary>
    public class NetworkCommandEntity
    {
        public string Url { get; set; }
    }

    public class NetworkRequestEntity : NetworkCommandEntity
    {
        public object RequestData { get; set; }
    }

    public class NetworkResponseEntity : NetworkCommandEntity
    {
        public object ResponseData { get; set; }
        public bool Error { get; set; }
    }
}
