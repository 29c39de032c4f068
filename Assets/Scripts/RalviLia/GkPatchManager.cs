/*
 * Singleton that drives the update flow. It fetches maintenance and patch-info text, then uses
 * ePatchStep to decide whether a package, a run of versioned patch archives or individual game
 * data files must be fetched, and feeds the matching GkPatchListInfo. Initialize has to run first
 * because it creates the three list objects and picks the iOS or Android folders. The step moves
 * from PACKAGE to PATCH to FINISH as DownloadPatchData drains each queue, and each move calls
 * PrepareDownload to fill the next queue. Progress is kept for later runs by saving the lists and
 * the last patched version under the system data root.
 */
using System;
using ObvaTec;
using CallaNo;

namespace RalviLia
{
    public class GkPatchManager : TSingleton<GkPatchManager>
    {
        /// <summary>
        /// Starts at NOT_LOADING; only the three download callbacks change it, and a download that
        /// returns no text leaves it unchanged.
        /// </summary>
        private eMAINTENANCE_STATUS eMaintenanceStatus;

        private ePATCHINFO_STATUS ePatchInfoStatus;

        /// <summary>
        /// Selects which list object PrepareDownload, DownloadPatchData and the progress getters
        /// use.
        /// </summary>
        private ePATCHINFO_STEP ePatchStep;

        private GkPatchInfo kPatchInfo;

        /// <summary>
        /// Package list, built with bPackage true so its compare short-circuits when the package is
        /// already current.
        /// </summary>
        private GkPatchListInfo kPackageListInfo;

        /// <summary>
        /// Holds only the versioned zip tasks queued by SimpleDownload.
        /// </summary>
        private GkPatchListInfo kDownloadListInfo;

        /// <summary>
        /// Per-file game data list, loaded from disk or from the server and checked by MD5.
        /// </summary>
        private GkPatchListInfo kPatchListInfo;

        /// <summary>
        /// Patch version from the local packagelist.txt. Initialize does not reset it, and it stays
        /// 0 until a package list is loaded or finished.
        /// </summary>
        private int nLastPackageVersion;

        /// <summary>
        /// Patch version announced by patchinfo.txt.
        /// </summary>
        private int nNewPatchVersion;

        /// <summary>
        /// Result of the last ComparePatchList: a file count, or the number of version steps in the
        /// zip phase.
        /// </summary>
        private int nPatchTargetCount;

        private int nNeedMaintenanceTime;

        /// <summary>
        /// Review flag from the maintenance or patch-info text; any value above 0 makes IsIOSReview
        /// true.
        /// </summary>
        private int nIOSReview;

        private GkNetworkWeb pkMaintenanceWebClient;

        private GkNetworkWeb pkPatchInfoWebClient;

        private GkNetworkWeb pkServerListWebClient;

        /// <summary>
        /// CDN folder names chosen by platform in Initialize and used in the patch-info and
        /// patch-data URLs.
        /// </summary>
        private string szPatchInfoRoot = string.Empty;

        private string szPatchDataRoot = string.Empty;

        private string szServerList = string.Empty;

        private GkPatchManager()
        {
        }

        /// <summary>
        /// Creates fresh list objects, so any list state from an earlier run is discarded; always
        /// returns true.
        /// </summary>
        public bool Initialize()
        {
            eMaintenanceStatus = eMAINTENANCE_STATUS.NOT_LOADING;
            ePatchInfoStatus = ePATCHINFO_STATUS.COMPLETED;
            ePatchStep = ePATCHINFO_STEP.READY;
            kPatchInfo = new GkPatchInfo();
            kPackageListInfo = new GkPatchListInfo(true);
            kDownloadListInfo = new GkPatchListInfo(false);
            kPatchListInfo = new GkPatchListInfo(false);
            if (GkPlatform.IsIPhone)
            {
                szPatchInfoRoot = "iosapp";
                szPatchDataRoot = "iospatch";
            }
            else
            {
                szPatchInfoRoot = "andapp";
                szPatchDataRoot = "andpatch";
            }
            nNewPatchVersion = 0;
            nPatchTargetCount = 0;
            nNeedMaintenanceTime = 0;
            nIOSReview = 0;
            return true;
        }

        public void InitPatchList()
        {
            kPackageListInfo.Init();
            kDownloadListInfo.Init();
            kPatchListInfo.Init();
        }

        public eMAINTENANCE_STATUS GetMaintenance()
        {
            return eMaintenanceStatus;
        }

        public ePATCHINFO_STATUS GetPatchInfo()
        {
            return ePatchInfoStatus;
        }

        public ePATCHINFO_STEP GetPatchStep()
        {
            return ePatchStep;
        }

        public int GetMaintenanceTime()
        {
            return nNeedMaintenanceTime;
        }

        public bool IsIOSReview()
        {
            return nIOSReview > 0;
        }

        public string GetAppVersion()
        {
            return kPatchInfo.GetAppVersion();
        }

        public int GetNewPatchVersion()
        {
            return kPatchInfo.GetNewPatchVersion();
        }

        public string GetServerIP()
        {
            return kPatchInfo.GetServerIP();
        }

        public string GetServerIP(int index)
        {
            return kPatchInfo.GetServerIP(index);
        }

        public int GetServerNum()
        {
            return kPatchInfo.GetServerNum();
        }

        /// <summary>
        /// Replaces the whole server list with a single entry.
        /// </summary>
        public void SetServerIP(string domain)
        {
            kPatchInfo.InitServerIP();
            kPatchInfo.AddServerIP(domain);
        }

        public string GetServerList()
        {
            return szServerList;
        }

        /// <summary>
        /// Starts an async fetch; DownloadMaintenaceCompleted handles the result and reads the
        /// client through this field.
        /// </summary>
        public void DownloadMaintenance()
        {
            string url = $"{TSingleton<GkSystemInformation>.Instance.GetPreRootURL()}/maininfo/maintenance.txt";
            UnityEngine.Debug.LogWarning("Maintenance url : " + url);
            pkMaintenanceWebClient = new GkNetworkWeb();
            pkMaintenanceWebClient.DownloadStringAsync(url, DownloadMaintenaceCompleted);
        }

        /// <summary>
        /// Takes the text, then disposes the client and clears the field before parsing. Empty text
        /// leaves every status untouched, and a parse failure turns maintenance off. Otherwise a
        /// status above 0 turns maintenance on, and the time and review values are stored.
        /// </summary>
        private void DownloadMaintenaceCompleted(object sender, System.Net.DownloadStringCompletedEventArgs args)
        {
            string resultData = pkMaintenanceWebClient.GetResultData();
            pkMaintenanceWebClient.Dispose();
            pkMaintenanceWebClient = null;
            if (resultData.Length == 0)
            {
                UnityEngine.Debug.LogWarning("maintenance.txt Download Error");
                return;
            }
            SPTextParser sPTextParser = new SPTextParser(2);
            bool bParsed = sPTextParser.SetParseDataFromString(resultData, "[Maintenance]");
            if (!bParsed)
            {
                UnityEngine.Debug.LogWarning("maintenance.txt SetParseDataFromString Error");
                eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_OFF;
            }
            else
            {
                int nStatus = sPTextParser.GetValueToInt("status");
                if (nStatus > 0)
                {
                    eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_ON;
                }
                else
                {
                    eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_OFF;
                }
                nNeedMaintenanceTime = sPTextParser.GetValueToInt("time");
                nIOSReview = sPTextParser.GetValueToInt("review");
            }
            sPTextParser.Dispose();
            sPTextParser = null;
        }

        /// <summary>
        /// Skipped once the step is at PACKAGE or later in the enum's ordering; the URL is keyed by
        /// the platform folder and the app version.
        /// </summary>
        public void DownloadPatchInfo()
        {
            if (ePatchStep >= ePATCHINFO_STEP.PACKAGE)
            {
                return;
            }
            string url = $"{TSingleton<GkSystemInformation>.Instance.GetPreRootURL()}/{szPatchInfoRoot}/{GkSystemInformation.szAppVersion}/patchinfo.txt";
            pkPatchInfoWebClient = new GkNetworkWeb();
            pkPatchInfoWebClient.DownloadStringAsync(url, DownloadPatchInfoCompleted);
        }

        /// <summary>
        /// Works like the maintenance callback, but patchinfo.txt also carries appver and patchver.
        /// nNewPatchVersion is stored before CheckPatchInfo runs because the package test in
        /// CheckPatchInfo reads that field.
        /// </summary>
        private void DownloadPatchInfoCompleted(object sender, System.Net.DownloadStringCompletedEventArgs args)
        {
            string resultData = pkPatchInfoWebClient.GetResultData();
            pkPatchInfoWebClient.Dispose();
            pkPatchInfoWebClient = null;
            if (resultData.Length == 0)
            {
                UnityEngine.Debug.LogWarning("patchinfo.txt Download Error");
                return;
            }
            SPTextParser sPTextParser = new SPTextParser(6);
            bool bParsed = sPTextParser.SetParseDataFromString(resultData, "[PatchInformation]");
            if (!bParsed)
            {
                UnityEngine.Debug.LogWarning("patchinfo.txt SetParseDataFromString Error");
                eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_OFF;
            }
            else
            {
                string szAppVer = sPTextParser.GetPropertyValue("appver");
                int nPatchVer = sPTextParser.GetValueToInt("patchver");
                int nStatus = sPTextParser.GetValueToInt("status");
                nNeedMaintenanceTime = sPTextParser.GetValueToInt("time");
                nIOSReview = sPTextParser.GetValueToInt("review");
                if (nStatus > 0)
                {
                    eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_ON;
                }
                else
                {
                    eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_OFF;
                }
                kPatchInfo.SetData(szAppVer, nPatchVer);
                nNewPatchVersion = nPatchVer;
                CheckPatchInfo(szAppVer, nPatchVer);
                UnityEngine.Debug.LogWarningFormat("Server App = {0}, Patch = {1}, Review = {2}", szAppVer, nPatchVer, nIOSReview);
            }
            sPTextParser.Dispose();
            sPTextParser = null;
        }

        /// <summary>
        /// Sets ePatchStep and ePatchInfoStatus. Unless bundles are local, the local package
        /// version is reloaded, and if it is below nNewPatchVersion (e.g. 100 against 105) the
        /// package step is chosen. Otherwise an app version mismatch gives NOTMATCH_APPVER and
        /// leaves the step as it was; a server patchver above the last patched version gives PATCH,
        /// and anything else gives FINISH.
        /// </summary>
        public void CheckPatchInfo(string appver, int patchver)
        {
            if (!GkPlatform.IsBundleLocal)
            {
                // When loading succeeds, LoadPackageInfo also stores the package version as the
                // last patched version, so the patchver test below compares against that value.
                LoadPackageInfo();
            }
            if (!GkPlatform.IsBundleLocal && nLastPackageVersion < nNewPatchVersion)
            {
                ePatchStep = ePATCHINFO_STEP.PACKAGE;
                ePatchInfoStatus = ePATCHINFO_STATUS.NOTMATCH_PACKAGE;
            }
            else
            {
                string appVersion = TSingleton<GkSystemInformation>.Instance.GetAppVersion();
                if (!appver.Equals(appVersion))
                {
                    ePatchInfoStatus = ePATCHINFO_STATUS.NOTMATCH_APPVER;
                }
                else
                {
                    int lastPatchedVersion = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();
                    if (patchver > lastPatchedVersion)
                    {
                        ePatchInfoStatus = ePATCHINFO_STATUS.NOTMATCH_PATCHVER;
                        ePatchStep = ePATCHINFO_STEP.PATCH;
                    }
                    else
                    {
                        ePatchInfoStatus = ePATCHINFO_STATUS.COMPLETED;
                        ePatchStep = ePATCHINFO_STEP.FINISH;
                    }
                }
            }
            UnityEngine.Debug.LogWarning(string.Format("Step:{0}, CheckPatchInfo={1}, lastver={2}", ePatchStep, ePatchInfoStatus, nLastPackageVersion));
        }

        /// <summary>
        /// Reads PatchVersion from packagelist.txt under the system data root. On a load or parse
        /// failure only a warning is logged, and nLastPackageVersion keeps its previous value.
        /// </summary>
        private void LoadPackageInfo()
        {
            string fileData = string.Empty;
            SPFileLoader sPFileLoader = new SPFileLoader(2048);
            eERRORFILE eLoadResult = sPFileLoader.LoadFileInfoByText(TSingleton<GkSystemInformation>.Instance.GetSystemDataRootPath(), "packagelist.txt");
            if (eLoadResult != eERRORFILE.SUCCESS)
            {
                UnityEngine.Debug.LogWarning("packagelist.txt LoadFileInfoByText Error = " + eLoadResult);
            }
            else
            {
                fileData = sPFileLoader.GetFileData();
                SPTextParser sPTextParser = new SPTextParser(5);
                bool bParsed = sPTextParser.SetParseDataFromString(fileData, "[FileInfo]");
                if (!bParsed)
                {
                    UnityEngine.Debug.LogWarning("packagelist.txt SetParseDataFromString Error");
                }
                else
                {
                    nLastPackageVersion = sPTextParser.GetValueToInt("PatchVersion");
                    TSingleton<GkSystemInformation>.Instance.SetLastPatchedVersion(nLastPackageVersion);
                }
                sPTextParser.Dispose();
                sPTextParser = null;
            }
            sPFileLoader.Dispose();
            sPFileLoader = null;
        }

        /// <summary>
        /// Fetches the package list synchronously, so the caller blocks until it returns. If the
        /// local package version already reaches the list's version, the step moves straight to
        /// PATCH.
        /// </summary>
        public void DownloadPackageList()
        {
            string szPackageDir = "package";
            if (IsIOSReview())
            {
                szPackageDir += "review";
            }
            string urlsrc = $"{TSingleton<GkSystemInformation>.Instance.GetCDNRootURL()}/{szPatchDataRoot}/{szPackageDir}/packagelist.txt";
            GkNetworkWeb gkNetworkWeb = new GkNetworkWeb();
            gkNetworkWeb.DownloadStringSync(urlsrc);
            string resultData = gkNetworkWeb.GetResultData();
            gkNetworkWeb.Dispose();
            gkNetworkWeb = null;
            kPackageListInfo.ParsePatchListData(resultData);
            if (nLastPackageVersion >= kPackageListInfo.GetListPatchVersion())
            {
                ePatchStep = ePATCHINFO_STEP.PATCH;
            }
        }

        /// <summary>
        /// Uses kPatchInfo's new version, set by DownloadPatchInfoCompleted, to pick the
        /// patchlist.txt folder. In the package step the package list is fetched first and may move
        /// the step to PATCH; the per-file list is fetched in every case.
        /// </summary>
        public void DownloadPatchList()
        {
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE)
            {
                DownloadPackageList();
            }
            string urlsrc = $"{TSingleton<GkSystemInformation>.Instance.GetCDNRootURL()}/{szPatchDataRoot}/{kPatchInfo.GetNewPatchVersion()}/patchlist.txt";
            GkNetworkWeb gkNetworkWeb = new GkNetworkWeb();
            gkNetworkWeb.DownloadStringSync(urlsrc);
            string resultData = gkNetworkWeb.GetResultData();
            gkNetworkWeb.Dispose();
            gkNetworkWeb = null;
            kPatchListInfo.ParsePatchListData(resultData);
        }

        /// <summary>
        /// Sets nPatchTargetCount for the current step. In the package step no data root is passed,
        /// so every package file is a target unless the version short-circuit applies. In the zip
        /// phase (PATCH without local bundles) the count is the version gap, so new 105 and last
        /// 102 give 3. In all other cases files are compared by MD5 under the game data root.
        /// </summary>
        private void ComparePatchList()
        {
            int lastPatchedVersion = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE)
            {
                nPatchTargetCount = kPackageListInfo.ComparePatchList(lastPatchedVersion, string.Empty);
                return;
            }
            if (ePatchStep == ePATCHINFO_STEP.PATCH && !GkPlatform.IsBundleLocal)
            {
                nPatchTargetCount = nNewPatchVersion - lastPatchedVersion;
                return;
            }
            string gameDataRootPath = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath();
            nPatchTargetCount = kPatchListInfo.ComparePatchList(lastPatchedVersion, gameDataRootPath);
        }

        /// <summary>
        /// True when the last patched version is at most 10001, or when the server's version is not
        /// newer than it.
        /// </summary>
        public bool IsLatestPatchedVersion()
        {
            int lastPatchedVersion = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();
            return lastPatchedVersion <= 10001 || nNewPatchVersion <= lastPatchedVersion;
        }

        public int GetPatchCount()
        {
            return nPatchTargetCount;
        }

        /// <summary>
        /// Recomputes the target count, then queues downloads on the list object for the current
        /// step under {CDN}/{platform patch folder}. It takes the same branches as
        /// ComparePatchList, so the zip phase queues one archive per version from the last patched
        /// version up to nNewPatchVersion.
        /// </summary>
        public void PrepareDownload()
        {
            ComparePatchList();
            string cdnRootURL = TSingleton<GkSystemInformation>.Instance.GetCDNRootURL();
            string patchurl = $"{cdnRootURL}/{szPatchDataRoot}";
            string gameDataRootPath = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath();
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE)
            {
                kPackageListInfo.PrepareDownload(patchurl, gameDataRootPath, true);
                return;
            }
            if (ePatchStep == ePATCHINFO_STEP.PATCH && !GkPlatform.IsBundleLocal)
            {
                int lastPatchedVersion = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();
                kDownloadListInfo.SimpleDownload(patchurl, gameDataRootPath, lastPatchedVersion, nNewPatchVersion);
                return;
            }
            kPatchListInfo.PrepareDownload(patchurl, gameDataRootPath, false);
        }

        /// <summary>
        /// Called repeatedly. While the current step's queue has tasks, the call is forwarded to
        /// that list. When the package queue empties, the package list is saved, its version
        /// becomes the last patched version, and the step moves to PATCH; when the zip queue
        /// empties, the step moves to FINISH. Each move calls PrepareDownload for the next phase
        /// and reports DOWN_SUCCESS. Failed tasks also leave a queue, so an empty queue does not
        /// mean every file arrived.
        /// </summary>
        public ePATCHDOWNLOAD_STATUS DownloadPatchData()
        {
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE)
            {
                if (kPackageListInfo.RemainTaskCount() > 0)
                {
                    return kPackageListInfo.DownloadPatchData();
                }
                string szListPath = $"{TSingleton<GkSystemInformation>.Instance.GetSystemDataRootPath()}/packagelist.txt";
                kPackageListInfo.SavePatchedList(szListPath, kPackageListInfo.GetListPatchVersion());
                TSingleton<GkSystemInformation>.Instance.SetLastPatchedVersion(kPackageListInfo.GetListPatchVersion());
                nLastPackageVersion = kPackageListInfo.GetListPatchVersion();
                ePatchStep = ePATCHINFO_STEP.PATCH;
                // PrepareDownload reads the last patched version set just above, so the zip range
                // starts at the package version.
                PrepareDownload();
                return ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS;
            }
            if (ePatchStep == ePATCHINFO_STEP.PATCH)
            {
                if (kDownloadListInfo.RemainTaskCount() > 0)
                {
                    return kDownloadListInfo.DownloadPatchData();
                }
                ePatchStep = ePATCHINFO_STEP.FINISH;
                // In FINISH, PrepareDownload compares the game data files by MD5 and queues the
                // mismatches for the branch below.
                PrepareDownload();
                return ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS;
            }
            // FINISH or any other step goes here; an empty per-file queue yields DOWN_INIT.
            return kPatchListInfo.DownloadPatchData();
        }

        /// <summary>
        /// Only the package phase reports a file name; the zip phase shows "Patch" and every other
        /// case shows "Game Data".
        /// </summary>
        public string GetCurrentDownloadFileName()
        {
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE && kPackageListInfo.RemainTaskCount() > 0)
            {
                return kPackageListInfo.GetCurrentDownloadFileName();
            }
            if (ePatchStep == ePATCHINFO_STEP.PATCH && kDownloadListInfo.RemainTaskCount() > 0)
            {
                return "Patch";
            }
            return "Game Data";
        }

        /// <summary>
        /// Sums the successful downloads recorded in all three lists.
        /// </summary>
        public int CompletedDownloadCount()
        {
            int nCompleted = 0;
            nCompleted += kPackageListInfo.CompletedDownloadCount();
            nCompleted += kDownloadListInfo.CompletedDownloadCount();
            return nCompleted + kPatchListInfo.CompletedDownloadCount();
        }

        /// <summary>
        /// Progress of the single current file in the active phase, from 0 to 1.
        /// </summary>
        public float GetDownloadProcessRate()
        {
            if (ePatchStep == ePATCHINFO_STEP.PACKAGE && kPackageListInfo.RemainTaskCount() > 0)
            {
                return kPackageListInfo.CheckDownloadProcessed();
            }
            if (ePatchStep == ePATCHINFO_STEP.PATCH && kDownloadListInfo.RemainTaskCount() > 0)
            {
                return kDownloadListInfo.CheckDownloadProcessed();
            }
            return kPatchListInfo.CheckDownloadProcessed();
        }

        /// <summary>
        /// In the editor no check runs; elsewhere every listed game data file must match its MD5.
        /// </summary>
        public bool CheckAllPatchList()
        {
            if (!GkPlatform.IsEditor)
            {
                string gameDataRootPath = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath();
                return kPatchListInfo.CheckFileMD5(gameDataRootPath);
            }
            return true;
        }

        /// <summary>
        /// Loads the saved patchlist.txt into the per-file list; on failure the list keeps its
        /// previous contents.
        /// </summary>
        public void LoadLocalPatchList()
        {
            SPFileLoader sPFileLoader = new SPFileLoader(256);
            string systemDataRootPath = TSingleton<GkSystemInformation>.Instance.GetSystemDataRootPath();
            eERRORFILE eLoadResult = sPFileLoader.LoadFileInfoByText(systemDataRootPath, "patchlist.txt");
            if (eLoadResult != eERRORFILE.SUCCESS)
            {
                UnityEngine.Debug.LogWarning("patchlist.txt SaveFileInfoByText Error = " + eLoadResult);
            }
            else
            {
                kPatchListInfo.ParsePatchListData(sPFileLoader.GetFileData());
            }
            sPFileLoader.Dispose();
            sPFileLoader = null;
        }

        /// <summary>
        /// Persists the finished state. The version comes from the per-file list's header, or from
        /// the server's version when useLastVersion is set. That version is written into
        /// patchlist.txt and recorded as the last patched version, and the status becomes COMPLETED
        /// with step FINISH.
        /// </summary>
        public void SaveNewPatchInfo(bool useLastVersion)
        {
            string szListPath = $"{TSingleton<GkSystemInformation>.Instance.GetSystemDataRootPath()}/patchlist.txt";
            int nSaveVersion = kPatchListInfo.GetListPatchVersion();
            if (useLastVersion)
            {
                nSaveVersion = nNewPatchVersion;
            }
            kPatchListInfo.SavePatchedList(szListPath, nSaveVersion);
            kPatchInfo.SavePatchInfo();
            TSingleton<GkSystemInformation>.Instance.SetLastPatchedVersion(nSaveVersion);
            ePatchInfoStatus = ePATCHINFO_STATUS.COMPLETED;
            ePatchStep = ePATCHINFO_STEP.FINISH;
        }

        /// <summary>
        /// In review mode, reviewlist.txt is fetched instead of serverlist.txt.
        /// </summary>
        public void DownloadServerList()
        {
            string url = $"{TSingleton<GkSystemInformation>.Instance.GetPreRootURL()}/maininfo/serverlist.txt";
            if (IsIOSReview())
            {
                url = $"{TSingleton<GkSystemInformation>.Instance.GetPreRootURL()}/maininfo/reviewlist.txt";
            }
            pkServerListWebClient = new GkNetworkWeb();
            pkServerListWebClient.DownloadStringAsync(url, DownloadServerListCompleted);
        }

        /// <summary>
        /// Stores the raw ServerInfo value for GetServerList. Empty text leaves the previous list
        /// in place, and a parse failure turns maintenance off.
        /// </summary>
        private void DownloadServerListCompleted(object sender, System.Net.DownloadStringCompletedEventArgs args)
        {
            string resultData = pkServerListWebClient.GetResultData();
            pkServerListWebClient.Dispose();
            pkServerListWebClient = null;
            if (resultData.Length == 0)
            {
                UnityEngine.Debug.LogWarning("serverlist.txt Download Error");
                return;
            }
            SPTextParser sPTextParser = new SPTextParser(256);
            bool bParsed = sPTextParser.SetParseDataFromString(resultData, "[GameServerList]");
            if (!bParsed)
            {
                UnityEngine.Debug.LogWarning("serverlist.txt SetParseDataFromString Error");
                eMaintenanceStatus = eMAINTENANCE_STATUS.STATUS_OFF;
            }
            else
            {
                szServerList = sPTextParser.GetPropertyValue("ServerInfo");
            }
            sPTextParser.Dispose();
            sPTextParser = null;
        }
    }
}
