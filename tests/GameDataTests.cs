/*
 * Writes tab-separated table files into a temporary data folder, has the stage's own private
 * registration run through reflection, loads them, and checks the records and texts the game data
 * and text singletons then hold. NewDataFolder must run before any table is written: it points
 * EngineLoop at the new folder, resets it and empties both managers, since they are singletons
 * shared across tests. WriteTable builds its directory from GkSystemInformation's root path, so
 * the files land where the loader looks. The ATB test needs no files and checks only name-to-bit
 * conversions both ways.
 */
using System.Text;
using BradaRen;
using UnityEngine;
using Xunit;

// The game data load (GkDataLoadManager, GkDataLoader, the table classes, GkGameDataManager,
// GkTextManager) and the ATB codes (GkATB_Manager).
public class GameDataTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own folder, created in the
    /// constructor and deleted in Dispose.
    /// </summary>
    private readonly string szDataFolder;

    public GameDataTests()
    {
        szDataFolder = NewDataFolder("gamedatatests_");
    }

    // A fresh data folder for the engine; the managers are singletons: empty them so each test sees
    // only its own files.
    internal static string NewDataFolder(string prefix)
    {
        string folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineLoop.DataFolder = folder;
        EngineLoop.Reset();
        // Clears each type from 1 up to, but not including, eGDT_MAX.
        for (int i = 1; i < (int)GkBaseData.eGameDataType.eGDT_MAX; i++)
            TSingleton<GkGameDataManager>.Instance.RemoveGameDataInfo((GkBaseData.eGameDataType)i);
        TSingleton<GkTextManager>.Instance.ClearData();
        return folder;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(szDataFolder, true);
    }

    // One table file at the path GkBaseTable builds; each row is padded to all its columns.
    private static void WriteTable(string name, int columns, string pad, params string[] rows)
    {
        string dir = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "gdtinfo/";
        Directory.CreateDirectory(dir);
        // The file starts with a "# name" line, and every row ends in CRLF.
        StringBuilder sb = new StringBuilder("# " + name + "\r\n");
        foreach (string row in rows)
        {
            // A row with fewer cells is padded; for example "Human\t1" in the 15-column
            // charraceinfo gains 13 "0" cells. Text tables pad with empty strings. A longer row is
            // written as it is.
            List<string> cells = row.Split('\t').ToList();
            while (cells.Count < columns) cells.Add(pad);
            sb.Append(string.Join("\t", cells)).Append("\r\n");
        }
        // UTF-8 without a byte order mark, so the Korean text columns are written as plain UTF-8.
        File.WriteAllText(dir + name + ".gdt", sb.ToString(), new UTF8Encoding(false));
    }

    private static void WriteAllTables(params string[] skip)
    {
        var tables = new List<(string name, int columns, string pad, string[] rows)>
        {
            ("charraceinfo", 15, "0", new[] { "Human\t1", "Elf\t1" }),
            ("charvocationinfo", 25, "0", new[] { "1\t1", "2\t1" }),
            ("charkindinfo", 22, "0", new[] { "1\thuman_f\tUSER|MELEE\tHuman", "1\tsecond_row\tNPC\tElf", "2\telf_m\tUSER|RANGE\tElf" }),
            ("charmonsterinfo", 28, "0", new[] { "slime\t10", "wolf\t11" }),
            ("charexpinfo", 2, "0", new[] { "1\t100", "2\t250" }),
            ("charposinfo", 14, "0", new[] { "1\tnpc1\t2", "2\tnpc2\t2" }),
            ("charbuffinfo", 16, "0", new[] { "1\tbag1", "2\tbag2" }),
            ("skillinfo", 25, "0", new[] { "1\tslash\tBULLET|SPLIT", "2\theal\tBUFF" }),
            ("mapinfo", 23, "0", new[] { "1\ttreeoflife\t1\tVILLAGE|FIRSTSTAGE", "2\teastvillage\t1\tVILLAGE|MULTIUSER" }),
            ("mapareainfo", 11, "0", new[] { "1\t1\t0\t0\tLIFETREE", "2\t1\t1\t0\tBLOCK" }),
            ("nationalinfo", 4, "0", new[] { "1\tKR\tKOR\tKorea", "2\tUS\tUSA\tUnited States" }),
            ("iteminfo", 31, "0", new[] { "100\tpotion\t1\tNOUSE", "101\tsword\t2\tEQUIP" }),
            ("itemdropinfo", 4, "0", new[] { "1\t50\t100\t1", "2\t10\t101\t1" }),
            ("itemcraftinfo", 14, "0", new[] { "1\t100\t2", "2\t101\t1" }),
            ("dailybonusinfo", 12, "0", new[] { "1\tday1", "2\tday2" }),
            ("cashshopinfo", 13, "0", new[] { "1\tgems", "2\tgold" }),
            ("soundinfo", 9, "0", new[] { "bgm_village\t0\t1\t0.8", "ui_click\t0\t0\t1" }),
            ("battlewave", 17, "0", new[] { "1\t30", "2\t30" }),
            ("textchar", 15, "", new[] { "human_f\tHuman\t인간" }),
            ("textitem", 15, "", new[] { "potion\tPotion\t물약" }),
            ("textui", 15, "", new[] { "hello\tHello\t안녕하세요", "hello\tHi again\t또 안녕", "onlyenglish\tOnly English" }),
            ("textmap", 15, "", new[] { "treeoflife\tTree of Life\t생명의 나무" }),
            ("textsystem", 15, "", new[] { "updateapp\tPlease update to {0}\t{0}(으)로 업데이트하세요" }),
        };
        // Names in skip are not written; MissingTableFileFailsTheLoad uses this to leave soundinfo
        // out.
        foreach (var t in tables.Where(t => !skip.Contains(t.name)))
            WriteTable(t.name, t.columns, t.pad, t.rows);
    }

    // The 23 tables, registered by StageSystemCheck's own RegistGameDataTable on a stage made as the stage
    // manager makes it (its Init makes the load manager).
    internal static GkDataLoadManager RegistGameDataTable()
    {
        // Init and RegistGameDataTable are non-public instance methods, so reflection is used. A
        // renamed member gives null here and the test throws.
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        StageSystemCheck stage = new StageSystemCheck();
        typeof(StageSystemCheck).GetMethod("Init", flags).Invoke(stage, null);
        typeof(StageSystemCheck).GetMethod("RegistGameDataTable", flags).Invoke(stage, null);
        // The stage's own field is returned, so the caller loads through the same manager the
        // tables were registered with.
        return (GkDataLoadManager)typeof(StageSystemCheck).GetField("kDataLoadManager", flags).GetValue(stage);
    }

    [Fact]
    public void GameDataLoadFillsDataAndTextManagers()
    {
        WriteAllTables();
        // The language is set before loading. The checks below then expect the Korean column, and
        // the English one where a row has no Korean.
        TSingleton<GkTextManager>.Instance.SetLanguageType(TelviNex.eLANGUAGE_TYPE.Korean);

        GkDataLoadManager kDataLoadManager = RegistGameDataTable();
        kDataLoadManager.LoadGameData();

        Assert.True(kDataLoadManager.IsLoadCompleted());
        Assert.False(kDataLoadManager.IsFailedLoad());

        GkGameDataManager data = TSingleton<GkGameDataManager>.Instance;
        // A record found by its key; the duplicate key 1 keeps the first row.
        CHAR_KINDINFO kind = data.GetCharKindInfo("1");
        Assert.Equal("human_f", kind.NAMEKEY);
        Assert.Equal("Human", kind.CHARRACE);
        // USER and MELEE are 0x1 and 0x80, so the parsed "USER|MELEE" cell gives 0x81.
        Assert.Equal(0x1L | 0x80L, kind.ATB);
        // Three charkindinfo rows were written, but two share key 1, so the count is 2.
        Assert.Equal(2, data.GetGameDataCount(GkBaseData.eGameDataType.eGDT_CHAR_KINDINFO));
        Assert.Equal(250L, data.GetCharExpInfo("2").NEEDEXP);
        // The row key is "KR", but the lookup uses "kr", so the key must match without regard to
        // case.
        Assert.Equal("Korea", data.GetNationalInfo("kr").COUNTRYNAME);
        // VILLAGE|FIRSTSTAGE parses to 0x2 | 0x1000.
        Assert.Equal(0x2L | 0x1000L, data.GetMapInfo("1").MAPATB);
        Assert.Equal("sword", data.GetItemInfo("101").ITEMNAME);
        Assert.Equal(2, data.GetGameDataCount(GkBaseData.eGameDataType.eGDT_BATTLE_WAVEINFO));

        GkTextManager text = TSingleton<GkTextManager>.Instance;
        // The second "hello" row is ignored, so the first row's Korean text is returned.
        Assert.Equal("안녕하세요", text.GetTextFromUI("hello"));
        Assert.Equal("Only English", text.GetTextFromUI("onlyenglish"));
        Assert.Equal("생명의 나무", text.GetTextFromMap("treeoflife"));
        Assert.Equal("인간", text.GetTextFromChar("human_f"));
        // An unknown key comes back as the key itself, not null.
        Assert.Equal("missing_key", text.GetTextFromUI("missing_key"));
    }

    [Fact]
    public void MissingTableFileFailsTheLoad()
    {
        WriteAllTables("soundinfo");

        GkDataLoadManager kDataLoadManager = RegistGameDataTable();
        kDataLoadManager.LoadGameData();

        Assert.True(kDataLoadManager.IsFailedLoad());
        // The other tables still load.
        Assert.NotNull(TSingleton<GkGameDataManager>.Instance.GetCharKindInfo("2"));
        // With soundinfo left out, its records are absent and the lookup returns null.
        Assert.Null(TSingleton<GkGameDataManager>.Instance.GetSoundInfo("ui_click"));
    }

    [Fact]
    public void AtbCodesTurnIntoValuesAndBack()
    {
        GkATB_Manager atb = TSingleton<GkATB_Manager>.Instance;

        Assert.Equal(0x10L, atb.GetCharATB("BOSS"));
        Assert.Equal(0x1L | 0x10L | 0x80L, atb.ParseCharATB("USER|BOSS|MELEE"));
        Assert.Equal(0x00100000L | 0x2L, atb.ParseMapATB("WAVE|VILLAGE"));
        // Names are per kind: NOUSE is 0x1 for items and for map areas, MONSTER differs by kind.
        Assert.Equal(0x2L, atb.GetCharATB("MONSTER"));
        Assert.Equal(0x20L, atb.GetSkillATB("MONSTER"));
        // An unknown name parses to 0 rather than failing.
        Assert.Equal(0L, atb.ParseItemATB("NOTACODE"));

        long skill = atb.ParseSkillATB("SPLIT|BULLET");
        Assert.Equal(0x2L | 0x400L, skill);
        // The input order SPLIT|BULLET is not kept: the string lists BULLET (0x2) before SPLIT
        // (0x400).
        Assert.Equal("BULLET|SPLIT", atb.GetSkillATBString(skill));
    }
}
