/*
 * Checks the data files shipped under Assets/PatchServer against the client's own parsers and
 * loader. The constructor finds that folder by walking up from the test binaries and makes a
 * scratch data folder, which Dispose deletes. One test reads the patch info and server list with
 * SPTextParser, then has GkPatchListInfo compare each list with its folder and check its hashes.
 * The other checks every table line's tab-separated column count against TableColumns, copies the
 * tables into the game data root, and loads them through the registered load manager. It then
 * spot-checks rows and a UI text the village needs.
 */
using BradaRen;
using ObvaTec;
using RalviLia;
using UnityEngine;
using Xunit;

// The data set that ships in Assets/PatchServer: its package and patch lists match their files, and
// its 23 tables load as StageSystemCheck registers them.
public class DataSetTests : IDisposable
{
    /// <summary>
    /// Scratch data folder for this test instance, from GameDataTests.NewDataFolder; Dispose
    /// deletes it with everything under it.
    /// </summary>
    private readonly string szDataFolder;
    /// <summary>
    /// Absolute path of the shipped patch server folder, with a trailing slash so relative paths
    /// can be appended by plain concatenation.
    /// </summary>
    private readonly string szPatchServer;

    // Columns each table's ParseDataTable reads.
    private static readonly Dictionary<string, int> TableColumns = new Dictionary<string, int>
    {
        ["charraceinfo"] = 15, ["charvocationinfo"] = 25, ["charkindinfo"] = 22, ["charmonsterinfo"] = 28,
        ["charexpinfo"] = 2, ["charposinfo"] = 14, ["charbuffinfo"] = 16, ["skillinfo"] = 25, ["mapinfo"] = 23,
        ["mapareainfo"] = 11, ["nationalinfo"] = 4, ["iteminfo"] = 31, ["itemdropinfo"] = 4, ["itemcraftinfo"] = 14,
        ["dailybonusinfo"] = 12, ["cashshopinfo"] = 13, ["soundinfo"] = 9, ["battlewave"] = 17,
        ["textchar"] = 15, ["textitem"] = 15, ["textui"] = 15, ["textmap"] = 15, ["textsystem"] = 15,
    };

    public DataSetTests()
    {
        szDataFolder = GameDataTests.NewDataFolder("datasettests_");

        // Starts from the test binaries and climbs one parent at a time until a directory holding
        // Assets/PatchServer is found.
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets", "PatchServer")))
            dir = Path.GetDirectoryName(dir);
        szPatchServer = Path.Combine(dir, "Assets", "PatchServer") + "/";
    }

    public void Dispose()
    {
        // Resets the engine loop before the scratch folder is removed, so nothing from this test
        // carries into the next one.
        EngineLoop.Reset();
        Directory.Delete(szDataFolder, true);
    }

    [Fact]
    public void PatchFilesParseAndListsMatchTheirFiles()
    {
        // patchinfo.txt at the path GkPatchManager asks for, and the server list, as their parsers read them.
        SPTextParser kParser = new SPTextParser(6);
        Assert.True(kParser.SetParseDataFromString(File.ReadAllText(szPatchServer + "andapp/1.0.1/patchinfo.txt"), "[PatchInformation]"));
        Assert.Equal("1.0.1", kParser.GetPropertyValue("appver"));
        Assert.Equal(10000, kParser.GetValueToInt("patchver"));
        Assert.Equal(0, kParser.GetValueToInt("status"));
        kParser.Dispose();
        kParser = new SPTextParser(256);
        Assert.True(kParser.SetParseDataFromString(File.ReadAllText(szPatchServer + "maininfo/serverlist.txt"), "[GameServerList]"));
        Assert.Equal("Local,1,127.0.0.1:9410,100,100,1", kParser.GetPropertyValue("ServerInfo"));
        kParser.Dispose();

        // The package list and the patch list for patch 10000 are each checked against the folder
        // they sit in.
        foreach (string list in new[] { "andpatch/package/packagelist.txt", "andpatch/10000/patchlist.txt" })
        {
            string folder = Path.GetDirectoryName(szPatchServer + list) + "/";
            GkPatchListInfo kList = new GkPatchListInfo(false);
            kList.ParsePatchListData(File.ReadAllText(szPatchServer + list));

            Assert.Equal("1.0.1", kList.GetListAppVersion());
            Assert.Equal(10000, kList.GetListPatchVersion());
            // An empty data root makes every entry a target: the 23 tables.
            Assert.Equal(TableColumns.Count, kList.ComparePatchList(0, string.Empty));
            // Comparing against the list's own folder finds nothing to fetch, so every listed file
            // is present there.
            Assert.Equal(0, kList.ComparePatchList(0, folder));
            // Every file's hash must match its list entry; the list path is the failure message.
            Assert.True(kList.CheckFileMD5(folder), list);
        }
    }

    [Fact]
    public void ShippedTablesLoadWithEveryColumn()
    {
        // Tables go into the gdtinfo folder under the data root the loader reads from.
        string dst = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "gdtinfo/";
        Directory.CreateDirectory(dst);
        foreach (string file in Directory.GetFiles(szPatchServer + "andpatch/package/gdtinfo"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            // Blank lines and lines starting with '#' are skipped. Each remaining line must split
            // on tabs into exactly the table's column count. A file missing from TableColumns
            // makes the lookup throw, so a table without an entry there fails the test.
            foreach (string line in File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#'))
                Assert.True(line.Split('\t').Length == TableColumns[name], name + ": " + line);
            File.Copy(file, dst + Path.GetFileName(file));
        }

        // Registers the tables the way GameDataTests does, then loads them all. The next asserts
        // require a completed load with no failure.
        GkDataLoadManager kDataLoadManager = GameDataTests.RegistGameDataTable();
        kDataLoadManager.LoadGameData();

        Assert.True(kDataLoadManager.IsLoadCompleted());
        Assert.False(kDataLoadManager.IsFailedLoad());

        GkGameDataManager data = TSingleton<GkGameDataManager>.Instance;
        // Every data table has rows (there is no NPC table).
        for (int i = 1; i <= (int)GkBaseData.eGameDataType.eGDT_BATTLE_WAVEINFO; i++)
            if (i != (int)GkBaseData.eGameDataType.eGDT_CHAR_NPCINFO)
                Assert.True(data.GetGameDataCount((GkBaseData.eGameDataType)i) > 0, ((GkBaseData.eGameDataType)i).ToString());

        // The way to the village: race kinds 1-5, the Tree of Life and the village maps.
        for (int kind = 1; kind <= 5; kind++)
            Assert.NotNull(data.GetCharRaceInfo(data.GetCharKindInfo(kind.ToString()).CHARRACE));
        // Map "1" must carry the village attribute, and map "2" must load the "eastvillage"
        // bundle.
        Assert.True(data.GetMapInfo("1").IsATB(GAME.MapDefine.ATB_VILLAGE));
        Assert.Equal("eastvillage", data.GetMapInfo("2").BUNDLE);
        // The textui table feeds the text manager. This is the alert shown for a name of the wrong
        // length.
        Assert.Equal("A name has 4 to 12 letters or numbers.", TSingleton<GkTextManager>.Instance.GetTextFromUI("namealert"));
    }
}
