/*
 * Loads a localization table synchronously from a Unity Resources text asset at
 * languagesPath/languageKey and reports it through onResponse before returning.
 */
using System;
using System.IO;
using Game.Localization;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Common.Responses.Extensions;
using UnityEngine;

namespace ZENRIVAN.Common.Localization
{
  public partial class SyncResourcesLanguageProvider : ILanguageProvider
  {
    private readonly string _languagesPath;

    public SyncResourcesLanguageProvider(string languagesPath)
    {
      _languagesPath = languagesPath;
    }

    public void LoadLocalization(string languageKey, Action<ObjectResponse<LocalizationTable>> onResponse)
    {
      var fullPath = Path.Combine(_languagesPath, languageKey);
      var poFile = Resources.Load<TextAsset>(fullPath);

      // A missing asset is reported as an error response naming the path that was tried, rather
      // than thrown.
      if (poFile == null)
      {
        onResponse.Call(new Exception($"Can't load localization for '{languageKey}' from path: '{fullPath}'"));
        return;
      }

      var localization = POEditorLocalization.ParseLocalization(poFile.text);

      onResponse.Call(localization);
    }
  }
}
