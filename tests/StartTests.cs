/*
 * Drives the client's start from the logo through the system check, login, character creation and
 * the Tree of Life into the village, using GameHarness. Each test gets its own harness and
 * disposes it afterwards. Tests shape the server side first (SetReplies, ChangePatchFile,
 * RemoveTable, SeedInstalledDevice) or reach a step with ToLogin, ToCreateChar or ToTreeOfLife.
 * They then poll with Until, whose optional second argument raises its limit, and check UI text,
 * the request lines in Gets, the bodies recorded by Sent and the client singletons.
 */
using System.Text.Json;
using UnityEngine;
using Xunit;

// The way from the logo to the village, driven as the start does (GameHarness), one test a step, with the error
// paths of each step.
public class StartTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so no harness, server or player setting is
    /// shared between tests.
    /// </summary>
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    private static JsonElement Json(string text)
    {
        // Parses a request body recorded by Sent so single fields can be compared.
        return JsonDocument.Parse(text).RootElement;
    }

    // -------- intro and system check --------

    [Fact]
    public void IntroPlaysTheLogoAndMovesToTheSystemCheck()
    {
        h.Start();
        h.Assert(h.Until(() => h.InStage<StageIntro>()), "intro");
        // The logo steps get longer limits, 10 and then 15, because they play in sequence.
        h.Assert(h.Until(() => h.Active("FadeLogo/GameTitleImage"), 10f), "game title");
        h.Assert(h.Until(() => h.InStage<StageSystemCheck>(), 15f), "system check");
    }

    [Fact]
    public void SystemCheckDownloadsAndLoadsTheTablesAndListsTheServers()
    {
        // The download status text changes while the condition is polled, so every distinct value
        // seen is kept for the progress check below.
        HashSet<string> progress = new HashSet<string>();
        h.Start();
        h.Assert(h.Until(() => { progress.Add(h.Text("SystemLoad/DownloadStatus")); return h.Active("SystemVersion/ServerArea"); }), "server list");

        // All 23 tables came from the patch server as listed, passed their MD5 and loaded.
        Assert.Equal(23, h.Gets.Count(get => get.Contains("/gdtinfo/") && get.EndsWith(" 200")));
        // Each file the patch server holds must be byte-equal to the client's copy under
        // persistent/GameData/gdtinfo.
        foreach (string file in Directory.GetFiles(Path.Combine(h.PatchFolder, "andpatch/10000/gdtinfo")))
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(h.DataFolder, "persistent/GameData/gdtinfo", Path.GetFileName(file))));
        // At least one progress text had the form "... data (N%)".
        Assert.Contains(progress, text => text.EndsWith("%)") && text.Contains(" data ("));
        // A row of the character kind table is reachable, so the tables were loaded and not only
        // downloaded.
        Assert.NotNull(TSingleton<GkGameDataManager>.Instance.GetCharKindInfo("1"));
        Assert.Equal("Preparing server connection.", h.Text("SystemLoad/SystemStatus"));
        Assert.Equal("Local", h.Text("SystemVersion/ServerList[0]/Text"));

        // The picked server is asked for its info and the connection is checked, then the login opens.
        h.Do("click SystemVersion/ServerList[0]");
        h.Assert(h.Until(() => h.InStage<StageLogin>()), "login");
        // The server info request carries the game server's domain in its "ip" field.
        Assert.Equal(h.Server.GameDomain, Json(Assert.Single(h.Sent("HTTP_GET_SERVERINFO_REQ"))).GetProperty("ip").GetString());
        JsonElement check = Json(Assert.Single(h.Sent("HTTP_CHECKCONN_REQ")));
        // The connection check sends the app version and the shipped patch version 10000.
        Assert.Equal(("1.0.1", 10000), (check.GetProperty("appver").GetString(), check.GetProperty("patchver").GetInt32()));
        Assert.Equal("west", TSingleton<GameClient>.Instance.Village);
    }

    [Fact]
    public void ChangedTableIsDownloadedAgain()
    {
        // With the tables already installed, appending a row changes the MD5 of mapinfo.gdt, so it
        // is the only table fetched again; the fresh copy replaces the edited file, so map "99"
        // never loads.
        h.SeedInstalledDevice();
        File.AppendAllText(Path.Combine(h.DataFolder, "persistent/GameData/gdtinfo/mapinfo.gdt"), "99\tOld Map\r\n");
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/ServerArea")), "server list");
        Assert.Equal(new[] { "GET /andpatch/10000/gdtinfo/mapinfo.gdt 200" }, h.Gets.Where(get => get.Contains("/gdtinfo/")));
        Assert.Null(TSingleton<GkGameDataManager>.Instance.GetMapInfo("99"));
    }

    [Fact]
    public void SavedServerIsPickedWithoutTheList()
    {
        // The action runs before the start, so the saved server ID 1 is picked and the server list
        // never shows.
        h.Start(() => PlayerPrefs.SetInt("LastServerID", 1));
        h.Assert(h.Until(() => h.InStage<StageLogin>()), "login");
        Assert.False(h.Active("SystemVersion/ServerArea"));
    }

    [Fact]
    public void MaintenanceShowsItsTextAndStops()
    {
        // The served patch info now says status=1 and time=9, and the maintenance text names that
        // hour.
        h.ChangePatchFile("andapp/1.0.1/patchinfo.txt", "status=0\r\ntime=0", "status=1\r\ntime=9");
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "maintenance");
        Assert.Contains("Server may be opened at 9:00 (UTC).", h.Text("SystemVersion/MaintenanceText"));
        h.Wait(3f);
        // After three more seconds no list file was requested, so the check stopped at the
        // maintenance screen.
        Assert.DoesNotContain(h.Gets, get => get.Contains("list"));
        Assert.Equal("Wait for completion.", h.Text("SystemLoad/SystemStatus"));
    }

    [Fact]
    public void MissingServerListIsToldAndWaitedFor()
    {
        File.Delete(Path.Combine(h.PatchFolder, "maininfo/serverlist.txt"));
        List<string> log = new List<string>();
        // The handler and the polling condition both touch the log, hence the locks.
        h.Start(() => Application.logMessageReceived += (message, stack, type) => { lock (log) log.Add(message); });
        h.Assert(h.Until(() => { lock (log) return log.Contains("serverlist.txt Download Error"); }), "the download error");
        Assert.Contains("GET /maininfo/serverlist.txt 404", h.Gets);
        // The status stays on the server list step after the 404.
        Assert.Equal("Checking Server List.", h.Text("SystemLoad/SystemStatus"));
    }

    [Fact]
    public void AnotherAppVersionShowsTheUpdateAlertAndStops()
    {
        // The served app version becomes 1.0.2 while the client reports 1.0.1.
        h.ChangePatchFile("andapp/1.0.1/patchinfo.txt", "appver=1.0.1", "appver=1.0.2");
        h.SeedInstalledDevice();
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "update alert");
        h.Wait(3f);
        Assert.Equal("Wait for completion.", h.Text("SystemLoad/SystemStatus"));
        Assert.DoesNotContain(h.Gets, get => get.Contains("list"));
        // The text tables load later in the check, so the alert shows its text key.
        Assert.Equal("updateapp", h.Text("SystemVersion/MaintenanceText"));
    }

    [Fact]
    public void FailedTableLoadShowsItsError()
    {
        // Without skillinfo the table load fails, the error text shows, and the server list is
        // never requested.
        h.RemoveTable("skillinfo");
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "load error");
        Assert.Equal("GameData loading Error !!\r\n\r\nPlease try again later.", h.Text("SystemVersion/MaintenanceText"));
        h.Wait(3f);
        Assert.DoesNotContain(h.Gets, get => get.Contains("serverlist"));
    }

    [Fact]
    public void ServerErrorResultShowsItsText()
    {
        // Result 1 with errormsg "appver" becomes the wrong-app-version text, and the flow stays
        // in the system check.
        h.SetReplies("HTTP_CHECKCONN_REQ", "{\"result\":1,\"authkey\":\"\",\"errormsg\":\"appver\"}");
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/ServerArea")), "server list");
        h.Do("click SystemVersion/ServerList[0]");
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "server error");
        Assert.Equal("Server error: wrong app version.", h.Text("SystemVersion/MaintenanceText"));
        h.Wait(3f);
        Assert.True(h.InStage<StageSystemCheck>());
    }

    // -------- login --------

    [Fact]
    public void LoginLoadsTheCharacterAndPings()
    {
        // The load-character reply is set so the login ends with a loaded character whose unique
        // number is 7.
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", h.StartReply("SOCKET_LOAD_CHAR_REQ", 1));
        h.ToLogin();
        h.LogIn("tester", "secret");
        h.Assert(h.Until(() => TSingleton<GameClient>.Instance.CharUnique == 7), "character loaded");

        JsonElement login = Json(Assert.Single(h.Sent("HTTP_LOGIN_USER_REQ")));
        // The password goes out as this 32-hex-digit value, not as typed.
        Assert.Equal(("tester", "5ebe2294ecd0e0f08eab7690d2a6ee69"), (login.GetProperty("id").GetString(), login.GetProperty("pw").GetString()));
        // The socket auth key K1 from the login is used for the socket ID request, and the login
        // key L1 for loading the character and in PlayerPrefs.
        Assert.Equal("K1", h.Server.SocketAuthKeys.Last());
        Assert.Equal("K1", Json(h.Sent("SOCKET_GET_SOCKETID_REQ").First()).GetProperty("authkey").GetString());
        Assert.Equal("L1", Json(h.Sent("SOCKET_LOAD_CHAR_REQ").First()).GetProperty("loginkey").GetString());
        Assert.Equal((1001L, "L1"), (TSingleton<GameClient>.Instance.MemberID, PlayerPrefs.GetString("LastLoginKey")));
        Assert.False(h.Active("LoginDlg"));

        // Three seconds later the main character's zone; the ping follows within its 20 s (real time).
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>(), 10f), "Tree of Life");
        // The long limit leaves room for the ping, which follows within 20 s of real time.
        h.Assert(h.Until(() => h.Sent("SOCKET_PING_TIMER_REQ").Count > 0, 1000f), "ping");
        // The ping names the loaded character's unique number.
        Assert.Equal(7, Json(h.Sent("SOCKET_PING_TIMER_REQ")[0]).GetProperty("charunique").GetInt32());
    }

    [Fact]
    public void ReconnectAnswerConnectsToTheSavedChannelAgain()
    {
        // Replies are used in order: result 7 with login key L2 comes first and sends the client
        // back through the system check; the second is a normal load.
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", "{\"result\":7,\"loginkey\":\"L2\"}", h.StartReply("SOCKET_LOAD_CHAR_REQ", 1));
        h.ToLogin();
        h.LogIn();
        // The system check again, on the channel picked before: no server list, the login opens again.
        h.Assert(h.Until(() => h.Sent("HTTP_CHECKCONN_REQ").Count == 2 && h.InStage<StageLogin>() && h.Active("LoginDlg/pkLoginButton")), "the login again");
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "Tree of Life");
    }

    [Fact]
    public void RegisterSendsTheAccountThenLogsIn()
    {
        h.ToLogin();
        h.Do("type LoginDlg/pkInputID newcomer");
        h.Do("type LoginDlg/pkInputPassword pass1");
        h.Do("click LoginDlg/pkRegistButton");
        h.Assert(h.Until(() => h.Sent("HTTP_LOGIN_USER_REQ").Count == 1), "login after register");
        JsonElement regist = Json(Assert.Single(h.Sent("HTTP_REGIST_USER_REQ")));
        // Registering uses the typed ID as both ID and name.
        Assert.Equal(("newcomer", "newcomer"), (regist.GetProperty("id").GetString(), regist.GetProperty("name").GetString()));
        // The register and the following login send the same password value.
        Assert.Equal(regist.GetProperty("pw").GetString(), Json(h.Sent("HTTP_LOGIN_USER_REQ")[0]).GetProperty("pw").GetString());
    }

    [Fact]
    public void LoginFailureShowsItsText()
    {
        // Result 3 shows the login failure text.
        h.SetReplies("HTTP_LOGIN_USER_REQ", "{\"result\":3,\"memid\":0,\"loginkey\":\"\",\"country\":\"\",\"errormsg\":\"wrong password\"}");
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText").Length > 0), "message");
        Assert.Equal("Login failed. Check your ID and password.", h.Text("MessageBoxDlg/pkMessageText"));
        h.Wait(2f);
        // A failed login opens no socket, and the login button is usable again.
        Assert.Equal(0, h.Server.OpenSockets);
        Assert.True(h.Active("LoginDlg/pkLoginButton"));
    }

    [Fact]
    public void BlockedAccountShowsItsText()
    {
        // Result 9 marks a blocked account; the login key "2" shows as the type at the end of the
        // text.
        h.SetReplies("HTTP_LOGIN_USER_REQ", "{\"result\":9,\"memid\":0,\"loginkey\":\"2\",\"country\":\"7200\",\"errormsg\":\"\"}");
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText").Length > 0), "message");
        string text = h.Text("MessageBoxDlg/pkMessageText");
        Assert.StartsWith("This account is blocked.\r\n", text);
        Assert.EndsWith(" (Type 2)", text);
        Assert.Equal(0, h.Server.OpenSockets);
    }

    // -------- character creation --------

    [Fact]
    public void NewCharacterIsCreatedAndLoaded()
    {
        h.ToCreateChar();
        h.PickRaceAndVocation("human", "Swordman");
        // Race base plus vocation bonus: Human 12 each, Swordman +4 +2 +3 +1 +2.
        Assert.Equal(new[] { "+16", "+14", "+15", "+13", "+14" }, "STR DEX PHY INT LUC".Split(' ').Select(s => h.Text("pkCharStat/pkStat" + s + "/Text")));
        Assert.StartsWith("Humans", h.Text("CreateSelect/pkCharExplain"));

        h.CreateChar("Hero1");
        // A successful create is followed by a second character load.
        h.Assert(h.Until(() => h.Sent("SOCKET_LOAD_CHAR_REQ").Count == 2), "second load");
        JsonElement create = Json(Assert.Single(h.Sent("SOCKET_CHAR_CREATE_REQ")));
        Assert.Equal(("Hero1", "human", "Swordman", 1, 0), (create.GetProperty("charname").GetString(), create.GetProperty("race").GetString(),
            create.GetProperty("vocation").GetString(), create.GetProperty("charkind").GetInt32(), create.GetProperty("vocindex").GetInt32()));
        // The member ID is the one from the login reply, 1001.
        Assert.Equal(1001L, create.GetProperty("memid").GetInt64());
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>(), 10f), "Tree of Life");
    }

    [Fact]
    public void NameRulesShowTheirTextAndSendNothing()
    {
        h.ToCreateChar();
        h.PickRaceAndVocation();
        // "Abc" has 3 letters, "Abcdefghijklm" 13, and "A b c" has spaces, so they break the
        // 4-to-12 rule; the first two are refused by name instead.
        foreach ((string name, string text) in new[] { ("Hellboy", "Wrong name. Change the name."), ("GameMaster", "Wrong name. Change the name."),
            ("Abc", "A name has 4 to 12 letters or numbers."), ("A b c", "A name has 4 to 12 letters or numbers."), ("Abcdefghijklm", "A name has 4 to 12 letters or numbers.") })
        {
            h.CreateChar(name);
            Assert.Equal(text, h.Text("MessageBoxDlg/pkMessageText"));
        }
        h.Wait(1f);
        // Every refusal is client-side: no create request goes out and the button still reads
        // CREATE.
        Assert.Empty(h.Sent("SOCKET_CHAR_CREATE_REQ"));
        Assert.Equal("CREATE", h.Text("CreateSelect/pkCreateButton/Text"));
    }

    [Fact]
    public void CreateErrorResultShowsItsText()
    {
        // Result 7005 shows the taken-name text; no second character load follows.
        h.SetReplies("SOCKET_CHAR_CREATE_REQ", "{\"result\":7005,\"charid\":-2,\"charname\":\"\"}");
        h.ToCreateChar();
        h.PickRaceAndVocation();
        h.CreateChar("Hero1");
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText").Length > 0), "message");
        Assert.Equal("This name is taken.", h.Text("MessageBoxDlg/pkMessageText").Trim());
        h.Wait(2f);
        Assert.Single(h.Sent("SOCKET_LOAD_CHAR_REQ"));
        Assert.True(h.InStage<StageCreateChar>());

        // The creation scene starts again, so another name can be sent.
        h.PickRaceAndVocation();
        h.CreateChar("Hero2");
        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_CREATE_REQ").Count == 2), "second create");
        Assert.Equal("Hero2", Json(h.Sent("SOCKET_CHAR_CREATE_REQ")[1]).GetProperty("charname").GetString());
    }

    [Fact]
    public void StoryIntroPlaysItsSlidesUntilSkipped()
    {
        h.ToCreateChar();
        // The first slide shows as soon as creation opens; the second replaces it within 20 s.
        Assert.Equal(("The Beginning", "Long ago the Tree of Life grew at the heart of the world."), (h.Text("GameIntro/pkStepTitle"), h.Text("GameIntro/pkStepStory")));
        h.Assert(h.Until(() => h.Text("GameIntro/pkStepTitle") == "The Tree", 20f), "second slide");
        Assert.Equal("Its light kept every race alive.", h.Text("GameIntro/pkStepStory"));

        // Skipping hides the slides, shows the tree effect and saves SkipGameIntro=1 so the intro
        // is not played again.
        h.Do("click GameIntro/pkSkipIntro");
        Assert.False(h.Active("GameIntro/pkStepTitle"));
        Assert.True(h.Active("GameIntro/pkTreeEffect1"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkipGameIntro"));
    }

    // -------- Tree of Life and the village --------

    [Fact]
    public void TreeOfLifeShowsTheCharacterAndLeadsIntoTheVillage()
    {
        h.ToTreeOfLife();
        Assert.Equal("Hero1 Lv.1", h.Text("InitCharInfoDlg/pkCharName"));
        // STR 16 is the Human 12 plus Swordman 4 picked at creation.
        Assert.Equal("16", h.Text("InitCharInfoDlg/pkStatSTR"));
        Assert.StartsWith("HP : 420 / ", h.Text("InitCharInfoDlg/pkHPInfo"));
        Assert.Equal("Tree of Life", h.Text("MapNoticeAreaDlg/pkAreaName"));

        // Sends OnGoToVillage to the TreeOfLifeEvent object, as the scene's own event would.
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Sent("SOCKET_USER_LOGIN_REQ").Count > 0), "village");
        // The west village (the channel's least crowded) is map 3.
        JsonElement login = Json(Assert.Single(h.Sent("SOCKET_USER_LOGIN_REQ")));
        Assert.Equal((7, 3, "west"), (login.GetProperty("charunique").GetInt32(), login.GetProperty("mapindex").GetInt32(), login.GetProperty("village").GetString()));
        // Entering the village checks the mail once.
        Assert.Single(h.Sent("SOCKET_POSTAL_CHECK_REQ"));
        h.Assert(h.Until(() => h.Text("MapNoticeAreaDlg/pkAreaName") == "West Village", 20f), "village name");
        Assert.Equal("Swordman  Lv.1", h.Text("MainSystemDlg/pkMyCharVocation"));
        // Gold shows with a thousands separator, 1500 as "1,500".
        Assert.Equal("1,500", h.Text("MainSystemDlg/pkMyGoldcoinCount"));
        Assert.Equal("20", h.Text("MainSystemDlg/pkMyCrystalCount"));
        Assert.Matches(@"^\d+ / \d+$", h.Text("MainSystemDlg/pkMyHPText"));
        // The character info dialog from the Tree of Life is hidden in the village.
        Assert.False(h.Active("InitCharInfoDlg"));
    }
}
