/*
 * Turns a league identifier into localization keys and looks them up through Localization, giving
 * display names for a league, for a division within it, and for a "_profile" variant of the
 * division name. Division names pass a numeral label into a league-specific format string. Every
 * overload, whether it takes a DivisionInfo, a DivisionLite or a raw league string and number,
 * builds that label through GeneratePrettyDivisionName, so the label text is the same whichever
 * overload is called.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Localization;

public static class LeagueLocUtils
{
	public static string GetLeagueLocalizationString(DivisionInfo division)
	{
		// The league id is lower-cased before it goes into the key, so "ABC" and "abc" resolve to
		// the same entry.
		string key = string.Format("league/league_{0}", division.League.ToLowerInvariant());
		return Localization.GetText(key, true);
	}

	public static string GetLeagueLocalizationString(string league)
	{
		string key = string.Format("league/league_{0}", league.ToLowerInvariant());
		return Localization.GetText(key, true);
	}

	public static string GetDivisionLocalizationString(DivisionInfo division)
	{
		// A null division gives an empty string and skips the lookup.
		if (division == null)
		{
			return string.Empty;
		}
		string format = string.Format("league/name_league_{0}", division.League.ToLowerInvariant());
		string divisionLocalizationNumber = LeagueLocUtils.GetDivisionLocalizationNumber(division);
		// The format takes the division label as its only argument. Trim removes any whitespace
		// left around the result, such as spacing next to an empty label for division 0.
		return Localization.GetFormattedText(format, new object[]
		{
			divisionLocalizationNumber
		}).Trim();
	}

	public static string GetDivisionLocalizationString(string leagueType, int division)
	{
		string format = string.Format("league/name_league_{0}", leagueType.ToLowerInvariant());
		string arg = LeagueLocUtils.GeneratePrettyDivisionName(division);
		return Localization.GetFormattedText(format, new object[]
		{
			arg
		}).Trim();
	}

	public static string GetDivisionLocalizationStringForProfile(DivisionLite divisionLite)
	{
		if (divisionLite == null)
		{
			return string.Empty;
		}
		// The profile variant reads the "_profile" key and, unlike GetDivisionLocalizationString,
		// does not trim its result.
		return Localization.GetFormattedText(string.Format("league/name_league_{0}_profile", divisionLite.League.ToLowerInvariant()), new object[]
		{
			LeagueLocUtils.GetDivisionLocalizationNumber(divisionLite)
		});
	}

	public static string GetDivisionLocalizationStringForProfile(DivisionInfo division)
	{
		if (division == null)
		{
			return string.Empty;
		}
		return Localization.GetFormattedText(string.Format("league/name_league_{0}_profile", division.League.ToLowerInvariant()), new object[]
		{
			LeagueLocUtils.GetDivisionLocalizationNumber(division)
		});
	}

	public static string GetDivisionLocalizationStringForProfile(string leagueType, int division)
	{
		return Localization.GetFormattedText(string.Format("league/name_league_{0}_profile", leagueType.ToLowerInvariant()), new object[]
		{
			LeagueLocUtils.GeneratePrettyDivisionName(division)
		});
	}

	public static string GetDivisionLocalizationNumber(DivisionInfo division)
	{
		return LeagueLocUtils.GeneratePrettyDivisionName(division.Number);
	}

	public static string GetDivisionLocalizationNumber(DivisionLite divisionLite)
	{
		return LeagueLocUtils.GeneratePrettyDivisionName(divisionLite.Number);
	}

	/// <summary>
	/// Division numbers 1 to 6 become the Roman numerals "I" to "VI", and 0 becomes an empty
	/// string. Any other value falls back to its decimal digits, so 7 gives "7" and -2 gives "-2".
	/// </summary>
	private static string GeneratePrettyDivisionName(int divisionNumber)
	{
		string text = string.Empty;
		switch (divisionNumber)
		{
		case 0:
			text = string.Empty;
			break;
		case 1:
			text = "I";
			break;
		case 2:
			text = "II";
			break;
		case 3:
			text = "III";
			break;
		case 4:
			text = "IV";
			break;
		case 5:
			text = "V";
			break;
		case 6:
			text = "VI";
			break;
		default:
			text = divisionNumber.ToString();
			break;
		}
		return text;
	}

	private const string _divisionLocTag = "league/name_league_{0}";

	private const string _divisionProfileLocTag = "league/name_league_{0}_profile";

	private const string _leagueLocTag = "league/league_{0}";
}
