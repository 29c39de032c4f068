using GAME;
using PrivaRa;
using Xunit;

// The dungeon battle jobs, driven as the start does (GameHarness): from the village the start reaches through the
// Cave Gate into the Slime Cave (map 10: the tree of life in area 1, slimes and a wolf in area 2, the boss room in
// area 3), with the server's replies queued per test. UnityEngine.Random is seeded once the battle stage is up, so a
// fight goes the same way each run.
public class BattleTests : IDisposable
{
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    // The character of these tests: a Swordman with the given level, stats and HP (the vocation caps HP).
    private static string Char(int level = 12, int stat = 60, int hp = 9000, int mp = 500)
    {
        return "{\"result\":0,\"ssid\":1,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"cakey\":\"C1\",\"name\":\"Hero1\",\"kind\":1," +
            "\"clevel\":" + level + ",\"cexp\":0,\"cstr\":" + stat + ",\"cdex\":" + stat + ",\"cphy\":" + stat + ",\"cint\":" + stat + ",\"cluc\":" + stat +
            ",\"chp\":" + hp + ",\"cmp\":" + mp + ",\"ahp\":0,\"amp\":0,\"mvoc\":0,\"crystal\":20,\"soul\":0,\"gold\":1500,\"key1\":5,\"key2\":0,\"key3\":0,\"voc\":\"Swordman\",\"ctry\":\"US\"}";
    }

    // Skills (id,grade,level,exp,cooltime) and auto-skill slots, battle potions and the inventory the server gives.
    private void SkillsAndItems(string skillinfo, string autoskill, string itemuse = "", string iteminfo = "")
    {
        h.SetReplies("SOCKET_SKILLBUFFINFO_REQ", "{\"buffinfo\":\"\",\"skillinfo\":\"" + skillinfo + "\",\"itemuse\":\"" + itemuse + "\",\"autoskill\":\"" + autoskill + "\"}");
        h.SetReplies("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"" + iteminfo + "\"}");
    }

    // From the start to the village: log in with a character that exists, enter the village from the Tree of Life.
    private void ToVillage(string character)
    {
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", character);
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "tree of life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg")), "village");
    }

    // Into the Slime Cave from the village: its gate, then the notice's confirm; ready once the reward dialog is up.
    private void ToDungeon()
    {
        h.Assert(h.Until(() => h.Active("_CharBase/Cave Gate_6")), "the cave gate");
        h.Do("send \"Cave Gate_6\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg")), "the cave notice");
        Assert.Equal("Go to Slime Cave.", h.Text("NoticeMessageDlg/pkNoticeMessage"));
        h.Do("send NoticeMessageDlg OnClickConfirm");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && h.Active("BattleRewardDlg") && h.Active("MoveControlDlg/pkEastMove")), "the dungeon");
        UnityEngine.Random.InitState(7);
    }

    private static GkBattleManager Battle
    {
        get { return TSingleton<GkBattleManager>.Instance; }
    }

    private static GkBattleChar My
    {
        get { return Battle.GetBattleChar(1); }
    }

    private static GkBattleRoom Room(int areanum)
    {
        return Battle.GetBattleRoom(areanum);
    }

    // My character stands in the area, no enemy is left there and the move arrows are back.
    private bool Cleared(int areanum)
    {
        return My != null && My.GetAreaNum() == areanum && Room(areanum).GetEnemyCharCount(GkBattleManager.MyCharType) == 0 &&
            h.Active("MoveControlDlg") && My.IsBattleStarted() == false;
    }

    private bool SentOnce(string name)
    {
        return h.Until(() => h.Sent(name).Count > 0, 5f);
    }

    [Fact]
    public void DungeonBattleRunsFromTheVillageToItsResultAndBack()
    {
        ToVillage(Char());
        ToDungeon();

        // StageDungeon and GkBattleManager: the map's mode, the rooms, my character as battle id 1 in the start area.
        Assert.Equal(eBattleMode.BATTLEMODE_DUNGEON, GkBattleManager.BattleMode);
        Assert.Equal(1, My.GetAreaNum());
        Assert.Equal(eBattleRoomMode.BATTLEROOM_LIFETREE, Room(1).GetRoomMode());
        Assert.Equal(eBattleRoomMode.BATTLEROOM_BOSS, Room(3).GetRoomMode());
        Assert.Equal(3, Room(2).GetEnemyCharCount(eBattleCharType.ALLY));
        Assert.True(SentOnce("SOCKET_DUNGEON_REPORT"), "dungeon report");
        Assert.Equal("{\"mapid\":10,\"trycount\":0}", h.Sent("SOCKET_DUNGEON_REPORT")[0]);
        Assert.Equal("Slime Cave", h.Text("BattleRewardDlg/pkMapName"));

        h.Server.Reply("SOCKET_BATTLEREWARD_SAVE_REQ", "{\"result\":0,\"charid\":501,\"charlevel\":12,\"charexp\":640,\"charhp\":3000,\"charmp\":400,\"goldcoin\":1620,\"skillinfo\":\"\"}");
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.True(SentOnce("SOCKET_BATTLEREWARD_SAVE_REQ"), "area 2 reward");
        string save = h.Sent("SOCKET_BATTLEREWARD_SAVE_REQ")[0];
        Assert.Contains("\"area\":1002,\"level\":12,\"mapid\":10", save);
        // One "seed,kind,grade" per kill: two slimes (101) and a wolf (102).
        Assert.Equal(2, save.Split("101,").Length - 1);
        Assert.Equal(1, save.Split("102,").Length - 1);
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkMyGoldcoinCount") == "1,620", 5f), "the saved gold");

        h.Server.Reply("SOCKET_MAPCLEAR_UPDATE_REQ", "{\"result\":0,\"mapindex\":10,\"ntry\":1,\"nkill\":5,\"ndie\":0,\"nclear\":1,\"key1\":6,\"key2\":0,\"key3\":0,\"item1\":\"201,2\",\"item2\":\"\"}");
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => Cleared(3), 120f), "the boss room cleared");
        Assert.True(SentOnce("SOCKET_MAPCLEAR_UPDATE_REQ"), "map clear");
        Assert.Equal("{\"mapindex\":10,\"ntry\":1,\"ndie\":0,\"nclear\":1}", h.Sent("SOCKET_MAPCLEAR_UPDATE_REQ")[0]);
        // The boss clear shows the map's rewards: iron ore +2, a slime stone and a key.
        Assert.True(h.Active("BattleRewardDlg/pkBossClear"));
        Assert.Equal("+2", h.Text("BattleRewardDlg/pkItemNum[0]"));
        Assert.Equal("+1", h.Text("BattleRewardDlg/pkItemNum[2]"));
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkKey1Count") == "6", 5f), "the key of the clear");

        h.Do("click BattleRewardDlg/pkGoVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg")), "back in the village");
        Assert.True(SentOnce("SOCKET_CHAR_HPMP_REQ"), "hp and mp reported");
        Assert.False(h.Active("BattleAutoSkillDlg") || h.Active("MoveControlDlg") || h.Active("MiniMapDlg") || h.Active("BattleRewardDlg"));
        Assert.False(Battle.IsBattleStatus());
    }
}
