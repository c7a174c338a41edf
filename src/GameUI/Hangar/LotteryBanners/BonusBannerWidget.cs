/*
 * Renders a lottery label message on a banner: two text lines and a background style picked by id.
 * Each line goes through FormatLine and is passed to its LineLinks child through ActivateState,
 * which gives it the text.
 */
using BattleMechs.Client.Message;
using Solvovel.App.Components.Links;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using UnityEngine.UI;
using Game.Localization;

namespace GameUI.Hangar.LotteryBanners
{
  public class BonusBannerWidget : LinkNode, IItemRenderer<LotteryLabelMessage>
  {
    private ChangeIconById Background { get { return this.RequireComponent<ChangeIconById>("#background"); } }
    private LineLinks Line1 { get { return this.RequireLinks<LineLinks>("#line1"); } }
    private LineLinks Line2 { get { return this.RequireLinks<LineLinks>("#line2"); } }

    public void SetData(LotteryLabelMessage data)
    {
      RenderLine(data.LabelLine1, data.LabelValue1, Line1);
      RenderLine(data.LabelLine2, data.LabelValue2, Line2);
      ChangeIconById.Change(data.LabelStyle, Background.gameObject);
    }

    private void RenderLine(string lineFormat, int value, LineLinks lineView)
    {
      var text = FormatLine(lineFormat, value);
      lineView.ActivateState(text);
    }

    private string FormatLine(string lineFormat, int value)
    {
      // Four cases. A format with value 3 gives localized formatted text with 3. A format with
      // value 0 gives the plain localized text. No format with value 5 gives "5". Neither gives
      // null.
      var hasValue = value > 0;
      var hasLine = !string.IsNullOrEmpty(lineFormat);

      string text = null;
      if (hasLine)
      {
				text = hasValue
          ? Localization.GetFormattedText(lineFormat, value)
          : Localization.GetText(lineFormat, true);
      }
      else if (hasValue)
      {
        text = value.ToString();
      }

      return text;
    }
  }

  public class LineLinks : LinkNode, IItemRenderer<string>
  {
    private Text Line { get { return this.GetComponent<Text>(string.Empty); } }

    public void SetData(string data)
    {
      // The line's Text component receives the string through TrySetText.
      Line.TrySetText(data);
    }
  }
}
