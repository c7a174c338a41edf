/*
 * Handles the end-user licence agreement. It recognizes server errors that demand acceptance,
 * drives the notification and contents popups until the user accepts, and loads the agreement
 * text. Begin registers a JSON creator and a raw-text creator with the external resource provider
 * once the resource system is ready, and Load depends on them. Loading has two steps: a manifest
 * keyed by language gives a download path and hash, then the document is fetched from that path on
 * the manifest's host. EulaChecked records acceptance until Reset is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Player;
using Game.Core;
using Game.Localization;
using Newtonsoft.Json;
using Solvovel.App.Utils.Extensions;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Implementation;
using ZENRIVAN.ResourceSystem.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;
using RSG;
using Scripts.Utils;
using UnityEngine;
using View.Eula;

public class EulaService : Service
{
    /// <summary>
    /// Manifest key tried when the current localization language has no entry.
    /// </summary>
    private const string DefaultLanguage = "en";

    /// <summary>
    /// ResolveMessage handles only these codes and returns false for any other, leaving it to the
    /// caller.
    /// </summary>
    private static readonly ResponseError[] ExpectedResponseErrors =
    {
        ResponseError.EULA_ACCEPT_REQUIRED,
        ResponseError.EULA_ACCEPT_NEEDS_UPDATE
    };

    public EulaService()
    {
    }

    public bool EulaChecked { get; private set; }

    public override void Begin()
    {
        base.Begin();

        RSHelper.InitResourceSystem(() =>
        {
            // The creators are registered through the Unity thread dispatcher inside the init
            // callback.
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                var provider = RSHelper.GetProvider<ExternalResourceProvider>();
                var serializerSettings = new JsonSerializerSettings();
                provider.SetResourceCreator<EulaManifest>(new JSONResourceCreator<EulaManifest>(serializerSettings));
                provider.SetResourceCreator<DocumentResource>(new DocumentResourceCreator());
            });
        }, false);
    }

    public bool ResolveMessage(ResponseError code, ErrorMessage message,
        Action onAccepted)
    {
        if (Array.IndexOf(ExpectedResponseErrors, code) < 0)
        {
            return false;
        }

        // The URL is read from the message as an EulaAcceptMessage, otherwise as a
        // LoginErrorMessage. If neither yields a URL, the error stays unhandled.
        var url = (message as EulaAcceptMessage).May(m => m.EulaUrl)
                  ?? (message as LoginErrorMessage).May(m => m.EulaUrl);

        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        EulaNotificationPopup.Create(code)
            .Done(MakeHandler(url, onAccepted));

        return true;
    }

    public void Reset()
    {
        EulaChecked = false;
    }

    /// <summary>
    /// Both popups share this handler. Accept marks the EULA checked and runs the callback once;
    /// RequestContents opens the contents popup with a fresh handler of the same kind, so the user
    /// can move between popups until accepting. Other actions do nothing.
    /// </summary>
    private Action<EulaUserAction> MakeHandler(string url, Action onAccepted)
    {
        return action =>
        {
            switch (action)
            {
                case EulaUserAction.Accept:
                    EulaChecked = true;
                    onAccepted.SafeInvoke();
                    break;
                case EulaUserAction.RequestContents:
                    EulaContentsPopup.Create(url)
                        .Done(MakeHandler(url, onAccepted));
                    break;
            }
        };
    }

    public static IPromise<string> Load(string manifestUrl)
    {
        // An empty or malformed URL returns null rather than a rejected promise, so callers must
        // check for null.
        if (string.IsNullOrEmpty(manifestUrl))
        {
            Debug.LogError("Manifest url is null");
            return null;
        }

        try
        {
            var uri = new UriBuilder(manifestUrl);

            return LoadManifest(manifestUrl)
                .Then(info =>
                {
                    // The manifest's DownloadUrl replaces the path of the manifest URL and its
                    // query is dropped, keeping the scheme, host and port.
                    uri.Path = info.DownloadUrl;
                    uri.Query = string.Empty;
                    info.DownloadUrl = uri.ToString();

                    return LoadDocument(info);
                });
        }
        catch (UriFormatException e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    private static IPromise<EulaDocument> LoadManifest(string url)
    {
        var promise = new Promise<EulaDocument>();

        var request = RSHelper.ResourceSystem.LoadExternal<EulaManifest>(new CustomLoadableContent("eula-manifest", url),
            manifestResponse =>
            {
                // Responses that arrive after the promise is settled or cancelled are ignored.
                if (promise.CurState != PromiseState.Pending)
                {
                    return;
                }

                if (manifestResponse.HasErrors)
                {
                    promise.Reject(manifestResponse.Error);
                    return;
                }

                // Looks up the current language first, then the English default; a miss rejects
                // with the available keys listed.
                var document = manifestResponse.Object.GetDocument(Localization.Language, DefaultLanguage);
                if (document == null)
                {
                    promise.Reject(new KeyNotFoundException(
                        string.Format("Eula manifest locale lookup failed. Requested: [{0}, {1}]. Available [{2}]",
                            Localization.Language, DefaultLanguage, string.Join(", ", manifestResponse.Object.Keys.ToArray()))));
                }
                else
                {
                    promise.Resolve(document);
                }
            });

        // Cancelling the returned promise cancels the underlying request.
        promise.OnCancel(request.Cancel);

        return promise;
    }

    private static IPromise<string> LoadDocument(EulaDocument info)
    {
        var promise = new Promise<string>();

        // Unlike the manifest request, the document request also carries the hash code from the
        // manifest.
        var request = RSHelper.ResourceSystem.LoadExternal<DocumentResource>(new CustomLoadableContent("eula-doc", info.DownloadUrl, info.HashCode),
            eulaResponse =>
            {
                if (promise.CurState != PromiseState.Pending)
                {
                    return;
                }

                if (eulaResponse.HasErrors)
                {
                    promise.Reject(eulaResponse.Error);
                }
                else
                {
                    promise.Resolve(eulaResponse.Object.Contents);
                }
            });

        promise.OnCancel(request.Cancel);

        return promise;
    }

    private class EulaDocument : LoadableContent
    {
        public const string ContentKey = "eula-doc";

        public EulaDocument(string downloadUrl, string hashCode) : base(downloadUrl, hashCode)
        {
        }

        /// <summary>
        /// Entries are keyed by their hash code, not by their URL.
        /// </summary>
        public override string GetKey()
        {
            return HashCode;
        }
    }

    private class EulaManifest : Dictionary<string, EulaDocument>
    {
        public const string ContentKey = "eula-manifest";

        public EulaDocument GetDocument(string language, string defaultLanguage)
        {
            EulaDocument document;
            return TryGetValue(language, out document) || TryGetValue(defaultLanguage, out document) ? document : null;
        }
    }

    private class DocumentResource
    {
        public string Contents { get; set; }
    }

    private class DocumentResourceCreator : IResourceCreator
    {
        public object Create(byte[] data)
        {
            // The downloaded bytes are decoded as UTF-8 text.
            return new DocumentResource
            {
                Contents = Encoding.UTF8.GetString(data)
            };
        }
    }
}
