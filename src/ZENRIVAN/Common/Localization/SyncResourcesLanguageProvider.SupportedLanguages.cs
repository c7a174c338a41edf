using System.Collections.Generic;
using UnityEngine;

namespace ZENRIVAN.Common.Localization
{
  public partial class SyncResourcesLanguageProvider
  {
    /// <summary>The languages whose tables the build holds under the languages path.</summary>
    public HashSet<string> GetSupportedLanguages()
    {
      var languages = new HashSet<string>();
      foreach (var poFile in Resources.LoadAll<TextAsset>(_languagesPath))
      {
        languages.Add(poFile.name);
      }
      return languages;
    }
  }
}
