using GAME;
using PrivaRa;
using Xunit;

// The dungeon battle jobs, driven as the start does (GameHarness): from the village the start reaches through the
// Cave Gate into the Slime Cave (map 10: the tree of life in area 1, slimes and a wolf in area 2, the boss room in
// area 3), with the server's replies queued per test. UnityEngine.Random is seeded before the map places its monsters
// and again once the battle stage is up, so a fight goes the same way each run.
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
        UnityEngine.Random.InitState(7);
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
        h.SetReplies("SOCKET_BATTLEREWARD_SAVE_REQ", "{\"result\":0,\"charid\":501,\"charlevel\":12,\"charexp\":640,\"charhp\":3000,\"charmp\":400,\"goldcoin\":1620,\"skillinfo\":\"\"}");
        h.SetReplies("SOCKET_MAPCLEAR_UPDATE_REQ", "{\"result\":0,\"mapindex\":10,\"ntry\":1,\"nkill\":5,\"ndie\":0,\"nclear\":1,\"key1\":6,\"key2\":0,\"key3\":0,\"item1\":\"201,2\",\"item2\":\"\"}");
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

        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.True(SentOnce("SOCKET_BATTLEREWARD_SAVE_REQ"), "area 2 reward");
        string save = h.Sent("SOCKET_BATTLEREWARD_SAVE_REQ")[0];
        Assert.Contains("\"area\":1002,\"level\":12,\"mapid\":10", save);
        // One "seed,kind,grade" per kill: two slimes (101) and a wolf (102).
        Assert.Equal(2, save.Split("101,").Length - 1);
        Assert.Equal(1, save.Split("102,").Length - 1);
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkMyGoldcoinCount") == "1,620", 5f), "the saved gold");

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
                Assert.False(h.Active("BattleRewardDlg"));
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
        SkillsAndItems(Skills + "|1002,1,1,0,0", "1001,1021,1022,1023,1002");
        ToVillage(Char(stat: 8));
        ToDungeon();
        ToFight();
        int before = EnemyHP(2);
        // Each kind once: a bullet, a breath, the room's tension, the stage song and a buff. Only the room skills
        // name themselves (MagicNoticeDlg).
        for (int slot = 1; slot <= 5; slot++)
        {
            int skillid = new[] { 1001, 1021, 1022, 1023, 1002 }[slot - 1];
            h.Do("send BattleAutoSkillDlg OnClickSkillUse " + slot);
            h.Assert(h.Until(() => My.GetBattleSkill(skillid).GetRemainCoolTime() > 0, 5f), "skill " + skillid);
            if (skillid == 1022)
            {
                h.Assert(h.Until(() => h.Active("MagicNoticeDlg"), 3f), "the magic notice");
                Assert.Equal("War Cry", h.Text("MagicNoticeDlg/pkSkillName"));
            }
            if (skillid == 1023)
                h.Assert(h.Until(() => h.Text("MagicNoticeDlg/pkSkillName") == "Earth Song", 3f), "the song's notice");
            h.Wait(1.2f);
        }
        Assert.Equal("Grade 1 / Level 1", h.Text("MagicNoticeDlg/pkSkillLevel"));
        Assert.True(EnemyHP(2) < before);
        // GkEffectManager keeps each battle skill's effects under the root of its effect number (81 + EFFECTNUM - 1).
        foreach (int effect in new[] { 81, 82, 86, 87, 88 })
            Assert.True(EffectCount(effect) > 0, "effect " + effect);
    }

    [Fact]
    public void BattleItemUseDlgDrinksAPotionOnTapAndByItselfWithTheAutoToggle()
    {
        // Potions 101 (HP +100) and 102 (MP +50) in the battle slots, five of each in the bag.
        SkillsAndItems(Skills, "1001", "101,102", "101,5|102,5");
        ToVillage(Char(hp: 1000));
        ToDungeon();
        Assert.Equal("5", h.Text("BattleItemUseDlg/pkItemSlot[0]/pkItemNum"));
        Assert.Equal("5", h.Text("BattleItemUseDlg/pkItemSlot[1]/pkItemNum"));

        int hp = My.GetHP();
        h.Do("send BattleItemUseDlg OnClickItemUse pkItemSlot[0]");
        Assert.Equal(hp + 100, My.GetHP());
        Assert.Equal("4", h.Text("BattleItemUseDlg/pkItemSlot[0]/pkItemNum"));
        // The first slot cools down 10 s; a tap meanwhile does nothing.
        Assert.Equal("10", h.Text("BattleItemUseDlg/pkCoolTime[0]"));
        h.Do("send BattleItemUseDlg OnClickItemUse pkItemSlot[0]");
        Assert.Equal(hp + 100, My.GetHP());
        Assert.Equal("4", h.Text("BattleItemUseDlg/pkItemSlot[0]/pkItemNum"));

        // With the auto toggle on, the MP slot is drunk by itself at 30% MP or less.
        My.SetMP(100);
        h.Do("click BattleAutoSkillDlg/pkAutoToggle");
        h.Do("send BattleAutoSkillDlg OnChangeUseAuto");
        h.Assert(h.Until(() => h.Text("BattleItemUseDlg/pkItemSlot[1]/pkItemNum") == "4", 3f), "the auto MP potion");
        Assert.True(My.GetMP() >= 150);

        // The uses go to the server in one request when the area is cleared.
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.True(SentOnce("SOCKET_ITEMINFO_REMOVE_REQ"));
        Assert.Equal("{\"usetype\":1,\"item1\":101,\"num1\":1,\"item2\":102,\"num2\":1,\"item3\":0,\"num3\":0,\"item4\":0,\"num4\":0,\"item5\":0,\"num5\":0}", h.Sent("SOCKET_ITEMINFO_REMOVE_REQ")[0]);
    }

    [Fact]
    public void GroupSpellIsOfferedJoinedAndCastWithTheJoinersPower()
    {
        SkillsAndItems(Skills, "1001");
        ToVillage(Char());
        // In the village another player's call shows an invitation; joining it sends my power.
        h.Server.Push("SPacket", "SOCKET_SKILL_COLLECTHELP_ACK", "{\"charunique\":99,\"skillid\":1101,\"charvoc\":\"Swordman\",\"charname\":\"Friend\"}");
        h.Assert(h.Until(() => h.Active("MainSystemDlg/pkSkillCollectData(Clone)"), 5f), "the invitation");
        h.Wait(0.1f);
        h.Do("click MainSystemDlg/pkSkillCollectData(Clone)/pkJoinCollect");
        Assert.True(SentOnce("SOCKET_SKILL_COLLECTJOIN_REQ"));
        Assert.StartsWith("{\"charunique\":99,\"skillid\":1101,\"usersp\":", h.Sent("SOCKET_SKILL_COLLECTJOIN_REQ")[0]);

        // In battle my own call: the special skill asks the others and is cast at once.
        ToDungeon();
        ToFight();
        int mp = My.GetMP();
        h.Do("send BattleAutoSkillDlg OnClickSpecialSkillUse 0");
        Assert.True(SentOnce("SOCKET_SKILL_COLLECTHELP_REQ"));
        Assert.Equal("{\"skillid\":1101}", h.Sent("SOCKET_SKILL_COLLECTHELP_REQ")[0]);
        Assert.True(My.GetMP() < mp);
        Assert.Equal("Gather Light", h.Text("BattleAutoSkillDlg/pkSkillTitle"));
        h.Assert(h.Until(() => h.Text("BattleAutoSkillDlg/pkNoticeCollect") == "Gather Light By Hero1", 5f), "my call cast");

        // A joiner's power comes back from the server: it is cast in turn and reported for the joiner's reward.
        h.Server.Push("SPacket", "SOCKET_SKILL_COLLECTJOIN_ACK", "{\"charunique\":99,\"skillid\":1101,\"usersp\":300,\"charname\":\"Friend\"}");
        h.Assert(h.Until(() => h.Text("BattleAutoSkillDlg/pkNoticeCollect") == "Gather Light By Friend", 10f), "the joiner's cast");
        Assert.True(SentOnce("SOCKET_SKILL_COLLECTRESULT_REQ"));
        Assert.StartsWith("{\"charunique\":99,\"skillid\":1101,\"dmgcount\":", h.Sent("SOCKET_SKILL_COLLECTRESULT_REQ")[0]);
    }

    // Children of an object found by path whose names start with a prefix (the clones a dialog made from a template).
    private static int Clones(string path, string prefix)
    {
        UnityEngine.GameObject root = GameStart.Find(path);
        int count = 0;
        if (root != null)
            foreach (UnityEngine.Transform child in root.GetComponentsInChildren<UnityEngine.Transform>(false))
                if (child.name.StartsWith(prefix)) count++;
        return count;
    }

    [Fact]
    public void MiniMapDlgDrawsTheAreasTheirBridgesAndTheCommanders()
    {
        ToVillage(Char());
        // The Slime Cave cleared before: its minimap shows the monsters left in each area.
        h.Server.Push("SPacket", "SOCKET_MAPCLEAR_GET_ACK", "{\"result\":0,\"groupnum\":10,\"clearinfo\":\"10,1,5,0,1\"}");
        ToDungeon();
        // Three areas in a row, linked east-west: four bridge ends; the start area in the ally colour.
        Assert.True(h.Active("MiniMapDlg"));
        Assert.Equal(3, Clones("MiniMapDlg/pkPos", "pkArea(Clone)"));
        Assert.Equal(4, Clones("MiniMapDlg/pkPos", "pkBridge(Clone)"));
        // Area size 50: cells of 20 with spacing 2.5, so the grid is 67.5 by 22.5.
        UnityEngine.RectTransform grid = GameStart.Find("MiniMapDlg").GetComponent<UnityEngine.RectTransform>();
        Assert.Equal(new UnityEngine.Vector2(67.5f, 22.5f), grid.sizeDelta);
        // My marker in area 1, the boss's in area 3 (markers are placed by the commanders, my character and the boss).
        Assert.True(h.Active("MiniMapDlg/pkCharIndicator[0]"));
        Assert.True(h.Active("MiniMapDlg/pkEnemyIndicator[0]"));
        float cell = 22.5f;
        UnityEngine.Vector2 mine = GameStart.Find("MiniMapDlg/pkCharIndicator[0]").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        UnityEngine.Vector2 boss = GameStart.Find("MiniMapDlg/pkEnemyIndicator[0]").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        Assert.Equal(2 * cell, boss.x - mine.x - 4f, 2);

        // Drawn twice more while shown (the stage draws it hidden, where no area label is found), now with the prefab's
        // count label on the area: nothing of the last drawing is kept, and the cleared cave's area 2 shows its 3 monsters.
        new UnityEngine.GameObject("pkCount", typeof(UnityEngine.UI.Text)).transform.SetParent(GameStart.Find("MiniMapDlg/pkArea").transform);
        Battle.SetMinimapSetting();
        Battle.SetMinimapSetting();
        Assert.Equal(3, Clones("MiniMapDlg/pkPos", "pkArea(Clone)"));
        Assert.Equal("3", h.Text("MiniMapDlg/pkPos/pkArea(Clone)/pkCount#1"));

        // The fallen boss's marker goes, and its slot is free for the next commander.
        GkBattleChar pkBoss = Enumerable.Range(2, 40).Select(Battle.GetBattleChar).First(each => each != null && each.IsBossChar());
        int bossid = pkBoss.GetBID();
        pkBoss.SetDamage(My, 100000, false, false, null);
        h.Assert(h.Until(() => Battle.GetBattleChar(bossid) == null, 10f), "the boss gone");
        Assert.False(h.Active("MiniMapDlg/pkEnemyIndicator[0]"));
        Assert.Equal(0, GameStart.Find("MiniMapDlg").GetComponent<MiniMapDlg>().GetPosIndex(eBattleCharType.ENEMY, 99, "BOSS"));
    }

    [Fact]
    public void MoveControlDlgOpensTheWaysOutAndPatrolsTheBossRoomBeforeEnteringIt()
    {
        ToVillage(Char());
        ToDungeon();
        // Area 1 opens only to the east (the buttons are named after the other side: pkEastMove sends east).
        Assert.True(h.Active("MoveControlDlg/pkEastMove"));
        Assert.False(h.Active("MoveControlDlg/pkWestMove") || h.Active("MoveControlDlg/pkNorthMove") || h.Active("MoveControlDlg/pkSouthMove"));
        MapCameraController camera = TSingleton<GkMapManager>.Instance.GetCameraController();
        Assert.NotNull(camera);

        h.Do("click MoveControlDlg/pkEastMove");
        Assert.True(TSingleton<GkMapManager>.Instance.IsMovingArea());
        Assert.False(h.Active("MoveControlDlg/pkEastMove"));
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.True(h.Active("MoveControlDlg/pkEastMove") && h.Active("MoveControlDlg/pkWestMove"));

        // Into the boss room: the camera patrols it first, with the arrows hidden, then the move follows.
        // The map camera follows my character into the area it cleared (area 2's centre is at x 85).
        Assert.InRange(camera.transform.position.x, 60f, 110f);
        h.Do("click MoveControlDlg/pkEastMove");
        Assert.False(h.Active("MoveControlDlg"));
        Assert.Equal(2, My.GetAreaNum());
        h.Assert(h.Until(() => camera.transform.position.x > 120f, 10f), "the camera over the boss room (x 145)");
        Assert.Equal(2, TSingleton<GkMapManager>.Instance.GetCurrentMapInfo().GetCurrentAreaNum());
        h.Assert(h.Until(() => My.GetAreaNum() == 3, 20f), "the boss room after the patrol");
        Assert.Equal(3, TSingleton<GkMapManager>.Instance.GetCurrentMapInfo().GetCurrentAreaNum());
    }

    [Fact]
    public void BattleRoomsBeginAndEndTheirFightsAndTheTreeOfLifeHeals()
    {
        ToVillage(Char(hp: 1000));
        ToDungeon();
        Assert.True(Room(1).IsTreeArea(eBattleCharType.ALLY));
        Assert.False(Room(2).IsOnBattleStatus());
        int hp = My.GetHP();
        // The tree heals its side 3% of the maximum (plus half the luck) every 4 s.
        h.Assert(h.Until(() => My.GetHP() > hp, 10f), "the tree's heal");
        Assert.Equal(My.GetMaxHP() * 3 / 100 + 30, My.GetHP() - hp);

        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => Room(2).IsOnBattleStatus(), 30f), "the fight in area 2");
        Assert.Equal(1, Room(2).GetAllyCharCount(eBattleCharType.ALLY));
        Assert.True(Room(2).GetAllyCharCount(eBattleCharType.ENEMY) > 0);
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.False(Room(2).IsOnBattleStatus());
        Assert.Equal(0, Room(2).GetEnemyCharCount(eBattleCharType.ALLY));
    }

    [Fact]
    public void AutoBattleTakesTheNearestTargetsKillsThemAndLeavesTheBossRoomClearedOnlyWithTheBoss()
    {
        ToVillage(Char());
        ToDungeon();
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => My.IsBattleStarted() && Battle.GetBattleChar(My.GetBattleTargetID()) != null, 30f), "a target");
        // The target is the nearest enemy of the room.
        GkBattleChar target = Battle.GetBattleChar(My.GetBattleTargetID());
        Assert.Equal(2, target.GetAreaNum());
        Assert.Equal(Room(2).FindAttackTarget(My).GetBID(), target.GetBID());
        int bid = target.GetBID();
        int hp = target.GetHP();
        h.Assert(h.Until(() => Battle.GetBattleChar(bid) == null || Battle.GetBattleChar(bid).GetHP() < hp, 10f), "a hit");
        // Dead enemies leave the battle; the kills count on the reward dialog's report.
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        Assert.Null(Battle.GetBattleChar(bid));
        Assert.Equal(1, Battle.GetBattleEnemyCount() - Room(3).GetEnemyCharCount(eBattleCharType.ALLY) + 1);

        h.Do("click MoveControlDlg/pkEastMove");
        GkBattleChar boss = null;
        for (int each = 2; each < 40; each++)
            if (Battle.GetBattleChar(each) != null && Battle.GetBattleChar(each).IsBossChar()) boss = Battle.GetBattleChar(each);
        Assert.NotNull(boss);
        Assert.Equal(3, boss.GetAreaNum());
        h.Assert(h.Until(() => Cleared(3), 120f), "the boss room cleared");
        Assert.Equal(0, Battle.GetBattleEnemyCount());
        Assert.Equal(0, boss.GetHP());
    }

    [Fact]
    public void BelowLevelTenMyFallenCharacterRevivesAtTheTreeOfLife()
    {
        // Stats of 1 (attack 7, 80 HP) cannot clear area 2 whatever the rolls.
        ToVillage(Char(level: 5, stat: 1, hp: 80));
        ToDungeon();
        h.Do("click MoveControlDlg/pkEastMove");
        // A beginner falls in area 2 and comes back in the tree of life's area with 50 HP.
        h.Assert(h.Until(() => My.GetHP() == 0, 120f), "the fall");
        h.Assert(h.Until(() => My.GetAreaNum() == 1 && My.GetHP() > 0, 10f), "the revival");
        Assert.Equal(TSingleton<GkTextManager>.Instance.GetTextFromUI("newbiecare3"), h.Text("GeneralNoticeDlg/pkNoticeText"));
        Assert.True(My.GetHP() <= 50 + My.GetMaxHP() * 6 / 100 + 2);
        Assert.Empty(h.Sent("SOCKET_MAPCLEAR_UPDATE_REQ"));
        Assert.True(Battle.IsBattleStatus());
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("SaveAutoSkillUse"));
    }

    [Fact]
    public void FloatingNumbersHPBarsAndDrainedManaShowOverTheFighters()
    {
        // Luck 150 drains 30% of a killed enemy's MP; the boss's 200 MP give a floating "+60".
        ToVillage(Char(stat: 150));
        ToDungeon();
        // A monster's HP bar shows its name and level.
        GkBattleChar slime = Battle.GetBattleChar(2);
        HPBarControl bar = slime.GetCharBase().Get3DChar().GetRootGameObject().GetComponentInChildren<HPBarControl>();
        Assert.Equal("mon_slime", bar.pkCharName.text);
        Assert.Equal("Lv1", bar.pkCharLevel.text);
        float full = bar.pkHPGage.rectTransform.rect.width;

        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => slime.GetHP() < slime.GetMaxHP() || !slime.IsValidChar(), 30f), "a hit on the slime");
        // The hit floats over it as a number from the pool of the battle stage.
        h.Assert(h.Until(() => UnityEngine.Object.FindObjectsOfType<HitCount>().Any(n => n.pkDamage.text.Length > 0 && int.Parse(n.pkDamage.text) > 0), 5f), "a damage number");
        if (slime.IsValidChar())
            h.Assert(h.Until(() => bar.pkHPGage.rectTransform.rect.width < full, 5f), "the slime's gauge");
        h.Assert(h.Until(() => Cleared(2), 90f), "area 2 cleared");
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => UnityEngine.Object.FindObjectsOfType<DropMana>(true).Any(), 120f), "the drained mana");
        DropMana mana = UnityEngine.Object.FindObjectsOfType<DropMana>(true).First();
        Assert.True(int.Parse(mana.pkManaCount.text) > 50);
    }

    [Fact]
    public void DamageIsTheAttackOverTheDefenseSpreadTwentyPercentAndAtLeastTheAttackersMinimum()
    {
        ToVillage(Char());
        ToDungeon();
        GkBattleChar wolf = null;
        for (int each = 2; each < 40; each++)
            if (Battle.GetBattleChar(each) != null && Battle.GetBattleChar(each).GetCharName() == "mon_wolf") wolf = Battle.GetBattleChar(each);
        // Powers (GkBattlePower): attack = (70% STR + 30% DEX + 10% LUC) * 5 + level / 2 (+ the weapon); the minimum
        // damage a tenth of it.
        Assert.Equal((60 * 70 + 60 * 30 + 60 * 10) * 5 / 100 + 12 * 5 / 10 + ((GkCharUser)My.GetCharBase()).GetEquipAttack(), My.GetAttackPower());
        Assert.Equal(-My.GetAttackPower() / 10, My.GetMinDamage());
        // My weapon short of the enemy's grade takes 30% of my attack per grade.
        int gap = Math.Min(0, ((GkCharUser)My.GetCharBase()).GetWeaponLevel() - wolf.GetCharGrade());
        Assert.Equal(My.GetAttackPower() * gap * 30 / 100, My.GetAddWeaponAttack(wolf.GetCharGrade()));

        // A hit of 100 on the wolf: less its defense, times 8..12 tenths by the roll.
        UnityEngine.Random.InitState(11);
        float roll = UnityEngine.Random.value;
        UnityEngine.Random.InitState(11);
        int hp = wolf.GetHP();
        int raw = 100 + My.GetAddWeaponAttack(wolf.GetCharGrade());
        int expected = Math.Min(0, wolf.GetDefensePower() - raw) * ((int)(roll * 5) + 8) / 10;
        wolf.SetDamage(My, 100, false, false, null);
        Assert.Equal(hp + expected, wolf.GetHP());

        // A hit weaker than the defense still takes the attacker's minimum.
        UnityEngine.Random.InitState(12);
        roll = UnityEngine.Random.value;
        UnityEngine.Random.InitState(12);
        hp = wolf.GetHP();
        wolf.SetDamage(My, 1, false, false, null);
        Assert.Equal(hp + My.GetMinDamage() * ((int)(roll * 5) + 8) / 10, wolf.GetHP());

        // Critical hits: users crit from the weapon's rate and 1% per 5 luck, adding 150% plus a tenth of STR; a
        // monster crits 2% per grade for 150%.
        Assert.Equal((((GkCharUser)My.GetCharBase()).GetEquipCriticalRate() + 60 / 5) / 100f, My.GetCriticalRate(), 3);
        Assert.Equal(150 + 60 / 10, My.GetWeaponCriticalDamage());
        Assert.Equal(wolf.GetCharGrade() * 0.02f, wolf.GetCriticalRate(), 3);

        // A defense buff of 50% is gone once it has run out: a hit of 100 over my defense takes 80..120 again.
        My.SetDamageType(eBattleDamageKind.DMGKIND_BUFF, eBattleDamageType.DMGTYPE_PROTECT, 1f, 50);
        h.Wait(2f);
        hp = My.GetHP();
        My.SetDamage(wolf, My.GetDefensePower() + 100, false, false, null);
        Assert.InRange(hp - My.GetHP(), 80, 120);

        // A counter-attack buff of 50% sends half of a hit taken back to the attacker: 400..600 fell a slime of 120 HP.
        GkBattleChar slime = Battle.GetBattleChar(2);
        My.SetDamageType(eBattleDamageKind.DMGKIND_BUFF, eBattleDamageType.DMGTYPE_REFLECT, 10f, 50);
        My.SetDamage(slime, My.GetDefensePower() + 1000, false, false, null);
        Assert.Equal(0, slime.GetHP());
    }

    [Fact]
    public void FightEndedAfterAKillWithEnemiesLeftClearsNothing()
    {
        ToVillage(Char());
        ToDungeon();
        h.Do("click MoveControlDlg/pkEastMove");
        h.Assert(h.Until(() => Battle.GetEnemyKillCount() > 0 && My.IsBattleStarted(), 60f), "a kill");
        Assert.True(Room(2).GetEnemyCharCount(GkBattleManager.MyCharType) > 0);
        // The end of my fight counts the kills up (CheckAreaClear), but with enemies left it is no stage clear.
        My.BattleEnd(Room(2));
        Assert.Equal(0, Battle.GetEnemyKillCount());
        Assert.False(h.Active("BattleRewardDlg/pkStageClear"));
    }
}
