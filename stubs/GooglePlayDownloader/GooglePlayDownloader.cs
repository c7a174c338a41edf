// Stand-in for the Google Play expansion-file (OBB) downloader plugin (GooglePlayDownloader,
// ObbVerifier): a device on which the main expansion file is already present, so the game goes
// on without downloading anything.
using System.IO;

public static class GooglePlayDownloader
{
	private const string MainObbName = "main.obb";

	public static bool RunningOnAndroid()
	{
		return true;
	}

	/// <summary>The folder that holds the expansion files.</summary>
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Path.GetTempPath(), "obb");
	}

	/// <summary>The path of the main expansion file, which is present.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return expansionFilePath == null ? null : Path.Combine(expansionFilePath, MainObbName);
	}

	public static void FetchOBB()
	{
	}

	public static void ShowDownloaderUI()
	{
	}
}

/// <summary>The expansion file's validation record; the present file needs none.</summary>
public static class ObbVerifier
{
	public static void Init()
	{
	}

	public static bool HasValidationInfo()
	{
		return false;
	}

	public static string GetMainFilePath()
	{
		return null;
	}
}
