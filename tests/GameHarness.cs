using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;

// Starts the game as the start program does (example/GameStart: the first scene and each scene's objects), against the
// stand-in servers on free loopback ports serving a copy of the main code's patch folder and the start's replies (a
// test may change both before Start), with a fresh data folder and the settings pointing at the patch server.
public sealed class GameHarness : IDisposable
{
    public StandInServer Server { get; }
    public string PatchFolder { get; }
    public string DataFolder { get; }

    private readonly string szRoot;
    private readonly string szRepo = GameStart.RepoRoot();
    private readonly string szResourcesFolder = Resources.Folder;
    private readonly JsonObject kReplies;
    private readonly List<string> kServerLog = new List<string>();
    private readonly List<string> kGameLog = new List<string>();

    public GameHarness()
    {
        string pem = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
        if (string.IsNullOrEmpty(pem) || !File.Exists(ServerCert.PfxPathFor(pem)))
            throw new InvalidOperationException("Run the tests with SSL_CERT_FILE set to the PEM made by `GameServer --make-cert <pem>` (see README).");

        szRoot = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));
        PatchFolder = Path.Combine(szRoot, "patch");
        DataFolder = Path.Combine(szRoot, "data");
        Server = new StandInServer(ServerCert.Load(ServerCert.PfxPathFor(pem)), PatchFolder, ServerFixture.FreePort(), ServerFixture.FreePort());

        // The server list and the replies name the default game port; here the test's port.
        string source = Path.Combine(szRepo, GameStart.PatchFolder);
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(PatchFolder, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        ChangePatchFile("maininfo/serverlist.txt", "127.0.0.1:" + StandInServer.DefaultGamePort, Server.GameDomain);
        kReplies = JsonNode.Parse(File.ReadAllText(Path.Combine(szRepo, GameStart.RepliesFile)).Replace("127.0.0.1:" + StandInServer.DefaultGamePort, Server.GameDomain)).AsObject();

        // The settings file with the patch server's address.
        Directory.CreateDirectory(Path.Combine(szRoot, "Resources"));
        string info = File.ReadAllText(Path.Combine(szResourcesFolder, "GameInfo.txt")).Replace("http://127.0.0.1:" + StandInServer.DefaultPatchPort, Server.PatchUrl);
        File.WriteAllText(Path.Combine(szRoot, "Resources", "GameInfo.txt"), info);
    }

    // Replaces text in a file of the patch folder copy (the file keeps its CRLF lines).
    public void ChangePatchFile(string relative, string from, string to)
    {
        string path = Path.Combine(PatchFolder, relative);
        string text = File.ReadAllText(path);
        if (!text.Contains(from)) throw new ArgumentException(relative + " has no " + from);
        File.WriteAllText(path, text.Replace(from, to));
    }

    // The replies to a request, in turn (the last answers every later one), instead of the start's.
    public void SetReplies(string request, params string[] pdata)
    {
        JsonArray list = new JsonArray();
        foreach (string each in pdata) list.Add(new JsonObject { ["PDATA"] = JsonNode.Parse(each) });
        kReplies[request] = list;
    }

    // The PDATA of the start's reply number `index` to a request, as JSON text.
    public string StartReply(string request, int index = 0)
    {
        return kReplies[request][index]["PDATA"].ToJsonString();
    }

    // Takes a table out of the data set: its file and its lines in the package and patch lists.
    public void RemoveTable(string name)
    {
        foreach (string list in new[] { "andpatch/package/packagelist.txt", "andpatch/10000/patchlist.txt" })
        {
            string path = Path.Combine(PatchFolder, list);
            File.WriteAllText(path, string.Join("\r\n", File.ReadAllText(path).Split("\r\n").Where(line => !line.Contains("/" + name + ".gdt"))));
        }
        foreach (string file in Directory.GetFiles(PatchFolder, name + ".gdt", SearchOption.AllDirectories)) File.Delete(file);
    }

    // A device that ran this data set before: the package and patch lists saved and the tables in place.
    public void SeedInstalledDevice()
    {
        string system = Path.Combine(DataFolder, "persistent", "SystemData");
        Directory.CreateDirectory(system);
        File.Copy(Path.Combine(PatchFolder, "andpatch/package/packagelist.txt"), Path.Combine(system, "packagelist.txt"));
        File.Copy(Path.Combine(PatchFolder, "andpatch/10000/patchlist.txt"), Path.Combine(system, "patchlist.txt"));
        string tables = Path.Combine(DataFolder, "persistent", "GameData", "gdtinfo");
        Directory.CreateDirectory(tables);
        foreach (string file in Directory.GetFiles(Path.Combine(PatchFolder, "andpatch/10000/gdtinfo")))
            File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
    }

    // What the patch server served or refused ("GET /path 200"), in order.
    public List<string> Gets
    {
        get { lock (kServerLog) return kServerLog.Where(line => line.StartsWith("GET ")).ToList(); }
    }

    // A fresh game: the servers start, the engine and the game's singletons are cleared, `prepare` runs (PlayerPrefs
    // of the device, say), and the first scene is made.
    public void Start(Action prepare = null)
    {
        string replies = Path.Combine(szRoot, "replies.json");
        File.WriteAllText(replies, kReplies.ToJsonString());
        Server.LoadReplies(replies);
        Server.Log = line => { lock (kServerLog) kServerLog.Add(line); };
        Server.Start();

        EngineLoop.DataFolder = DataFolder;
        EngineLoop.Reset();
        ClearSingletons();
        Resources.Folder = Path.Combine(szRoot, "Resources");
        GameStart.Speed = 20f;
        Application.logMessageReceived += (message, stack, type) => { lock (kGameLog) kGameLog.Add(type + " " + message); };
        prepare?.Invoke();
        GameStart.Server = Server;
        GameStart.Boot();
    }

    private static void ClearSingletons()
    {
        foreach (Type type in typeof(GameClient).Assembly.GetTypes())
            for (Type each = type.BaseType; each != null; each = each.BaseType)
                if (each.IsGenericType && each.GetGenericTypeDefinition() == typeof(TSingleton<>))
                    each.GetField("m_kInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GkScene.ChangeSceneType(GkScene.SceneType.SCENE_EMPTY);
        DontDestroyRoot._instance = null;
    }

    // Runs frames until the condition holds or both the game time and 30 s of real time pass (replies of the
    // servers take real time, however loaded the machine is); tells whether it holds.
    public bool Until(Func<bool> condition, float seconds = 60f)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        for (float t = 0f; (t < seconds || clock.Elapsed.TotalSeconds < 30) && !condition(); t += GameStart.FrameTime) GameStart.Frame();
        return condition();
    }

    public void Wait(float seconds)
    {
        GameStart.Wait(seconds);
    }

    // A typed command of the start (click, type, send, ...).
    public void Do(string command)
    {
        StringWriter output = new StringWriter();
        GameStart.Command(command, output);
        if (output.ToString().Length > 0) throw new InvalidOperationException(command + ": " + output);
    }

    public string Show()
    {
        return GameStart.Show();
    }

    public GkStage Stage
    {
        get { return TSingleton<StageManager>.Instance.GetProcStage(); }
    }

    public bool InStage<T>() where T : GkStage
    {
        return Stage is T && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Stage.GetStageName();
    }

    // The text at an object path ("" when none is there).
    public string Text(string path)
    {
        GameObject go = GameStart.Find(path);
        UnityEngine.UI.Text text = go == null ? null : go.GetComponent<UnityEngine.UI.Text>();
        return text == null ? string.Empty : text.text;
    }

    public bool Active(string path)
    {
        GameObject go = GameStart.Find(path);
        return go != null && go.activeInHierarchy;
    }

    // The requests the client sent under that name, their PDATA as JSON text.
    public List<string> Sent(string name)
    {
        return Server.Received.Where(p => p.PNAME == name).Select(p => p.PDATA).ToList();
    }

    // The shared walk: from the logo through the system check (the first server of the list picked) to the login dialog.
    public void ToLogin()
    {
        Start();
        Assert(Until(() => Active("SystemVersion/ServerArea")), "server list");
        Do("click SystemVersion/ServerList[0]");
        Assert(Until(() => InStage<StageLogin>() && Active("LoginDlg/pkLoginButton")), "login");
    }

    // Logs in from the login dialog (the replies decide what follows).
    public void LogIn(string id = "tester", string password = "secret")
    {
        Do("type LoginDlg/pkInputID " + id);
        Do("type LoginDlg/pkInputPassword " + password);
        Do("click LoginDlg/pkLoginButton");
    }

    // On from the login: the character loads with result 5, so the character creation opens.
    public void ToCreateChar()
    {
        ToLogin();
        LogIn();
        Assert(Until(() => InStage<StageCreateChar>()), "character creation");
    }

    // The race and vocation buttons as the scene binds them, then the stat roll (about 1.2 s).
    public void PickRaceAndVocation(string race = "human", string vocation = "Swordman")
    {
        Do("send CreateSelect StartSelect");
        Do("send CreateSelect SelectRace pkRaceArea/" + race);
        Do("send CreateSelect SelectVocation pkVocationArea/" + vocation);
        Wait(2f);
    }

    public void CreateChar(string name)
    {
        Do("type CreateSelect/pkCharName " + name);
        Do("click CreateSelect/pkCreateButton");
    }

    // On from the character creation to the Tree of Life with its character info shown.
    public void ToTreeOfLife()
    {
        ToCreateChar();
        PickRaceAndVocation();
        CreateChar("Hero1");
        Assert(Until(() => InStage<StageTreeOfLife>() && Text("InitCharInfoDlg/pkCharName").Length > 0), "Tree of Life");
    }

    public void Assert(bool condition, string what)
    {
        if (!condition)
        {
            string log;
            lock (kGameLog) log = string.Join("\n", kGameLog.Skip(Math.Max(0, kGameLog.Count - 40)));
            throw new Xunit.Sdk.XunitException("did not reach " + what + "\n" + Show() + "\nlast log lines:\n" + log);
        }
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        EngineLoop.Reset();
        Server.Dispose();
        Resources.Folder = szResourcesFolder;
        try { Directory.Delete(szRoot, true); } catch (IOException) { }
    }
}
