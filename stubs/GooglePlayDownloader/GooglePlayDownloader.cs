// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: Android only when VOLLEY_ANDROID is set, the expansion files in the folder VOLLEY_OBB_FOLDER.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return Settings.Get("VOLLEY_ANDROID", null) != null;
	}

	public static string GetExpansionFilePath()
	{
		return Settings.Get("VOLLEY_OBB_FOLDER", null);
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "main.*.obb");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "patch.*.obb");
	}

	/// <summary>As the store's download would: the main expansion file appears in the folder.</summary>
	public static void FetchOBB()
	{
		string folder = GetExpansionFilePath();
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "main.1.volley.obb"), "game content");
	}

	static string Find(string folder, string pattern)
	{
		return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).FirstOrDefault() : null;
	}
}
