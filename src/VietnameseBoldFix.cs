/*
 * Once, in Awake, sets the attached Text to bold when the localization language is "vi"; later
 * language changes are not applied.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;

[RequireComponent(typeof(Text))]
public class VietnameseBoldFix : MonoBehaviour {
  private void Awake() {
    if(Game.Localization.Localization.Language.Equals("vi")) {
      var text = GetComponent<Text>();
      if(text != null) {
        text.fontStyle = FontStyle.Bold;
      }
    }
  }
}
