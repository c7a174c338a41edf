#pragma warning disable 618

using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZENRIVAN.Auth.Demo
{
  public class DemoScript : MonoBehaviour
  {
    public Text SignLabel;
    public Text SignTitle;
    public Text Console;
    public Text SocialText;

    void Start()
    {
      SignLabel.text += " Google Play v" + global::ZENRIVAN.Auth.Auth.Version;
      Auth.OnInitialized += user => ShowData("Initial", user, null);
      Auth.CurrentUser.DataChanged += () => ShowData("UserChanged", Auth.CurrentUser, null);
    }

    void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        Application.Quit();
      }
    }

    public void SignDo()
    {
      Console.text = "Processing...";
      // Because Auth.IsSignedIn returns false, this path always ends in SignIn.
      if (Auth.IsSignedIn())
      {
        SignOut();
      }
      else
      {
        SignIn();
      }
    }

    public void TestSocialUi()
    {
      if (Auth.IsInitialized)
      {
        Social.ShowAchievementsUI();
      }
      // This runs whether or not Auth is initialized, because BackupStorage holds the write until
      // initialization.
      BackupStorage.SetString(InstallTokenKey, "derf-dswer-sdxc-23232323-42");
    }

    private void SignIn()
    {
      Auth.SignIn(Auth.ScopeDefault, (user, exception) => ShowData("SignIn", user, exception));
    }

    private void SignOut()
    {
      Auth.SignOut((exception) => ShowData("SignOut", Auth.CurrentUser, exception));
    }

    private void ShowData(string logTag, LocalUser localUser, Exception e)
    {
      logTag = string.Empty + Time.fixedTime + " " + (logTag ?? "null");

      // An exception takes priority over the user. With neither, Console keeps its previous text,
      // and the lines below are added to it.
      if (e != null)
      {
        Console.text = string.Format("[{0}] Got exception: {1}", logTag, e.Message);
      }
      else if (localUser != null)
      {
        Console.text = string.Format("[{0}] Got user: {1}", logTag,
          Newtonsoft.Json.JsonConvert.SerializeObject(localUser));
      }

      if (SignTitle != null)
        SignTitle.text = Auth.IsSignedIn() ? "Sign Out" : "Sign In";

      if (SocialText != null)
        SocialText.text = Social.localUser == null ? "Empty social" : string.Format("id: {0}, name: {1}", Social.localUser.id, Social.localUser.userName);

      // This is guarded because BackupStorage.GetString logs an error when Auth is not yet
      // initialized.
      if (Auth.IsInitialized)
      {
        Console.text += "\nInstallToken: " + BackupStorage.GetString(InstallTokenKey);
      }
      // The advertising id arrives asynchronously, so its line is added after this method returns
      // and may land on text written by a later call.
      Application.RequestAdvertisingIdentifierAsync((id, trackingEnabled, msg) =>
      {
        Console.text += "\nIDFA: " + id + "\nIDFV: " + SystemInfo.deviceUniqueIdentifier;
      });
    }

    private const string InstallTokenKey = "InstallToken";
  }
}
