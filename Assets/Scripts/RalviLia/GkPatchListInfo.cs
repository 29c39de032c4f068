/*
 * Holds one patch list parsed from text, works out which listed files must be fetched, and runs
 * their downloads one at a time. ParsePatchListData fills a header and a path-keyed table of file
 * entries. ComparePatchList moves the entries whose local MD5 differs into a target table, and
 * PrepareDownload or SimpleDownload turns those targets into queued GkPatchDownload tasks.
 * DownloadPatchData is called repeatedly to advance that queue and record finished files. The
 * tables, the queue and the current downloader are shared state, so these calls depend on running
 * in that order, and Init resets all of it. SavePatchedHeader and SavePatchedList write text in
 * the same layout the parser reads.
 */
using System.Collections.Generic;
using System.IO;
using ObvaTec;

namespace RalviLia
{
    public class GkPatchListInfo
    {
        /// <summary>
        /// Header values taken from the part of the text before the file rows; SavePatchedHeader
        /// writes them back out.
        /// </summary>
        private GkPatchListHeader m_kListHeader;

        /// <summary>
        /// Every parsed entry keyed by its path with any "::" removed; the source for comparing,
        /// MD5 checks and lookups after a download finishes.
        /// </summary>
        private Dictionary<string, GkPatchFileInfo> m_dkPatchList;

        /// <summary>
        /// Entries chosen by ComparePatchList because no matching local copy was found;
        /// PrepareDownload queues tasks from it.
        /// </summary>
        private Dictionary<string, GkPatchFileInfo> m_dkPatchTargetList;

        /// <summary>
        /// Entries whose download succeeded, keyed by path; its count is what
        /// CompletedDownloadCount reports.
        /// </summary>
        private Dictionary<string, GkPatchFileInfo> m_dkPatchDownloadList;

        /// <summary>
        /// When true, ComparePatchList returns zero without checking files if the caller's version
        /// already reaches the list's version.
        /// </summary>
        private bool bPackage;

        private int nTotalPatchList;

        /// <summary>
        /// Sum of nFileSize over the current targets, reset by each ComparePatchList call.
        /// </summary>
        private int nTotalPatchSize;

        /// <summary>
        /// FIFO queue of pending downloads; the head is the task in progress and leaves the queue
        /// only when it succeeds or fails.
        /// </summary>
        private List<GkPatchDownload> m_kDownloadTask;

        /// <summary>
        /// The head task once started, or null when nothing has been started or the queue has run
        /// dry.
        /// </summary>
        private GkPatchDownload pkCurrentDownloader;

        /// <summary>
        /// Marker ending the header and starting the file rows; everything up to and including it
        /// goes to SetListHeader.
        /// </summary>
        private string StartSection = "[FileList]";

        private string EndSection = "[End]";

        /// <summary>
        /// Columns of a file row are tab-separated: path, patch version, size, MD5.
        /// </summary>
        private string[] ColumnSplitor = new string[]
        {
            "\t"
        };

        private string[] LineSeperator = new string[]
        {
            "\r\n"
        };

        public GkPatchListInfo(bool package)
        {
            m_kListHeader = new GkPatchListHeader();
            m_dkPatchList = new Dictionary<string, GkPatchFileInfo>();
            m_dkPatchTargetList = new Dictionary<string, GkPatchFileInfo>();
            m_dkPatchDownloadList = new Dictionary<string, GkPatchFileInfo>();
            m_kDownloadTask = new List<GkPatchDownload>();
            pkCurrentDownloader = null;
            bPackage = package;
        }

        /// <summary>
        /// Resets the counters, the three tables and the queue; the header object is kept and only
        /// overwritten by the next successful header parse.
        /// </summary>
        public void Init()
        {
            nTotalPatchList = 0;
            nTotalPatchSize = 0;
            m_dkPatchList.Clear();
            m_dkPatchTargetList.Clear();
            m_dkPatchDownloadList.Clear();
            m_kDownloadTask.Clear();
            pkCurrentDownloader = null;
        }

        /// <summary>
        /// Reads the four header keys from the [FileInfo] section of the header text; on a parse
        /// failure the header keeps its previous values and only a warning is logged.
        /// </summary>
        private void SetListHeader(string headerdata)
        {
            SPTextParser sPTextParser = new SPTextParser(5);
            bool bParsed = sPTextParser.SetParseDataFromString(headerdata, "[FileInfo]");
            if (!bParsed)
            {
                UnityEngine.Debug.LogWarning("Patch List Header Error!");
            }
            else
            {
                m_kListHeader.szPlatform = sPTextParser.GetPropertyValue("Platform");
                m_kListHeader.szAppVer = sPTextParser.GetPropertyValue("AppVersion");
                m_kListHeader.nPatchVer = sPTextParser.GetValueToInt("PatchVersion");
                m_kListHeader.szPatchDate = sPTextParser.GetPropertyValue("PatchDate");
            }
            sPTextParser.Dispose();
            sPTextParser = null;
        }

        public string GetListAppVersion()
        {
            return m_kListHeader.szAppVer;
        }

        public int GetListPatchVersion()
        {
            return m_kListHeader.nPatchVer;
        }

        /// <summary>
        /// Builds one entry from a row's columns. The "::" prefix that SavePatchedList writes is
        /// stripped, so saved and downloaded lists produce the same keys. int.Parse throws on a
        /// non-numeric version or size, and Dictionary.Add throws if one list contains the same
        /// path twice.
        /// </summary>
        private void AddFileInfo(string filepath, string lastver, string filesize, string md5)
        {
            filepath = filepath.Replace("::", string.Empty);
            int nPatchVer = int.Parse(lastver);
            int nFileSize = int.Parse(filesize);
            GkPatchFileInfo gkPatchFileInfo = new GkPatchFileInfo();
            gkPatchFileInfo.SetData(filepath, nPatchVer, nFileSize, md5);
            m_dkPatchList.Add(filepath, gkPatchFileInfo);
            nTotalPatchList++;
        }

        /// <summary>
        /// TryGetValue replaces pkFileinfo with the stored entry, or with null when the path is
        /// absent, so the caller's object is never used as a fallback.
        /// </summary>
        private bool FindFileInfo(string filepath, ref GkPatchFileInfo pkFileinfo)
        {
            return m_dkPatchList.TryGetValue(filepath, out pkFileinfo);
        }

        private bool IsValidFileInfo(string 
            filepath)
        {
            return m_dkPatchList.ContainsKey(filepath);
        }

        /// <summary>
        /// Rows with fewer than four non-empty tab columns are logged and skipped; any columns past
        /// the fourth are ignored.
        /// </summary>
        private void _addParseData(string 
            lineData)
        {
            string[] szColumns = lineData.Split(ColumnSplitor, System.StringSplitOptions.RemoveEmptyEntries);
            if (szColumns.GetLength(0) < 4)
            {
                UnityEngine.Debug.LogError("PatchListInfo Data Column Error.");
            }
            else
            {
                AddFileInfo(szColumns[0], szColumns[1], szColumns[2], szColumns[3]);
            }
        }

        /// <summary>
        /// Parses a whole list text after clearing the previous state. Example:
        /// "[FileInfo]…PatchVersion=12…[FileList]\r\n::/a.bin\t12\t340\tabc\r\n[End]" gives a
        /// header part ending at [FileList] and a body holding just the row, stored under "/a.bin".
        /// </summary>
        public void ParsePatchListData(string textData)
        {
            Init();
            string szHeader = string.Empty;
            textData = textData.Trim();
            int nListStart = textData.IndexOf(StartSection);
            // Without a [FileList] marker the whole text serves as the header and is also scanned
            // for rows; any line lacking four tab columns is logged and skipped.
            if (nListStart >= 0)
            {
                nListStart += StartSection.Length;
                szHeader = textData.Substring(0, nListStart);
            }
            else
            {
                szHeader = textData;
                nListStart = 0;
            }
            int nListEnd = textData.IndexOf(EndSection);
            // Anything from [End] onward is dropped; if [End] is missing or sits at index 0, the
            // rest of the text is kept as the body.
            if (nListEnd > 0)
            {
                textData = textData.Substring(nListStart, nListEnd - nListStart);
            }
            else
            {
                textData = textData.Substring(nListStart);
            }
            SetListHeader(szHeader);
            string[] szLines = textData.Split(LineSeperator, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var szLine in szLines)
            {
                if (szLine.Length != 0)
                {
                    _addParseData(szLine);
                }
            }
        }

        /// <summary>
        /// Fills the target table and returns its count. With a non-empty dataroot, each entry's
        /// MD5 is checked against dataroot plus path with doubled slashes collapsed, e.g. "/data/"
        /// and "/x.bin" check "/data/x.bin". With an empty dataroot no check runs, bSameMD5 stays
        /// false, and every considered entry becomes a target; the package list is compared this
        /// way.
        /// </summary>
        public int ComparePatchList(int curver, string dataroot)
        {
            m_dkPatchTargetList.Clear();
            nTotalPatchSize = 0;
            // Package lists short-circuit: curver 12 against list version 12 yields 0 targets.
            if (bPackage && curver >= GetListPatchVersion())
            {
                return 0;
            }
            string szLocalPath = string.Empty;
            bool bSameMD5 = false;
            foreach (GkPatchFileInfo value in m_dkPatchList.Values)
            {
                // When bundles are local, only entries whose path contains "gdtinfo" are
                // considered.
                if (GkPlatform.IsBundleLocal && !value.szFilePath.Contains("gdtinfo"))
                {
                    continue;
                }
                if (dataroot.Length > 0)
                {
                    szLocalPath = $"{dataroot}{value.szFilePath}";
                    szLocalPath = szLocalPath.Replace("//", "/");
                    bSameMD5 = GkPatchUtil.CheckMD5(value.szMD5, szLocalPath);
                }
                if (!bSameMD5)
                {
                    m_dkPatchTargetList.Add(value.szFilePath, value);
                    nTotalPatchSize += value.nFileSize;
                    if (!GkPlatform.IsBundleLocal)
                    {
                        UnityEngine.Debug.Log("bNotSameMD5 fi.szFilePath = " + value.szFilePath);
                    }
                }
            }
            return m_dkPatchTargetList.Count;
        }

        /// <summary>
        /// Queues a task for every target and appends to the queue without clearing it. Package
        /// sources are {patchurl}/package[review]/path; other sources embed the entry's version, so
        /// version 12 and path "/a.bin" give {patchurl}/12/a.bin. The destination is datapath plus
        /// path with doubled slashes collapsed.
        /// </summary>
        public void PrepareDownload(string patchurl, string datapath, bool package)
        {
            m_dkPatchDownloadList.Clear();
            string urlsrc = string.Empty;
            string urldst = string.Empty;
            string pkey = string.Empty;
            string szPackageDir = "package";
            // Review mode, read from the manager singleton, switches package files to the
            // packagereview folder.
            if (TSingleton<GkPatchManager>.Instance.IsIOSReview())
            {
                szPackageDir += "review";
            }
            foreach (GkPatchFileInfo value in m_dkPatchTargetList.Values)
            {
                if (package)
                {
                    urlsrc = $"{patchurl}/{szPackageDir}/{value.szFilePath}";
                    pkey = $"Package{value.szFilePath}";
                    // A package file whose PlayerPrefs key Package{path} already holds this
                    // entry's version is skipped; AddDownloadFileInfo writes that key after a
                    // successful package download.
                    if (UnityEngine.PlayerPrefs.GetInt(pkey, 0) == value.nPatchVer)
                    {
                        continue;
                    }
                }
                else
                {
                    urlsrc = $"{patchurl}/{value.nPatchVer}{value.szFilePath}";
                }
                urldst = $"{datapath}{value.szFilePath}";
                urldst = urldst.Replace("//", "/");
                // An entry whose destination resolves outside datapath, such as a path containing
                // "/../", is logged and not queued.
                if (!IsInsideDataPath(datapath, urldst))
                {
                    UnityEngine.Debug.LogWarning("PatchListInfo invalid file path = " + value.szFilePath);
                    continue;
                }
                AddDownloadData(value.szFilePath, urlsrc, urldst, value.nFileSize, value.szMD5, value.nPatchVer, package);
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the root gets exactly one trailing separator, so a
        /// root "/data" does not accept "/database/x". An empty datapath means the current
        /// directory, and any exception during path resolution counts as outside.
        /// </summary>
        private static bool IsInsideDataPath(string datapath, string fullpath)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(datapath) ? "." : datapath);
                root = root.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                string target = Path.GetFullPath(fullpath);
                return target.StartsWith(root, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Queues one archive per version step instead of one task per file. Example: fromver 3 and
        /// tover 5 queue 4.zip from {patchurl}/4/4.zip and 5.zip from {patchurl}/5/5.zip, saved as
        /// {datapath}/N.zip with size 0 and no MD5. Equal or reversed versions queue nothing.
        /// </summary>
        public void SimpleDownload(string patchurl, string datapath, int fromver, int tover)
        {
            m_dkPatchDownloadList.Clear();
            if (fromver >= tover)
            {
                return;
            }
            int nPatchVer = 0;
            string szZipName = string.Empty;
            string urlsrc = string.Empty;
            string urldst = string.Empty;
            for (int i = fromver; i < tover; i++)
            {
                nPatchVer = i + 1;
                szZipName = $"{nPatchVer}.zip";
                urlsrc = $"{patchurl}/{nPatchVer}/{szZipName}";
                urldst = $"{datapath}/{szZipName}";
                AddDownloadData(szZipName, urlsrc, urldst, 0, string.Empty, nPatchVer, false);
            }
        }

        /// <summary>
        /// The version and package flag travel with the task so AddDownloadFileInfo can set the
        /// PlayerPrefs marker after success.
        /// </summary>
        private void AddDownloadData(string filepath, string srcurl, string dstpath, int patchsize, string md5, int patchver, bool package)
        {
            GkPatchDownload gkPatchDownload = new GkPatchDownload(filepath, srcurl, dstpath, patchsize, md5);
            gkPatchDownload.SetPackageDownload(patchver, package);
            m_kDownloadTask.Add(gkPatchDownload);
        }

        /// <summary>
        /// Makes the queue head current and calls StartDownload on it each time a task becomes
        /// current.
        /// </summary>
        private void NextDownloadTask()
        {
            if (m_kDownloadTask.Count <= 0)
            {
                pkCurrentDownloader = null;
                return;
            }
            pkCurrentDownloader = m_kDownloadTask[0];
            if (pkCurrentDownloader != null)
            {
                pkCurrentDownloader.StartDownload();
            }
        }

        /// <summary>
        /// The manager calls this repeatedly; each call reports the current task's status from
        /// before the queue advances. Success records the file and starts the next task, failure
        /// drops the task without recording it, retry restarts the same task, and any other status
        /// passes through unchanged. With an empty queue the result is DOWN_INIT.
        /// </summary>
        public ePATCHDOWNLOAD_STATUS DownloadPatchData()
        {
            ePATCHDOWNLOAD_STATUS result = ePATCHDOWNLOAD_STATUS.DOWN_INIT;
            if (pkCurrentDownloader == null)
            {
                NextDownloadTask();
            }
            if (pkCurrentDownloader != null)
            {
                result = pkCurrentDownloader.GetDownloadStatus();
                switch (result)
                {
                case ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS:
                {
                    string filePath = pkCurrentDownloader.GetFilePath();
                    // This runs while pkCurrentDownloader is still the finished task, because
                    // AddDownloadFileInfo reads that task's version and package flag.
                    AddDownloadFileInfo(filePath);
                    m_kDownloadTask.Remove(pkCurrentDownloader);
                    NextDownloadTask();
                    break;
                }
                case ePATCHDOWNLOAD_STATUS.DOWN_FAILED:
                    m_kDownloadTask.Remove(pkCurrentDownloader);
                    NextDownloadTask();
                    break;
                case ePATCHDOWNLOAD_STATUS.DOWN_RETRY:
                    pkCurrentDownloader.RetryDownload();
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only paths present in the parsed list are recorded, so SimpleDownload's N.zip tasks
        /// count only if the list holds a key with that exact name. Recording the same path twice
        /// throws from Dictionary.Add.
        /// </summary>
        private void AddDownloadFileInfo(string filepath)
        {
            GkPatchFileInfo pkFileinfo = new GkPatchFileInfo();
            bool bFound = FindFileInfo(filepath, ref pkFileinfo);
            if (bFound)
            {
                m_dkPatchDownloadList.Add(pkFileinfo.szFilePath, pkFileinfo);
                // Package downloads store their version under Package{path}; PrepareDownload
                // compares that value to skip the file on later runs.
                if (pkCurrentDownloader != null && pkCurrentDownloader.GetPatchVersion() > 0 && pkCurrentDownloader.IsbPackage())
                {
                    string pkey = $"Package{filepath}";
                    UnityEngine.PlayerPrefs.SetInt(pkey, pkCurrentDownloader.GetPatchVersion());
                }
            }
        }

        public string GetCurrentDownloadFileName()
        {
            if (pkCurrentDownloader != null)
            {
                return pkCurrentDownloader.GetFilePath();
            }
            return string.Empty;
        }

        public int CompletedDownloadCount()
        {
            return m_dkPatchDownloadList.Count;
        }

        public int RemainTaskCount()
        {
            return m_kDownloadTask.Count;
        }

        /// <summary>
        /// Scales the current task's percent to 0–1, so 45 becomes 0.45; the result is 0 when
        /// nothing is current.
        /// </summary>
        public float CheckDownloadProcessed()
        {
            int nPercent = 0;
            if (pkCurrentDownloader != null)
            {
                nPercent = pkCurrentDownloader.GetDownloadPercent();
            }
            return (float)nPercent / 100f;
        }

        /// <summary>
        /// True when every considered entry's local file matches its MD5, stopping at the first
        /// mismatch; an empty list yields true. Uses the same gdtinfo filter as ComparePatchList.
        /// </summary>
        public bool CheckFileMD5(string datapath)
        {
            bool result = true;
            foreach (GkPatchFileInfo value in m_dkPatchList.Values)
            {
                if (GkPlatform.IsBundleLocal && !value.szFilePath.Contains("gdtinfo"))
                {
                    continue;
                }
                string szLocalPath = datapath + value.szFilePath;
                szLocalPath = szLocalPath.Replace("//", "/");
                result = GkPatchUtil.CheckMD5(value.szMD5, szLocalPath);
                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the header in the [FileInfo] layout that SetListHeader reads, overwriting any
        /// existing file. The directory is created first, but with a patch version of 0 or less
        /// nothing is written; any I/O exception is only logged.
        /// </summary>
        public void SavePatchedHeader(string filepath)
        {
            try
            {
                string directoryName = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (m_kListHeader.nPatchVer <= 0)
                {
                    return;
                }
                StreamWriter streamWriter = new StreamWriter(filepath, false);
                streamWriter.WriteLine("[FileInfo]");
                streamWriter.WriteLine("Platform=" + m_kListHeader.szPlatform);
                streamWriter.WriteLine("AppVersion=" + m_kListHeader.szAppVer);
                streamWriter.WriteLine("PatchVersion=" + m_kListHeader.nPatchVer);
                streamWriter.WriteLine("PatchDate=" + m_kListHeader.szPatchDate);
                streamWriter.WriteLine("[End]");
                streamWriter.Close();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning(ex);
            }
        }

        /// <summary>
        /// Writes the whole list in the layout ParsePatchListData reads, with each path prefixed by
        /// "::" and the four columns separated by tabs. The header takes platform and app version
        /// from the running app and uses the given patchver rather than m_kListHeader; PatchDate is
        /// DateTime.Today in the current culture's format. An empty list writes nothing once the
        /// directory exists, and exceptions are only logged.
        /// </summary>
        public void SavePatchedList(string filepath, int patchver)
        {
            try
            {
                string directoryName = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (m_dkPatchList.Count <= 0)
                {
                    return;
                }
                StreamWriter streamWriter = new StreamWriter(filepath, false);
                streamWriter.WriteLine("# download assetbundle list");
                streamWriter.WriteLine("[FileInfo]");
                streamWriter.WriteLine("Platform=" + GkPlatform.GetPlatformName());
                streamWriter.WriteLine("AppVersion=" + GkSystemInformation.szAppVersion);
                streamWriter.WriteLine("PatchVersion=" + patchver);
                streamWriter.WriteLine("PatchDate=" + System.DateTime.Today);
                streamWriter.WriteLine("# filepath/patchver/size(KB)/md5");
                streamWriter.WriteLine("[FileList]");
                foreach (GkPatchFileInfo value in m_dkPatchList.Values)
                {
                    string szLine = $"::{value.szFilePath}\t{value.nPatchVer}\t{value.nFileSize}\t{value.szMD5}";
                    streamWriter.WriteLine(szLine);
                }
                streamWriter.WriteLine("[End]");
                streamWriter.Close();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning(ex);
            }
        }
    }
}
