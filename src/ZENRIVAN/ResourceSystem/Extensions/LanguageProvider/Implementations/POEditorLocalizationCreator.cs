/*
 * Turns raw resource bytes into a localization table by decoding them as UTF-8 and parsing the
 * text with POEditorLocalization.
 */
using System.Text;
using Game.Localization;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.Implementations
{
  public class POEditorLocalizationCreator : IResourceCreator
  {
    public object Create(byte[] data)
    {
      var editorText = Encoding.UTF8.GetString(data);
      return POEditorLocalization.ParseLocalization(editorText);
    }
  }
}
