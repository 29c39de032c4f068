/*
 * Tests the patch list, the text parser and the system settings against a temporary data folder
 * that each test instance creates and removes. The download test writes local tables, parses a
 * patch list, compares MD5s to find the targets, then serves the new files from a loopback
 * HttpListener. It drives DownloadPatchData from a polling loop until no tasks remain, then checks
 * the requested paths, the written bytes and a new comparison. The other two tests read sections
 * with SPTextParser and load the settings file together with the last saved patch version.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using ObvaTec;
using RalviLia;
using UnityEngine;
using Xunit;

// The patch lists (GkPatchListInfo, GkPatchDownload, GkPatchUtil), the text sections that
// SPTextParser reads, and the settings GkSystemInformation reads.
public class PatchTests : IDisposable
{
    /// <summary>
    /// A per-instance folder whose GUID in "N" form, 32 hex digits without dashes, keeps repeated
    /// or parallel runs apart.
    /// </summary>
    private readonly string szDataFolder;

    public PatchTests()
    {
        szDataFolder = Path.Combine(Path.GetTempPath(), "patchtests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(szDataFolder);
        // The engine is pointed at the new folder before Reset, so the test starts from this empty
        // folder and not from state left by an earlier test.
        EngineLoop.DataFolder = szDataFolder;
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        // Reset runs before the folder is removed; the recursive delete also takes the downloaded
        // tables.
        EngineLoop.Reset();
        Directory.Delete(szDataFolder, true);
    }

    private static string Md5(byte[] data)
    {
        // Lower-case hex, 32 characters per digest; one list row upper-cases it, and the later
        // CheckFileMD5 passing shows the comparison ignores case.
        return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
    }

    [Fact]
    public void PatchListFindsChangedFilesAndDownloadsThem()
    {
        byte[] same = Encoding.ASCII.GetBytes("unchanged table");
        byte[] changedNew = Encoding.ASCII.GetBytes("new map table");
        byte[] missingNew = Encoding.ASCII.GetBytes("new text table");

        // Paths below are made by plain concatenation, which works because the root ends with "/".
        string dataroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath();
        Directory.CreateDirectory(dataroot + "gdtinfo");
        // charkindinfo.gdt gets the same bytes the list hashes, mapinfo.gdt gets older bytes with
        // a different digest, and textui.gdt is never written.
        File.WriteAllBytes(dataroot + "gdtinfo/charkindinfo.gdt", same);
        File.WriteAllBytes(dataroot + "gdtinfo/mapinfo.gdt", Encoding.ASCII.GetBytes("old map table"));

        // Rows are tab-separated: path, patch version, size in KB, MD5; the header section carries
        // the version values read back below.
        string list = "# download assetbundle list\r\n[FileInfo]\r\nPlatform=Standalone\r\nAppVersion=1.0.1\r\nPatchVersion=10003\r\nPatchDate=2016-10-12\r\n"
            + "# filepath/patchver/size(KB)/md5\r\n[FileList]\r\n"
            + $"::/gdtinfo/charkindinfo.gdt\t10001\t1\t{Md5(same)}\r\n"
            + $"/gdtinfo/mapinfo.gdt\t10002\t1\t{Md5(changedNew).ToUpperInvariant()}\r\n"
            + $"/gdtinfo/textui.gdt\t10003\t1\t{Md5(missingNew)}\r\n[End]\r\n";

        GkPatchListInfo kPatchList = new GkPatchListInfo(false);
        kPatchList.ParsePatchListData(list);
        Assert.Equal(10003, kPatchList.GetListPatchVersion());
        Assert.Equal("1.0.1", kPatchList.GetListAppVersion());

        // The unchanged file matches its MD5; the changed and the missing one are targets.
        Assert.Equal(2, kPatchList.ComparePatchList(10001, dataroot));
        // False because mapinfo.gdt differs from its row and textui.gdt does not exist.
        Assert.False(kPatchList.CheckFileMD5(dataroot));

        // A loopback server records the addresses asked for and serves the new files.
        var served = new Dictionary<string, byte[]>
        {
            ["/andpatch/10002/gdtinfo/mapinfo.gdt"] = changedNew,
            ["/andpatch/10003/gdtinfo/textui.gdt"] = missingNew,
        };
        // Written by the serving task and read by the test thread, so each access takes the lock.
        var asked = new List<string>();
        int port = FreePort();
        using HttpListener listener = new HttpListener();
        // The host and port here must match the download base passed to PrepareDownload below.
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // GetContext blocks until a request comes; listener.Stop makes it throw one of the two
        // caught exceptions, which ends the task.
        Task serve = Task.Run(() =>
        {
            try
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    lock (asked) asked.Add(ctx.Request.Url.AbsolutePath);
                    byte[] body;
                    // A served path answers 200 with its bytes; any other answers 404, and the
                    // null body left by the failed lookup becomes an empty array.
                    ctx.Response.StatusCode = served.TryGetValue(ctx.Request.Url.AbsolutePath, out body) ? 200 : 404;
                    body ??= Array.Empty<byte>();
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        });

        // Each download address is the base, the row's patch version and the row's path:
        // mapinfo.gdt at 10002 gives /andpatch/10002/gdtinfo/mapinfo.gdt.
        kPatchList.PrepareDownload($"http://127.0.0.1:{port}/andpatch", dataroot, false);
        Assert.Equal(2, kPatchList.RemainTaskCount());

        DateTime until = DateTime.UtcNow.AddSeconds(20);
        // Downloads advance only when DownloadPatchData is called, so this loop stands in for the
        // frame updates; the 20 s deadline turns a hang into failed assertions.
        while (kPatchList.RemainTaskCount() > 0 && DateTime.UtcNow < until)
        {
            kPatchList.DownloadPatchData();
            Thread.Sleep(20);
        }
        listener.Stop();

        Assert.Equal(0, kPatchList.RemainTaskCount());
        lock (asked)
            Assert.Equal(served.Keys.OrderBy(k => k), asked.OrderBy(k => k));
        Assert.Equal(2, kPatchList.CompletedDownloadCount());
        Assert.Equal(changedNew, File.ReadAllBytes(dataroot + "gdtinfo/mapinfo.gdt"));
        Assert.True(kPatchList.CheckFileMD5(dataroot));
        Assert.Equal(0, kPatchList.ComparePatchList(10003, dataroot));

        // A list without the [FileList] marker is read as rows from its start.
        kPatchList.ParsePatchListData($"/gdtinfo/textui.gdt\t10003\t1\t{Md5(same)}\r\n");
        // The one row hashes "unchanged table" while textui.gdt now holds the new text, so it
        // counts as changed.
        Assert.Equal(1, kPatchList.ComparePatchList(10001, dataroot));
    }

    [Fact]
    public void TextParserReadsPatchInfoAndServerListSections()
    {
        string patchinfo = "[PatchInformation]\r\nappver=1.0.1\r\npatchver=10002\r\nstatus=1\r\ntime=9\r\nreview=0\r\n";
        SPTextParser kParser = new SPTextParser(6);
        // True only when the section is present and has key=value lines.
        Assert.True(kParser.SetParseDataFromString(patchinfo, "[PatchInformation]"));
        Assert.Equal("1.0.1", kParser.GetPropertyValue("appver"));
        Assert.Equal(10002, kParser.GetValueToInt("patchver"));
        Assert.Equal(1, kParser.GetValueToInt("status"));
        // An absent key reads as 0 through the integer getter.
        Assert.Equal(0, kParser.GetValueToInt("nokey"));
        kParser.Dispose();

        // Only the asked section is read: it ends at the next '['.
        string serverlist = "[GameServerList]\r\nServerInfo=Local,1,127.0.0.1:9410,100,100,1|Second,2,127.0.0.1:9412,200,100,1\r\n[Other]\r\nServerInfo2=x\r\n";
        kParser = new SPTextParser(256);
        Assert.True(kParser.SetParseDataFromString(serverlist, "[GameServerList]"));
        Assert.Equal("Local,1,127.0.0.1:9410,100,100,1|Second,2,127.0.0.1:9412,200,100,1", kParser.GetPropertyValue("ServerInfo"));
        // A key found only in a later section reads as an empty string.
        Assert.Equal(string.Empty, kParser.GetPropertyValue("ServerInfo2"));
        kParser.Dispose();

        // A section without key=value lines is not read.
        kParser = new SPTextParser(6);
        Assert.False(kParser.SetParseDataFromString("[PatchInformation]\r\n[End]\r\n", "[PatchInformation]"));
        // Nor is a text without the asked section.
        Assert.False(kParser.SetParseDataFromString("[Other]\r\nappver=1.0.1\r\n", "[PatchInformation]"));
        kParser.Dispose();
    }

    [Fact]
    public void SystemInformationReadsTheSettingsFileAndLastPatch()
    {
        GkSystemInformation info = TSingleton<GkSystemInformation>.Instance;
        // The patch version recorded by GkPatchInfo.SavePatchInfo wins over the shipped one.
        Directory.CreateDirectory(info.GetSystemDataRootPath());
        // Written under the system data root in the same [PatchInfo] form the patch info uses.
        File.WriteAllText(info.GetSystemDataRootPath() + "/AppPatchInfo.txt", "[PatchInfo]\r\nAppVer=1.0.1\r\nPatchVer=10005");

        info.LoadGameInfo();

        Assert.True(info.IsPreparedSystemInfo());
        Assert.Equal("1.0.1", GkSystemInformation.szAppVersion);
        Assert.Equal(GkSystemInformation.szAppVersion, info.GetAppVersion());
        // The shipped version stays 10000 while the last patched version reports the saved 10005.
        Assert.Equal(10000, info.GetAppPatchVersion());
        Assert.Equal(10005, info.GetLastPatchedVersion());
        // Both roots point at the loopback address.
        Assert.StartsWith("http://127.0.0.1:", info.GetPreRootURL());
        Assert.StartsWith("http://127.0.0.1:", info.GetCDNRootURL());
        Assert.False(info.IsPreTestMode());
        Assert.StartsWith(Application.persistentDataPath, info.GetGameDataRootPath());
        Assert.EndsWith("/", info.GetGameDataRootPath());
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and released for the
        // HttpListener to take.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
