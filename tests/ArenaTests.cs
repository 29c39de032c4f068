using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The wave, PVP, VS, stage-rank and duel battles and the rankings, from the village the start reaches (GameHarness):
// one test a job, with the rules and error paths they rest on.
public class ArenaTests : IDisposable
{
    private readonly GameHarness h = new GameHarness();
    private readonly ITestOutputHelper o;

    public ArenaTests(ITestOutputHelper output)
    {
        o = output;
    }

    public void Dispose()
    {
        h.Dispose();
    }

    // A level-12 character (the rank, PVP and duel menus open from level 10) with 5 daily keys, loaded at the login.
    private const string MyChar = "{\"result\":0,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"name\":\"Hero1\",\"kind\":1,\"clevel\":12,\"cexp\":20000,"
        + "\"cstr\":20,\"cdex\":18,\"cphy\":20,\"cint\":10,\"cluc\":10,\"chp\":900,\"cmp\":300,\"gold\":50000,\"key1\":5,\"voc\":\"Swordman\",\"ctry\":\"US\"}";

    private void ToVillage(params (string request, string pdata)[] replies)
    {
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", MyChar);
        foreach ((string request, string pdata) in replies) h.SetReplies(request, pdata);
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "Tree of Life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg/pkBattlePVP")), "village");
    }

    // The full path of an object below a character of the village (its name has spaces, so the command quotes it).
    private static string CharPath(string charname, string below)
    {
        GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject)
            .FirstOrDefault(g => GameStart.PathOf(g).StartsWith("_CharBase/" + charname + "_") && GameStart.PathOf(g).EndsWith("/" + below));
        return go == null ? charname + "/" + below : "\"" + GameStart.PathOf(go) + "\"";
    }

    [Fact]
    public void WaveGuardListsTheRoomsAndJoiningEntersTheWaveBattle()
    {
        ToVillage(("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"501,2\"}"),
            ("SOCKET_WAVE_LIST_REQ", "{\"battlelist\":\"R,1001,2,300,501,1+U,88,US,Hunter,628,Bob|R,1002,1,200,501,1\"}"),
            ("SOCKET_WAVE_JOIN_REQ", "{\"result\":0,\"roomid\":1001,\"cuid\":7,\"round\":0,\"clist\":\"88,1,0,US,Hunter,Bob,0|7,0,1,US,Swordman,Hero1,0\"}"));
        h.Assert(h.Until(() => CharPath("Guard Tom", "pkPanelButton").StartsWith("\"")), "wave guard");
        h.Wait(1f);
        h.Do("click " + CharPath("Guard Tom", "pkPanelButton"));
        h.Assert(h.Until(() => h.Active("BattleWaveDlg/pkWaveData(Clone)")), "wave rooms");
        Assert.Equal("Round 2", h.Text("BattleWaveDlg/pkWaveData(Clone)/pkRoundInfo"));
        Assert.Equal("Bob", h.Text("BattleWaveDlg/pkWaveData(Clone)/pkUserName[0]"));

        h.Wait(0.5f);
        h.Do("click BattleWaveDlg/pkWaveData(Clone)/pkEnterBattle");
        Assert.Equal("Join this wave?", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleWaveStatusDlg/pkUserReady")), "wave battle");
        Assert.Equal("{\"roomid\":1001}", h.Sent("SOCKET_WAVE_JOIN_REQ").Single());
        Assert.Equal(GAME.eBattleMode.BATTLEMODE_WAVE, GkBattleManager.BattleMode);
        Assert.Equal("Bob", h.Text("BattleWaveStatusDlg/pkUserName[0]"));
        Assert.Equal("Hero1", h.Text("BattleWaveStatusDlg/pkUserName[1]"));
        o.WriteLine(h.Show());
    }

    [Fact]
    public void Probe()
    {
        ToVillage();
        h.Wait(3);
        o.WriteLine(h.Show());
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>(true))
            if (GameStart.PathOf(t.gameObject).StartsWith("_CharBase")) o.WriteLine(GameStart.PathOf(t.gameObject) + " " + t.gameObject.activeInHierarchy + " " + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)));
    }
}
