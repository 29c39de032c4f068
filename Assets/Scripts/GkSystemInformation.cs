using System.IO;
using UnityEngine;
using ObvaTec;

//================================================================================
//GkSystemInformation
//================================================================================
/// <summary>
/// The client's own settings: app and patch versions, language and service code, the root URLs
/// of the patch server, and the local data folders. LoadGameInfo reads the settings file
/// Resources/GameInfo (section [GameInfo], key=value lines ending in CRLF) and the patch version
/// last written to AppPatchInfo.txt.
/// </summary>
public class GkSystemInformation : TSingleton<GkSystemInformation>
{
	// Sent in HTTP_CHECKCONN_REQ and used in the patch URLs.
	public static string szAppVersion { get; private set; } = string.Empty;
	public static string szLanguage { get; private set; } = string.Empty;
	public static string szServiceCode { get; private set; } = string.Empty;

	private const string GAMEINFO_RESOURCE = "GameInfo";
	private const string GAMEINFO_SECTION = "[GameInfo]";

	private bool bPreparedSystemInfo;
	private bool bPreTestMode;
	private int nAppPatchVersion;
	private int nLastPatchedVersion;
	private string szPreRootURL;
	private string szCDNRootURL;

	private GkSystemInformation()
	{
		bPreparedSystemInfo = false;
		bPreTestMode = false;
		nAppPatchVersion = 0;
		nLastPatchedVersion = 0;
		szPreRootURL = string.Empty;
		szCDNRootURL = string.Empty;
	}

	public void LoadGameInfo()
	{
		SPTextParser kParser = new SPTextParser(16);
		bPreparedSystemInfo = kParser.SetParseDataFromResources(GAMEINFO_RESOURCE, GAMEINFO_SECTION);
		if (!bPreparedSystemInfo)
		{
			Debug.LogWarning("GameInfo SetParseDataFromResources Error");
		}
		else
		{
			szAppVersion = kParser.GetPropertyValue("AppVersion");
			nAppPatchVersion = kParser.GetValueToInt("AppPatchVersion");
			szLanguage = kParser.GetPropertyValue("Language");
			szServiceCode = kParser.GetPropertyValue("ServiceCode");
			szPreRootURL = kParser.GetPropertyValue("PreRootURL");
			szCDNRootURL = kParser.GetPropertyValue("CDNRootURL");
			bPreTestMode = kParser.GetValueToInt("PreTestMode") > 0;
		}
		kParser.Dispose();

		// The app starts at the patch version it shipped with, unless a patch was applied and
		// recorded before.
		nLastPatchedVersion = nAppPatchVersion;
		LoadAppPatchInfo();
	}

	// AppPatchInfo.txt is written by GkPatchInfo.SavePatchInfo: [PatchInfo] AppVer=, PatchVer=
	private void LoadAppPatchInfo()
	{
		SPFileLoader kLoader = new SPFileLoader(256);
		eERRORFILE eResult = kLoader.LoadFileInfoByText(GetSystemDataRootPath(), "AppPatchInfo.txt");
		if (eResult == eERRORFILE.SUCCESS)
		{
			SPTextParser kParser = new SPTextParser(2);
			if (kParser.SetParseDataFromString(kLoader.GetFileData(), "[PatchInfo]"))
			{
				nLastPatchedVersion = kParser.GetValueToInt("PatchVer");
			}
			kParser.Dispose();
		}
		kLoader.Dispose();
	}

	public bool IsPreparedSystemInfo()
	{
		return bPreparedSystemInfo;
	}

	// A pre-test client goes on past a maintenance notice.
	public bool IsPreTestMode()
	{
		return bPreTestMode;
	}

	public string GetAppVersion()
	{
		return szAppVersion;
	}

	public int GetAppPatchVersion()
	{
		return nAppPatchVersion;
	}

	public int GetLastPatchedVersion()
	{
		return nLastPatchedVersion;
	}

	public void SetLastPatchedVersion(int nVersion)
	{
		nLastPatchedVersion = nVersion;
	}

	// Root of maininfo/ (server list) and <app root>/<version>/patchinfo.txt; no trailing "/".
	public string GetPreRootURL()
	{
		return szPreRootURL;
	}

	// Root of the package and patch lists and the patch files; no trailing "/".
	public string GetCDNRootURL()
	{
		return szCDNRootURL;
	}

	// Folder of packagelist.txt, patchlist.txt and AppPatchInfo.txt; no trailing "/".
	public string GetSystemDataRootPath()
	{
		return Application.persistentDataPath + "/SystemData";
	}

	// Folder of the patched game data (gdtinfo/, char/, map/, ...); ends with "/".
	public string GetGameDataRootPath()
	{
		return Application.persistentDataPath + "/GameData/";
	}

	// Folder of the bundles shipped with the player (StreamingAssets); ends with "/".
	public string GetBundleRootPath()
	{
		return Application.streamingAssetsPath + "/";
	}
}
