/*
 * Each test gets its own GameHarness through the field h, because xUnit builds a new class
 * instance for each test and calls Dispose after it. A test first registers server replies with
 * h.SetReplies, built by the string helpers Char, Skills and Channels, and then calls ToVillage,
 * which logs in and waits for the village HUD. From there it drives the game with h.Do commands
 * (send a message, click a path, push a server message, set an axis). It reads the UI with h.Text
 * and h.Active and checks outgoing requests by name through h.Sent, parsed by Json and SentOnce.
 * Character state is read back through My and the TSingleton managers.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GAME;
using PrivaRa;
using UnityEngine;
using Xunit;

// The village jobs, driven as the start does (GameHarness): the HUD and its menus, the world map and map records,
// the village and channel change, the character, skill, soul monster, nation and friend dialogs, the name plates of
// other players, NPCs and gates, players coming and going and moving. Each test logs in with a character of its own
// (the replies are set before the start) and walks from the Tree of Life into the west village (map 3).
public class VillageTests : IDisposable
{
    /// <summary>
    /// Per-test harness; every helper and test below works through it, and Dispose hands it back.
    /// </summary>
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    // A Swordman (human kind 1: base stats 12 each, the vocation adds 12, so 72 stat points are spent at creation).
    private static string Char(int level = 1, long exp = 0, int str = 16, int soul = 0, int crystal = 20, int gold = 1500,
        int key1 = 0, int key2 = 0, int key3 = 0, int mvoc = 1, string voc = "Swordman", int hp = 420, int mp = 150, int age = 0)
    {
        // The JSON is built by plain concatenation, so voc goes between quotes as given. The
        // unique 7 and cid 501 are fixed, and the later tests look for 7 as charunique in the
        // requests. Only str is a parameter; dex 14, phy 15, int 13 and luc 14 stay fixed, so with
        // the default str 16 the five stats sum to 72.
        return "{\"result\":0,\"ssid\":1,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"cakey\":\"C1\",\"name\":\"Hero1\",\"kind\":1," +
            "\"clevel\":" + level + ",\"cexp\":" + exp + ",\"cstr\":" + str + ",\"cdex\":14,\"cphy\":15,\"cint\":13,\"cluc\":14,\"chp\":" + hp +
            ",\"cmp\":" + mp + ",\"ahp\":0,\"amp\":0,\"mvoc\":" + mvoc + ",\"crystal\":" + crystal + ",\"soul\":" + soul + ",\"gold\":" + gold +
            ",\"key1\":" + key1 + ",\"key2\":" + key2 + ",\"key3\":" + key3 + ",\"voc\":\"" + voc + "\",\"ctry\":\"US\",\"age\":" + age +
            ",\"oplevel\":0,\"vsteam1\":0,\"vsteam2\":0,\"team1time\":0,\"team2time\":0,\"weapon\":0}";
    }

    // Buffs (id,type,param,count,end time), skills (id,grade,level,exp,cool time), the five battle potion slots and the
    // five auto-skill steps, as the server keeps them.
    private void Skills(string skillinfo = "1001,1,1,0,0|1002,0,1,0,0", string buffinfo = "", string itemuse = "0,0,0,0,0", string autoskill = "1001,0,0,0,0")
    {
        // One reply carries all four strings. With the defaults, 1001 has grade 1 and 1002 grade
        // 0, and only the first auto-skill step holds 1001.
        h.SetReplies("SOCKET_SKILLBUFFINFO_REQ", "{\"buffinfo\":\"" + buffinfo + "\",\"skillinfo\":\"" + skillinfo + "\",\"itemuse\":\"" + itemuse +
            "\",\"autoskill\":\"" + autoskill + "\"}");
    }

    // From the start to the west village with that character, once the loading page has closed.
    private void ToVillage(string character)
    {
        // The load reply has to be registered before the login starts, because the character is
        // loaded during the login.
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", character);
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "tree of life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        // All three conditions must hold together, so HUD checks in a test never run while the
        // village is still loading.
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg") && !h.Active("LoadingDlg")), "village");
    }

    // The server's channels: 1 here and 2 under this server's other name, with that many users (a full one above 790).
    private void Channels(int curnum2 = 20)
    {
        // The doubled braces are literal JSON braces for string.Format; {0} is the address, {1}
        // the channel id and {2} the current user count.
        string conn = "{{\"ip\":\"{0}\",\"sid\":1,\"cid\":{1},\"usernum\":200,\"curnum\":{2},\"eastnum\":3,\"westnum\":5,\"southnum\":2,\"northnum\":2,\"rtime\":0}}";
        // Channel 1 always reports 12 users, so only the second channel can be made full. The
        // three empty entries leave just two channels.
        h.SetReplies("HTTP_GET_SERVERINFO_REQ", new JsonObject { ["conn1"] = string.Format(conn, h.Server.GameDomain, 1, 12),
            ["conn2"] = string.Format(conn, h.Server.GameDomain.Replace("127.0.0.1", "localhost"), 2, curnum2), ["conn3"] = "", ["conn4"] = "", ["conn5"] = "" }.ToJsonString());
    }

    /// <summary>
    /// Reads the character anew on each use, so a test sees the values after a reply has changed
    /// them.
    /// </summary>
    private static GkCharUser My
    {
        get { return TSingleton<GkCharManager>.Instance.GetMyChar(); }
    }

    private static T Dialog<T>(eUIDialogID uid) where T : UIBaseDialog
    {
        return TSingleton<GkUIManager>.Instance.GetDialog<T>(uid);
    }

    /// <summary>
    /// Only the root element is returned; callers read properties from it with GetProperty.
    /// </summary>
    private static JsonElement Json(string pdata)
    {
        return JsonDocument.Parse(pdata).RootElement;
    }

    private JsonElement SentOnce(string name)
    {
        h.Assert(h.Until(() => h.Sent(name).Count > 0, 5f), name);
        // Assert.Single fails when the request went out more than once, so every SentOnce also
        // proves there was no duplicate. The PVP double click depends on this.
        return Json(Assert.Single(h.Sent(name)));
    }

    private string Notice()
    {
        return h.Text("GeneralNoticeDlg/pkNoticeText");
    }

    // Notices are queued, each shown for a while: waits until that one is shown.
    private void NoticeShows(string text)
    {
        // The limit of 8 covers the notices queued ahead; the failure message includes whatever
        // text is showing at that moment.
        h.Assert(h.Until(() => Notice() == text, 8f), "the notice \"" + text + "\" (shown: \"" + Notice() + "\")");
    }

    private void OpenMenu()
    {
        h.Do("send MainSystemDlg OnClickMenuTab");
        // Menu actions do nothing while the menu is closed, so the one-second wait lets it open
        // before the next command.
        h.Wait(1f);
    }

    // -------- HUD and menus --------

    [Fact]
    public void MainSystemShowsChannelPointsVocationMoneyBuffRatesAndTheStayTimer()
    {
        // Only op3 and op4 show up in the expected rate text at the end, as 150% and 120%.
        h.SetReplies("SOCKET_CHAR_OPMODE_REQ", "{\"op1\":1,\"op2\":1,\"op3\":150,\"op4\":120,\"op5\":0,\"op6\":0}");
        // Gold 12345 is expected as "12,345" further down, so the count is formatted with
        // thousands separators. key3 keeps its default of 0.
        ToVillage(Char(level: 12, str: 27, gold: 12345, crystal: 7, soul: 3, key1: 2, key2: 1, hp: 400, mp: 100));
        // sdate is the current Unix time, cast to int, so the stay bonus starts now and the timer
        // begins at its full value.
        h.Do("push SOCKET_DAILYBONUS_NFY {\"result\":0,\"dayid\":1,\"lbonus\":1,\"tbonus\":0,\"sbonus\":0,\"sdate\":" +
            (int)ObvaTec.SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow) + ",\"mbonus\":0}");
        h.Wait(2f);

        Assert.Equal("<color=red>Local</color>  Ch.1  <color=yellow>WEST</color>", h.Text("MainSystemDlg/pkChannelInfo"));
        Assert.Equal("Swordman  Lv.12", h.Text("MainSystemDlg/pkMyCharVocation"));
        // The expected text is built from the live values with the same "n0" format, so no fixed
        // number is needed.
        Assert.Equal(string.Format("{0:n0} / {1:n0}", My.GetHP(), My.GetMaxHP()), h.Text("MainSystemDlg/pkMyHPText"));
        Assert.Equal(string.Format("{0:n0} / {1:n0}", My.GetMP(), My.GetMaxMP()), h.Text("MainSystemDlg/pkMyMPText"));
        Assert.Equal(("12,345", "7", "3", "2", "1", "0"), (h.Text("pkMyGoldcoinCount"), h.Text("pkMyCrystalCount"), h.Text("pkMySoulstoneCount"),
            h.Text("pkKey1Count"), h.Text("pkKey2Count"), h.Text("pkKey3Count")));
        Assert.Equal("GOLD Drop 150%" + Environment.NewLine + "Battle EXP 120%" + Environment.NewLine, h.Text("MainSystemDlg/GoldBuffText"));
        // The stay bonus counts down from the first wait of the bonus table; level 10 shows the ranking buttons.
        Assert.True(h.Active("MainSystemDlg/pkStayTimer"));
        // The pattern accepts the full 10:00:00 or any 9:59:ss, with or without a leading zero.
        // That allows up to a minute between the push and this read.
        Assert.Matches(@"^(10:00:00|0?9:59:\d\d)$", h.Text("MainSystemDlg/pkStayTimer"));
        Assert.True(h.Active("MainSystemDlg/pkVSRank"));
        Assert.True(h.Active("MainSystemDlg/pkBattlePVP"));
        // The stage battle is closed on Mondays before 08:00 UTC.
        DateTime now = DateTime.UtcNow;
        // The expectation is computed from the same UTC clock, so the test holds on any day and at
        // any hour.
        Assert.Equal(!(now.DayOfWeek == DayOfWeek.Monday && now.Hour < 8), h.Active("MainSystemDlg/pkStageBattle"));

        // In the village HP and MP refill each second: 5 and 2 a second.
        int hp = My.GetHP(), mp = My.GetMP();
        h.Wait(3f);
        // At 5 HP a second, 3 s adds about 15. The range 10–20 allows for one tick more or less.
        // It holds only while HP (400 at the start) stays below its maximum.
        Assert.InRange(My.GetHP() - hp, 10, 20);
        // At 2 MP a second, 3 s adds about 6. The range 4–8 allows one tick either way.
        Assert.InRange(My.GetMP() - mp, 4, 8);
        // The HUD text has to follow the refill and show the new values, not the ones read at
        // entry.
        Assert.Equal(string.Format("{0:n0} / {1:n0}", My.GetHP(), My.GetMaxHP()), h.Text("MainSystemDlg/pkMyHPText"));
    }

    [Fact]
    public void MainSystemButtonsAskForMailAndTheBattleListAndFlagNewMail()
    {
        // A postnum of 1 is what makes the client fetch the mail list afterwards.
        h.SetReplies("SOCKET_POSTAL_CHECK_REQ", "{\"postnum\":1}");
        h.SetReplies("SOCKET_POSTAL_LIST_REQ", "{\"postlist\":\"31|,|0|,|1|,|101|,|2|,|0|,|0|,|0|,|0|,||,|1700000000|,|0|,|Welcome|,|Hello\"}");
        ToVillage(Char(level: 10, str: 25));

        // Entering sends the mail check; one new mail fetches the list, whose unread mail makes the icon blink.
        Assert.Equal(0, SentOnce("SOCKET_POSTAL_CHECK_REQ").GetProperty("postid").GetInt64());
        SentOnce("SOCKET_POSTAL_LIST_REQ");
        h.Assert(h.Until(() => TSingleton<GkCharManager>.Instance.GetPostList().Count == 1, 5f), "the mail list");
        // The extra 3 s give the icon's blink time to move its color away from white before it is
        // read.
        h.Wait(3f);
        UnityEngine.UI.Image postal = GameStart.Find("MainSystemDlg/pkPostal").GetComponent<UnityEngine.UI.Image>();
        Assert.NotEqual(Color.white, postal.canvasRenderer.GetColor());

        // The PVP button asks for the room list once and waits for the answer.
        h.Do("click MainSystemDlg/pkBattlePVP");
        // The second click must send nothing new: SentOnce below fails on two requests.
        h.Do("click MainSystemDlg/pkBattlePVP");
        SentOnce("SOCKET_PVP_LIST_REQ");
        // No reply is registered for the PVP list, so the button stays disabled while it waits for
        // the answer.
        Assert.False(GameStart.Find("MainSystemDlg/pkBattlePVP").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void BelowLevelTenTheRankingButtonsStayHidden()
    {
        // Level 9 is one below the limit of 10 that the HUD test (level 12) passes.
        ToVillage(Char(level: 9, str: 24));
        Assert.False(h.Active("MainSystemDlg/pkVSRank"));
        Assert.False(h.Active("MainSystemDlg/pkBattlePVP"));
        Assert.False(h.Active("MainSystemDlg/pkStageBattle"));
        Assert.True(h.Active("MainSystemDlg/pkMenuTab"));
        // The return-village button is hidden here because the character is already in the
        // village.
        Assert.False(h.Active("MainSystemDlg/pkReturnVillage"));
    }

    [Fact]
    public void MainMenuSlidesOpenAndOpensEachMenu()
    {
        // The default skill reply is registered because the loop below also opens the skill
        // dialog.
        Skills();
        ToVillage(Char(level: 3));
        // Closed, the menu's list actions do nothing.
        h.Do("send MainMenuDlg OnAcionSkillMenu");
        h.Do("send MainMenuDlg OnAcionFriendMenu");
        h.Wait(1f);
        Assert.False(h.Active("SkillInfoDlg") || h.Active("FriendInfoDlg"));

        OpenMenu();
        foreach ((string action, string dialog) in new[] { ("OnAcionCharMenu", "CharInfoDlg"), ("OnAcionInvenMenu", "InventoryDlg"),
            ("OnAcionShopMenu", "ItemShopDlg"), ("OnAcionSkillMenu", "SkillInfoDlg"), ("OnAcionMonsterMenu", "MonsterInfoDlg"),
            ("OnAcionFriendMenu", "FriendInfoDlg") })
        {
            h.Do("send MainMenuDlg " + action);
            // Each menu action must open its own dialog within 3 s. Earlier dialogs are not closed
            // between steps.
            h.Assert(h.Until(() => h.Active(dialog), 3f), dialog);
        }
        // The VS ranking asks for my ranks first; the Tree of Life asks for a confirmation.
        h.Do("send MainMenuDlg OnAcionBattleVSMenu");
        SentOnce("SOCKET_BATTLEVS_MYRANK_REQ");
        h.Do("send MainMenuDlg OnAcionGoTreeMenu");
        h.Wait(1f);
        Assert.Equal("Go to the Tree of Life?", h.Text("MessageBoxDlg/pkMessageText"));
        // The stage changes only after OK; the test waits up to 10 s for the Tree of Life.
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>(), 10f), "the Tree of Life");
    }

    [Fact]
    public void BuffListShowsOneLineABuffRate()
    {
        // A small bag (slot +10, weight +50) and the fairy (HP and MP +10%, attack +5%); the expired EXP ticket counts not.
        Skills(buffinfo: "1,1,0,1,2000000000|2,5,0,1,2000000000|3,2,0,1,1000");
        ToVillage(Char());
        // Buff texts break lines with "\r\n", not Environment.NewLine.
        Assert.Equal("Inven\r\nSlot\r\n+10", h.Text("pkBuffData[0]/Text"));
        Assert.Equal("Weight\r\n+50", h.Text("pkBuffData[1]/Text"));
        Assert.Equal("HP\r\n+10%", h.Text("pkBuffData[2]/Text"));
        // The attack line sits in slot 6 and begins with a space; slot 4 between them stays
        // inactive.
        Assert.Equal(" Attack\r\n+5%", h.Text("pkBuffData[6]/Text"));
        Assert.True(GameStart.Find("pkBuffData[2]").activeSelf);
        Assert.False(GameStart.Find("pkBuffData[4]").activeSelf);

        // The list was first set before the buffs came (with none), so it starts slid away behind its show button.
        Assert.False(h.Active("BuffListDlg/pkBuffArea"));
        // Clicking the show button reveals the area at once and hides the button itself.
        h.Do("click BuffListDlg/pkShowBuff");
        Assert.True(h.Active("BuffListDlg/pkBuffArea/pkBuffData[2]"));
        Assert.False(h.Active("BuffListDlg/pkShowBuff"));
        h.Do("send BuffListDlg OnClickHideBuff");
        // Hiding slides the area away, so the test waits for the show button to come back before
        // checking the area.
        h.Assert(h.Until(() => h.Active("BuffListDlg/pkShowBuff"), 3f), "the show button");
        Assert.False(h.Active("BuffListDlg/pkBuffArea"));
    }

    [Fact]
    public void MapNoticeShowsTheVillageNameAndCloses()
    {
        ToVillage(Char());
        // Once the loading page is gone the map's name shows for six seconds.
        h.Assert(h.Until(() => h.Text("MapNoticeAreaDlg/pkAreaName") == "West Village" && h.Active("MapNoticeAreaDlg"), 3f), "the village name");
        // The shared audio listener came along from the Tree of Life, left at once, to the village's camera.
        Assert.True(h.Active("Main Camera/AudioListen"));
        // Still shown after 5 s and gone within the next 2 s, which brackets the six seconds.
        h.Wait(5f);
        Assert.True(h.Active("MapNoticeAreaDlg"));
        h.Assert(h.Until(() => !h.Active("MapNoticeAreaDlg"), 2f), "the notice closing");
    }

    // -------- world map, map records, village and channel --------

    [Fact]
    public void WorldGateShowsTheMapsTheLevelOpensWithTheirTopRankers()
    {
        h.SetReplies("SOCKET_MAP_RANKER_REQ", "{\"result\":0,\"rankinfo\":\"10,1,Champ,KR|10,2,Second,US|30,1,Hill,DE\",\"myinfo\":\"\"}");
        ToVillage(Char(level: 3));
        // The object name contains a space, so it is quoted in the command.
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("WorldMapDlg"), 3f), "the world map");

        // Level 3 opens the Slime Cave group (map 10, level 1), not Goblin Hill (map 30, level 5).
        Assert.True(h.Active("WorldMapDlg/pkWarpButton[0]"));
        Assert.False(h.Active("WorldMapDlg/pkWarpButton[1]"));
        Assert.False(h.Active("WorldMapDlg/pkAreaWay[0]"));
        // One board a group, its rankers by rank.
        Assert.Equal("Champ", h.Text("pkRankPos[0]/pkTopRank(Clone)/pkCharName[0]"));
        Assert.Equal("Second", h.Text("pkRankPos[0]/pkTopRank(Clone)/pkCharName[1]"));
        Assert.Equal("Hill", h.Text("pkRankPos[1]/pkTopRank(Clone)/pkCharName[0]"));
        // Group 10 has two ranker entries, yet board 0 holds a single top-rank block (inactive
        // children counted too), so both names share one block.
        Assert.Single(GameStart.Find("WorldMapDlg/pkRankPos[0]").GetComponentsInChildren<UITopRankData>(true));
    }

    [Fact]
    public void WorldGateRefusesWithoutHP()
    {
        ToVillage(Char(level: 3, hp: 0));
        // HP refills in the village, so it is set to 0 again right before the gate is touched.
        My.SetChangeHP(0);
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Wait(1f);
        Assert.False(h.Active("WorldMapDlg"));
        // The gate is refused with a notice and no world map opens.
        NoticeShows("Your HP is empty.");
    }

    [Fact]
    public void MapClearShowsTheGroupsRecordsAndEntersWithKeys()
    {
        h.SetReplies("SOCKET_MAPCLEAR_GET_REQ", "{\"result\":0,\"groupnum\":10,\"clearinfo\":\"10,5,40,1,3|11,2,10,2,0\"}");
        // The answer leaves key1 at 1; the character enters with 2 below, so one key is spent.
        h.SetReplies("SOCKET_MAPENTER_KEY_REQ", "{\"result\":0,\"mapindex\":10,\"ratio\":1,\"key1\":1,\"key2\":0,\"key3\":0}");
        ToVillage(Char(level: 3, key1: 2));
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("WorldMapDlg"), 3f), "the world map");
        h.Do("click WorldMapDlg/pkWarpButton[0]");
        // Warp button 0 asks for the records of group 10, the group of the Slime Cave.
        Assert.Equal(10, SentOnce("SOCKET_MAPCLEAR_GET_REQ").GetProperty("groupnum").GetInt32());
        h.Assert(h.Until(() => h.Active("MapClearDlg"), 3f), "the map records");
        h.Assert(h.Until(() => !h.Active("WorldMapDlg"), 2f), "the world map closing");

        // The group's maps in the table's order: the Slime Cave cleared 3 times shows its boss drop rate.
        Assert.StartsWith("Slime Cave", h.Text("pkMapViewData(Clone)/pkMapName#0"));
        Assert.Equal("Try <#71FF5E>5</color>, Kill <#FF42FA>40</color>, Die <#FF3636>1</color>, Clear <#15B1FF>3</color>",
            GameStart.Find("pkMapViewData(Clone)/pkClearInfo#0").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Drop\r\n(30.0%)", h.Text("pkMapViewData(Clone)/pkRandomRate#0"));
        Assert.Equal("x 1", h.Text("pkMapViewData(Clone)/pkKeyNum#0"));
        Assert.StartsWith("Wolf Forest", h.Text("pkMapViewData(Clone)/pkMapName#1"));
        Assert.False(h.Active("pkMapViewData(Clone)/pkRandomRate#1"));
        // Double entry needs 150 clears in the group.
        Assert.False(GameStart.Find("MapClearDlg/pkEnter2XButton").GetComponent<UnityEngine.UI.Button>().interactable);

        // The world map opened again over the records.
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("WorldMapDlg"), 3f), "the world map again");
        h.Do("click MapClearDlg/pkEnter1XButton");
        JsonElement enter = SentOnce("SOCKET_MAPENTER_KEY_REQ");
        // The 1X button sends ratio 1 with map 10.
        Assert.Equal((10, 1), (enter.GetProperty("mapindex").GetInt32(), enter.GetProperty("ratio").GetInt32()));
        h.Assert(h.Until(() => h.InStage<StageDungeon>(), 10f), "the dungeon");
        // The key count follows the answer's key1, going from 2 to 1.
        Assert.Equal(1, My.GetKeyCount(1));
        // The world map and the map records close over the battle; the HUD stays.
        h.Assert(h.Until(() => !h.Active("WorldMapDlg") && !h.Active("MapClearDlg"), 5f), "the maps closing");
        Assert.True(h.Active("MainSystemDlg"));
    }

    [Fact]
    public void MapEntryRefusesWithoutKeysOrWhenTheServerRefuses()
    {
        // An empty clearinfo still opens the records dialog.
        h.SetReplies("SOCKET_MAPCLEAR_GET_REQ", "{\"result\":0,\"groupnum\":10,\"clearinfo\":\"\"}");
        h.SetReplies("SOCKET_MAPENTER_KEY_REQ", "{\"result\":3,\"mapindex\":10,\"ratio\":1,\"key1\":1,\"key2\":0,\"key3\":0}");
        ToVillage(Char(level: 3));
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Do("click WorldMapDlg/pkWarpButton[0]");
        h.Assert(h.Until(() => h.Active("MapClearDlg"), 3f), "the map records");
        h.Do("click MapClearDlg/pkEnter1XButton");
        h.Wait(1f);
        // The default character has no keys, so the client refuses before sending anything.
        NoticeShows("Not enough keys.");
        Assert.Empty(h.Sent("SOCKET_MAPENTER_KEY_REQ"));

        // With one key1 the client sends the request, and the refusal now comes from the server's
        // result.
        My.SetKeyInfo(1, 0, 0);
        h.Do("click MapClearDlg/pkEnter1XButton");
        SentOnce("SOCKET_MAPENTER_KEY_REQ");
        NoticeShows("You need a key.");
        // A refused entry leaves the character in the village.
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void ChangeVillageListsTheChannelsAndMovesToAnotherVillage()
    {
        h.SetReplies("SOCKET_VILLAGE_MOVE_REQ", "{\"result\":0,\"village\":\"east\"}");
        // 900 users is above the 790 limit, so channel 2 counts as full.
        Channels(900);
        ToVillage(Char());
        // The current channel's button shows its number and cannot be pressed.
        Assert.Equal("CH 1", h.Text("ChangeVillageDlg/pkChannel/Text"));
        Assert.False(GameStart.Find("ChangeVillageDlg/pkChannel").GetComponent<UnityEngine.UI.Button>().interactable);
        // The village the character is in cannot be picked.
        Assert.False(GameStart.Find("ChangeVillageDlg/pkWestVillage").GetComponent<UnityEngine.UI.Button>().interactable);
        // The village and channel choices appear only after this call.
        h.Do("send ChangeVillageDlg ShowVillageButton");
        Assert.True(h.Active("ChangeVillageDlg/pkVillBG"));
        // A full channel is refused with its notice.
        h.Do("click \"ChangeVillageDlg/pkChannel(Clone)\"");
        NoticeShows("This channel is full. Choose another channel.");

        h.Do("click ChangeVillageDlg/pkEastVillage");
        // The move request names the chosen village as the server expects it.
        Assert.Equal("east", SentOnce("SOCKET_VILLAGE_MOVE_REQ").GetProperty("village").GetString());
        // The village is left (logout with HP and MP) and entered again as the east one, map 2.
        h.Assert(h.Until(() => h.Sent("SOCKET_USER_LOGIN_REQ").Count == 2 && h.InStage<StageVillage>(), 15f), "the east village");
        // The logout carries the unique 7 from Char.
        Assert.Equal(7, SentOnce("SOCKET_USER_LOGOUT_REQ").GetProperty("charunique").GetInt32());
        JsonElement login = Json(h.Sent("SOCKET_USER_LOGIN_REQ")[1]);
        // The second login asks for map 2 and the east village.
        Assert.Equal((2, "east"), (login.GetProperty("mapindex").GetInt32(), login.GetProperty("village").GetString()));
        // The new village is kept on the device for later starts.
        Assert.Equal("east", PlayerPrefs.GetString("LastChannelVillage"));
        h.Assert(h.Until(() => h.Text("MapNoticeAreaDlg/pkAreaName") == "East Village", 5f), "the east village's name");
    }

    [Fact]
    public void ChannelChangeEntersTheVillageAgainOnTheNewChannel()
    {
        // The default 20 users keeps channel 2 open.
        Channels();
        ToVillage(Char());
        h.Do("send ChangeVillageDlg ShowVillageButton");
        h.Do("click \"ChangeVillageDlg/pkChannel(Clone)\"");
        // The system check connects to channel 2 and the socket starts there again; the character is kept, so neither
        // the login nor the load is asked again.
        h.Assert(h.Until(() => h.Sent("SOCKET_USER_LOGIN_REQ").Count == 2 && h.InStage<StageVillage>() && !h.Active("LoadingDlg"), 30f), "the village again");
        Assert.Equal("<color=red>Local</color>  Ch.2  <color=yellow>WEST</color>", h.Text("MainSystemDlg/pkChannelInfo"));
        // Two socket ids (one per channel), but only one HTTP login and one character load.
        Assert.Equal((2, 1, 1), (h.Sent("SOCKET_GET_SOCKETID_REQ").Count, h.Sent("HTTP_LOGIN_USER_REQ").Count, h.Sent("SOCKET_LOAD_CHAR_REQ").Count));
        // The re-entry logs in with the same unique 7.
        Assert.Equal(7, Json(h.Sent("SOCKET_USER_LOGIN_REQ")[1]).GetProperty("charunique").GetInt32());
    }

    [Fact]
    public void VillageGateAsksAndEntersTheVillageAgain()
    {
        ToVillage(Char());
        h.Do("send \"Village Gate_7\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg"), 3f), "the gate notice");
        Assert.Equal("Move to West Village.", h.Text("NoticeMessageDlg/pkNoticeMessage"));
        // Nothing leaves the village before the notice is confirmed.
        Assert.Empty(h.Sent("SOCKET_USER_LOGOUT_REQ"));
        // The village the server keeps for the character is entered again (the village itself comes from the channel).
        h.Do("send NoticeMessageDlg OnClickConfirm");
        // Confirming logs out and logs in again; the second login is what the test waits for.
        h.Assert(h.Until(() => h.Sent("SOCKET_USER_LOGIN_REQ").Count == 2, 15f), "the village again");
        SentOnce("SOCKET_USER_LOGOUT_REQ");
        // The re-entry asks for map 3 again, the same west village.
        Assert.Equal(3, Json(h.Sent("SOCKET_USER_LOGIN_REQ")[1]).GetProperty("mapindex").GetInt32());
    }

    [Fact]
    public void GatesAreUsedOnlyFromNearby()
    {
        ToVillage(Char());
        // The character is moved to (40, 0, 40) before the gate is touched, far enough that the
        // gate refuses.
        My.SetCharPos(40f, 0f, 40f);
        h.Do("send \"World Gate_5\" OnMouseDown");
        h.Wait(1f);
        NoticeShows("Come closer to the gate.");
        Assert.False(h.Active("WorldMapDlg"));
    }

    // -------- character, skills, soul monsters, nation, friends --------

    [Fact]
    public void CharInfoShowsTheStatsAndRaisesOneWithAStatPoint()
    {
        // The reply raises charstr from 16 to 17 and repeats the other stats unchanged.
        h.SetReplies("SOCKET_CHAR_INCSTAT_REQ", "{\"result\":0,\"charexp\":0,\"charstr\":17,\"chardex\":14,\"charphy\":15,\"charint\":13,\"charluc\":14,\"addhp\":0,\"addmp\":0}");
        ToVillage(Char(level: 3, age: 5));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Assert(h.Until(() => h.Active("CharInfoDlg"), 3f), "the character info");
        // The 3D preview of the character is built once the dialog's zoom has settled.
        h.Assert(h.Until(() => GameObject.Find("Hero1_1(Clone)") != null, 3f), "the preview");
        Assert.Equal("Hero1 Lv.3 (Age: 6)", h.Text("CharInfoDlg/pkCharName"));
        Assert.Equal(("Human", "Swordman", "United States"), (h.Text("pkRaceText"), h.Text("pkVocationText"), h.Text("pkNationalName")));
        // Each stat is shown against 200; level 3 with the default stats leaves 3 points.
        Assert.Equal(("16 / 200", "14 / 200", "3"), (h.Text("pkStatSTR"), h.Text("pkStatDEX"), h.Text("pkStatPoint")));
        Assert.Equal("Swordman", h.Text("CharInfoDlg/pkMasterVocation"));

        h.Do("click CharInfoDlg/pkIncSTR");
        // statmode 0 is the value sent for STR.
        Assert.Equal(0, SentOnce("SOCKET_CHAR_INCSTAT_REQ").GetProperty("statmode").GetInt32());
        // The buttons wait for the effect, then the stats show what the server answered.
        Assert.False(GameStart.Find("CharInfoDlg/pkIncDEX").GetComponent<UnityEngine.UI.Button>().interactable);
        // One point is spent: STR 16 becomes 17 and the points go from 3 to 2.
        h.Assert(h.Until(() => h.Text("pkStatSTR") == "17 / 200" && h.Text("pkStatPoint") == "2", 5f), "the raised stat");
        Assert.True(GameStart.Find("CharInfoDlg/pkIncDEX").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void WithoutStatPointsTheStatsCannotBeRaised()
    {
        ToVillage(Char(level: 2, str: 18));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Assert(h.Until(() => h.Active("CharInfoDlg"), 3f), "the character info");
        Assert.Equal("0", h.Text("pkStatPoint"));
        Assert.False(GameStart.Find("CharInfoDlg/pkIncSTR").GetComponent<UnityEngine.UI.Button>().interactable);
        // Calling the handler directly, past the disabled button, still sends nothing.
        h.Do("send CharInfoDlg OnClickIncreaseSTR");
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_CHAR_INCSTAT_REQ"));
    }

    [Fact]
    public void VocationListLearnsAVocationAndRefusesOneWithoutEnoughExp()
    {
        h.SetReplies("SOCKET_CHAR_VOCLEARN_REQ", "{\"result\":0,\"charexp\":500,\"mastervoc\":3}");
        // 500 EXP is far below the 10,000 that Thief needs.
        ToVillage(Char(level: 3, exp: 500));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Do("click CharInfoDlg/pkViewVocation");
        h.Assert(h.Until(() => h.Active("CharInfoDlg/pkVocationList"), 3f), "the vocation list");

        // The nine base vocations and Master (grade 1): Swordman is owned, the other base ones can be learned.
        Assert.Equal("Swordman", h.Text("pkVocationData(Clone)/pkVocName#0"));
        Assert.Equal("Enhanced", h.Text("pkVocationData(Clone)/pkUpgradeVoc/Text#0"));
        Assert.Equal(("Assassin", "LEARN"), (h.Text("pkVocationData(Clone)/pkVocName#1"), h.Text("pkVocationData(Clone)/pkUpgradeVoc/Text#1")));
        Assert.Equal(("Master", "Locked", "????"), (h.Text("pkVocationData(Clone)/pkVocName#9"), h.Text("pkVocationData(Clone)/pkUpgradeVoc/Text#9"),
            h.Text("pkVocationData(Clone)/pkMaxHP#9")));

        // Thief needs 10,000 EXP (GRADEEXP 1 x 10000).
        h.Do("click pkVocationData(Clone)/pkUpgradeVoc#4");
        h.Do("send MessageBoxDlg OnOK");
        h.Wait(1f);
        NoticeShows("You need 10000 EXP.");
        Assert.Empty(h.Sent("SOCKET_CHAR_VOCLEARN_REQ"));

        // Row 1, Assassin, costs no more than the 500 EXP the character has.
        h.Do("click pkVocationData(Clone)/pkUpgradeVoc#1");
        h.Do("send MessageBoxDlg OnOK");
        Assert.Equal("Assassin", SentOnce("SOCKET_CHAR_VOCLEARN_REQ").GetProperty("vocation").GetString());
        h.Assert(h.Until(() => h.Text("CharInfoDlg/pkMasterVocation") == "Swordman, Assassin", 3f), "the learned vocation");
        // A successful learn closes the vocation list.
        Assert.False(h.Active("CharInfoDlg/pkVocationList"));
    }

    [Fact]
    public void VocationUpgradesToMasterOnceEveryBaseVocationIsLearned()
    {
        // mastervoc 1023 is the 511 of the nine base bits plus 512 for the Master bit.
        h.SetReplies("SOCKET_CHAR_VOCENHANCE_REQ", "{\"result\":0,\"charunique\":7,\"charexp\":100000,\"charstr\":17,\"chardex\":15,\"charphy\":16," +
            "\"charint\":14,\"charluc\":15,\"mastervoc\":1023,\"vocation\":\"Master\"}");
        // All nine base vocations learned (bits 0-8); Master's GRADEEXP is 10 x 10000.
        ToVillage(Char(level: 5, str: 20, exp: 200000, mvoc: 511));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Assert(h.Until(() => GameObject.Find("Hero1_1(Clone)") != null, 3f), "the preview");
        h.Do("click CharInfoDlg/pkViewVocation");
        h.Assert(h.Until(() => h.Active("CharInfoDlg/pkVocationList"), 3f), "the vocation list");
        Assert.Equal(("Master", "UPGRADE"), (h.Text("pkVocationData(Clone)/pkVocName#9"), h.Text("pkVocationData(Clone)/pkUpgradeVoc/Text#9")));
        // A learned base vocation shows "Enhanced" in place of "LEARN".
        Assert.Equal("Enhanced", h.Text("pkVocationData(Clone)/pkUpgradeVoc/Text#1"));

        // The upgrade names the vocation the character holds; the answer makes it a Master.
        h.Do("click pkVocationData(Clone)/pkUpgradeVoc#9");
        h.Do("send MessageBoxDlg OnOK");
        // The upgrade request names Swordman, the vocation held, not Master.
        Assert.Equal("Swordman", SentOnce("SOCKET_CHAR_VOCENHANCE_REQ").GetProperty("vocation").GetString());
        NoticeShows("Your vocation grew.");
        // After the answer the character is a Master of grade 1.
        Assert.Equal(("Master", 1), (My.GetCharVocation(), My.GetVocGrade()));
        Assert.Equal("Master", h.Text("CharInfoDlg/pkVocationText"));
    }

    [Fact]
    public void SkillInfoLearnsEnhancesAndSavesTheAutoSkillsOnClose()
    {
        // Potion 101 is saved in the first battle slot, which is why its toggle starts ticked.
        Skills(itemuse: "101,0,0,0,0");
        // Item 901 with count 1 is the book the learn reply consumes (itemunique 901, itemnum 0).
        // The next test leaves it out.
        h.SetReplies("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"101,5|102,3|901,1\"}");
        h.SetReplies("SOCKET_SKILL_LEARN_REQ", "{\"result\":0,\"skillid\":1101,\"itemunique\":901,\"itemnum\":0,\"skillinfo\":\"1101,0,1,0,0\"}");
        // 900 crystals are enough for the 160 the enhance costs.
        ToVillage(Char(level: 3, crystal: 900));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionSkillMenu");
        h.Assert(h.Until(() => h.Active("SkillInfoDlg"), 3f), "the skill info");
        // The first slot under Content is Power Slash (1001); the clone that follows is Guard
        // (1002).
        Assert.Equal("Power Slash", h.Text("pkOwnSkillRect/Viewport/Content/pkOwnSkillSlot/pkSkillName"));
        Assert.Equal("Guard", h.Text("pkOwnSkillSlot(Clone)/pkSkillName"));
        // The potions the level allows, the saved one ticked.
        Assert.True(GameStart.Find("pkItemContentRect/pkBattleItemSlot/pkItemSelect").GetComponent<UnityEngine.UI.Toggle>().isOn);

        // The learnable tab: Gather Light is taught by the skill book.
        h.Do("click SkillInfoDlg/pkLearnSkillTab");
        Assert.Equal("Gather Light", h.Text("pkLearnSkillSlot/pkSkillName"));
        h.Do("click pkLearnSkillSlot/pkLearnSkill");
        Assert.Equal(1101, SentOnce("SOCKET_SKILL_LEARN_REQ").GetProperty("skillid").GetInt32());
        // The learn reply's skillinfo adds 1101 to the character.
        h.Assert(h.Until(() => My.GetSkillInfo(1101) != null, 3f), "the learned skill");

        // Grade 1 to 2 costs (2^4 x 10) x difficulty 100% = 160 crystals.
        h.Do("click SkillInfoDlg/pkOwnSkillTab");
        h.Do("click pkOwnSkillSlot/pkEnhanceSkill");
        Assert.True(h.Active("SkillInfoDlg/pkEnhancePanel"));
        Assert.Equal(("Power Slash", "1", "2", "160", "/ 900"), (h.Text("pkEnhanceSkillName"), h.Text("pkEnhanceUpgradeFrom"),
            h.Text("pkEnhanceUpgradeTo"), h.Text("pkCrystalNeedNum"), h.Text("pkCrystalHaveNum")));
        h.Do("click SkillInfoDlg/pkEnhanceSkill");
        // The enhance request names 1001, Power Slash.
        Assert.Equal(1001, SentOnce("SOCKET_SKILL_ENHANCE_REQ").GetProperty("skillid").GetInt32());
        // Sending the enhance closes the panel.
        Assert.False(h.Active("SkillInfoDlg/pkEnhancePanel"));

        // Guard goes to the second auto-skill step; the same skill twice is refused.
        h.Do("send SkillInfoDlg OnClickSkillStep 1");
        h.Do("click pkOwnSkillSlot(Clone)/pkAddAutoSkill");
        h.Do("send SkillInfoDlg OnClickSkillStep 2");
        h.Do("click pkOwnSkillSlot/pkAddAutoSkill");
        NoticeShows("This skill is already set.");
        // Step 0 keeps 1001 from the saved auto-skills and step 1 now holds 1002. The refused
        // second 1001 leaves the rest at 0.
        Assert.Equal(new List<int> { 1001, 1002, 0, 0, 0 }, My.GetBattleAutoSkillList());

        // Closing sends the shortcuts.
        h.Do("click SkillInfoDlg/CloseButton");
        JsonElement shortcut = SentOnce("SOCKET_BATTLESHORTCUT_SET_REQ");
        // Both lists go out as comma-separated strings of five values.
        Assert.Equal(("101,0,0,0,0", "1001,1002,0,0,0"), (shortcut.GetProperty("itemuse").GetString(), shortcut.GetProperty("autoskill").GetString()));
    }

    [Fact]
    public void SkillLearnNeedsItsBookAndPotionSlotsAndThresholdsAreKept()
    {
        // No potion is saved, so the first tick below fills slot 0.
        Skills(itemuse: "0,0,0,0,0");
        // Without item 901 the skill book is missing.
        h.SetReplies("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"101,5|102,3\"}");
        ToVillage(Char(level: 3));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionSkillMenu");
        h.Assert(h.Until(() => h.Active("SkillInfoDlg"), 3f), "the skill info");
        h.Do("click SkillInfoDlg/pkLearnSkillTab");
        Assert.Equal("Skill Book Lv1 X 1", h.Text("pkLearnSkillSlot/pkLearnItem"));
        // The learn button is disabled without the book.
        Assert.False(GameStart.Find("pkLearnSkillSlot/pkLearnSkill").GetComponent<UnityEngine.UI.Button>().interactable);
        // Calling the handler directly gives the notice but still sends nothing.
        h.Do("send pkLearnSkillSlot OnClickLearnSkill");
        NoticeShows("Not enough items.");
        Assert.Empty(h.Sent("SOCKET_SKILL_LEARN_REQ"));

        // Ticking a potion puts it in the first free slot; the HP threshold and slot are kept on the device.
        h.Do("click pkItemContentRect/pkBattleItemSlot/pkItemSelect");
        Assert.Equal(new List<int> { 101, 0, 0, 0, 0 }, My.GetBattleUseItemList());
        h.Do("click SkillInfoDlg/pkHPStatus[2]");
        h.Do("click SkillInfoDlg/pkHPSlotRight");
        // Button pkHPStatus[2] stores 70 as the threshold, and one step right stores slot 3.
        Assert.Equal((70, 3), (PlayerPrefs.GetInt("AutoHPStatus"), PlayerPrefs.GetInt("AutoHPSlot")));
        Assert.Equal("3", h.Text("SkillInfoDlg/pkHPSlotNum"));
    }

    [Fact]
    public void HelpShowsTheStatTheAgeBuffAndTheSkillHelp()
    {
        Skills();
        ToVillage(Char(level: 3));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Do("click CharInfoDlg/pkStatHelp");
        h.Assert(h.Until(() => h.Active("HelpDlg"), 3f), "the help");
        Assert.Equal("Stat points raise your power.", h.Text("HelpDlg/pkHelpText"));
        h.Do("click CharInfoDlg/pkAgeHelp");
        // The age help starts with its title and then the list of age steps.
        Assert.StartsWith("Age Buff (Play 1 day = 1 age)" + Environment.NewLine + Environment.NewLine + "- Age 10 :", h.Text("HelpDlg/pkHelpText"));
        Assert.Contains("<color=#FF0000>HP+2%</color>", h.Text("HelpDlg/pkHelpText"));

        h.Do("send MainMenuDlg OnAcionSkillMenu");
        h.Assert(h.Until(() => h.Active("SkillInfoDlg"), 3f), "the skill info");
        h.Do("send pkOwnSkillSlot OnClickSkillExplain");
        // The skill help for Power Slash starts with its name and its type tag.
        Assert.StartsWith(" ◎  Power Slash  <color=yellow>[BULLET]</color>", h.Text("HelpDlg/pkHelpText"));
    }

    [Fact]
    public void MonsterInfoSummonsTheSoulMonsterAndMakesItAVSTeam()
    {
        // The answer drops soul stones from 50 to 40, the cost of 10 shown in the slot. Its buff
        // carries 121 as the monster.
        h.SetReplies("SOCKET_SOULBUFF_SET_REQ", "{\"result\":0,\"charunique\":7,\"soulstone\":40,\"buffinfo\":\"3,5,121,1,2000000000\"}");
        // The team answer drops soul stones to 30 and puts 121 in team 1.
        h.SetReplies("SOCKET_BATTLEVS_TEAM_REQ", "{\"result\":0,\"soulstone\":30,\"team1\":121,\"team2\":0,\"team1time\":2000000000,\"team2time\":0}");
        ToVillage(Char(level: 3, soul: 50));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionMonsterMenu");
        h.Assert(h.Until(() => h.Active("MonsterInfoDlg"), 3f), "the soul monsters");
        Assert.Equal(("soul_fairy Lv.1", "10", "300"), (h.Text("pkMonsterSlot/pkMonName"), h.Text("pkMonsterSlot/pkSoulStone1"), h.Text("pkMonsterSlot/pkHP")));

        h.Do("click pkMonsterSlot/pkSummon");
        Assert.Equal("Call soul_fairy Lv.1?", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");
        // The summon request names 121, the fairy's kind.
        Assert.Equal(121, SentOnce("SOCKET_SOULBUFF_SET_REQ").GetProperty("monkind").GetInt32());
        h.Assert(h.Until(() => My.GetSoulstone() == 40 && My.GetSoulMonsterKind() == 121, 3f), "the summoned fairy");

        h.Do("send MainMenuDlg OnAcionMonsterMenu");
        h.Do("click pkMonsterSlot/pkMakeTeam1");
        h.Do("send MessageBoxDlg OnOK");
        JsonElement team = SentOnce("SOCKET_BATTLEVS_TEAM_REQ");
        // Button MakeTeam1 sends 121 as team1, 0 as team2 and mode 1.
        Assert.Equal((121, 0, 1), (team.GetProperty("team1").GetInt32(), team.GetProperty("team2").GetInt32(), team.GetProperty("mode").GetInt32()));
        h.Assert(h.Until(() => TSingleton<GameClient>.Instance.GetVSTeamMonKind1() == 121, 3f), "the VS team");
    }

    [Fact]
    public void MonsterSummonIsRefusedWithoutSoulStones()
    {
        // 4 soul stones are below the 10 the fairy costs.
        ToVillage(Char(level: 3, soul: 4));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionMonsterMenu");
        h.Assert(h.Until(() => h.Active("MonsterInfoDlg"), 3f), "the soul monsters");
        h.Do("click pkMonsterSlot/pkSummon");
        NoticeShows("Soul stones 4 of 10.");
        // The team button is refused too; neither request is sent.
        h.Do("click pkMonsterSlot/pkMakeTeam2");
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_SOULBUFF_SET_REQ"));
        Assert.Empty(h.Sent("SOCKET_BATTLEVS_TEAM_REQ"));
    }

    [Fact]
    public void NationalChangesTheFlagAfterAConfirmationAndAtMostThreeTimes()
    {
        h.SetReplies("SOCKET_CHANGEFLAG_REQ", "{\"result\":0}");
        ToVillage(Char());
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Do("send CharInfoDlg OnClickChangeNational");
        h.Assert(h.Until(() => h.Active("NationalDlg") && !h.Active("CharInfoDlg"), 3f), "the countries");
        Assert.Equal(("United States", "Korea"), (h.Text("pkNationalData(Clone)/pkCountryName#0"), h.Text("pkNationalData(Clone)/pkCountryName#1")));

        // Cancel sends nothing; OK sends the country, and the answer asks for a restart and counts the change.
        h.Do("send pkNationalData(Clone)#1 OnClickSelectCountry");
        Assert.Equal("Change your flag to Korea?" + Environment.NewLine + "(Flag changes : 0 / 3)" + Environment.NewLine, h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnCancel");
        Assert.Empty(h.Sent("SOCKET_CHANGEFLAG_REQ"));
        h.Do("send pkNationalData(Clone)#1 OnClickSelectCountry");
        h.Do("send MessageBoxDlg OnOK");
        JsonElement flag = SentOnce("SOCKET_CHANGEFLAG_REQ");
        // The request carries the unique 7 and the country code KR.
        Assert.Equal((7, "KR"), (flag.GetProperty("charunique").GetInt32(), flag.GetProperty("country").GetString()));
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText") == "Restart the game to apply.", 3f), "the restart box");
        // The counter on the device goes from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("NationalFlagChange"));

        // After three changes the country list does not open.
        PlayerPrefs.SetInt("NationalFlagChange", 3);
        // The country dialog is closed first so the check below starts from the character info.
        h.Do("send NationalDlg onClickCloseDialog");
        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Do("send CharInfoDlg OnClickChangeNational");
        h.Wait(1f);
        Assert.True(h.Active("CharInfoDlg"));
        Assert.False(h.Active("NationalDlg"));
    }

    [Fact]
    public void FriendInfoListsFriendsTakesTheRewardDeletesAndChoosesTheHelper()
    {
        // Friend id, EXP reward, contribution, name, vocation, country, kind, level, weapon, age.
        h.SetReplies("SOCKET_FRIEND_LIST_REQ", "{\"flist\":\"9001,50,1200,Buddy,Swordman,KR,1,25,623,4|9002,0,300,Pal,Hunter,US,2,8,0,2\"}");
        // The answer's charexp 5050 is the 5000 from Char plus Buddy's 50.
        h.SetReplies("SOCKET_FRIEND_REWARD_REQ", "{\"result\":0,\"fid\":9001,\"charexp\":5050}");
        ToVillage(Char(level: 22, str: 37, exp: 5000));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionFriendMenu");
        h.Assert(h.Until(() => h.Active("FriendInfoDlg"), 3f), "the friends");
        Assert.Equal("Friends 2/50", h.Text("FriendInfoDlg/pkFriendCount"));
        // Sorted by contribution; the fee grows with the caller's level.
        Assert.StartsWith("Buddy Lv.25 [Fee:", h.Text("pkFriendData(Clone)/pkCharName#0"));
        Assert.Contains("<color=yellow>1200</color>", h.Text("pkFriendData(Clone)/pkCharName#0"));
        Assert.Equal("Need\r\nLv.21", h.Text("pkFriendData(Clone)/pkNeedLevel#1"));
        // The reward button of row 1 is disabled.
        Assert.False(GameStart.Find("pkFriendData(Clone)/pkExpReward#1").GetComponent<UnityEngine.UI.Button>().interactable);

        h.Do("click pkFriendData(Clone)/pkExpReward#0");
        Assert.Equal(9001, SentOnce("SOCKET_FRIEND_REWARD_REQ").GetProperty("fid").GetInt64());
        NoticeShows("Got 50 EXP from Buddy.");
        // The EXP follows the answer: 5000 + 50 = 5050.
        Assert.Equal(5050, My.GetCurrentExp());

        // The helper: Buddy (level 25) is ticked and saved, which asks for the helper's skills.
        h.Do("click pkFriendData(Clone)/pkUseBattle#0");
        h.Do("click FriendInfoDlg/pkSaveClose");
        Assert.Equal(9001, SentOnce("SOCKET_FRIEND_SKILL_REQ").GetProperty("fid").GetInt64());
        // The helper's id is saved on the device as text.
        Assert.Equal("9001", PlayerPrefs.GetString("SaveUseFriend"));
        h.Assert(h.Until(() => !h.Active("FriendInfoDlg"), 2f), "the friends closing");

        // Deleting asks first; OK sends the friend id.
        h.Do("send MainMenuDlg OnAcionFriendMenu");
        // Pal is still row 1 after the reward.
        h.Do("click pkFriendData(Clone)/pkDelFriend#1");
        Assert.Equal("Remove Pal from your friends?", h.Text("MessageBoxDlg/pkMessageText"));
        Assert.Empty(h.Sent("SOCKET_FRIEND_DEL_REQ"));
        h.Do("send MessageBoxDlg OnOK");
        Assert.Equal(9002, SentOnce("SOCKET_FRIEND_DEL_REQ").GetProperty("fid").GetInt64());
    }

    [Fact]
    public void BelowLevelTwentyOneNoHelperCanBeChosen()
    {
        // One friend with a reward of 0.
        h.SetReplies("SOCKET_FRIEND_LIST_REQ", "{\"flist\":\"9001,0,1200,Buddy,Swordman,KR,1,25,623,4\"}");
        // Level 20 is one below 21, the helper limit.
        ToVillage(Char(level: 20, str: 35));
        OpenMenu();
        h.Do("send MainMenuDlg OnAcionFriendMenu");
        h.Assert(h.Until(() => h.Active("FriendInfoDlg"), 3f), "the friends");
        // The helper toggle is disabled below level 21.
        Assert.False(GameStart.Find("pkFriendData(Clone)/pkUseBattle#0").GetComponent<UnityEngine.UI.Toggle>().interactable);
        // Calling the handler directly does not change the choice either.
        h.Do("send pkFriendData(Clone)#0 OnClickUseFriend");
        h.Do("click FriendInfoDlg/pkSaveClose");
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_FRIEND_SKILL_REQ"));
        // With no helper chosen, the device keeps "0".
        Assert.Equal("0", PlayerPrefs.GetString("SaveUseFriend"));
    }

    // -------- other players, name plates, NPCs, moving --------

    private void RivalComes(int level = 12)
    {
        // The pushed record uses 8 as the unique that the asserts look up and that names the
        // object Rival_8. The level comes from the parameter.
        h.Do("push SOCKET_USER_LOGIN_NFY {\"a\":8,\"b\":502,\"c\":\"Rival\",\"d\":" + level + ",\"e\":2,\"x\":3,\"y\":0,\"z\":2,\"g\":\"Hunter\",\"h\":\"KR\"}");
        // The plate's text fills in only once the character exists, so a non-empty text marks the
        // arrival.
        h.Assert(h.Until(() => h.Text("_CharBase/Rival_8/NamePanel(Clone)/pkNameText").Length > 0, 5f), "the rival");
    }

    [Fact]
    public void OtherPlayersComeMoveAndGo()
    {
        ToVillage(Char());
        RivalComes();
        // The client asks for the newcomer's details by its unique.
        Assert.Equal(8, SentOnce("SOCKET_OTHERUSER_BASICALL_REQ").GetProperty("charunique").GetInt32());
        GkCharUser rival = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(8) as GkCharUser;
        Assert.Equal(("Rival", 12, "KR"), (rival.GetCharName(), rival.GetCharLevel(), rival.GetCharCountryCode()));
        // The plate shows the vocation above the name, separated by "\r\n".
        Assert.Equal("Hunter\r\nRival", h.Text("Rival_8/NamePanel(Clone)/pkNameText"));

        // A position from the server walks the rival there.
        h.Do("push SOCKET_CHAR_MOVEPOS_ACK {\"c\":8,\"m\":3,\"x\":6,\"y\":0,\"z\":6}");
        // The rival has to walk to (6, 0, 6) within 10 s; 0.5 is the allowed distance.
        h.Assert(h.Until(() => Vector3.Distance(rival.GetCharPos(), new Vector3(6, 0, 6)) < 0.5f, 10f), "the rival's move");

        h.Do("push SOCKET_USER_LOGOUT_NFY {\"charunique\":8}");
        // The logout removes both the object and the entry in the manager.
        h.Assert(h.Until(() => GameStart.Find("_CharBase/Rival_8") == null, 5f), "the rival leaving");
        Assert.Null(TSingleton<GkCharManager>.Instance.GetCharByCharUnique(8));
    }

    [Fact]
    public void MovingSendsThePositionAtMostOnceASecond()
    {
        ToVillage(Char());
        Vector3 start = My.GetCharPos();
        // Earlier position requests, such as any from the entry, are subtracted through before.
        int before = h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Count;
        // The arrow key held for 2.5 s walks the character and sends its position each second; letting go stops it
        // and sends where it stopped.
        h.Do("axis Vertical 1");
        h.Wait(2.5f);
        // Holding for 2.5 s at once a second gives 2 or 3 sends, depending on where the ticks
        // fall.
        Assert.InRange(h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Count - before, 2, 3);
        h.Do("axis Vertical 0");
        h.Wait(0.5f);
        List<string> moves = h.Sent("SOCKET_CHAR_MOVEPOS_REQ");
        // Letting go adds the stop position, so 3 or 4 in all.
        Assert.InRange(moves.Count - before, 3, 4);
        JsonElement last = Json(moves[moves.Count - 1]);
        // The last record carries 7, the unique from Char, and 3, the village's map.
        Assert.Equal((7, 3), (last.GetProperty("c").GetInt32(), last.GetProperty("m").GetInt32()));
        Assert.True(Vector3.Distance(start, My.GetCharPos()) > 3f);
        // The sent x and z match the character's position to two decimals.
        Assert.Equal(My.GetCharPos().x, last.GetProperty("x").GetSingle(), 2);
        Assert.Equal(My.GetCharPos().z, last.GetProperty("z").GetSingle(), 2);
        h.Wait(1.5f);
        // Standing still for 1.5 s sends nothing more.
        Assert.Equal(moves.Count, h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Count);
    }

    [Fact]
    public void NamePlateAddsAFriendOpensAChatAndRefusesADuelBelowLevelTen()
    {
        h.SetReplies("SOCKET_CHATJOIN_REQ", "{\"result\":0,\"charname\":\"Rival\"}");
        ToVillage(Char());
        RivalComes();
        h.Do("click Rival_8/NamePanel(Clone)/pkPanelButton");
        // The panel offers both adding a friend and a chat.
        Assert.True(h.Active("Rival_8/NamePanel(Clone)/pkAddFriend") && h.Active("Rival_8/NamePanel(Clone)/pkChat"));
        h.Do("click Rival_8/NamePanel(Clone)/pkAddFriend");
        Assert.Equal(8, SentOnce("SOCKET_FRIEND_ACCEPT_REQ").GetProperty("tounique").GetInt32());
        // After the add, pkChat is no longer active, so the panel button is clicked again before
        // each further choice.
        Assert.False(h.Active("Rival_8/NamePanel(Clone)/pkChat"));

        h.Do("click Rival_8/NamePanel(Clone)/pkPanelButton");
        h.Do("click Rival_8/NamePanel(Clone)/pkChat");
        // The chat request names the rival's unique 8.
        Assert.Equal(8, SentOnce("SOCKET_CHATJOIN_REQ").GetProperty("charunique").GetInt32());
        h.Assert(h.Until(() => h.Active("PrivateChatDlg"), 3f), "the private chat");

        h.Do("click Rival_8/NamePanel(Clone)/pkPanelButton");
        h.Do("click Rival_8/NamePanel(Clone)/pkFight");
        // Char() gives level 1, below the 10 a duel needs.
        NoticeShows("You need level 10 to duel.");
        Assert.Empty(h.Sent("SOCKET_FIGHT_TOTALFEE_REQ"));
    }

    [Fact]
    public void NamePlateAsksForTheDuelFeeOfAPlayerInReach()
    {
        // The fee answer names the rival's unique 8.
        h.SetReplies("SOCKET_FIGHT_TOTALFEE_REQ", "{\"charunique\":8,\"totalfee\":300,\"reward\":900}");
        // Level 12 passes the duel limit of 10.
        ToVillage(Char(level: 12, str: 27));
        RivalComes();
        h.Do("click Rival_8/NamePanel(Clone)/pkPanelButton");
        h.Do("click Rival_8/NamePanel(Clone)/pkFight");
        Assert.Equal(8, SentOnce("SOCKET_FIGHT_TOTALFEE_REQ").GetProperty("charunique").GetInt32());
        h.Assert(h.Until(() => h.Active("FightUserDlg"), 3f), "the duel dialog");
    }

    [Fact]
    public void NPCsOpenTheSmithTheWeaponShopAndTheWaveList()
    {
        ToVillage(Char(level: 3));
        h.Do("send \"Smith Boro_2\" OnMouseUpAsButton");
        h.Assert(h.Until(() => h.Active("WeaponCraftDlg"), 3f), "the smith");
        // A human is sold swords.
        h.Do("send \"Merchant Ana_3\" OnMouseUpAsButton");
        h.Assert(h.Until(() => h.Active("WeaponShopDlg"), 3f), "the weapon shop");
        Assert.Equal("Wooden Sword Lv.1", h.Text("WeaponShopDlg/pkItemBuyData/pkItemName"));
        h.Do("send \"Guard Tom_4\" OnMouseUpAsButton");
        // The guard asks for the wave list.
        SentOnce("SOCKET_WAVE_LIST_REQ");
        // The name plate of an NPC does the same as the NPC (the wave list is asked for at most every 3 s).
        h.Wait(3f);
        h.Do("click \"Guard Tom_4/NamePanel(Clone)/pkPanelButton\"");
        h.Assert(h.Until(() => h.Sent("SOCKET_WAVE_LIST_REQ").Count == 2, 3f), "the plate's wave list");
    }
}
