/*
 * Static helpers for the game's UI. They format durations, large numbers, prices and scores as
 * display strings, and compute the hard-currency cost of skipping an upgrade timer. They also
 * instantiate prefabs under a hidden canvas, strip or escape rich-text tags, pick currency and
 * reward icon ids, and run coroutines for image download and animated currency labels. Several
 * formatters build on each other: the money and resource panel strings fall back to
 * GetFormatedStringForBigValues or GetStringForBigValues. The only mutable shared state is the
 * lazily created hidden canvas that every instantiation parents new objects to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GameUI;
using UnityEngine.UI;
using System.Collections;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Api.V2.Combats;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Definitions;
using Game.Localization;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

public static class UIUtils
{
    public const string PercentageFormat = "{0}%";
    public const string XFormat = "x{0}";
    public static readonly float DoubleClickTime = 0.15f;
    private static Canvas _invisCanvas = null;
    /// <summary>
    /// Suffixes for thousands, millions and billions, indexed by (digit count − 1) / 3 − 1 in
    /// GetStringForBigValues. Their count also caps the digit count used there at 12.
    /// </summary>
    private static readonly string[] _numberSymbols = new string[] { "K", "M", "B" };
    /// <summary>
    /// A fixed culture, so shortened numbers use "." as the decimal separator whatever the device
    /// locale.
    /// </summary>
    private static readonly CultureInfo _culture = new CultureInfo("en-US");
    private const string IDToClipboardNotificationKey = "hangar/pilot_id_copy_confirm";

    /// <summary>
    /// Time units in seconds, held as floats so divisions keep their fractions until flooring.
    /// </summary>
    private const float Day = 86400;
    private const float Hour = 3600;
    private const float Minute = 60;
    private const long Billion = 1000000000;
    private const long MaxBeforeConvertToBillions = 10000000000; //10*Billion
    private const long MaxForResourcePanel = 99999999;//властно содержимому панели ресурсов
    /// <summary>
    /// Matches tags such as &lt;b&gt;, &lt;/i&gt;, &lt;size=20&gt; and &lt;color=#FF8000&gt; by
    /// repeating the listed parts between angle brackets. It also matches an empty &lt;&gt;.
    /// </summary>
    private const string RichTextRegexTemplate = @"<(\/|color|size|=\d+|=\w+|=#[0-9a-fA-F]+|b|i)*>";
    private const int _divisorSymbols = 3;
    private const int _withoutDivisionLimit = 10000;

    public enum RoundRule
    {
        Ceiling,
        Floor,
        Conventional
    }

    /// <summary>
    /// Only the two largest units are shown, each floored. Localized, 3725 s gives 1 plus the hours
    /// text, a space, then 2 plus the minutes text; in clock mode it gives "01:02". The larger unit
    /// is a total count and the smaller one is the remainder after it.
    /// </summary>
    public static string GetStringForSeconds(float seconds, bool useLocalizedTimeParts)
    {
        string first = string.Empty;
        string second = string.Empty;

        // Localized mode prints numbers unpadded; clock mode pads them to two digits.
        string format = useLocalizedTimeParts ? "{0:0}{1}" : "{0:00}{1}";
        int days = Mathf.FloorToInt(seconds / Day);
        int hours = Mathf.FloorToInt(seconds / Hour);
        int minutes = Mathf.FloorToInt(seconds / Minute);

        if (days >= 1)
        {
            first = string.Format(format, days, useLocalizedTimeParts ? Localization.GetText("days") : ":");
            int hoursleft = Mathf.FloorToInt((seconds - days * Day) / Hour);
            second = string.Format(format, hoursleft, useLocalizedTimeParts ? Localization.GetText("hours") : string.Empty );

            return string.Format("{0}{1}{2}", first, useLocalizedTimeParts ? " " : string.Empty, second);
        }
        if ((hours >= 1))
        {
            first = string.Format(format, hours, useLocalizedTimeParts ? Localization.GetText("hours") : ":");
            int minutesLeft = Mathf.FloorToInt((seconds - hours * Hour) / Minute);
            second = string.Format(format, minutesLeft, useLocalizedTimeParts ? Localization.GetText("minutes") : string.Empty);

            return string.Format("{0}{1}{2}", first, useLocalizedTimeParts ? " " : string.Empty, second);
        }
        if (minutes >= 1)
        {
            first = string.Format(format, minutes, useLocalizedTimeParts ? Localization.GetText("minutes") : ":");
            int secondsLeft = Mathf.FloorToInt(seconds - minutes * Minute);
            second = string.Format(format, secondsLeft, useLocalizedTimeParts ? Localization.GetText("seconds") : string.Empty);

            return string.Format("{0}{1}{2}", first, useLocalizedTimeParts ? " " : string.Empty, second);
        }

        if(useLocalizedTimeParts)
        {
            return string.Format("{0:0}{1}", Mathf.FloorToInt(seconds), Localization.GetText("seconds"));
        }

        // Under a minute, clock mode shows seconds only, so 45 s gives "00:45".
        return string.Format("00:{0:00}", Mathf.FloorToInt(seconds));
    }

    /// <summary>
    /// Like GetStringForSeconds, but every unit down to seconds is kept below the largest one.
    /// Localized, 90061 s gives 1 day, 1 hour, 1 minute and 1 second, each with its text, joined by
    /// spaces.
    /// </summary>
    public static string GetFullStringForSeconds(float seconds, bool useLocalizedTimeParts)
    {
        string format = useLocalizedTimeParts ? "{0:0}{1}" : "{0:00}{1}";
        int days = Mathf.FloorToInt(seconds / Day);
        int hours = Mathf.FloorToInt(seconds / Hour);
        int minutes = Mathf.FloorToInt(seconds / Minute);

        if (days >= 1)
        {
            string first = string.Format(format, days, useLocalizedTimeParts ? Localization.GetText("days") : ":");
            int hourLeft = Mathf.FloorToInt((seconds - days * Day) / Hour);
            string second = string.Format(format, hourLeft, useLocalizedTimeParts ? Localization.GetText("hours") : string.Empty);
            // hours and minutes are totals here, so subtracting them leaves the remainder within
            // the current hour and minute: 90061 s minus 25 hours leaves 61 s, which is 1 minute.
            int minuteLeft = Mathf.FloorToInt((seconds - hours * Hour) / Minute);
            string third = string.Format(format, minuteLeft, useLocalizedTimeParts ? Localization.GetText("minutes") : string.Empty);
            int secondLeft = Mathf.FloorToInt(seconds - minutes * Minute);
            string fourth = string.Format(format, secondLeft, useLocalizedTimeParts ? Localization.GetText("seconds") : string.Empty);
            string spaceSymbol = useLocalizedTimeParts ? " " : string.Empty;

            return string.Format("{0}{1}{2}{3}{4}{5}{6}", first, spaceSymbol, second, spaceSymbol, third, spaceSymbol, fourth);
        }

        if ((hours >= 1))
        {
            int hourLeft = Mathf.FloorToInt((seconds - days*Day) / Hour);
            string second = string.Format(format, hourLeft, useLocalizedTimeParts ? Localization.GetText("hours") : string.Empty);
            int minuteLeft = Mathf.FloorToInt((seconds - hours * Hour) / Minute);
            string third = string.Format(format, minuteLeft, useLocalizedTimeParts ? Localization.GetText("minutes") : string.Empty);
            int secondLeft = Mathf.FloorToInt(seconds - minutes * Minute);
            string fourth = string.Format(format, secondLeft, useLocalizedTimeParts ? Localization.GetText("seconds") : string.Empty);
            string spaceSymbol = useLocalizedTimeParts ? " " : string.Empty;

            return string.Format("{0}{1}{2}{3}{4}", second, spaceSymbol, third, spaceSymbol, fourth);
        }
        if (minutes >= 1)
        {
            int hourLeft = Mathf.FloorToInt((seconds - hours * Hour) / Minute);
            string second = string.Format(format, hourLeft, useLocalizedTimeParts ? Localization.GetText("minutes") : string.Empty);
            int minuteLeft = Mathf.FloorToInt(seconds - minutes * Minute);
            string third = string.Format(format, minuteLeft, useLocalizedTimeParts ? Localization.GetText("seconds") : string.Empty);
            string spaceSymbol = useLocalizedTimeParts ? " " : string.Empty;

            return string.Format("{0}{1}{2}", second, spaceSymbol, third);
        }

        if (useLocalizedTimeParts)
        {
            return string.Format("{0:0}{1}", Mathf.FloorToInt(seconds), Localization.GetText("seconds"));
        }

        return string.Format("00:{0:00}", Mathf.FloorToInt(seconds));
    }

    public static string GetStringForHours(int hours, bool useLocalizedTimeParts)
    {
        // The multiplication is done in float, so very large hour counts lose precision rather
        // than overflowing.
        float seconds = hours * Hour;
        return GetStringForSeconds(seconds, useLocalizedTimeParts);
    }

    public static string GetStringForMillis(long millis)
    {
        // Integer division drops the partial second, so 1999 ms shows as 1 s. The output is always
        // localized.
        return GetStringForSeconds(millis / 1000);
    }

    public static string GetStringForSeconds(float seconds)
    {
        return GetStringForSeconds(seconds, true);
    }

	public static string GetFullStringForSeconds(float seconds)
	{
		return GetFullStringForSeconds(seconds, true);
	}

    public static string GetFormattedDateTime(DateTime dateTime)
    {
        var cultureInfo = Localization.LanguageCultureInfo;
        // Uses DateTime's default general format in the current language's culture.
        return dateTime.ToString(cultureInfo);
    }
    /// <summary>
    /// Only the largest nonzero unit is shown, floored: 7300 s gives 2 plus the hours text.
    /// </summary>
    public static string GetPromoStringForSeconds(float seconds)
    {
        string format = "{0}{1}";
        int days = Mathf.FloorToInt(seconds / Day);
        int hours = Mathf.FloorToInt((seconds - days*Day) / Hour);
        int minutes = Mathf.FloorToInt((seconds - hours * Hour) / Minute);
        int second = Mathf.FloorToInt(seconds - minutes * Minute);

        if (days >= 1)
        {
            return string.Format(format, days, Localization.GetText("days"));
        }
        if (hours >= 1)
        {
            return string.Format(format, hours, Localization.GetText("hours"));
        }
        if (minutes >= 1)
        {
            return string.Format(format, minutes, Localization.GetText("minutes"));
        }
        return string.Format(format, second, Localization.GetText("seconds"));
    }

    public static string GetStringForBigValues(float value, RoundRule roundRule = RoundRule.Ceiling)
    {
		// The cast truncates any fraction before the rounding rule is applied.
		return GetStringForBigValues((long)value, roundRule);
    }

	/// <summary>
	/// Below 10000 the plain number is returned. Otherwise a three-digit mantissa is rounded by
	/// roundRule and given a K, M or B suffix. For 12345 (5 digits) the value is divided by 100 to
	/// 123.45, ceiled to 124, divided by 10 to 12.4, giving "12.4K". For 1234567 the same steps
	/// give 124, then 1.24, giving "1.24M".
	/// </summary>
	public static string GetStringForBigValues(long value, RoundRule roundRule = RoundRule.Ceiling)
    {
        if (value >= 10000)
        {
            var tNumberOfSymbol = Math.Min((int)Math.Ceiling(Math.Log10(value+1)), (_numberSymbols.Length+1) * 3);
            // From ten digits up the divisor is one power lower, so billions keep four digits:
            // 1500000000 becomes 1500 and then "1.5B".
            var tSymbolPos = tNumberOfSymbol - 3;
            if(tNumberOfSymbol>=Billion.ToString().Length)//из-за ошибок округлений, возможен случай когда и 1000'000 веделится на 1000 и на 1 000 000 000
                tSymbolPos--;
            var dangerousDivisor = (long)Math.Pow(10, tSymbolPos);
            // The whole quotient and the remainder's fraction are computed separately, so the
            // integer part stays exact in long arithmetic.
            var tRating = value / dangerousDivisor + (value % dangerousDivisor) / (double)dangerousDivisor;
            switch (roundRule)
            {
                case RoundRule.Ceiling:
                    tRating = Math.Ceiling(tRating);
                    break;
                case RoundRule.Floor:
                    tRating = Math.Floor(tRating);
                    break;
                case RoundRule.Conventional:
                    tRating = Math.Round(tRating);
                    break;
            }
            // Moves the decimal point back to the thousands group that the chosen suffix names.
            tRating /= Math.Pow(10, (((tNumberOfSymbol - 1) / 3) * 3)-tSymbolPos);
            return tRating.ToString(_culture) + _numberSymbols[((tNumberOfSymbol - 1) / 3) - 1];
        }

        return value.ToString();
    }

    /// <summary>
    /// Truncates to whole thousands or millions: 150000 gives "150 K" and 12000000 gives "12 M".
    /// The second check overwrites the first, and values below 100000 are shown in full.
    /// </summary>
    public static string GetStringForScores(long value)
    {
        string tValue = value.ToString();
        if (value >= 100000)
        {
            tValue = (value / 1000).ToString() + " K";
        }
        if (value >= 10000000)
        {
            tValue = (value / 1000000).ToString() + " M";
        }
        return tValue;
    }

    public static string GetStringForClanPlace(long value)
    {
        // Positive places are capped, so 1500 shows as "999+". Zero or a negative place shows "-".
        if (value > 0)
        {
            return UIUtils.GetStringWithUpperLimit(value, 1000);
        }
        return "-";
    }

    public static string GetFormatedStringForBigValues(this long value)
    {
        // N0 groups digits by the current culture. With comma grouping, 1234567 becomes "1 234
        // 567".
        return value.ToString("N0").Replace(",", " ");
    }

    public static string GetFormatedStringForBigValues(float value)
    {
        return GetFormatedStringForBigValues((long)value);
    }

    public static string GetShortenedString(string currentText, int maxLength)
    {
        string tResultText = currentText;
        if(currentText.Length > maxLength)
        {
            // The ellipsis counts toward maxLength: "abcdefgh" with 5 gives "abcd…". When
            // truncating, maxLength must be at least 1 or Substring throws.
            tResultText = string.Format("{0}…", currentText.Substring(0, maxLength-1));
        }
        return tResultText;
    }

    public static string UnescapeString(string currentText)
    {
        return Regex.Unescape(currentText);
    }

    public static string GetFormattedStringForMoney(long value)
    {
        // From ten billion up, whole billions are formatted recursively with a B suffix, so
        // 12345678901 gives "12B". Smaller values are grouped in full.
        return value >= MaxBeforeConvertToBillions ? string.Format("{0}B", GetFormattedStringForMoney(value/Billion)) : GetFormatedStringForBigValues(value);
    }

    public static string GetStringForResourcePanel(long value)
    {
        // Values up to 99,999,999 are grouped in full. Larger ones are shortened with Floor, so
        // 123456789 gives "123M" rather than rounding up.
        return value > MaxForResourcePanel ? GetStringForBigValues(value, RoundRule.Floor) : GetFormatedStringForBigValues(value);
    } 

    public static void SetValueToText(this Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }

    public static string ToSigleSpace(string input)
    {
        // Every run of whitespace, tabs and newlines included, becomes one space. Leading and
        // trailing runs remain as a single space.
        return Regex.Replace(input, @"\s+", " ");
    }

    public static string GetStringWithUpperLimit(long value, long limit)
    {
        // The displayed cap is limit − 1 followed by a plus sign.
        return value < limit ? value.ToString() : string.Format("{0}+", limit - 1);
    }

	/// <summary>
	/// Cost is ceiling-rounded and linear between (time, cost) breakpoints. Anything under 1 s is
	/// free. The server lists are used when non-empty and the defaults below otherwise; each list
	/// needs at least two entries.
	/// </summary>
	public static int GetSkipUpgradeCost(float time)
	{
	    if (time < 1)
	        return 0;

		var timePoints = Player.serverCustomParamsData.skipUpgradeTime;
		var costPoints = Player.serverCustomParamsData.skipUpgradeHard;

		if (timePoints == null || timePoints.Count <= 0)
		{
			timePoints = new Collection<int>
			{
				60, 			//1 min
				1 * 60 * 60, 	//1 hour
				24 * 60 * 60,	//24 hours
				168 * 60 * 60	//1 week
			};
		}

		if (costPoints == null || costPoints.Count <= 0)
		{
			costPoints = new Collection<int>
			{
				1,		//1 donat
				25,		//25 donat
				350,	//350 donat
				1000	//1000 donat
			};
		}

		// i ends at the first breakpoint not below time, and the segment runs from i − 1 to i.
		// With the defaults, 1800 s stops at i = 1 and gives ceil((1800 − 60) / (3540 / 24) + 1) =
		// ceil(12.8) = 13.
		int i = 1;

        // Past the last breakpoint, the last segment is extended: 1209600 s gives ceil((1209600 −
        // 86400) / (518400 / 650) + 350) = 1759.
        if (time > timePoints[timePoints.Count-1])
        {
            i = timePoints.Count - 1;
            if (i >= costPoints.Count)
                i = costPoints.Count - 1;
        }
        else
		    while (i < timePoints.Count && time > timePoints[i] && i < costPoints.Count)
			    i++;

		// Times between 1 s and the first breakpoint use the first segment below its start, so 30
		// s gives ceil(0.80) = 1.
		int preIndex = i-1;

		return (int)Math.Ceiling(((time - timePoints[preIndex])/((timePoints[i] - timePoints[preIndex])/((double)(costPoints[i] - costPoints[preIndex]))) + costPoints[preIndex]));
	}

    public static GameObject InstantinateElement(string resourcePath)
    {
        // The explicit cast throws if the loaded asset is not a GameObject. A missing asset
        // returns null below.
        GameObject tPrefab = (GameObject)Resources.Load(resourcePath);

        if (tPrefab == null)
        {
            return null;
        }

        CanvasAutoFix();

        // New instances start under the disabled canvas, so they are not rendered until the caller
        // reparents them.
        return GameObject.Instantiate(tPrefab, _invisCanvas.transform);
    }

    /// <summary>
    /// Returns null when the prefab is missing or has no T component.
    /// </summary>
    public static T InstantinateElement<T>(string resourcePath) where T : Component
    {
        GameObject tInstance = InstantinateElement(resourcePath);
        T tComponentInstance = null;

        if (tInstance != null)
        {
            tComponentInstance = tInstance.GetComponent<T>();
        }

        return tComponentInstance;
    }

    public static GameObject InstantiateElement(GameObject prefab)
    {
        if (prefab == null)
        {
            return null;
        }

        CanvasAutoFix();

        return GameObject.Instantiate(prefab, _invisCanvas.transform);
    }

    /// <summary>
    /// Creates the shared hidden canvas on first use, and again after it is destroyed, since a
    /// destroyed Unity object compares equal to null.
    /// </summary>
    private static void CanvasAutoFix()
    {
        if(_invisCanvas == null)
        {
            _invisCanvas = new GameObject().AddComponent<Canvas>();
            _invisCanvas.enabled = false;
        }
    }

    public static string RemoveRichTextTags(string input)
    {
        return Regex.Replace(input, RichTextRegexTemplate, string.Empty);
    }

    public static bool ContainsRichTextTags(string input)
    {
        return Regex.IsMatch(input, RichTextRegexTemplate);
    }

    public static string EscapeRichTextTags(string input)
    {
        // Inserting ZERO WIDTH SPACE symbol to escape parseable tags
        return input.Replace("<", "<\u200b");
    }

    public static string GetDivisionIconPath(DivisionInfo division)
    {
        if (division == null)
        {
            return string.Empty;
        }

        const string iconPath = "league_{0}_{1}";
        // League "Gold" with number 2 gives "league_gold_2".
        return string.Format(iconPath, division.League.ToLower(), division.Number);
    }

    /// <summary>
    /// Shows the first permanent currency the price holds, in PermanentCurrencyTypes order,
    /// shortened by GetStringForBigValues. It returns "0" if the price holds none, and invalidVal
    /// if the price is invalid.
    /// </summary>
    public static string ToPriceViewString(this Price price, string invalidVal = "")
    {
        if (!price.IsValid)
            return invalidVal;

        for (var i = 0; i < Price.PermanentCurrencyTypes.Count; i++)
        {
            var currency = Price.PermanentCurrencyTypes[i];
            if(price.Has(currency))
                return GetStringForBigValues(price.Get(currency));
        }
        return "0";
    }

    /// <summary>
    /// Waits for the WWW request to finish, then passes its texture to the callback.
    /// </summary>
    public static IEnumerator DownloadImageCoroutine(string imageUrl, Action<Texture> OnDownloadSucccess)
    {
        var www = new WWW(imageUrl);
        yield return www;
        OnDownloadSucccess(www.texture);
    }

    public static string ColorToHex(Color32 color)
    {
        // Alpha is dropped: (255, 128, 0, any alpha) gives "#FF8000".
        string tCurrentColorCode = "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return tCurrentColorCode;
    }

    /// <summary>
    /// The id is copied first, then a confirmation popup with a single OK button is shown.
    /// </summary>
    public static void CopyIDToClipboard(string id)
    {
		Clipboard.CopyString(id);
		
		var notificationPopupProps = new UniversalPopupParameters
        {
            MainText = Localization.GetText(IDToClipboardNotificationKey),
            DialogType = UniversalPopupParameters.PopupType.DialogWithoutResources,
            Buttons = new []{ UniversalPopup.DefaultOkButton }
        };
        UniversalPopup.Create(notificationPopupProps);
    }

    /// <summary>
    /// Each frame shows the value interpolated by elapsed time and formatted as money: 100 to 200
    /// at half the length shows 150. The loop ends before progress reaches the full length, so the
    /// last line writes the exact target. A length of zero or less shows only that final value.
    /// </summary>
    public static IEnumerator CreateCurrencyLerpCoroutine(int fromValue, int toValue, string formatString, Text label,
        float animationLength)
    {
        float animationProgress = 0;
        while (animationProgress < animationLength)
        {
            label.TrySetText(string.Format(formatString,
                GetFormattedStringForMoney((int) Mathf.Lerp(fromValue, toValue, animationProgress/animationLength))));
            animationProgress += Time.deltaTime;
            yield return null;
        }
        label.TrySetText(string.Format(formatString, GetFormattedStringForMoney(toValue)));
    }

    public static string GetGachaFestivalCurrencyId()
    {
        // Returns an empty string when the lookup chain yields null.
        return Game.Core.MenuContext.Happenings.GetHappeningByPreset<PermanentHappening>(HappeningPreset.Type.Permanent)
            .May(x => x.CurrencyId.ToString()) ?? string.Empty;
    }

    public static string GetCurrencyIconId(Price.CurrencyType currency)
    {
        // Uses the enum member's name followed by the postfix.
        return currency + CurrencyPostfix;
    }

    private const string CurrencyPostfix = "_CURRENCY";
    public static string GetCurrencyIconId(string currencyName)
    {
        // "SOFT" gives "SOFT_CURRENCY".
        return currencyName + CurrencyPostfix;
    }

    /// <summary>
    /// sizeIndex counts the leading thresholds that value reaches and stops at the first one above
    /// it. Ranges {100, 1000} give suffix 0 for 50, 1 for 500 and 2 for 5000. A null or empty id,
    /// or an id without ranges, is returned unchanged.
    /// </summary>
    public static string GetCountableMainIcon(string iconId, long value)
    {
        if (iconId.IsNullOrEmpty())
        {
            return iconId;
        }

        var ranges = CurrencyIconRangesDefinition.Instance.GetRanges(iconId);
        if (ranges != null)
        {
            int sizeIndex = 0;
            var rangesCount = ranges.Count;
            for (int i = 0; i < rangesCount; i++)
            {
                if (value < ranges[i])
                {
                    break;
                }
                sizeIndex++;
            }

            return string.Format("{0}{1}", iconId, sizeIndex);
        }

        return iconId;
    }

    /// <summary>
    /// Hard currency takes priority over festival, which takes priority over soft. Soft is the
    /// fallback even when its delta is zero.
    /// </summary>
    public static string GetCountableMainIcon(RewardItemMessage reward)
    {
        var iconId = "SOFT";
        long value = reward.deltaSoft;
        if (reward.deltaHard > 0)
        {
            iconId = "HARD";
            value = reward.deltaHard;
        }
        else if (reward.deltaFestival > 0)
        {
            iconId = GetGachaFestivalCurrencyId();
            value = reward.deltaFestival;
        }
        return GetCountableMainIcon(iconId, value);
    }

    /// <summary>
    /// Types not listed give an empty string.
    /// </summary>
    public static string GetGachaRewardIconRef(GachaRewardMessage reward)
    {
        var icon = string.Empty;
        switch (reward.ContentItemInfo.Type)
        {
            case "EQUIP":
            case "MECH":
                icon = reward.ContentItemInfo.Id;
                break;
            case "SHARD":
                icon = Game.Core.PlayerContext.ShardsService.GetIconKey(reward.ContentItemInfo.Id);
                break;
            case "CURRENCY":
            case "PREMIUM":
                icon = GetCountableMainIcon(reward.ContentItemInfo.Id, reward.ContentItemInfo.Value);
                break;
        }
        return icon;
    }

    public static string GetCountableMainIcon(ContentItemInfo reward)
    {
        return GetCountableMainIcon(reward.Id, reward.Value);
    }

    /// <summary>
    /// Floor casts to int, which truncates toward zero, so −1.5 gives −1. Conventional uses
    /// Mathf.RoundToInt, which rounds halves to the even integer, so 2.5 gives 2.
    /// </summary>
    public static int RoundToInt(float value, RoundRule roundRule)
    {
        switch (roundRule)
        {
            case RoundRule.Ceiling:
                return Mathf.CeilToInt(value);
            case RoundRule.Floor:
                return (int) value;
            case RoundRule.Conventional:
                return Mathf.RoundToInt(value);
        }
        
        // Reached only for values outside the enum; it truncates like Floor.
        return (int) value;
    }
}
