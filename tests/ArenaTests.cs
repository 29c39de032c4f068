/*
 * Drives the game client through its battle and ranking features from login to result. Each xUnit
 * test logs in through a GameHarness and reaches the village. It then clicks or sends to named UI
 * objects and checks three things: the texts shown, the requests the client sent, and the battle
 * state the managers hold. Server replies are set by request name before the step that sends the
 * request, or pushed as packets while the test runs. The helpers ToVillage, JoinWave, MakePvpRoom,
 * AskDuel, ChallengeTeamField, OpenStageRanking and ThroughGate build on each other, and myChar is
 * the only field a test changes, always before its first helper call.
 */
using System.Text.Json;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The wave, PVP, VS, stage-rank and duel battles and the rankings, from the village the start reaches (GameHarness):
// one test a job, with the rules and error paths they rest on.
public class ArenaTests : IDisposable
{
    /// <summary>
    /// Built in a field initializer; xUnit creates a new class instance for each test, so every
    /// test drives its own harness.
    /// </summary>
    private readonly GameHarness h = new GameHarness();
    /// <summary>
    /// Receives the h.Show() dumps that tests write after key steps; no assertion reads what is
    /// written here.
    /// </summary>
    private readonly ITestOutputHelper o;

    public ArenaTests(ITestOutputHelper output)
    {
        o = output;
    }

    public void Dispose()
    {
        // xUnit calls Dispose after each test on an IDisposable test class, so the harness is
        // released even when an assertion has thrown.
        h.Dispose();
    }

    // A level-12 character (the rank, PVP and duel menus open from level 10) with 5 daily keys, loaded at the login.
    private const string MyChar = "{\"result\":0,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"name\":\"Hero1\",\"kind\":1,\"clevel\":12,\"cexp\":100000,"
        + "\"cstr\":20,\"cdex\":18,\"cphy\":20,\"cint\":10,\"cluc\":10,\"chp\":900,\"cmp\":300,\"gold\":50000,\"key1\":5,\"voc\":\"Swordman\",\"ctry\":\"US\"}";

    // The character the login loads (a test may change it before ToVillage).
    private string myChar = MyChar;

    /// <summary>
    /// The character reply is set first, then each extra reply in argument order, all before
    /// ToLogin, so they are in place for whatever the login and the village entry request. A later
    /// pair for a request name already given is set after the earlier one, and ChallengeTeamField
    /// builds on that order.
    /// </summary>
    private void ToVillage(params (string request, string pdata)[] replies)
    {
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", myChar);
        foreach ((string request, string pdata) in replies) h.SetReplies(request, pdata);
        h.ToLogin();
        h.LogIn();
        // The start always passes through the Tree of Life stage; OnGoToVillage is sent to its
        // event object instead of a click.
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "Tree of Life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        // The village only counts as reached once the vocation label has text and the loading page
        // is hidden. The tests act on the village straight after this returns.
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Text("MainSystemDlg/pkMyCharVocation").Length > 0
            && !TSingleton<PrivaRa.GkUIManager>.Instance.IsShowLoadingPage()), "village");
        // A short settle after the village is ready, before any helper clicks its objects.
        h.Wait(0.5f);
    }

    // The requests of that name the server got (they may be recorded just after the reply has gone).
    private List<string> Sent(string name)
    {
        // Waits up to 5 s for at least one such request and then reads the list again. If none
        // came, the list is empty and the caller's Single() or index fails at that point.
        h.Until(() => h.Sent(name).Count > 0, 5f);
        return h.Sent(name);
    }

    // The full path of an object below a character of the village (its name has spaces, so the command quotes it).
    private static string CharPath(string charname, string below)
    {
        // FindObjectsOfType with true also returns inactive objects. The match is on the path
        // prefix "_CharBase/<name>_" and the suffix "/<below>", and the first such object wins.
        // For example, CharPath("Guard Tom", "pkPanelButton") finds the panel button of the object
        // whose path begins "_CharBase/Guard Tom_".
        GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject)
            .FirstOrDefault(g => GameStart.PathOf(g).StartsWith("_CharBase/" + charname + "_") && GameStart.PathOf(g).EndsWith("/" + below));
        // On a miss the fallback path is not quoted, so callers test StartsWith("\"") to know the
        // object has appeared.
        return go == null ? charname + "/" + below : "\"" + GameStart.PathOf(go) + "\"";
    }

    /// <summary>
    /// The two clist entries put Bob first and Hero1 second, and the join test expects them in
    /// status slots 0 and 1 in that order. cuid 7 is the same value as the unique of MyChar.
    /// </summary>
    private const string WaveJoin = "{\"result\":0,\"roomid\":1001,\"cuid\":7,\"round\":0,\"clist\":\"88,1,0,US,Hunter,Bob,0|7,0,1,US,Swordman,Hero1,0\"}";

    // From the village: the wave guard's room list, the first room's join box confirmed (the join reply decides).
    private void JoinWave(string items, string joinReply)
    {
        // The inventory string decides whether item 501 is held: the joining tests pass "501,2",
        // while the refused test passes "" and later grants 501 to get past the item check. The
        // list reply holds rooms 1001 and 1002, and the tests use the first cloned row.
        ToVillage(("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"" + items + "\"}"),
            ("SOCKET_WAVE_LIST_REQ", "{\"battlelist\":\"R,1001,2,300,501,1+U,88,US,Hunter,628,Bob|R,1002,1,200,501,1\"}"),
            ("SOCKET_WAVE_JOIN_REQ", joinReply));
        // Waits for a quoted path, that is, until the guard's panel button exists below _CharBase.
        h.Assert(h.Until(() => CharPath("Guard Tom", "pkPanelButton").StartsWith("\"")), "wave guard");
        h.Wait(1f);
        h.Do("click " + CharPath("Guard Tom", "pkPanelButton"));
        h.Assert(h.Until(() => h.Active("BattleWaveDlg/pkWaveData(Clone)")), "wave rooms");
        h.Wait(0.5f);
        // This click only opens the join box. The join request, and so joinReply, comes after the
        // caller confirms with OnOK, or not at all when the item check refuses.
        h.Do("click BattleWaveDlg/pkWaveData(Clone)/pkEnterBattle");
    }

    [Fact]
    public void WaveGuardListsTheRoomsAndJoiningEntersTheWaveBattle()
    {
        JoinWave("501,2", WaveJoin);
        // The first row is room 1001 of the list reply, and the check covers both its round text
        // and the first user name shown in it.
        Assert.Equal("Round 2", h.Text("BattleWaveDlg/pkWaveData(Clone)/pkRoundInfo"));
        Assert.Equal("Bob", h.Text("BattleWaveDlg/pkWaveData(Clone)/pkUserName[0]"));
        Assert.Equal("Join this wave?", h.Text("MessageBoxDlg/pkMessageText"));

        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleWaveStatusDlg/pkUserReady")), "wave battle");
        Assert.Equal("{\"roomid\":1001}", Sent("SOCKET_WAVE_JOIN_REQ").Single());
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_WAVE, GkBattleManager.BattleMode);
        Assert.Equal("Bob", h.Text("BattleWaveStatusDlg/pkUserName[0]"));
        Assert.Equal("Hero1", h.Text("BattleWaveStatusDlg/pkUserName[1]"));
    }

    [Fact]
    public void WaveStatusReadiesStartsTheRoundAndShowsItsReward()
    {
        // The ready reply names cuid 7, my own slot, which becomes "Ready" in status slot 1.
        h.SetReplies("SOCKET_WAVE_READY_REQ", "{\"cuid\":7,\"rd\":1,\"a\":1}");
        // A close time of 120 s keeps this round running through the whole test, unlike the 3 s of
        // the time-over test.
        h.SetReplies("SOCKET_WAVE_ROUND_REQ", "{\"round\":1,\"closetime\":120}");
        h.SetReplies("SOCKET_WAVE_BATTLE_REQ", "\"SENT\"");
        JoinWave("501,2", WaveJoin);
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Active("BattleWaveStatusDlg/pkUserReady")), "wave battle");

        // Ready: my slot is ready and the next round's reward is offered.
        h.Do("click BattleWaveStatusDlg/pkUserReady");
        h.Assert(h.Until(() => h.Active("BattleWaveStatusDlg/pkRoundInfo")), "round info");
        Assert.Equal("Ready", h.Text("BattleWaveStatusDlg/pkUserStatus[1]"));
        Assert.Contains("Round 1!", h.Text("BattleWaveStatusDlg/pkRewardExplain"));
        // The +100 offered here matches the result pushed below, which raises the gold of MyChar
        // from 50,000 to 50,100.
        Assert.Equal("+100", h.Text("BattleWaveStatusDlg/pkRewardNum[1]"));
        o.WriteLine(h.Show());

        // The round: its monsters come and the clock runs; the server starts it.
        h.Do("click BattleWaveStatusDlg/pkNextRound");
        h.Assert(h.Until(() => h.Text("BattleWaveStatusDlg/pkBattleRound").Contains(">1<")), "round 1");
        // The round request for round 1 carries kcount 0, since nothing has been killed before the
        // first round.
        Assert.Equal("{\"round\":1,\"kcount\":0}", Sent("SOCKET_WAVE_ROUND_REQ").Single());
        Assert.Equal("Monsters  :  5", h.Text("BattleWaveStatusDlg/pkMonsterCount"));
        // The start notice also sets the inventory line of 501 to "501,1". The wait checks the
        // count went from the 2 that JoinWave loaded to 1, as well as the battle status.
        h.Server.Push("SPacket", "SOCKET_WAVE_START_NFY", "{\"result\":0,\"round\":1,\"itemunique\":501,\"iteminfo\":\"501,1\"}");
        h.Assert(h.Until(() => TSingleton<GkBattleManager>.Instance.IsBattleStatus() && TSingleton<GkItemManager>.Instance.GetInvenItemData(501).nItemNum == 1), "round start");

        // The round is fought: my attacks play as the server passes them back, and the five monsters fall to my kills.
        h.Assert(h.Until(() => h.Sent("SOCKET_WAVE_CLEAR_REQ").Count > 0), "round cleared");
        // All five monsters of the round are gone, and my slot (index 1) counts the 5 kills.
        Assert.Equal("Monsters  :  0", h.Text("BattleWaveStatusDlg/pkMonsterCount"));
        Assert.Equal("Kills 5", h.Text("BattleWaveStatusDlg/pkUserStatus[1]"));

        // The round is won: gold, exp and the next round's offer.
        h.Server.Push("SPacket", "SOCKET_WAVE_RESULT_NFY", "{\"result\":0,\"charexp\":20050,\"goldcoin\":50100,\"crystal\":0,\"item1\":\"101,1\",\"item2\":\"\"}");
        // The pushed goldcoin of 50100 is shown with a thousands separator as "50,100".
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkMyGoldcoinCount") == "50,100"), "round reward");
        h.Assert(h.Until(() => h.Text("BattleWaveStatusDlg/pkRewardExplain").Contains("Round 2!")), "next round offer");
        o.WriteLine(h.Show());
    }

    [Fact]
    public void WaveEntryIsRefusedWithoutTheEntryItemAndForAFullRoom()
    {
        // With "" as the inventory the entry item is missing, so the client refuses before asking;
        // the -3 join reply stays unused until the item arrives below.
        JoinWave("", "{\"result\":-3}");
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "Not enough items."), "item notice");
        // No join request was sent, so the refusal was decided on the client.
        Assert.Empty(h.Sent("SOCKET_WAVE_JOIN_REQ"));
        // The list closed and the guard tapped again within the 3 s of its last request: the rooms show at once.
        h.Do("click BattleWaveDlg/CloseButton");
        h.Do("click " + CharPath("Guard Tom", "pkPanelButton"));
        // Checked straight after the click with no wait: rows active and no loading dialog mean
        // the tap within 3 s reused the last room list.
        Assert.True(h.Active("BattleWaveDlg/pkWaveData(Clone)") && !h.Active("LoadingDataDlg"));

        // With the entry item the player may ask, and the server refuses: the room is full.
        h.Server.Push("SPacket", "SOCKET_ITEMINFO_UPDATE_ACK", "{\"result\":0,\"updatetype\":1,\"itemunique\":501,\"iteminfo\":\"501,1\"}");
        h.Assert(h.Until(() => TSingleton<GkItemManager>.Instance.GetInvenItemData(501) != null), "entry item");
        h.Do("click BattleWaveDlg/pkWaveData(Clone)/pkEnterBattle");
        // Now the join request goes out and gets the -3 reply set in JoinWave, which yields the
        // full-room message.
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText") == "The wave room is full."), "full room");
        h.Wait(1f);
        // A second later the client is still in the village, so the refused join entered no
        // battle.
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void WaveRoundTimeOverStopsTheBattleAndTheReturnButtonLeads()
    {
        h.SetReplies("SOCKET_WAVE_READY_REQ", "{\"cuid\":7,\"rd\":1,\"a\":1}");
        h.SetReplies("SOCKET_WAVE_ROUND_REQ", "{\"round\":1,\"closetime\":3}");
        JoinWave("501,2", WaveJoin);
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Active("BattleWaveStatusDlg/pkUserReady")), "wave battle");
        h.Do("click BattleWaveStatusDlg/pkUserReady");
        h.Assert(h.Until(() => h.Active("BattleWaveStatusDlg/pkRoundInfo")), "round info");
        h.Do("click BattleWaveStatusDlg/pkNextRound");
        h.Server.Push("SPacket", "SOCKET_WAVE_START_NFY", "{\"result\":11,\"round\":1}");
        h.Assert(h.Until(() => TSingleton<GkBattleManager>.Instance.IsBattleStatus()), "round start");

        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText") == "Time over.", 10f), "time over");
        // The time-over box comes with the battle status already off.
        Assert.False(TSingleton<GkBattleManager>.Instance.IsBattleStatus());
        // The first OK closes the time-over box. The return request is then sent to MainSystemDlg,
        // and its confirmation box is accepted.
        h.Do("send MessageBoxDlg OnOK");
        h.Do("send MainSystemDlg OnClickReturnToVillage");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageVillage>()), "village");
    }

    /// <summary>
    /// The first room entry is the open room with id 1, whose create button the helper clicks. The
    /// second entry carries Bob's data, shown as "Bob Lv.15 [Age:20]".
    /// </summary>
    private const string PvpList = "{\"roomlist\":\"1,0|2,1700000000,Bob,Hunter,Hunter,US,0,15,628,20|3,0\"}";
    /// <summary>
    /// The enemy unique 88 is the same as Bob's in the duel data. charhp 800 is the maximum the
    /// enemy gauge shows later as "300 / 800".
    /// </summary>
    private const string PvpMatch = "{\"roomid\":1,\"allyunique\":7,\"enemyunique\":88,\"a\":88,\"b\":8801,\"c\":\"Bob\",\"d\":15,\"e\":2,\"f\":\"Elf\",\"g\":\"Hunter\",\"h\":\"KR\","
        + "\"charstr\":15,\"chardex\":20,\"charphy\":15,\"charint\":10,\"charluc\":10,\"charhp\":800,\"charmp\":200}";

    // From the village: the PVP button's room list, the first open room made (its reply decides).
    private void MakePvpRoom(string makeReply)
    {
        ToVillage(("SOCKET_PVP_LIST_REQ", PvpList), ("SOCKET_PVP_MAKE_REQ", makeReply));
        h.Do("click MainSystemDlg/pkBattlePVP");
        h.Assert(h.Until(() => h.Active("PVPInfoDlg/pkPVPListData(Clone)")), "PVP rooms");
        h.Wait(0.5f);
        // Opens the make box only; the make request and its reply wait for the caller's OnOK.
        h.Do("click PVPInfoDlg/pkPVPListData(Clone)/pkCreateBattle");
    }

    [Fact]
    public void PvpButtonListsTheRoomsAndMakingOneEntersTheArena()
    {
        MakePvpRoom("{\"result\":0,\"roomid\":1}");
        Assert.Equal("1", h.Text("PVPInfoDlg/pkPVPListData(Clone)/pkRoomID"));
        // The room list's Bob entry is checked in the full scene dump rather than through one
        // label path.
        Assert.Contains("Bob Lv.15 [Age:20]", GameStart.Show());
        Assert.Equal("Make a battle room", h.Text("MessageBoxDlg/pkMessageText"));

        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Sent("SOCKET_PVP_START_REQ").Count > 0), "arena");
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_PVP, GkBattleManager.BattleMode);
        // The make request carries my maximum HP, so the expectation is built from GetMaxHP of the
        // loaded character rather than from a literal.
        Assert.Equal("{\"roomid\":1,\"myhp\":" + TSingleton<GkCharManager>.Instance.GetMyChar().GetMaxHP() + "}", Sent("SOCKET_PVP_MAKE_REQ").Single());
        // On reaching the arena the owner sends the mode-1 start request, which waits for an
        // enemy.
        Assert.Equal("{\"roomid\":1,\"mode\":1}", Sent("SOCKET_PVP_START_REQ").Single());
        h.Assert(h.Until(() => h.Text("NoticeMessageDlg/pkNoticeMessage") == "Waiting for an enemy."), "waiting notice");
        o.WriteLine(h.Show());
    }

    [Fact]
    public void PvpStartShowsBothSidesCountsDownAndStartsTheFight()
    {
        // The first reply answers the mode-1 request sent on arrival. The second answers the
        // mode-2 request sent once the enemy joins, and its charexp 82000 is MyChar's 100000 minus
        // 18,000, the room cost the refused test's notice names.
        h.SetReplies("SOCKET_PVP_START_REQ", "{\"result\":0,\"mode\":1}", "{\"result\":0,\"mode\":2,\"charexp\":82000}");
        // Battle requests are answered only with "SENT" while the attacks go back and forth.
        h.SetReplies("SOCKET_PVP_BATTLE_REQ", "\"SENT\"");
        // The end reply names winner 7, my own unique, so the fight ends in a win.
        h.SetReplies("SOCKET_PVP_END_REQ", "{\"result\":0,\"winner\":7,\"key1\":5,\"key2\":0,\"key3\":0,\"charexp\":90000,\"keyindex\":1,\"keynum\":1}");
        MakePvpRoom("{\"result\":0,\"roomid\":1}");
        h.Do("send MessageBoxDlg OnOK");
        // The room's owner waits; an enemy joins the room.
        h.Assert(h.Until(() => h.Active("PVPStartDlg/pkAllyName")), "PVP start");
        Assert.Equal("Hero1", h.Text("PVPStartDlg/pkAllyName"));
        Assert.Equal("Waiting", h.Text("PVPStartDlg/pkEnemyName"));
        h.Server.Push("SPacket", "SOCKET_PVP_MATCH_ACK", PvpMatch);
        // The match push creates a battle character for unique 88 before the dialog fills in the
        // enemy's name.
        h.Assert(h.Until(() => TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(88) != null), "enemy");

        // After its wait the dialog asks to start: both names, the EXP paid, then 3-2-1 and the fight.
        h.Assert(h.Until(() => h.Text("PVPStartDlg/pkEnemyName") == "Bob"), "both sides");
        // Last() because two start requests were sent, mode 1 and then mode 2.
        Assert.Equal("{\"roomid\":1,\"mode\":2}", Sent("SOCKET_PVP_START_REQ").Last());
        Assert.Equal("Bob joined.", h.Text("PVPStartDlg/pkNoticeEnter"));
        Assert.Equal(82000, TSingleton<GkCharManager>.Instance.GetMyChar().GetCurrentExp());
        // The 10 s allow for the dialog's wait and the 3-2-1 countdown before the battle status
        // starts.
        h.Assert(h.Until(() => !h.Active("PVPStartDlg/pkAllyName") && TSingleton<GkBattleManager>.Instance.IsBattleStatus(), 10f), "fight");
        Assert.True(h.Active("BattleVSStatusDlg/pkAllyGageCount"));
        Assert.Equal(GAME.eBattleCharType.ENEMY, TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(88).GetBattleCharType());
        o.WriteLine(h.Show());

        // Bob's client sends his move, attack and HP through the server (pushed here); my attacks on him come back the
        // same way. Both HP fall, and his fall ends the fight with the server's result.
        h.Server.Push("SPacket", "SOCKET_PVP_POS_ACK", "{\"c\":88,\"a\":1,\"x\":6.5,\"y\":0,\"z\":5,\"s\":0}");
        // c 7 and t 88 mark an attack from my unique on Bob's, sent once his position push brings
        // him within reach.
        h.Assert(h.Until(() => h.Sent("SOCKET_PVP_BATTLE_REQ").Any(p => p.Contains("\"c\":7,\"t\":88"))), "my attack on Bob");
        h.Server.Push("SPacket", "SOCKET_PVP_BATTLE_ACK", "{\"c\":88,\"t\":7,\"mp\":200,\"at\":0,\"ds\":1,\"x\":6.5,\"y\":0,\"z\":5}");
        // Battle slot 1 is read as my own character; the duel test reads slot 2 as Bob.
        GkBattleChar me = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        h.Assert(h.Until(() => me.GetHP() < me.GetMaxHP()), "Bob's hit");
        Assert.NotEqual(me.GetMaxHP() + " / " + me.GetMaxHP(), h.Text("BattleVSStatusDlg/pkAllyGageCount"));
        h.Server.Push("SPacket", "SOCKET_PVP_HPMP_ACK", "{\"c\":88,\"hp\":300}");
        // The HP push sets Bob to 300 of his 800 from the match data.
        h.Assert(h.Until(() => h.Text("BattleVSStatusDlg/pkEnemyGageCount") == "300 / 800"), "Bob's HP");
        // His fall is reported twice; the fight ends once.
        h.Server.Push("SPacket", "SOCKET_PVP_HPMP_ACK", "{\"c\":88,\"hp\":0}");
        h.Server.Push("SPacket", "SOCKET_PVP_HPMP_ACK", "{\"c\":88,\"hp\":0}");
        h.Assert(h.Until(() => h.Active("FightResultDlg/pkYouWin")), "victory");
        h.Wait(0.5f);
        // Single() proves the two zero-HP pushes led to one end request.
        Assert.Equal("{\"roomid\":1}", Sent("SOCKET_PVP_END_REQ").Single());
        o.WriteLine(h.Show());
    }

    /// <summary>
    /// Bob's b value 8801 is the cid the duel request sends as usercid, and his spot is x 3, z 3 of
    /// the village.
    /// </summary>
    private const string Bob = "{\"a\":88,\"b\":8801,\"c\":\"Bob\",\"d\":15,\"e\":1,\"g\":\"Swordman\",\"h\":\"KR\",\"x\":3.0,\"y\":0.0,\"z\":3.0}";

    // From the village: another player comes, and his name plate's duel button asks for the fee.
    private void AskDuel(params (string request, string pdata)[] replies)
    {
        // Append returns a new array, so Bob's basic-info reply goes after the caller's replies
        // without changing them.
        ToVillage(replies.Append(("SOCKET_OTHERUSER_BASICALL_REQ", "{\"charunique\":88,\"weapon\":623,\"age\":20}")).ToArray());
        // Bob's login notice makes him appear in the village, and the next line waits for his
        // panel button.
        h.Server.Push("SPacket", "SOCKET_USER_LOGIN_NFY", Bob);
        h.Assert(h.Until(() => CharPath("Bob", "pkPanelButton").StartsWith("\"")), "Bob");
        h.Wait(1f);
        // The first click opens his name plate, and the second presses its duel button.
        h.Do("click " + CharPath("Bob", "pkPanelButton"));
        h.Wait(0.5f);
        h.Do("click " + CharPath("Bob", "pkFight"));
    }

    [Fact]
    public void DuelButtonShowsTheFeeAndGoEntersTheDuelGround()
    {
        AskDuel(("SOCKET_FIGHT_TOTALFEE_REQ", "{\"charunique\":88,\"totalfee\":12000,\"reward\":3000}"),
            ("SOCKET_FIGHT_USER_REQ", "{\"result\":0,\"goldcoin\":49700,\"charstr\":20,\"chardex\":15,\"charphy\":18,\"charint\":10,\"charluc\":10,\"charhp\":900,\"charmp\":200}"));
        h.Assert(h.Until(() => h.Active("FightUserDlg/pkGoFight")), "duel fee");
        Assert.Equal("{\"charunique\":88}", Sent("SOCKET_FIGHT_TOTALFEE_REQ").Single());
        Assert.Equal("Bob Lv.15", h.Text("FightUserDlg/pkUserName"));
        Assert.Equal("12,000 gold", h.Text("FightUserDlg/pkTotalFee"));
        // The fee line of the dialog shows a remaining count of 20.
        Assert.Contains("(remain : 20)", h.Text("FightUserDlg/pkFightFee"));
        o.WriteLine(h.Show());

        h.Do("click FightUserDlg/pkGoFight");
        // Battle slot 2 is filled with the opponent in the duel ground.
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && TSingleton<GkBattleManager>.Instance.GetBattleChar(2) != null), "duel ground");
        // The duel request names Bob by his cid 8801, not by his unique 88.
        Assert.Equal("{\"usercid\":8801}", Sent("SOCKET_FIGHT_USER_REQ").Single());
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_FIGHT, GkBattleManager.BattleMode);
        Assert.Equal("Bob", TSingleton<GkBattleManager>.Instance.GetBattleChar(2).GetCharName());
        Assert.Equal("49,700", h.Text("MainSystemDlg/pkMyGoldcoinCount"));
    }

    [Fact]
    public void DuelFoughtToTheEndShowsTheResultAndReturnsToTheVillage()
    {
        // Enters with 49990 gold. The result's goldcoin of 64990 is that plus the 15,000 reward
        // that the result dialog and the jackpot chat show.
        AskDuel(("SOCKET_FIGHT_TOTALFEE_REQ", "{\"charunique\":88,\"totalfee\":12000,\"reward\":3000}"),
            ("SOCKET_FIGHT_USER_REQ", "{\"result\":0,\"goldcoin\":49990,\"charstr\":20,\"chardex\":15,\"charphy\":18,\"charint\":10,\"charluc\":10,\"charhp\":900,\"charmp\":200}"),
            ("SOCKET_FIGHT_RESULT_REQ", "{\"result\":0,\"fight\":1,\"goldcoin\":64990,\"key1\":6,\"key2\":0,\"key3\":0,\"totalfee\":12000,\"reward\":15000}"));
        h.Assert(h.Until(() => h.Active("FightUserDlg/pkGoFight")), "duel fee");
        h.Do("click FightUserDlg/pkGoFight");
        h.Assert(h.Until(() => h.InStage<StageDungeon>()), "duel ground");

        // One of the two falls; the client reports it and the server's verdict is shown.
        h.Assert(h.Until(() => h.Sent("SOCKET_FIGHT_RESULT_REQ").Count > 0, 120f), "fight result");
        h.Assert(h.Until(() => h.Active("FightResultDlg/pkYouWin")), "result");
        Assert.Equal("15,000 gold", h.Text("FightResultDlg/pkVictoryReward"));
        Assert.Equal("12,000 gold", h.Text("FightResultDlg/pkTotalFee"));
        Assert.Equal(64990, TSingleton<GkCharManager>.Instance.GetMyChar().GetGoldcoin());
        // The win is announced through a chat request whose text carries the reward of 15000.
        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_CHAT_REQ").Any(c => c.Contains("Hero1 won the jackpot: 15000 gold!"))), "jackpot notice");
        o.WriteLine(h.Show());

        h.Do("click FightResultDlg/pkReturnVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>()), "village");
    }

    /// <summary>
    /// Shared replies for the VS ranking tests. op2 1 keeps team battles open; the closed test
    /// overrides it with 0. The map exp list gives map 10 its 12,345, and the rank list holds Hero1
    /// with 900 points and Bob with 1500. The my-rank reply moves map 10 from rank 3 last week to
    /// rank 2 now. Append and Concat make new arrays, so this static array keeps its contents.
    /// </summary>
    private static readonly (string, string)[] VsRanks =
    {
        ("SOCKET_CHAR_OPMODE_REQ", "{\"op1\":1,\"op2\":1,\"op3\":0,\"op4\":0,\"op5\":0,\"op6\":0}"),
        ("SOCKET_BATTLEVS_EXP_REQ", "{\"result\":0,\"lastweek\":0,\"mapexpinfo\":\"10,12345|30,500\"}"),
        ("SOCKET_BATTLEVS_RANK_REQ", "{\"result\":0,\"lastweek\":0,\"groupnum\":10,\"myrank\":2,\"mypoint\":900,"
            + "\"rankinfo\":\"501,Hero1,US,Swordman,900,0,0,623,12|8801,Bob,KR,Hunter,1500,101,0,628,20\"}"),
        ("SOCKET_BATTLEVS_MYRANK_REQ", "{\"result\":0,\"lastinfo\":\"10,3,800,0\",\"nowinfo\":\"10,2,900,0\"}"),
    };

    [Fact]
    public void VsRankButtonShowsTheWeeklyRanksOfTheMapGroup()
    {
        // A (string, string)[] fills the named-tuple params array, since tuple element names do
        // not affect the type.
        ToVillage(VsRanks);
        h.Do("click MainSystemDlg/pkVSRank");
        h.Assert(h.Until(() => h.Active("VSRankingDlg/pkVSRankData(Clone)")), "VS ranking");
        Assert.Equal("{\"lastweek\":0}", Sent("SOCKET_BATTLEVS_EXP_REQ").Single());
        // groupnum 10 in the rank request comes from the group that the rank reply itself names.
        Assert.Equal("{\"lastweek\":0,\"groupnum\":10}", Sent("SOCKET_BATTLEVS_RANK_REQ").Single());
        // Sorted by points: Bob first.
        Assert.Equal("1", h.Text("VSRankingDlg/pkVSRankData(Clone)/pkCharRank"));
        Assert.Contains("Bob [Age:20]", h.Text("VSRankingDlg/pkVSRankData(Clone)/pkCharName"));
        // rank 2 and 900 points come from myrank and mypoint of the rank reply.
        Assert.Equal("This week: rank 2, 900 points", h.Text("VSRankingDlg/pkMyRankInfo"));
        Assert.Equal("This week Team Field RANK TOP 30", h.Text("VSRankingDlg/pkVSTop30"));
        // The map-group labels are found while the dialog is up: a group button fills them.
        h.Wait(0.5f);
        h.Do("click VSRankingDlg/pkVSMapButton[0]");
        // The label joins the map name and its exp with CRLF, and 12345 from the exp list is shown
        // as "12,345".
        Assert.Equal("Team Field\r\nExp: 12,345", h.Text("VSRankingDlg/pkVSMapButton[0]/Text"));
        o.WriteLine(h.Show());
    }

    [Fact]
    public void MyRankingShowsMyTrialMapsAndItsRewardCountsUp()
    {
        // Against MyChar's 100000 exp and 50000 gold, the reward's charexp 112000 and goldcoin
        // 53000 give the 12,000 and 3,000 that the reward dialog counts up to.
        ToVillage(VsRanks.Append(("SOCKET_BATTLEVS_REWARD_REQ", "{\"result\":0,\"mapid\":10,\"charexp\":112000,\"goldcoin\":53000,\"iteminfo\":\"202,1\"}")).ToArray());
        h.Do("click MainSystemDlg/pkVSRank");
        h.Assert(h.Until(() => h.Active("VSRankingDlg/pkMyRankMore")), "VS ranking");
        h.Do("click VSRankingDlg/pkMyRankMore");
        h.Assert(h.Until(() => h.Active("MyRankingDlg/pkMyRankData(Clone)")), "my ranking");
        Assert.Equal("Team Field", h.Text("MyRankingDlg/pkMyRankData(Clone)/pkMapName"));
        // Last rank 3 and now rank 2 come from the lastinfo and nowinfo lines for map 10.
        Assert.Equal("3", h.Text("MyRankingDlg/pkMyRankData(Clone)/pkLastRank"));
        Assert.Equal("2", h.Text("MyRankingDlg/pkMyRankData(Clone)/pkNowRank"));
        o.WriteLine(h.Show());

        // Last week's reward: EXP, then gold count up in RankRewardDlg; then the notice.
        h.Wait(0.5f);
        h.Do("click MyRankingDlg/pkMyRankData(Clone)/pkGetReward");
        h.Assert(h.Until(() => h.Active("RankRewardDlg/pkRewardExp")), "rank reward");
        Assert.Equal("{\"mapid\":10}", Sent("SOCKET_BATTLEVS_REWARD_REQ").Single());
        // Waits for the gold to finish counting up at 3,000; the exp figure is checked once the
        // gold is done.
        h.Assert(h.Until(() => h.Text("RankRewardDlg/pkRewardGold") == "3,000"), "counted reward");
        Assert.Equal("12,000", h.Text("RankRewardDlg/pkRewardExp"));
        // The reward item 202 is shown last.
        h.Assert(h.Until(() => h.Active("RankRewardDlg/pkRewardItem")), "reward item");
        o.WriteLine(h.Show());
    }

    [Fact]
    public void NewRankersShowOnEnteringTheVillageUntilClosed()
    {
        // Three entries: map 10 ranks 1 and 2, then map 30 rank 1. Hero1 shows as a rank-1 name
        // too, in a row of its own, so the rows go by map.
        ToVillage(("SOCKET_MAP_RANKERNEW_REQ", "{\"result\":0,\"rankinfo\":\"10,1,Bob,KR|10,2,Ann,US|30,1,Hero1,US\"}"));
        h.Assert(h.Until(() => h.Active("NewRankerInfoDlg/pkNewRankerData(Clone)")), "new rankers");
        // Exactly one request was sent on entering the village.
        Assert.Single(Sent("SOCKET_MAP_RANKERNEW_REQ"));
        string shown = h.Show();
        Assert.Contains("pkNewRankerData(Clone)/pkRank1Name: Bob", shown);
        Assert.Contains("pkNewRankerData(Clone)/pkRank2Name: Ann", shown);
        Assert.Contains("pkNewRankerData(Clone)/pkRank1Name: Hero1", shown);
        o.WriteLine(shown);

        // Closed, it is not asked again when the village is entered anew.
        h.Do("click NewRankerInfoDlg/CloseButton");
        // After closing, the client's flag reads true, and the village does not ask again.
        Assert.True(TSingleton<GameClient>.Instance.IsNewTopRankerEvent());
    }

    /// <summary>
    /// savedexp 4242 is shown as "4,242". Two ranked entries fill map 10's ranks 1 (Bob) and 2
    /// (Ann), leaving rank 3 as "No rank". The field after each rank number is 0 here; the
    /// cool-time test puts a Unix end time there.
    /// </summary>
    private const string StageRanks = "{\"result\":0,\"mapid\":10,\"savedexp\":4242,\"rankinfo\":\"5,10,1,0,Bob,Hunter,KR|5,10,2,0,Ann,Swordman,US\"}";

    [Fact]
    public void StageRankingChallengeEntersTheTrialHallAndEndsWithItsResult()
    {
        // The server answers the fight's start (1001); the army reports after it get an empty echo.
        h.SetReplies("SOCKET_STAGERANK_FIGHT_REQ", "{\"ft\":1001,\"pm1\":0,\"pm2\":501,\"pm3\":120}", "{\"ft\":0}");
        // The battle reply's key1 of 4 is one below the 5 of MyChar, the key the challenge spends.
        ToVillage(("SOCKET_STAGERANK_GET_REQ", StageRanks),
            ("SOCKET_STAGERANK_BATTLE_REQ", "{\"result\":0,\"mapid\":10,\"rank\":3,\"a\":0,\"key1\":4,\"key2\":0,\"key3\":0}"));
        // The button is hidden on Mondays before 08:00 UTC (the weekly close); then its handler is called.
        DateTime now = DateTime.UtcNow;
        // The same test as in OpenStageRanking: Monday before 08:00 UTC counts as the weekly
        // close.
        bool closed = now.DayOfWeek == DayOfWeek.Monday && now.Hour < 8;
        // The button's visibility must match the clock, and the next line sends the handler
        // directly when the button is hidden.
        Assert.Equal(!closed, h.Active("MainSystemDlg/pkStageBattle"));
        h.Do(closed ? "send MainSystemDlg OnClickShowStageBattle" : "click MainSystemDlg/pkStageBattle");
        h.Assert(h.Until(() => h.Text("StageBattleDlg/pkExpCount") == "4,242"), "stage ranking");
        Assert.Equal("{\"mapid\":10}", Sent("SOCKET_STAGERANK_GET_REQ").Single());
        Assert.Equal("Slime Cave ranking", h.Text("StageBattleDlg/pkTitle"));
        Assert.EndsWith("Bob", h.Text("StageBattleDlg/pkRankSlot[0]/pkCharInfo[0]"));
        // Slot index 2 is the third rank, which the reply left empty.
        Assert.Equal("No rank", h.Text("StageBattleDlg/pkRankSlot[2]/pkCharInfo[2]"));
        o.WriteLine(h.Show());

        // The free third rank: the key box, then the trial hall against the map's monsters.
        h.Wait(1f);
        h.Do("click StageBattleDlg/pkRankSlot[2]/pkBattleStatus[2]");
        // The prompt text starts with "Use", the start of the key-use question.
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText").StartsWith("Use")), "challenge box");
        h.Do("send MessageBoxDlg OnOK");
        // The army fight waits for the server's start (1001), then its clock and gauges run.
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleVSStatusDlg/pkEnemyGageCount")), "trial hall");
        // rank 3 is the third slot (index 2) that was clicked.
        Assert.Equal("{\"mapid\":10,\"rank\":3}", Sent("SOCKET_STAGERANK_BATTLE_REQ").Single());
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_STAGE, GkBattleManager.BattleMode);
        // The first fight report is the 1001 start, and its fields match the first canned reply.
        Assert.StartsWith("{\"ft\":1001,\"pm1\":0,\"pm2\":501,", Sent("SOCKET_STAGERANK_FIGHT_REQ").First());
        Assert.True(TSingleton<GkBattleManager>.Instance.GetEnemyMonsterCount() > 0);
        Assert.True(TSingleton<GkBattleManager>.Instance.IsBattleStatus());
        o.WriteLine(h.Show());

        // The monsters walk over from their tree and both sides fight until one side's HP is gone; the fight's end (1003)
        // reports both sides' HP, which fell from the full armies of the start report (1002).
        h.Assert(h.Until(() => h.Sent("SOCKET_STAGERANK_FIGHT_REQ").Any(s => s.StartsWith("{\"ft\":1003,"))), "the fight's end");
        // Index 1 is the second fight report, the 1002 start report with both full armies' HP,
        // since index 0 is 1001.
        JsonElement full = JsonDocument.Parse(Sent("SOCKET_STAGERANK_FIGHT_REQ")[1]).RootElement;
        JsonElement end = JsonDocument.Parse(h.Sent("SOCKET_STAGERANK_FIGHT_REQ").First(s => s.StartsWith("{\"ft\":1003,"))).RootElement;
        long allyHP = end.GetProperty("pm1").GetInt64(), enemyHP = end.GetProperty("pm2").GetInt64();
        Assert.True(allyHP < full.GetProperty("pm1").GetInt64() && enemyHP < full.GetProperty("pm2").GetInt64(), "both sides hit");
        // Both HP values fell, and the lower one is 0, so exactly the side that ran out ended the
        // fight.
        Assert.Equal(0, Math.Min(allyHP, enemyHP));

        // The server's verdict on it: won, the third rank of the Slime Cave.
        h.Server.Push("SPacket", "SOCKET_STAGERANK_FIGHT_ACK", "{\"ft\":1003,\"pm1\":501,\"pm2\":10,\"pm3\":3}");
        // The pushed 1003 verdict names rank 3 of map 10 and raises the victory line.
        h.Assert(h.Until(() => h.Active("FightResultDlg/pkVictoryRank")), "stage result");
        Assert.Equal("You are rank Commander in Slime Cave!", h.Text("FightResultDlg/pkVictoryRank"));
        // The result is shown with the battle status already off.
        Assert.False(TSingleton<GkBattleManager>.Instance.IsBattleStatus());
        h.Do("click FightResultDlg/pkReturnVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>()), "village");
    }

    // From the village: my ranking's challenge of the Team Field, confirmed on its notice banner.
    private void ChallengeTeamField(params (string request, string pdata)[] replies)
    {
        // The caller's replies come after VsRanks' own, so a pair for the same request is set
        // later; the closed-battles test relies on that.
        ToVillage(VsRanks.Concat(replies).ToArray());
        h.Do("click MainSystemDlg/pkVSRank");
        h.Assert(h.Until(() => h.Active("VSRankingDlg/pkMyRankMore")), "VS ranking");
        h.Do("click VSRankingDlg/pkMyRankMore");
        h.Assert(h.Until(() => h.Active("MyRankingDlg/pkMyRankData(Clone)")), "my ranking");
        h.Wait(0.5f);
        // The challenge opens the notice banner that asks to spend the key.
        h.Do("click MyRankingDlg/pkMyRankData(Clone)/pkChallenge");
    }

    [Fact]
    public void VsChallengeEntersTheTeamFieldWithBothArmiesOnTheStatus()
    {
        ChallengeTeamField(("SOCKET_MAPENTER_KEY_REQ", "{\"result\":0,\"mapindex\":22,\"ratio\":1,\"key1\":4,\"key2\":0,\"key3\":0}"));
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg/pkNoticeMessage")), "challenge notice");
        Assert.Equal("Use Yellow Key x1 to fight in Team Field?", h.Text("NoticeMessageDlg/pkNoticeMessage"));
        h.Do("send NoticeMessageDlg OnClickConfirm");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleVSStatusDlg/pkAllyGageCount")), "team field");
        // Map 22 is entered at ratio 1.
        Assert.Equal("{\"mapindex\":22,\"ratio\":1}", Sent("SOCKET_MAPENTER_KEY_REQ").Single());
        // On arrival the client reports map 22 once.
        Assert.Equal("{\"mapid\":22}", Sent("SOCKET_BATTLEVS_REPORT").Single());
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_VS, GkBattleManager.BattleMode);
        // Each side's militia of its areas: two slimes for me, two wolves against me.
        Assert.Equal("2 / 2", h.Text("BattleVSStatusDlg/pkAllyGageCount"));
        Assert.Equal("2 / 2", h.Text("BattleVSStatusDlg/pkEnemyGageCount"));
        Assert.Equal(4, TSingleton<GkCharManager>.Instance.GetMyChar().GetKeyCount(1));
        o.WriteLine(h.Show());
    }

    [Fact]
    public void VsBattleEndsWithTheResultItsRewardAndTheWayBack()
    {
        ChallengeTeamField(("SOCKET_MAPENTER_KEY_REQ", "{\"result\":0,\"mapindex\":22,\"ratio\":1,\"key1\":4,\"key2\":0,\"key3\":0}"),
            ("SOCKET_BATTLEVS_RESULT_REQ", "{\"result\":0,\"charexp\":100500,\"key1\":4,\"key2\":0,\"key3\":0,\"item1\":\"203,1\",\"item2\":\"\"}"));
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg/pkNoticeMessage")), "challenge notice");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleVSStatusDlg/pkAllyGageCount")), "team field");

        // Into the enemy's area: the armies fight until one is gone.
        h.Assert(h.Until(() => h.Active("MoveControlDlg/pkEastMove") && !TSingleton<GkMapManager>.Instance.IsMovingArea()), "move control");
        h.Wait(1f);
        // Seeding Unity's Random with 7 before the move makes the arrival spots the same on every
        // run.
        UnityEngine.Random.InitState(7);
        h.Do("click MoveControlDlg/pkEastMove");
        // Area 2, east of the start, is the enemy's area.
        h.Assert(h.Until(() => TSingleton<GkMapManager>.Instance.GetCurrentMapInfo().GetCurrentAreaNum() == 2), "the enemy's area");
        // 240 s outlast the map's 180-second clock and the fight itself.
        h.Assert(h.Until(() => h.Active("BattleVSResultDlg/pkBattleResult"), 240f), "VS result");
        o.WriteLine(h.Show());
        // Won before the clock ran out: the kills' points and the seconds left count up to the total.
        Assert.True(h.Active("BattleVSResultDlg/pkWinTitle"));
        JsonElement result = JsonDocument.Parse(Sent("SOCKET_BATTLEVS_RESULT_REQ").Single()).RootElement;
        int point = result.GetProperty("battlepoint").GetInt32(), time = result.GetProperty("battletime").GetInt32();
        Assert.True(point > 0 && time > 0);
        // The total is battlepoint plus battletime, formatted with n0. For example, 1,200 points
        // and 95 seconds left give "Total Point  1,295".
        Assert.Equal("Total Point  " + (point + time).ToString("n0"), h.Text("BattleVSResultDlg/pkBattleResult"));
        Assert.Equal("Point : " + point.ToString("n0") + ", Revive : 0", h.Text("BattleVSResultDlg/pkAllyStatus"));
        Assert.False(TSingleton<GkBattleManager>.Instance.IsBattleStatus());
        // A second rank request after the result shows that the ranking was refreshed; the first
        // was sent on opening it.
        h.Assert(h.Until(() => h.Sent("SOCKET_BATTLEVS_RANK_REQ").Count == 2), "rank refresh");
        Assert.Equal(100500, TSingleton<GkCharManager>.Instance.GetMyChar().GetCurrentExp());
        h.Do("click BattleVSResultDlg/pkReturnVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>()), "village");
    }

    [Fact]
    public void VsArrivalsInTheSmallTeamFieldAreasStayWithinReachOfItsFighters()
    {
        ChallengeTeamField(("SOCKET_MAPENTER_KEY_REQ", "{\"result\":0,\"mapindex\":22,\"ratio\":1,\"key1\":4,\"key2\":0,\"key3\":0}"));
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg/pkNoticeMessage")), "challenge notice");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleVSStatusDlg/pkAllyGageCount")), "team field");

        // The wolves stand on the enemy area's centre, so a walk there is moved aside. The Team
        // Field's areas are 10 wide, and a fighter only looks 8 units (80% of that) for a foe: an
        // arrival spread beyond the area could never be found, nor find anyone.
        GkBattleManager battle = TSingleton<GkBattleManager>.Instance;
        // Room 2 is the enemy area that the arrivals are placed in.
        GkBattleRoom room = battle.GetBattleRoom(2);
        Assert.Equal(10f, room.GetMapSize());
        UnityEngine.Vector3 centre = room.GetCenterPos();
        // Each of the 50 seeds re-seeds Unity's Random, so every sampled arrival can be reproduced
        // by its seed.
        for (int seed = 0; seed < 50; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Asks for a free spot near the occupied centre of area 2, with 1 as the last
            // argument.
            UnityEngine.Vector3 pos = battle.GetSafePos(2, centre, 1f);
            // The wolves stand on the centre, so every result must differ from it.
            Assert.NotEqual(centre, pos);
            // A limit of 5 on each axis is half of the 10-wide area, so the spot stays inside it.
            // A spot 6 to the side would lie outside the area.
            Assert.True(System.Math.Abs(pos.x - centre.x) <= 5f && System.Math.Abs(pos.z - centre.z) <= 5f, "seed " + seed + ": " + pos);
        }
    }

    [Fact]
    public void VsTimeOverWithoutAFightIsADefeat()
    {
        ChallengeTeamField(("SOCKET_MAPENTER_KEY_REQ", "{\"result\":0,\"mapindex\":22,\"ratio\":1,\"key1\":4,\"key2\":0,\"key3\":0}"));
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg/pkNoticeMessage")), "challenge notice");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleVSStatusDlg/pkAllyGageCount")), "team field");

        // Staying in the own area the armies never meet; the map's 180 seconds run out.
        h.Assert(h.Until(() => h.Active("BattleVSResultDlg/pkBattleResult"), 240f), "VS result");
        Assert.True(h.Active("BattleVSResultDlg/pkDefeatTitle"));
        Assert.Equal("Total Point  0", h.Text("BattleVSResultDlg/pkBattleResult"));
        Assert.Equal("0", h.Text("BattleVSResultDlg/pkBonusExp"));
        // A defeat with no fight sends zero for both the time and the points.
        Assert.Equal("{\"mapid\":22,\"battletime\":0,\"battlepoint\":0}", Sent("SOCKET_BATTLEVS_RESULT_REQ").Single());
    }

    [Fact]
    public void PvpLostShowsTheDefeatAndTheWayBack()
    {
        // Only a mode-1 start reply is set; the end push below decides this fight.
        h.SetReplies("SOCKET_PVP_START_REQ", "{\"result\":0,\"mode\":1}");
        MakePvpRoom("{\"result\":0,\"roomid\":1}");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Active("PVPStartDlg/pkAllyName")), "PVP start");
        h.Server.Push("SPacket", "SOCKET_PVP_MATCH_ACK", PvpMatch);
        h.Assert(h.Until(() => TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(88) != null), "enemy");

        // The server names the winner: Bob. The loser keeps his key and gets no EXP line.
        h.Server.Push("SPacket", "SOCKET_PVP_END_ACK", "{\"result\":0,\"winner\":88,\"key1\":5,\"key2\":0,\"key3\":0,\"charexp\":100000,\"keyindex\":1,\"keynum\":1}");
        // winner 88 is Bob's unique, not my 7, so the defeat panel shows.
        h.Assert(h.Until(() => h.Active("FightResultDlg/pkYouLose")), "defeat");
        Assert.False(h.Active("FightResultDlg/pkYouWin"));
        // keynum 1 of the end push is shown as "X1".
        Assert.Equal("X1", h.Text("FightResultDlg/pkKeyNum"));
        Assert.False(TSingleton<GkBattleManager>.Instance.IsBattleStatus());
        h.Do("click FightResultDlg/pkReturnVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>()), "village");
    }

    [Fact]
    public void PvpRoomIsRefusedWithoutTheExpItCosts()
    {
        // Replace builds a new string, so MyChar stays intact for other tests. This runs before
        // MakePvpRoom, because ToVillage reads myChar at login.
        myChar = MyChar.Replace("\"cexp\":100000", "\"cexp\":1000");
        MakePvpRoom("{\"result\":0,\"roomid\":1}");
        // Making a room costs 18,000 EXP; with 1,000 only the notice comes.
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "EXP 18000%"), "EXP notice");
        h.Wait(1f);
        // No make request was sent: the 18,000 EXP check refused on the client.
        Assert.Empty(h.Sent("SOCKET_PVP_MAKE_REQ"));
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void PvpRoomTheServerRefusesLeavesThePlayerInTheVillage()
    {
        // result 1 instead of 0 makes the server refuse the make request.
        MakePvpRoom("{\"result\":1,\"roomid\":0}");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "The battle could not start."), "refusal");
        h.Wait(1f);
        Assert.True(h.InStage<StageVillage>());
    }

    // The stage ranking as the start opens it (its button is hidden on Mondays before 08:00 UTC).
    private void OpenStageRanking()
    {
        // The same Monday-before-08:00-UTC close as in the full stage test, and the handler is
        // sent when the button is hidden.
        DateTime now = DateTime.UtcNow;
        bool closed = now.DayOfWeek == DayOfWeek.Monday && now.Hour < 8;
        h.Do(closed ? "send MainSystemDlg OnClickShowStageBattle" : "click MainSystemDlg/pkStageBattle");
        // Assumes ToVillage was given StageRanks, whose savedexp is shown as "4,242".
        h.Assert(h.Until(() => h.Text("StageBattleDlg/pkExpCount") == "4,242"), "stage ranking");
        h.Wait(1f);
    }

    [Fact]
    public void StageChallengeIsRefusedWithoutTheEntryKey()
    {
        // No yellow keys, so every challenge asks for one.
        myChar = MyChar.Replace("\"key1\":5", "\"key1\":0");
        // Ann's second rank waits out a cool time of 8 s.
        long end = (long)ObvaTec.SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow) + 8;
        // Ann's cool-time field becomes now + 8 s. With a timestamp of 1000000 her entry reads
        // "5,10,2,1000008,Ann", and her rank opens 8 s later.
        ToVillage(("SOCKET_STAGERANK_GET_REQ", StageRanks.Replace("5,10,2,0,Ann", "5,10,2," + end + ",Ann")));
        OpenStageRanking();
        // The free third rank is refused for the missing key alone.
        h.Do("click StageBattleDlg/pkRankSlot[2]/pkBattleStatus[2]");
        Assert.Equal("You need 1 keys (Yellow Key).", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");
        // Once the cool time is over, the second rank is open to a challenge, which asks for the key too.
        StageBattleDlg dlg = GameStart.Find("StageBattleDlg").GetComponent<StageBattleDlg>();
        string challenge = TSingleton<GkTextManager>.Instance.GetTextFromSystem("challenge");
        // Within the 8 s cool time, Ann's slot (index 1) does not yet offer a challenge.
        Assert.NotEqual(challenge, dlg.pkStatusText[1].text);
        // The 10 s wait covers the 8 s cool time.
        h.Assert(h.Until(() => dlg.pkStatusText[1].text == challenge, 10f), "the cool time over");
        h.Do("click StageBattleDlg/pkRankSlot[1]/pkBattleStatus[1]");
        Assert.Equal("You need 1 keys (Yellow Key).", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");
        h.Wait(1f);
        // Neither refusal sent a battle request, and the player stays in the village.
        Assert.Empty(h.Sent("SOCKET_STAGERANK_BATTLE_REQ"));
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void StageChallengeOfARankTakenMeanwhileIsRefusedAndTheSlotAskedAgain()
    {
        // The battle reply -1 says the rank was taken. The update reply puts Cid on rank 3, which
        // the slot then shows.
        ToVillage(("SOCKET_STAGERANK_GET_REQ", StageRanks), ("SOCKET_STAGERANK_BATTLE_REQ", "{\"result\":-1,\"mapid\":10,\"rank\":3}"),
            ("SOCKET_STAGERANK_UPDATE_REQ", "{\"result\":0,\"mapid\":10,\"rank\":3,\"rankdata\":\"5,10,3,0,Cid,Hunter,KR\"}"));
        OpenStageRanking();
        h.Do("click StageBattleDlg/pkRankSlot[2]/pkBattleStatus[2]");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "The rank changed. Try again."), "refusal");
        // After the refusal the client asks for rank 3 again with mode "update".
        Assert.Equal("{\"mapid\":10,\"rank\":3,\"mode\":\"update\"}", Sent("SOCKET_STAGERANK_UPDATE_REQ").Single());
        h.Assert(h.Until(() => h.Text("StageBattleDlg/pkRankSlot[2]/pkCharInfo[2]").EndsWith("Cid")), "slot update");
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void BelowLevelTenTheBattleMenusAreHiddenAndDuelsRefused()
    {
        // Level 5 is below the level 10 that the battle menus and duels need.
        myChar = MyChar.Replace("\"clevel\":12", "\"clevel\":5");
        AskDuel(("SOCKET_FIGHT_TOTALFEE_REQ", "{\"charunique\":88,\"totalfee\":12000,\"reward\":3000}"));
        Assert.False(h.Active("MainSystemDlg/pkBattlePVP"));
        Assert.False(h.Active("MainSystemDlg/pkVSRank"));
        Assert.False(h.Active("MainSystemDlg/pkStageBattle"));
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "You need level 10 to duel."), "duel refusal");
        Assert.Empty(h.Sent("SOCKET_FIGHT_TOTALFEE_REQ"));
    }

    [Fact]
    public void VsChallengeIsRefusedWhileTeamBattlesAreClosed()
    {
        // Set after VsRanks' op2 of 1, this op2 of 0 closes team battles, so the challenge gets
        // the vsalert notice instead of the key banner.
        ChallengeTeamField(("SOCKET_CHAR_OPMODE_REQ", "{\"op1\":1,\"op2\":0,\"op3\":0,\"op4\":0,\"op5\":0,\"op6\":0}"));
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == TSingleton<GkTextManager>.Instance.GetTextFromUI("vsalert")), "closed notice");
        Assert.False(h.Active("NoticeMessageDlg/pkNoticeMessage"));
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_MAPENTER_KEY_REQ"));
    }

    // From the village into a dungeon through its gate; the server answers the dungeon report with its result.
    private void ThroughGate(string gate, string dungeonResult)
    {
        h.Assert(h.Until(() => CharPath(gate, "pkNameText").StartsWith("\"")), gate);
        // The harness is told to answer the next dungeon report with dungeonResult, under the
        // SOCKET_DUNGEON_RESULT name.
        h.Server.Reply("SOCKET_DUNGEON_REPORT", dungeonResult, "SOCKET_DUNGEON_RESULT");
        h.Wait(1f);
        // CharPath gives the quoted path of the gate's name panel. Removing "/NamePanel(Clone)"
        // leaves the gate's own path still in quotes, and OnMouseDown is sent to that object.
        h.Do("send " + CharPath(gate, "NamePanel(Clone)").Replace("/NamePanel(Clone)", "") + " OnMouseDown");
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg/pkNoticeMessage")), "gate notice");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        // The dungeon counts as entered once the reward dialog and the east move button are both
        // active.
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleRewardDlg") && h.Active("MoveControlDlg/pkEastMove")), "dungeon");
    }

    [Fact]
    public void RaidDungeonResultTellsWhenItsBossComesBack()
    {
        ToVillage();
        // The Abyss Lair has no gate of its own: the server lets the character in (its enter answer names map 12).
        h.Server.Reply("SOCKET_DUNGEON_REPORT", "{\"result\":0,\"seed\":7,\"rtime\":150,\"cname\":\"Bob\"}", "SOCKET_DUNGEON_RESULT");
        // The map-enter answer is pushed directly, with no gate click, and names map 12.
        h.Do("push SOCKET_MAPENTER_KEY_ACK {\"result\":0,\"mapindex\":12,\"ratio\":1,\"key1\":0,\"key2\":0,\"key3\":0}");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleRewardDlg") && h.Active("MoveControlDlg/pkEastMove")), "Abyss Lair");
        Assert.Equal(12, GkMapManager.Instance.GetCurrentMapIndex());
        // The first report on entering carries trycount 0.
        Assert.Equal("{\"mapid\":12,\"trycount\":0}", Sent("SOCKET_DUNGEON_REPORT").Single());
        // The nest keeps its own boss clock: the player's name and the minutes left (rounded down, at least 1).
        h.Assert(h.Until(() => h.Active("NotifyResultDlg/pkMessageText")), "dungeon notice");
        // An rtime of 150 s is 2.5 minutes, shown rounded down as 2.
        Assert.Equal("Hero1 beat the boss. It comes back in 2 minutes.", h.Text("NotifyResultDlg/pkMessageText"));
        o.WriteLine(h.Show());
    }

    [Fact]
    public void HiddenGateFoundOnClearingItsAreaIsTold()
    {
        ToVillage();
        // The server's dungeon result opens the hidden route (its attribute bit) for this run.
        ThroughGate("Cave Gate", "{\"result\":256,\"seed\":7,\"rtime\":0,\"cname\":\"\"}");
        // A fixed seed of 7 makes the route to the hidden gate the same on each run.
        UnityEngine.Random.InitState(7);
        h.Do("click MoveControlDlg/pkEastMove");
        // Up to 120 s are allowed for clearing the area that reveals the hidden gate.
        h.Assert(h.Until(() => h.Text("NotifyResultDlg/pkMessageText") == "You found a hidden map!", 120f), "hidden gate");
        // Once found, character 1042 is no longer a hidden character.
        Assert.False(TSingleton<GkCharManager>.Instance.GetCharByCharID(1042).IsHiddenChar());
    }
}
