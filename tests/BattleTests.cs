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
        // Exceptions the engine caught in a frame are printed with their stacks (read on a failure).
        UnityEngine.Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == UnityEngine.LogType.Exception || message.StartsWith("ReceivePacket Exception"))
                Console.WriteLine(message + "\n" + stack);
        };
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

    // The server lets me into a map, as the map-enter acks of MapClearDlg, the notices and the rank dialogs do.
    private void EnterMap(int mapindex, int result = 0)
    {
        h.Server.Push("SPacket", "SOCKET_MAPENTER_KEY_ACK", "{\"result\":" + result + ",\"mapindex\":" + mapindex + ",\"ratio\":1,\"key1\":4,\"key2\":0,\"key3\":0}");
    }

    private bool StageUp()
    {
        return h.InStage<StageDungeon>() && Battle.IsReadyAllBattleChar() && !TSingleton<GkUIManager>.Instance.IsShowLoadingPage();
    }

    [Theory]
    [InlineData(10, eBattleMode.BATTLEMODE_DUNGEON)]
    [InlineData(9, eBattleMode.BATTLEMODE_WAVE)]
    [InlineData(7, eBattleMode.BATTLEMODE_PVP)]
    [InlineData(6, eBattleMode.BATTLEMODE_FIGHT)]
    [InlineData(22, eBattleMode.BATTLEMODE_VS)]
    [InlineData(8, eBattleMode.BATTLEMODE_STAGE)]
    public void EachBattleModeIsEnteredFromItsMapAndLeftForTheVillage(int mapindex, eBattleMode mode)
    {
        ToVillage(Char());
        EnterMap(mapindex);
        h.Assert(h.Until(StageUp), "the battle stage of map " + mapindex);
        h.Wait(1f);

        Assert.Equal(mode, GkBattleManager.BattleMode);
        Assert.Equal(mapindex, TSingleton<GkMapManager>.Instance.GetCurrentMapIndex());
        Assert.NotNull(My);
        Assert.Equal(eBattleCharType.ALLY, My.GetBattleCharType());
        // Each mode's own screen (StageDungeon.AfterLoadingAction).
        switch (mode)
        {
            case eBattleMode.BATTLEMODE_DUNGEON:
                Assert.True(h.Active("BattleRewardDlg") && h.Active("BattleItemUseDlg") && h.Active("MoveControlDlg"));
                Assert.True(SentOnce("SOCKET_DUNGEON_REPORT"));
                break;
            case eBattleMode.BATTLEMODE_PVP:
                Assert.True(SentOnce("SOCKET_PVP_START_REQ"));
                Assert.False(Battle.IsBattleStatus() || h.Active("MoveControlDlg"));
                break;
            case eBattleMode.BATTLEMODE_WAVE:
                Assert.True(h.Active("BattleWaveStatusDlg") && h.Active("BattleItemUseDlg"));
                Assert.False(h.Active("MoveControlDlg"));
                break;
            case eBattleMode.BATTLEMODE_VS:
                Assert.True(h.Active("BattleVSStatusDlg") && h.Active("BattleItemUseDlg"));
                Assert.False(h.Active("MoveControlDlg") || h.Active("BattleRewardDlg"));
                break;
            default:
                Assert.Empty(h.Sent("SOCKET_DUNGEON_REPORT"));
                Assert.False(h.Active("BattleRewardDlg"));
                break;
        }

        h.Do("send MainSystemDlg OnClickReturnToVillage");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg")), "back in the village");
        Assert.True(SentOnce("SOCKET_CHAR_HPMP_REQ"));
        Assert.Equal(eBattleMode.BATTLEMODE_DUNGEON, GkBattleManager.BattleMode);
        Assert.False(Battle.IsBattleStatus());
        Assert.Equal(0, Battle.GetBattleCharCount());
        Assert.False(h.Active("BattleVSStatusDlg") || h.Active("BattleWaveStatusDlg") || h.Active("BattleItemUseDlg"));
    }

    [Fact]
    public void RefusedEntryShowsItsNoticeAndStaysInTheVillage()
    {
        ToVillage(Char());
        // No key for the map: "keycheck"; a map that does not take me: "wrongmap".
        EnterMap(10, 3);
        h.Assert(h.Until(() => h.Active("GeneralNoticeDlg")), "the key notice");
        Assert.Equal(TSingleton<GkTextManager>.Instance.GetTextFromUI("keycheck"), h.Text("GeneralNoticeDlg/pkNoticeText"));
        EnterMap(10, 5);
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == TSingleton<GkTextManager>.Instance.GetTextFromUI("wrongmap")), "the map notice");
        h.Wait(2f);
        Assert.True(h.InStage<StageVillage>());
        Assert.Equal("5", h.Text("MainSystemDlg/pkKey1Count"));
    }

    [Fact]
    public void DefeatAboveLevelTenReportsTheLossAndSendsMeToTheTreeOfLife()
    {
        // A weak character of level 10 or more does not revive: it falls to the boss room.
        ToVillage(Char(level: 12, stat: 5, hp: 300));
        ToDungeon();
        string dietotree = TSingleton<GkTextManager>.Instance.GetTextFromUI("dietotree");
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText") == dietotree || Cleared(2), 120f), "area 2");
        if (Cleared(2))
        {
            h.Do("click MoveControlDlg/pkEastMove");
        }
        h.Assert(h.Until(() => h.Text("MessageBoxDlg/pkMessageText") == dietotree, 120f), "the defeat box");
        Assert.True(SentOnce("SOCKET_MAPCLEAR_UPDATE_REQ"));
        Assert.Equal("{\"mapindex\":10,\"ntry\":1,\"ndie\":1,\"nclear\":0}", h.Sent("SOCKET_MAPCLEAR_UPDATE_REQ")[0]);
        Assert.False(Battle.IsBattleStatus());
        Assert.Null(My);
        Assert.Equal(0, TSingleton<GkCharManager>.Instance.GetMyChar().GetHP());

        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "the tree of life");
        Assert.True(SentOnce("SOCKET_CHAR_HPMP_REQ"));
    }

    // Into area 2 of the Slime Cave, until the fight there has begun.
    private void ToFight()
    {
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => My.GetAreaNum() == 2 && My.IsBattleStarted(), 30f), "the fight in area 2");
    }

    // HP left to the living enemies in an area.
    private static int EnemyHP(int areanum)
    {
        int hp = 0;
        for (int bid = 2; bid < 60; bid++)
        {
            GkBattleChar each = Battle.GetBattleChar(bid);
            if (each != null && each.IsValidChar() && each.GetAreaNum() == areanum && each.GetBattleCharType() == eBattleCharType.ENEMY)
                hp += each.GetHP();
        }
        return hp;
    }

    // Effects made under the root of an effect type.
    private static int EffectCount(int effecttype)
    {
        UnityEngine.GameObject root = GameStart.Find("Root_" + ((eEffectType)effecttype).ToString());
        return root == null ? 0 : root.transform.childCount;
    }

    private const string Skills = "1001,1,2,0,0|1021,1,1,0,0|1022,1,1,0,0|1023,1,1,0,0|1101,1,1,0,0";

    [Fact]
    public void BattleAutoSkillDlgShowsTheSlotsUsesATappedSkillAndKeepsTheAutoToggle()
    {
        SkillsAndItems(Skills, "1001,1021,1022,1023");
        ToVillage(Char());
        ToDungeon();
        Assert.Equal("Hero1 Lv.12", h.Text("BattleAutoSkillDlg/pkCharName"));
        Assert.Equal("Lv.2", h.Text("BattleAutoSkillDlg/pkSkillLevel[0]"));
        Assert.Equal("Lv.1", h.Text("BattleAutoSkillDlg/pkSkillLevel[3]"));
        Assert.False(h.Active("BattleAutoSkillDlg/pkSkillLevel[4]"));
        // The special skill has its own slot.
        Assert.True(h.Active("BattleAutoSkillDlg/pkSpecialSkillIcon[0]"));

        ToFight();
        GkBattleCharSkill slash = My.GetBattleSkill(1001);
        int need = My.GetNeedMP(slash.GetNeedMP());
        int mp = My.GetMP();
        h.Do("send BattleAutoSkillDlg OnClickSkillUse 1");
        h.Assert(h.Until(() => My.GetMP() == mp - need, 3f), "the skill's MP spent");
        Assert.True(h.Active("BattleAutoSkillDlg/pkCoolTime[0]"));
        Assert.StartsWith("00:0", h.Text("BattleAutoSkillDlg/pkCoolTime[0]"));

        // The auto toggle, bound by the prefab to OnChangeUseAuto: kept in PlayerPrefs, my character acts by itself.
        h.Do("click BattleAutoSkillDlg/pkAutoToggle");
        h.Do("send BattleAutoSkillDlg OnChangeUseAuto");
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("SaveAutoSkillUse"));
        Assert.True(My.IsUseAutoSkill());
        Assert.Equal(GkBattleChar.eBattleCharAction.ATTACK, My.GetBattleCharAction());
        h.Do("click BattleAutoSkillDlg/pkAutoToggle");
        h.Do("send BattleAutoSkillDlg OnChangeUseAuto");
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("SaveAutoSkillUse"));
        Assert.False(My.IsUseAutoSkill());
    }

    [Fact]
    public void SkillsSpendTheirMPAndWaitTheirCoolTime()
    {
        SkillsAndItems(Skills, "1001,1021,1022,1023");
        ToVillage(Char());
        ToDungeon();
        ToFight();
        GkBattleCharSkill slash = My.GetBattleSkill(1001);
        GkBattleCharSkill song = My.GetBattleSkill(1023);
        // The need is the skill's MP plus a tenth of it per grade, less 1% per 10 INT (60 here: 6%):
        // 10 + 1 = 11 for the slash, 30 + 3 = 33, less 1, for the song.
        Assert.Equal(11, My.GetNeedMP(slash.GetNeedMP()));
        Assert.Equal(32, My.GetNeedMP(song.GetNeedMP()));
        // MP drawn down to 20, as a long fight leaves it.
        My.SetMP(20);
        int mp = My.GetMP();

        // Too little MP: the skill is refused with its need.
        h.Do("send BattleAutoSkillDlg OnClickSkillUse 4");
        Assert.Equal("Need MP 32", h.Text("BattleAutoSkillDlg/pkNeedMP"));
        Assert.Equal(mp, My.GetMP());
        Assert.True(song.IsValidSkill());

        h.Do("send BattleAutoSkillDlg OnClickSkillUse 1");
        h.Assert(h.Until(() => My.GetMP() == mp - 11, 3f), "the slash's MP spent");
        // Cooling down (3 s): no second use, no MP spent, the slot shows the time left.
        Assert.False(slash.IsValidSkill());
        Assert.Equal(0, slash.GetNeedMP());
        h.Do("send BattleAutoSkillDlg OnClickSkillUse 1");
        h.Wait(0.5f);
        Assert.Equal(mp - 11, My.GetMP());
        h.Assert(h.Until(() => slash.IsValidSkill(), 4f), "the cool time over");
        h.Assert(h.Until(() => !h.Active("BattleAutoSkillDlg/pkCoolTime[0]"), 2f), "the slot ready");
    }

    [Fact]
    public void SkillEffectsHitTheirTargetsAndTheRoomSkillIsNamed()
    {
        SkillsAndItems(Skills, "1001,1021,1022,1023");
        ToVillage(Char(stat: 20));
        ToDungeon();
        ToFight();
        int before = EnemyHP(2);
        // A breath on the target, then the stage song over the whole room: its name is shown.
        h.Do("send BattleAutoSkillDlg OnClickSkillUse 2");
        h.Assert(h.Until(() => My.GetBattleSkill(1021).GetRemainCoolTime() > 0, 3f), "the breath");
        h.Do("send BattleAutoSkillDlg OnClickSkillUse 4");
        h.Assert(h.Until(() => h.Active("MagicNoticeDlg"), 3f), "the magic notice");
        Assert.Equal("Earth Song", h.Text("MagicNoticeDlg/pkSkillName"));
        Assert.Equal("Grade 1 / Level 1", h.Text("MagicNoticeDlg/pkSkillLevel"));
        h.Wait(2f);
        Assert.True(EnemyHP(2) < before);
        // GkEffectManager keeps each battle skill's effects under the root of its effect number (81 + EFFECTNUM - 1).
        Assert.True(EffectCount(86) > 0, "breath effect");
        Assert.True(EffectCount(88) > 0, "stage effect");
    }
}
