using System.Collections.Generic;

namespace ZENRIVAN.Common.Localization
{
	/// <summary>The texts of one language, by key.</summary>
	public class LocalizationTable : Dictionary<string, string>
	{
	}
}
