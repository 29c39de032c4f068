// The start: does the engine's part of the game's scenes (GameFrameWork on a root object under DontDestroyRoot, as the
// first scene holds it, and on each scene load the objects its stage waits for), runs the frame loop and reads typed
// commands between frames. The stand-in game and patch servers run in the same process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GameServer;
using RenbeRia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameStart
{
    public const float FrameTime = 1f / 30f;
    // The patch folder of the main code's data set, the replies file of the start (both from the repository root).
    public const string PatchFolder = "Assets/PatchServer";
    public const string RepliesFile = "example/replies.json";

    // What each scene holds for its stage: object path (parents made as blank objects) and the components on it.
    // Serialized fields of the components get blank children named after the field (the engine stand-in's filling).
    public static readonly Dictionary<string, (string path, Type[] types)[]> Scenes = new Dictionary<string, (string, Type[])[]>
    {
        ["SceneIntro"] = new[] { Row("IntroUI/FadeLogo", typeof(FadeLogo), typeof(AudioSource)) },
        ["SceneSystemCheck"] = new[] { Row("SystemCheckUI/SystemLoad", typeof(SystemLoad)), Row("SystemCheckUI/SystemVersion", typeof(SystemVersion)) },
        ["SceneLogin"] = new[] { Row("LoginUI/LoginDlg", typeof(LoginDlg)) },
        ["SceneCreateChar"] = new[] { Row("Main Camera", typeof(Camera)), Row("PlayerChar"), Row("CreateCharUI", typeof(Animator)),
            Row("CreateCharUI/GameIntro", typeof(GameIntro)), Row("CreateCharUI/CreateSelect", typeof(CreateSelect)) }
            .Concat("human elf dragon viking wizard".Split(' ').Select(r => Row("CreateCharUI/CreateSelect/pkRaceArea/" + r, typeof(Button))))
            .Concat("Swordman Assassin Warrior Hunter".Split(' ').Select(v => Row("CreateCharUI/CreateSelect/pkVocationArea/" + v, typeof(Button))))
            .Concat("STR DEX PHY INT LUC".Split(' ').Select(s => Row("CreateCharUI/CreateSelect/pkCharStat/pkStat" + s + "/Text", typeof(Text))))
            .ToArray(),
        ["SceneTreeOfLife"] = new[] { Row("Main Camera", typeof(Camera)), Row("_CharBase"), Row("SoulPos"), Row("TreeOfLifeUI/TreeOfLifeEvent", typeof(TreeOfLifeEvent)),
            Row("TreeOfLifeUI/InitCharInfoDlg", typeof(InitCharInfoDlg)) },
        ["SceneVillage"] = new[] { Row("Main Camera", typeof(Camera)), Row("_CharBase"), Row("VillageUI/ChangeVillageDlg", typeof(ChangeVillageDlg)),
            Row("VillageUI/ChatSimpleDlg", typeof(ChatSimpleDlg)) },
        ["SceneDungeon"] = new[] { Row("Main Camera", typeof(Camera)), Row("_CharBase") },
    };

    static (string, Type[]) Row(string path, params Type[] types) { return (path, types); }

    // The scripts the prefabs under Resources carry, which the code looks for on their copies.
    public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
    {
        ["Prefabs/NamePanel"] = new[] { typeof(CharNamePanel) },
        ["Prefabs/HPBar"] = new[] { typeof(HPBarControl) },
        ["Prefabs/HitCount"] = new[] { typeof(HitCount) },
        ["Prefabs/DropMana"] = new[] { typeof(DropMana) },
        ["Prefabs/AudioUnit"] = new[] { typeof(AudioSource) },
    };

    // Game seconds run per real second at most, so that server replies arrive within the game's own waits.
    public static float Speed = 4f;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double gameSeconds;

    // The first scene: DontDestroyRoot with the event system, the audio listener, the bundle loader and GameFrameWork.
    public static GameObject Boot()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        foreach (KeyValuePair<string, Type[]> prefab in Prefabs) Resources.PrefabScripts[prefab.Key] = prefab.Value;
        GameObject root = new GameObject("DontDestroyRoot");
        root.AddComponent<DontDestroyRoot>();
        Make(root.transform, "EventSystem").AddComponent<EventSystem>();
        Make(root.transform, "AudioListen").AddComponent<AudioListener>();
        Make(root.transform, "_BundleLoader").AddComponent<GkBundleLoader>();
        Make(root.transform, "GameFrameWork").AddComponent<GameFrameWork>();
        return root;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        (string path, Type[] types)[] rows;
        if (!Scenes.TryGetValue(scene.name, out rows)) return;
        foreach ((string path, Type[] types) in rows)
        {
            Transform t = null;
            foreach (string name in path.Split('/'))
                t = (t == null ? scene.GetRootGameObjects().FirstOrDefault(go => go.name == name)?.transform : t.Find(name)) ?? Make(t, name).transform;
            foreach (Type type in types) t.gameObject.AddComponent(type);
            if (types.Contains(typeof(Camera))) t.gameObject.tag = "MainCamera";
        }
    }

    static GameObject Make(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    // One frame of 1/30 s game time, then a pause while the game runs ahead of Speed times real time.
    public static void Frame()
    {
        EngineLoop.Step(FrameTime);
        gameSeconds += FrameTime;
        double ahead = gameSeconds / Speed - clock.Elapsed.TotalSeconds;
        if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(ahead, 0.1)));
        else if (ahead < -1) gameSeconds = clock.Elapsed.TotalSeconds * Speed;
    }

    public static void Wait(float seconds)
    {
        for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !EngineLoop.QuitRequested; n--) Frame();
    }

    // The object at PATH: the full path of an object, or its end (such as LoginDlg/pkLoginButton); active ones first.
    // PATH#N is the N-th (from 0) of the objects at that path in the hierarchy's order, such as rows cloned from one template.
    // A "*" in PATH stands for any characters within one name (a character's object is named after it and the order it
    // came in, such as "Guard Tom_*").
    public static GameObject Find(string path)
    {
        int nth = 0, mark = path.LastIndexOf('#');
        if (mark > 0 && int.TryParse(path.Substring(mark + 1), out nth)) path = path.Substring(0, mark);
        else nth = 0;
        System.Text.RegularExpressions.Regex pattern = path.Contains('*')
            ? new System.Text.RegularExpressions.Regex("(^|/)" + System.Text.RegularExpressions.Regex.Escape(path).Replace("\\*", "[^/]*") + "$") : null;
        IEnumerable<GameObject> found = UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject)
            .Where(go => pattern != null ? pattern.IsMatch(PathOf(go)) : PathOf(go) == path || PathOf(go).EndsWith("/" + path));
        if (mark > 0 && path.Length == mark) found = found.OrderBy(SiblingPath, StringComparer.Ordinal).Skip(nth);
        return found.OrderBy(go => go.activeInHierarchy ? 0 : 1).FirstOrDefault();
    }

    static string SiblingPath(GameObject go)
    {
        return (go.transform.parent == null ? string.Empty : SiblingPath(go.transform.parent.gameObject)) + go.transform.GetSiblingIndex().ToString("D6") + "/";
    }

    public static string PathOf(GameObject go)
    {
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    // Each active dialog (a UIBaseDialog or a script of the scene table) with the texts and values below it.
    public static string Show()
    {
        HashSet<Type> sceneTypes = new HashSet<Type>(Scenes.Values.SelectMany(rows => rows.SelectMany(r => r.types)).Where(t => t.Assembly == typeof(GameClient).Assembly));
        List<GameObject> dialogs = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .Where(c => c is PrivaRa.UIBaseDialog || sceneTypes.Contains(c.GetType())).Select(c => c.gameObject).Distinct().ToList();
        StringBuilder sb = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject dialog in dialogs.Where(d => !dialogs.Any(o => o != d && d.transform.IsChildOf(o.transform))).OrderBy(PathOf))
        {
            sb.Append("[" + PathOf(dialog) + "]\n");
            foreach (Component c in dialog.GetComponentsInChildren<Component>(false))
            {
                string value = c switch
                {
                    Text text when text.text.Length > 0 => text.text,
                    TMPro.TMP_Text tmp when !string.IsNullOrEmpty(tmp.text) => tmp.text,
                    Toggle toggle => toggle.isOn ? "on" : "off",
                    Slider slider => slider.value.ToString("0.00"),
                    InputField input => "\"" + input.text + "\"",
                    _ => null,
                };
                if (value != null)
                    sb.Append("  " + PathOf(c.gameObject).Substring(PathOf(dialog).Length).TrimStart('/') + ": " + value.Trim().Replace("\r\n", "\n").Replace("\n", " | ") + "\n");
            }
        }
        return sb.ToString();
    }

    // Runs one typed command; false after quit. Commands other than wait run one frame after them.
    // The stand-in game server of the start (Main sets it), through which `push` sends.
    public static StandInServer Server;

    public static bool Command(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
        // A path with spaces (a character named "World Gate") is written in quotes.
        int quote = line.IndexOf('"');
        if (parts.Length > 1 && parts[1].StartsWith("\"") && line.IndexOf('"', quote + 1) > quote)
        {
            int end = line.IndexOf('"', quote + 1);
            string rest = line.Substring(end + 1).Trim();
            parts = rest.Length > 0 ? new[] { parts[0], line.Substring(quote + 1, end - quote - 1), rest } : new[] { parts[0], line.Substring(quote + 1, end - quote - 1) };
        }
        GameObject target = parts.Length > 1 && parts[0] != "wait" ? Find(parts[1]) : null;
        switch (parts[0])
        {
            case "wait": Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); return true;
            case "show": output.Write(Show()); return true;
            case "quit": return false;
            case "click":
                IPointerClickHandler handler = target?.GetComponent<IPointerClickHandler>();
                if (handler == null) output.WriteLine("no button at " + (parts.Length > 1 ? parts[1] : ""));
                else handler.OnPointerClick(new PointerEventData(EventSystem.current));
                break;
            case "type":
                InputField field = target?.GetComponent<InputField>();
                if (field == null) output.WriteLine("no input field at " + (parts.Length > 1 ? parts[1] : ""));
                else field.text = parts.Length > 2 ? parts[2] : string.Empty;
                break;
            case "send":
                string[] call = parts.Length > 2 ? parts[2].Split(' ', 2) : new string[0];
                if (target == null || call.Length == 0) output.WriteLine("usage: send PATH METHOD [ARG] (no object at that path?)");
                else target.SendMessage(call[0], call.Length > 1 ? Argument(target, call[0], call[1]) : null);
                break;
            // A key held down: the input axis ("Horizontal", "Vertical") keeps that value until it is set again.
            case "axis":
                float value;
                if (parts.Length < 3 || !float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    output.WriteLine("usage: axis NAME VALUE");
                else Input.SimulateAxis(parts[1], value);
                break;
            // What the game server sends by itself (another player comes or goes, a notice): a packet event to the client.
            case "push":
                if (Server == null || parts.Length < 3) output.WriteLine("usage: push PACKETNAME PDATA (with the start's server)");
                else Server.Push("SPacket", parts[1], parts[2]);
                break;
            default: output.WriteLine("commands: wait SECONDS | show | click PATH | type PATH TEXT | send PATH METHOD [ARG] | axis NAME VALUE | push PACKETNAME PDATA | quit"); return true;
        }
        Frame();
        return true;
    }

    // A handler's argument as a prefab would have bound it: an object path gives that object's component of the
    // parameter's type; anything else goes as text (SendMessage converts numbers).
    static object Argument(GameObject target, string method, string arg)
    {
        Type type = target.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.Name == method && m.GetParameters().Length == 1).Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault();
        GameObject go = type != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) ? Find(arg) : null;
        if (go == null) return arg;
        return type == typeof(GameObject) ? go : go.GetComponent(type);
    }

    public static string RepoRoot()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return d.FullName;
        return Directory.GetCurrentDirectory();
    }

    public static int Main(string[] args)
    {
        string root = RepoRoot();
        string pem = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
        if (string.IsNullOrEmpty(pem))
        {
            Console.Error.WriteLine("SSL_CERT_FILE is not set: the client will not trust the stand-in server (see README \"Start\").");
            pem = Path.Combine(Path.GetTempPath(), "gameserver.pem");
        }
        using StandInServer server = new StandInServer(ServerCert.LoadOrMake(pem), Path.Combine(root, PatchFolder));
        server.Log = text => Console.WriteLine("[server] " + text);
        server.LoadReplies(Path.Combine(root, RepliesFile));
        // UNITY_REPLIES names more replies (a file of the repository, such as example/arena.json): its requests are
        // answered by its lists instead of the start's.
        string more = Environment.GetEnvironmentVariable("UNITY_REPLIES");
        if (!string.IsNullOrEmpty(more)) server.LoadReplies(Path.Combine(root, more));
        server.Start();
        Server = server;

        // A fresh device each run, unless UNITY_DATA_FOLDER names one to keep.
        string data = Environment.GetEnvironmentVariable("UNITY_DATA_FOLDER");
        bool fresh = string.IsNullOrEmpty(data);
        EngineLoop.DataFolder = fresh ? Path.Combine(Path.GetTempPath(), "gamestart_" + Guid.NewGuid().ToString("N")) : data;
        Boot();
        try
        {
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
                if (!Command(line, Console.Out)) break;
            }
        }
        finally
        {
            EngineLoop.Quit();
            server.Stop();
            if (fresh && Directory.Exists(EngineLoop.DataFolder)) Directory.Delete(EngineLoop.DataFolder, true);
        }
        return 0;
    }
}
