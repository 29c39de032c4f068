using System;
using System.IO;
using UnityEngine;

//================================================================================
//GkPlatform
//================================================================================
/// <summary>
/// What the client runs on: the player's platform (a desktop player unless the engine says a
/// phone), never the editor; its asset bundles and game data come from the patch server into the
/// data folder.
/// </summary>
public static class GkPlatform
{
	public static bool IsEditor { get { return false; } }

	public static bool IsAndroid { get { return Application.platform == RuntimePlatform.Android; } }

	public static bool IsIPhone { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }

	public static bool IsMobile { get { return IsAndroid || IsIPhone; } }

	// Bundles are not shipped with the player; they are patched into the game data root.
	public static bool IsBundleLocal { get { return false; } }

	// The "Platform=" value written into a patched list.
	public static string GetPlatformName()
	{
		if (IsIPhone)
			return "iOS";
		if (IsAndroid)
			return "Android";
		return "Standalone";
	}

	/// <summary>
	/// Appends a line to today's log file, TestLog_month_day.txt in the log folder, which
	/// StageSystemCheck._ClearFileLog keeps while it deletes older logs.
	/// </summary>
	public static void FileLog(string szMessage)
	{
		string szPath = string.Format("{0}/TestLog_{1}_{2}.txt", Operator.GetFileDir(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
		File.AppendAllText(szPath, string.Format("[{0}] {1}\r\n", DateTime.Now.ToString("HH:mm:ss"), szMessage));
	}

	public static class Operator
	{
		// The log folder under the persistent data path; it is made when first asked for.
		public static string GetFileDir()
		{
			string szDir = Application.persistentDataPath + "/Log";
			Directory.CreateDirectory(szDir);
			return szDir;
		}
	}
}
