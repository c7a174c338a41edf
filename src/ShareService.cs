/*
 * Shares a screenshot to Facebook in stages: logs in first when needed, encodes the texture to PNG
 * and uploads it, asks the REST API for a share link to the uploaded image, then opens the
 * Facebook share dialog with that link. A loading splash covers the stages and is hidden on each
 * terminal path, and error paths show a localized popup. The upload coroutine and a 60-second
 * timeout run as a tracked pair that StopCoroutine halts together. Holders for a pending login or
 * link request are released when it completes and at End.
 */
using System;
using System.Collections;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Facebook.Unity;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using Game.Localization;
using Game.Mail;

public class ShareService : Game.Core.Service
{
    #region Private fields

    private Game.Core.Holder _holder;
    private Game.Core.Holder _facebookLoginHolder;

    private Coroutine _uploadCoroutine;
    private Coroutine _timeoutCoroutine; 
    
    const string ImageLoadingError = "fb/error_upload_failed";
    const string ContentLinkRequestError = "fb/error_link_creation_failed";
    const string ErrorServerForbidden = "fb/error_server_forbidden";
    const string ErrorServerWrongArgument = "fb/error_bad_link";
    
    const string FbShareError = "error/fb_link_failed";

    private const float Timeout = 60;
    
    #endregion

    public override void Begin()
    {
    }
    
    public override void End()
    {
        Game.Core.Holder.SafeRelease(ref _holder);
        Game.Core.Holder.SafeRelease(ref _facebookLoginHolder);
        StopCoroutine();
    }

    private void LoginAndShare(PostInfo.PostType type, Texture2D texture, Collection<IdWithString> parameters = null)
    {
        Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash();
        // The three callbacks handle success, failure and cancel. Success retries the share now
        // that the user is logged in, while failure and cancel destroy the texture themselves
        // since it will not be shared.
        _facebookLoginHolder = Game.Core.MenuContext.FacebookService.LoginFacebook(() =>
        {
            AnalyticsUtils.TrackFacebookRequestForShare(PostInfo.GetPostAnalyticsSource(type), "success");
            ShareScreenshot(type, texture, parameters:parameters);
            Game.Core.Holder.SafeRelease(ref _facebookLoginHolder);
        }, 
        () =>
        {
            AnalyticsUtils.TrackFacebookRequestForShare(PostInfo.GetPostAnalyticsSource(type), "fail");
            UniversalPopup.CreateSimple(Localization.GetText(FbShareError));
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
            UnityEngine.Object.Destroy(texture);
                        
            Game.Core.Holder.SafeRelease(ref _facebookLoginHolder);
        },
        () =>
        {
            AnalyticsUtils.TrackFacebookRequestForShare(PostInfo.GetPostAnalyticsSource(type), "cancel");
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
            UnityEngine.Object.Destroy(texture);
            Game.Core.Holder.SafeRelease(ref _facebookLoginHolder);
        });
    }

    /// <summary>
    /// Takes ownership of texture: each completed path destroys it, so callers must not use it
    /// after this call.
    /// </summary>
    public void ShareScreenshot(PostInfo.PostType type, Texture2D texture, Collection<IdWithString> parameters = null, Action onSuccess = null, Action onFail = null)
    {
        if (!FB.IsLoggedIn)
        {
            LoginAndShare(type, texture, parameters);
            return;
        }

        // Encoding comes before the destroy that follows, which frees the texture as soon as its
        // bytes are taken.
        var encodedTexture = texture.EncodeToPNG();

        UnityEngine.Object.Destroy(texture);

        // Halts any earlier upload and timeout so only one pair runs.
        StopCoroutine();
        Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash();
        var uploadCoroutine = AmazonS3Upload.UploadPng(encodedTexture, (key, imageUrl) =>
        {
            // Runs first in the callback so the timeout can't also fire its popup.
            StopCoroutine();
            if (string.IsNullOrEmpty(imageUrl))
            {
                UniversalPopup.CreateSimple(Localization.GetText(ImageLoadingError));
                Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
                onFail.SafeInvoke();
                return;
            }

            var postInfo = new PostInfo(type);

            // The holder is kept so End can release a link request still in flight.
            _holder = GetShareLink(postInfo, imageUrl, contentLink =>
            {
                Game.Core.Holder.SafeRelease(ref _holder);
                FbShare(postInfo, contentLink, imageUrl, onSuccess, onFail, null);
            },
            (status, code, msg) =>
            {
                ShowErrorPopup(code);
                Game.Core.Holder.SafeRelease(ref _holder);
                Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
                onFail.SafeInvoke();
            }, parameters);
        },
        () =>
        {
            UniversalPopup.CreateSimple(Localization.GetText(ImageLoadingError));
            StopCoroutine();
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
            onFail.SafeInvoke();
        });

        _uploadCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(uploadCoroutine);

        // Started right after the upload; whichever finishes first stops both through
        // StopCoroutine.
        StartTimeoutCoroutine();
    }

    public Game.Core.Holder GetShareLink(PostInfo info, string url, Action<string> onSuccess, ErrorCallback onFail, Collection<IdWithString> parameters = null)
    {
        // Adapts the API's BeanWithId result to the id string the caller gets as the content link.
        Action<BeanWithId> onSuccess1 = result => onSuccess.SafeInvoke(result.id);
        ErrorCallback onFail1 = (status, code, msg) => onFail.SafeInvoke(status, code, msg);
        return RestApiClient.ShareLinkResource.ImageCreateWithParams(url, info, parameters, onSuccess1, onFail1);
    }

    public void FbShare(PostInfo postInfo, string link, string imgLink, Action onSuccess, Action onFail, Action onCancel)
    {
        // Uri's constructor throws UriFormatException on a malformed link or image URL.
        var uri = new Uri(link);
        var contentURL = new Uri(imgLink);
        FB.ShareLink(uri, postInfo.Title, postInfo.Desc, contentURL, result =>
        {
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();

            // An error is checked before cancellation, and only a clean success reaches the
            // analytics call, the FacebookPostShared message and onSuccess.
            if (!string.IsNullOrEmpty(result.Error))
            {
                UniversalPopup.CreateSimple(Localization.GetText(FbShareError));

                onFail.SafeInvoke();

                return;
            }

            if (result.Cancelled)
            {
                onCancel.SafeInvoke();

                return;
            }
            AnalyticsUtils.TrackFacebookSharePost(postInfo.Source);
            MailMessenger.AddMessageToInbox(new FacebookPostShared(postInfo.Type));
            onSuccess.SafeInvoke();
        });
    }

    #region Coroutines 

    private void StartTimeoutCoroutine()
    {
        _timeoutCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(TimeoutCoroutine());
    }

    private IEnumerator TimeoutCoroutine()
    {
        // After 60 seconds the upload is stopped, the splash hidden and the upload error popup
        // shown; onFail is not called on this path.
        yield return new WaitForSeconds(Timeout);
        
        StopCoroutine();
        Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
        UniversalPopup.CreateSimple(Localization.GetText(ImageLoadingError));
    }

    private void StopCoroutine()
    {
        // Null checks let it be called repeatedly, as End and each callback may call it.
        if (_uploadCoroutine != null)
        {
            Game.Core.ApplicationContext.CoroutineRunner.Stop(_uploadCoroutine);
            _uploadCoroutine = null ;
        }

        if (_timeoutCoroutine != null)
        {            
            Game.Core.ApplicationContext.CoroutineRunner.Stop(_timeoutCoroutine);
            _timeoutCoroutine = null;
        }
    }
    #endregion

    #region Errors
    
    private void ShowErrorPopup(ResponseError code)
    {
        var message = Localization.GetText(ContentLinkRequestError);
        var additional = string.Empty;
        // Other error codes show only the generic link-creation message.
        switch (code)
        {
            case ResponseError.FORBIDDEN:
                additional = "\n" + Localization.GetText(ErrorServerForbidden);
                break;
            case ResponseError.INVALID_ARGUMENTS:
                additional = "\n" + Localization.GetText(ErrorServerWrongArgument);
                break;
        }
        
        UniversalPopup.CreateSimple(message + additional);
    }
    
    #endregion
}
