using System;
using System.Collections.Generic;
using UnityEngine;
using PrivaRa;
using GAME;
using SPPacket;

/// <summary>
/// The battle state of a battle stage. StageDungeon enters and leaves it; GkMapBase builds one
/// GkBattleRoom per map area through CreateBattleRoom and puts the characters in through the
/// Prepare* calls; each frame Update drives the rooms (and so every GkBattleChar), the skill
/// effects, the floating damage numbers, the deferred deletes of dead characters, the impact
/// slow motion and the wave round timer.
///
/// Battle IDs: 1 is always my own character, the others count up from 2 and are never reused in
/// one stage, so a reference kept to a removed character stays invalid (its BID becomes 0).
/// Room 0 is the transit room: a commander ("boss") character between two areas stays there, and
/// it is a waiting room where no fight begins.
///
/// Static state, read on the type name:
///   BattleMode  the kind of battle, taken from the map's attributes on entering the stage
///               (MapDefine.ATB_*: FIGHTMAP, PVPMAP, STAGEBATTLE, BATTLEVS, WAVE, else dungeon);
///               GkMapBase.SetMapBattleMode may set it again through SetBattleMode.
///   Difficulty  battle difficulty (1 in town, from 1 up by the entry packets); the enemy
///               monsters' powers and maximum HP/MP are multiplied by it.
///   MyCharType  the side of my own character (ALLY, or ENEMY when I joined a PVP room).
/// </summary>
public class GkBattleManager : TSingleton<GkBattleManager>
{
    private const int MY_BATTLE_ID = 1;
    private const int TRANSIT_AREA_NUM = 0;
    // Near-freeze of an impact: game time runs at 5% for this many real seconds.
    private const float IMPACT_TIME_SCALE = 0.05f;
    private const float IMPACT_HOLD_TIME = 0.15f;
    private const float SAFE_POS_SPREAD = 10.0f;
    private const int DAMAGE_POOL_SIZE = 10;

    public static eBattleMode BattleMode { get; private set; } = eBattleMode.BATTLEMODE_DUNGEON;
    public static int Difficulty { get; set; } = 1;
    public static eBattleCharType MyCharType { get; set; } = eBattleCharType.ALLY;
    public static string m_szEnemyRace = string.Empty;
    private static string m_szEnemyCountry = string.Empty;

    // Characters and rooms of the current stage.
    private List<GkBattleChar> m_kBattleCharList;
    private Dictionary<int, GkBattleChar> m_kBattleCharDict;
    private Dictionary<int, GkBattleRoom> m_kBattleRoomDict;
    private List<int[]> m_kReserveDeleteList;
    private int m_nNextBattleID = 2;
    private int m_nCharCreateCount = 0;
    private int m_nLoadCompleteCount = 0;

    private bool m_bBattleStatus = false;
    private int m_nEnemyKillCount = 0;
    private bool m_bBossClear = false;
    private bool m_bBossRegen = false;
    private bool m_bSafeMonsterCall = false;
    private int m_nBattleSeed = 0;
    private int m_nCrazyModeGage = 0;
    private GkBattleCharSkill m_kUserRewardSkill = null;

    private GkBattleSkillEffect m_kSkillEffect;

    // Floating numbers.
    private List<GkBattleDamage> m_kBattleDamageList;
    private GameObject m_goDamageRoot = null;
    private GameObject m_goDamageEffect = null;
    private GameObject m_goDropMana = null;

    // Impact slow motion.
    private bool m_bImpactReserved = false;
    private float m_fImpactStartTime = 0.0f;
    private float m_fImpactEndRealTime = 0.0f;

    // PVP, stage rank and duel: the opponent reserved before the stage, and the start areas.
    private int m_nPVPRoomID = 0;
    // Made on first use: a GkCharUser asks this manager for the battle status when it is built.
    private GkCharUser m_kReservedPVPUser = null;
    private eBattleCharType m_eReservedPVPCharType = eBattleCharType.ENEMY;
    private List<int> m_kReservedPVPMonsterList;
    private int m_nReservedPVPAllyAreaNum = 0;
    private int m_nReservedPVPEnemyAreaNum = 0;

    // VS reward of the map: exp bonus in twentieths, two items and a key.
    private int m_nVSBonusRate = 0;
    private int[] m_nVSBonusItemUnique;
    private int[] m_nVSBonusItemNum;

    // Wave battle.
    private int m_nWaveRoomID = 0;
    private int m_nWaveRound = 0;
    private int m_nWaveMonsterCount = 0;
    private float m_fWaveRoundRequestTime = 0.0f;
    private List<GkWaveCharInfo> m_kWaveCharList;
    private Dictionary<int, GkCharUser> m_kWaveUserDict;

    private GkBattleManager()
    {
        m_kBattleCharList = new List<GkBattleChar>();
        m_kBattleCharDict = new Dictionary<int, GkBattleChar>();
        m_kBattleRoomDict = new Dictionary<int, GkBattleRoom>();
        m_kReserveDeleteList = new List<int[]>();
        m_kSkillEffect = new GkBattleSkillEffect();
        m_kBattleDamageList = new List<GkBattleDamage>();
        m_kReservedPVPMonsterList = new List<int>();
        m_nVSBonusItemUnique = new int[3];
        m_nVSBonusItemNum = new int[3];
        m_kWaveCharList = new List<GkWaveCharInfo>();
        m_kWaveUserDict = new Dictionary<int, GkCharUser>();
    }

    //---------------------------------------------------------------------
    // Modes

    /// <summary>
    /// Wave and PVP battles are synchronised through the server: the characters of the other
    /// clients are moved by network packets (PVPAI) and my own actions are reported.
    /// </summary>
    public static bool IsAIMode()
    {
        return BattleMode == eBattleMode.BATTLEMODE_PVP || BattleMode == eBattleMode.BATTLEMODE_WAVE;
    }

    /// <summary>
    /// The VS battle of the trial maps: two armies with their trees of life.
    /// </summary>
    public static bool IsBattleVSMode()
    {
        return BattleMode == eBattleMode.BATTLEMODE_VS;
    }

    public static bool IsDungeonBattle()
    {
        return BattleMode == eBattleMode.BATTLEMODE_DUNGEON;
    }

    /// <summary>
    /// Battles against another player: the duel against a clone, real-time PVP and the stage-rank
    /// fight.
    /// </summary>
    public static bool IsUserPVPMode()
    {
        return BattleMode == eBattleMode.BATTLEMODE_FIGHT || BattleMode == eBattleMode.BATTLEMODE_PVP ||
            BattleMode == eBattleMode.BATTLEMODE_STAGE;
    }

    public static string BattleEnemyRace()
    {
        return m_szEnemyRace;
    }

    public static string BattleEnemyCountry()
    {
        return m_szEnemyCountry;
    }

    public void SetBattleMode(eBattleMode battlemode)
    {
        BattleMode = battlemode;
    }

    private static eBattleMode GetMapBattleMode(GkMapBase mapinfo)
    {
        if (mapinfo == null)
            return eBattleMode.BATTLEMODE_DUNGEON;
        if (mapinfo.IsMapATB(MapDefine.ATB_FIGHTMAP))
            return eBattleMode.BATTLEMODE_FIGHT;
        if (mapinfo.IsMapATB(MapDefine.ATB_PVPMAP))
            return eBattleMode.BATTLEMODE_PVP;
        if (mapinfo.IsMapATB(MapDefine.ATB_STAGEBATTLE))
            return eBattleMode.BATTLEMODE_STAGE;
        if (mapinfo.IsMapATB(MapDefine.ATB_BATTLEVS))
            return eBattleMode.BATTLEMODE_VS;
        if (mapinfo.IsMapATB(MapDefine.ATB_WAVE))
            return eBattleMode.BATTLEMODE_WAVE;
        return eBattleMode.BATTLEMODE_DUNGEON;
    }

    private static eBattleCharType GetOtherSide(eBattleCharType allytype)
    {
        return (allytype == eBattleCharType.ENEMY) ? eBattleCharType.ALLY : eBattleCharType.ENEMY;
    }

    //---------------------------------------------------------------------
    // Stage

    /// <summary>
    /// Called by StageDungeon once the map info is loaded, before the map builds its rooms and
    /// characters. What the entry packets reserved (PVP room and opponent, wave room and users,
    /// difficulty, my side) is kept.
    /// </summary>
    public void EnterBattleStage()
    {
        ClearBattleData();

        GkMapBase mapinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
        BattleMode = GetMapBattleMode(mapinfo);
        SetEnemyInfo();
        if (mapinfo != null)
            SetVSRewardInfo(mapinfo.GetMapInfo());

        m_nReservedPVPAllyAreaNum = 0;
        m_nReservedPVPEnemyAreaNum = 0;

        GkBattleRoom transitroom = CreateBattleRoom(TRANSIT_AREA_NUM);
        transitroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_WAITING);

        m_goDamageRoot = new GameObject("BattleDamageRoot");
        // The pool of floating numbers is made with the stage: a number hides itself when it
        // starts, so one made at the moment of a hit would not be seen.
        for (int i = 0; i < DAMAGE_POOL_SIZE; i++)
        {
            GkBattleDamage battledamage = new GkBattleDamage();
            battledamage.Init();
            battledamage.CreateDamageEffect(i, m_goDamageRoot, GetDamageEffect());
            m_kBattleDamageList.Add(battledamage);
        }
        m_bBattleStatus = true;

        // The village menus a battle is entered from are global UI too: they close as it begins.
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_PVPINFO_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_STAGEBATTLE_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MYRANKING_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_VSRANKING_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_WORLDMAP_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MAPCLEAR_DLG);
    }

    /// <summary>
    /// Called by StageDungeon when the stage is left. Every battle character is reset, so nothing
    /// kept from this stage stays valid, and the reserved opponent and the wave room end here.
    /// </summary>
    public void LeaveBattleStage()
    {
        GkBattleChar mychar = GetBattleChar(MY_BATTLE_ID);
        if (mychar != null)
        {
            GkCharUser myuser = mychar.GetCharBase() as GkCharUser;
            if (myuser != null)
            {
                myuser.SetBattleStart(false);
                myuser.SetBattleMoving(false);
            }
            mychar.SetCrazyMode(false);
        }

        ClearBattleData();

        m_bBattleStatus = false;
        BattleMode = eBattleMode.BATTLEMODE_DUNGEON;
        m_nPVPRoomID = 0;
        if (m_kReservedPVPUser != null)
            m_kReservedPVPUser.Init();
        m_kReservedPVPMonsterList.Clear();
        m_nWaveRoomID = 0;
        m_nWaveRound = 0;
        m_nWaveMonsterCount = 0;
        m_fWaveRoundRequestTime = 0.0f;
        m_kWaveCharList.Clear();
        m_kWaveUserDict.Clear();

        if (m_goDamageRoot != null)
        {
            GameObject.Destroy(m_goDamageRoot);
            m_goDamageRoot = null;
        }

        // The battle HUD is global UI: it closes with the battle stage, so the next stage does not
        // show it.
        TSingleton<GkUIManager>.Instance.CloseBattleBaseDlg();
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MINIMAP_DLG);
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_BATTLEREWARD_DLG);

        // The dialogs of a battle's start and end go with its scene: the next battle stage brings
        // new ones, so no army total, banner or rank line of this battle is left on them.
        TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_PVPSTART_DLG);
        TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG);
        TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_BATTLEVSRESULT_DLG);
        TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_FIGHTRESULT_DLG);
        TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_BATTLEWAVESTATUS_DLG);
    }

    private void ClearBattleData()
    {
        foreach (GkBattleChar battlechar in m_kBattleCharList)
            battlechar.Init();
        m_kBattleCharList.Clear();
        m_kBattleCharDict.Clear();
        m_kBattleRoomDict.Clear();
        m_kReserveDeleteList.Clear();
        m_kSkillEffect.Init();
        foreach (GkBattleDamage damage in m_kBattleDamageList)
            damage.Close();
        m_kBattleDamageList.Clear();

        m_nNextBattleID = MY_BATTLE_ID + 1;
        m_nCharCreateCount = 0;
        m_nLoadCompleteCount = 0;
        m_nEnemyKillCount = 0;
        m_bBossClear = false;
        m_bBossRegen = false;
        m_bSafeMonsterCall = false;
        m_kUserRewardSkill = null;

        if (m_bImpactReserved || m_fImpactEndRealTime > 0.0f)
            Time.timeScale = 1.0f;
        m_bImpactReserved = false;
        m_fImpactEndRealTime = 0.0f;
    }

    /// <summary>
    /// The enemy side's race and country: those of the reserved opponent or the duel clone, else
    /// a playable race and a country drawn at random.
    /// </summary>
    private void SetEnemyInfo()
    {
        if (m_kReservedPVPUser != null && m_kReservedPVPUser.IsValidChar())
        {
            m_szEnemyRace = m_kReservedPVPUser.GetCharRace();
            m_szEnemyCountry = m_kReservedPVPUser.GetCharCountryCode();
            return;
        }
        if (BattleMode == eBattleMode.BATTLEMODE_FIGHT)
        {
            NEW_MAKECHAR_INFO fightinfo = TSingleton<GkCharManager>.Instance.GetFightUser().m_kMakeInfo;
            if (fightinfo.CharRace.Length > 0)
            {
                m_szEnemyRace = fightinfo.CharRace;
                m_szEnemyCountry = fightinfo.CharCountry;
                return;
            }
        }

        m_szEnemyRace = string.Empty;
        List<CHAR_RACEINFO> racelist = TSingleton<GkGameDataManager>.Instance.GetListAllData<CHAR_RACEINFO>(BradaRen.GkBaseData.eGameDataType.eGDT_CHAR_RACEINFO);
        if (racelist != null)
        {
            racelist = racelist.FindAll(race => race.CHOOSE > 0);
            if (racelist.Count > 0)
                m_szEnemyRace = racelist[UnityEngine.Random.Range(0, racelist.Count)].NAMEKEY;
        }
        if (m_szEnemyRace.Length == 0)
        {
            GkCharUser myuser = TSingleton<GkCharManager>.Instance.GetMyChar();
            m_szEnemyRace = (myuser != null) ? myuser.GetCharRace() : "Human";
        }
        m_szEnemyCountry = TSingleton<GkGameDataManager>.Instance.GetRandomNationalCode();
    }

    public void SetBattleStatus(bool bBattle)
    {
        m_bBattleStatus = bBattle;
    }

    public bool IsBattleStatus()
    {
        return m_bBattleStatus;
    }

    //---------------------------------------------------------------------
    // Frame

    /// <summary>
    /// While the battle status is off (before a PVP or wave start, after my death, on a lost
    /// connection) the rooms and skill effects stand still; dead characters, numbers and timers
    /// still go on.
    /// </summary>
    public void Update()
    {
        UpdateImpactSlowMotion();

        if (m_bBattleStatus)
        {
            foreach (GkBattleRoom battleroom in m_kBattleRoomDict.Values)
                battleroom.Update();
            m_kSkillEffect.Update();
        }

        ProcessReserveDeleteChar();

        for (int i = 0; i < m_kBattleDamageList.Count; i++)
            m_kBattleDamageList[i].Update();

        UpdateWaveRoundRequest();
    }

    public void LateUpdate()
    {
        if (m_bBattleStatus == false)
            return;
        for (int i = 0; i < m_kBattleCharList.Count; i++)
        {
            if (m_kBattleCharList[i].IsValidChar())
                m_kBattleCharList[i].LateUpdate();
        }
        m_kSkillEffect.LateUpdate();
    }

    //---------------------------------------------------------------------
    // Rooms

    /// <summary>
    /// Makes the room of an area. The area's own attributes give its kind (block, tree of life,
    /// trap, boss room) and its owner side (FORALLY areas are the ally side's); GkMapBase may set
    /// both again afterwards.
    /// </summary>
    public GkBattleRoom CreateBattleRoom(int areanum)
    {
        GkBattleRoom battleroom = null;
        if (m_kBattleRoomDict.TryGetValue(areanum, out battleroom) == false)
        {
            battleroom = new GkBattleRoom();
            m_kBattleRoomDict.Add(areanum, battleroom);
        }
        battleroom.Init();
        battleroom.SetAreaNum(areanum);
        if (areanum == TRANSIT_AREA_NUM)
            return battleroom;

        GkMapAreaInfo areainfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(areanum);
        if (areainfo != null)
        {
            if (areainfo.IsAreaATB(MapDefine.ATB_AREA_BLOCK))
                battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_BLOCK);
            else if (areainfo.IsAreaATB(MapDefine.ATB_AREA_LIFETREE))
                battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_LIFETREE);
            else if (areainfo.IsAreaATB(MapDefine.ATB_AREA_TRAP))
                battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_TRAP);
            else if (areainfo.IsAreaATB(MapDefine.ATB_AREA_BOSSROOM))
                battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_BOSS);

            battleroom.SetRoomAllyType(areainfo.IsAreaATB(MapDefine.ATB_AREA_FORALLY) ? eBattleCharType.ALLY : eBattleCharType.ENEMY);
            battleroom.SetCenterPos(areainfo.GetCenterPos());
        }
        GkMapBase mapinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
        if (mapinfo != null)
            battleroom.SetMapSize(mapinfo.GetAreaSize());
        return battleroom;
    }

    public GkBattleRoom GetBattleRoom(int areanum)
    {
        GkBattleRoom battleroom = null;
        m_kBattleRoomDict.TryGetValue(areanum, out battleroom);
        return battleroom;
    }

    /// <summary>
    /// The area of a side's tree of life, where its dead revive; without a tree, the area the side
    /// started in. 0 when the side has none.
    /// </summary>
    public int FindLifeAreaNum(eBattleCharType allytype)
    {
        foreach (GkBattleRoom battleroom in m_kBattleRoomDict.Values)
        {
            if (battleroom.GetAreaNum() != TRANSIT_AREA_NUM && battleroom.IsTreeArea(allytype))
                return battleroom.GetAreaNum();
        }
        return GetReservedAreaNum(allytype);
    }

    private int GetReservedAreaNum(eBattleCharType allytype)
    {
        return (allytype == eBattleCharType.ENEMY) ? m_nReservedPVPEnemyAreaNum : m_nReservedPVPAllyAreaNum;
    }

    /// <summary>
    /// Keeps a target position free of the characters in the area: when it overlaps one, up to
    /// three positions around the area centre are tried and the last one is used. They stay within
    /// the area: a small area (size 10, as the arena maps have) spreads them by half its size, so
    /// a character placed there is still in reach of the area's own fighters.
    /// </summary>
    public Vector3 GetSafePos(int areanum, Vector3 targetpos, float checkbound)
    {
        GkBattleRoom battleroom = GetBattleRoom(areanum);
        if (battleroom == null)
            return targetpos;
        Vector3 centerpos = battleroom.GetCenterPos();
        float spread = SAFE_POS_SPREAD;
        if (battleroom.GetMapSize() > 0.0f)
            spread = Mathf.Min(spread, battleroom.GetMapSize() / 2.0f);
        for (int i = 0; i < 3 && battleroom.IsSafePos(targetpos, checkbound) == false; i++)
        {
            targetpos.x = centerpos.x + UnityEngine.Random.Range(-spread, spread);
            targetpos.z = centerpos.z + UnityEngine.Random.Range(-spread, spread);
        }
        return targetpos;
    }

    /// <summary>
    /// A character that arrived in an area joins the area's room; the room starts the fight when
    /// both sides are in it.
    /// </summary>
    public void StartBattle(int nBattleID, int nBattleAreaNum)
    {
        GkBattleChar battlechar = GetBattleChar(nBattleID);
        GkBattleRoom battleroom = GetBattleRoom(nBattleAreaNum);
        if (battlechar == null || battleroom == null)
            return;
        battleroom.JoinBattleRoom(battlechar);
    }

    //---------------------------------------------------------------------
    // Characters

    public GkBattleChar GetBattleChar(int nBattleID)
    {
        GkBattleChar battlechar = null;
        m_kBattleCharDict.TryGetValue(nBattleID, out battlechar);
        return battlechar;
    }

    public GkBattleChar GetBattleCharByCharUnique(int charunique)
    {
        for (int i = 0; i < m_kBattleCharList.Count; i++)
        {
            if (m_kBattleCharList[i].GetBID() > 0 && m_kBattleCharList[i].GetCharUnique() == charunique)
                return m_kBattleCharList[i];
        }
        return null;
    }

    public int GetBattleCharCount()
    {
        return m_kBattleCharList.Count;
    }

    /// <summary>
    /// Characters made in this stage; new monsters take it as the offset of their unique and id.
    /// </summary>
    public int GetCharCreateCount()
    {
        return m_nCharCreateCount;
    }

    public void AddLoadCompleteCount(int count)
    {
        m_nLoadCompleteCount += count;
    }

    /// <summary>
    /// True once my character is there and every character made so far has loaded its model.
    /// </summary>
    public bool IsReadyAllBattleChar()
    {
        if (GetBattleChar(MY_BATTLE_ID) == null)
            return false;
        return m_nLoadCompleteCount >= m_kBattleCharList.Count;
    }

    private bool IsLivingChar(GkBattleChar battlechar)
    {
        return battlechar.IsValidChar() && battlechar.GetHP() > 0;
    }

    /// <summary>
    /// Living characters of the other side (not neutral ones).
    /// </summary>
    public int GetBattleEnemyCount()
    {
        int count = 0;
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.GetBattleCharType() == MyCharType || battlechar.GetBattleCharType() == eBattleCharType.NEUTRAL)
                continue;
            if (IsLivingChar(battlechar))
                count++;
        }
        return count;
    }

    public int GetAllyMonsterCount()
    {
        int count = 0;
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.IsUserChar() == false && battlechar.GetBattleCharType() == MyCharType && IsLivingChar(battlechar))
                count++;
        }
        return count;
    }

    public int GetEnemyMonsterCount()
    {
        int count = 0;
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.IsUserChar() || battlechar.GetBattleCharType() == MyCharType ||
                battlechar.GetBattleCharType() == eBattleCharType.NEUTRAL)
                continue;
            if (IsLivingChar(battlechar))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Makes the battle character of a GkCharBase, computes its stats and puts it in the room of
    /// its area (the transit room when the area has none).
    /// </summary>
    private GkBattleChar AddBattleChar(GkCharBase charbase, int areanum, eBattleCharType allytype, bool bBoss, bool bUser, int battleid, string aitype = null)
    {
        GkBattleChar battlechar = new GkBattleChar();
        battlechar.Init();
        battlechar.SetBattleCharInfo(battleid, allytype, bBoss, bUser, charbase.GetCharLevel());
        // Registered before SetCharBase: for my character it fills BattleAutoSkillDlg, which asks
        // for battle character 1.
        m_kBattleCharList.Add(battlechar);
        m_kBattleCharDict[battleid] = battlechar;
        battlechar.SetAreaNum(areanum);
        battlechar.SetCharBase(charbase);
        battlechar.CalcStat(false);
        // The action is set before the room is joined: a character the network moves (PVPAI) reports no position there.
        if (aitype != null && aitype.Length > 0)
            battlechar.SetBattleCharAction(aitype);

        GkBattleRoom battleroom = GetBattleRoom(areanum);
        if (battleroom == null)
            battleroom = GetBattleRoom(TRANSIT_AREA_NUM);
        if (battleroom != null)
            battleroom.JoinBattleRoom(battlechar);
        return battlechar;
    }

    private void SetFollower(GkBattleChar battlechar, int followid)
    {
        if (followid <= 0)
            return;
        battlechar.SetFollowID(followid);
        GkBattleChar leader = GetBattleChar(followid);
        if (leader != null)
            leader.AddFollower(battlechar.GetBID());
    }

    /// <summary>
    /// My own character, battle ID 1, as the commander of my side. It starts in the area my side
    /// was given (the map's start area for the ally side), which is returned.
    /// </summary>
    public int PrepareBattleAllyChar()
    {
        GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (mychar == null)
            return 0;

        int areanum = GetReservedAreaNum(MyCharType);
        if (areanum <= 0)
        {
            GkMapBase mapinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
            if (mapinfo != null)
                areanum = mapinfo.GetStartAreaNum();
        }

        GkBattleChar oldchar = GetBattleChar(MY_BATTLE_ID);
        if (oldchar != null)
            RemoveBattleChar(oldchar);

        AddBattleChar(mychar, areanum, MyCharType, true, true, MY_BATTLE_ID);
        return areanum;
    }

    /// <summary>
    /// A monster in an area. aitype is the action name (ATTACK, MOVING, WAITING, LORD, KING,
    /// FOLLOW, PVPAI...); followid makes it a follower of that battle character; bCallSafe keeps
    /// it from calling more monsters. Enemy monsters get the difficulty on their powers.
    /// </summary>
    public GkBattleChar PrepareBattleEnemyChar(GkCharMonster charmonster, int areanum, eBattleCharType allytype, bool bBoss, string aitype, int followid = 0, bool bCallSafe = false)
    {
        if (charmonster == null)
            return null;

        GkBattleChar battlechar = AddBattleChar(charmonster, areanum, allytype, bBoss, false, m_nNextBattleID++, aitype);
        m_nCharCreateCount++;
        SetFollower(battlechar, followid);
        if (bCallSafe || (m_bSafeMonsterCall && allytype != MyCharType))
            battlechar.SetCallSafe();
        if (allytype != MyCharType && Difficulty > 1)
            battlechar.IncreaseAbility((Difficulty - 1) * 100);
        return battlechar;
    }

    /// <summary>
    /// Another player's character (a friend, a duel clone, a PVP opponent, a wave partner).
    /// </summary>
    public GkBattleChar PrepareBattleUserChar(GkCharUser charuser, int areanum, eBattleCharType allytype, bool bBoss, string aitype, int followid)
    {
        if (charuser == null)
            return null;

        GkBattleChar battlechar = AddBattleChar(charuser, areanum, allytype, bBoss, true, m_nNextBattleID++, aitype);
        m_nCharCreateCount++;
        SetFollower(battlechar, followid);
        return battlechar;
    }

    /// <summary>
    /// The opponent of a duel, a PVP room or a stage-rank fight, in the area of its side: the duel
    /// clone, else the reserved player (moved by the network in PVP), else the reserved monsters.
    /// </summary>
    public void PrepareBattleFightUser()
    {
        eBattleCharType enemytype = m_eReservedPVPCharType;
        int areanum = GetReservedAreaNum(enemytype);
        if (areanum <= 0)
        {
            GkMapBase mapinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
            if (mapinfo != null)
                areanum = mapinfo.GetStartAreaNum();
        }

        if (BattleMode == eBattleMode.BATTLEMODE_FIGHT)
        {
            GkCharUser fightuser = TSingleton<GkCharManager>.Instance.CreateFightUser();
            if (fightuser != null)
            {
                // The clone's maximum HP and MP are reckoned from its copied stats now, as its model
                // does again when ready, so the recovery before the fight fills it.
                fightuser.SetMaxHPMP();
                PrepareBattleUserChar(fightuser, areanum, enemytype, true, "FIGHT", 0);
            }
            return;
        }

        if (m_kReservedPVPUser != null && m_kReservedPVPUser.IsValidChar())
        {
            GkCharUser clone = CreateUserClone(m_kReservedPVPUser);
            if (clone != null)
            {
                string aitype = (BattleMode == eBattleMode.BATTLEMODE_PVP) ? "PVPAI" : "FIGHT";
                PrepareBattleUserChar(clone, areanum, enemytype, true, aitype, 0);
            }
            return;
        }

        foreach (int charkind in m_kReservedPVPMonsterList)
            CreateBattleMonster(charkind, areanum, enemytype, true, "ATTACK");
    }

    /// <summary>
    /// A character of the character manager made from a data-only user (the reserved opponent, a
    /// wave partner), with its unique, stats, equipment, buffs and skills.
    /// </summary>
    private GkCharUser CreateUserClone(GkCharUser srcuser)
    {
        NEW_MAKECHAR_INFO makeinfo = new NEW_MAKECHAR_INFO();
        makeinfo.CharUnique = srcuser.GetCharUnique();
        makeinfo.CharID = srcuser.GetCharID();
        makeinfo.CharName = srcuser.GetCharName();
        makeinfo.CharLevel = srcuser.GetCharLevel();
        makeinfo.CharKind = srcuser.GetBasicInfo().m_nCharKind;
        makeinfo.CharRace = srcuser.GetCharRace();
        makeinfo.CharVocation = srcuser.GetCharVocation();
        makeinfo.CharCountry = srcuser.GetCharCountryCode();

        int charid = TSingleton<GkCharManager>.Instance.SetChar(makeinfo, true);
        GkCharUser clone = TSingleton<GkCharManager>.Instance.GetChar(charid) as GkCharUser;
        if (clone == null)
            return null;

        clone.GetStatInfo().Set(srcuser.GetStatInfo());
        clone.GetStatInfo().SetMaxHP(srcuser.GetMaxHP());
        clone.GetStatInfo().SetMaxMP(srcuser.GetMaxMP());
        clone.GetEquipInfo().Set(srcuser.GetEquipInfo());
        clone.CopyBuffInfo(srcuser.GetBuffList());
        clone.CalcBuffRate();
        clone.CopySkillInfo(srcuser.GetSkillListInfo());
        clone.CopyBattleAutoSkill(srcuser.GetBattleAutoSkillList());
        // GetPlayAge holds the age plus one, as SetPlayAge stores it.
        clone.SetPlayAge(srcuser.GetPlayAge() - 1);
        clone.SetVSTeam(srcuser.GetVSTeam1MonKind(), srcuser.GetVSTeam1Time(), srcuser.GetVSTeam2MonKind(), srcuser.GetVSTeam2Time());
        return clone;
    }

    /// <summary>
    /// A new monster of a kind in an area, made the way the map makes its area monsters (unique
    /// 110001 and id 2001 plus the create count), placed around the area centre.
    /// </summary>
    private GkBattleChar CreateBattleMonster(int charkind, int areanum, eBattleCharType allytype, bool bBoss, string aitype)
    {
        CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
        if (kindinfo == null)
            return null;
        CHAR_MONSTERINFO monsterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
        if (monsterinfo == null)
            return null;

        string country = BattleEnemyCountry();
        if (allytype == MyCharType)
        {
            GkCharUser myuser = TSingleton<GkCharManager>.Instance.GetMyChar();
            if (myuser != null)
                country = myuser.GetCharCountryCode();
        }

        int createcount = GetCharCreateCount();
        NEW_MAKECHAR_INFO makeinfo = new NEW_MAKECHAR_INFO();
        makeinfo.CharUnique = 110001 + createcount;
        makeinfo.CharID = 2001 + createcount;
        makeinfo.CharName = kindinfo.NAMEKEY;
        makeinfo.CharLevel = monsterinfo.BASELEVEL;
        makeinfo.CharKind = charkind;
        makeinfo.CharRace = "Monster";
        makeinfo.CharVocation = monsterinfo.VOCATION;
        makeinfo.CharCountry = country;

        int charid = TSingleton<GkCharManager>.Instance.SetChar(makeinfo, true);
        GkCharMonster charmonster = TSingleton<GkCharManager>.Instance.GetChar(charid) as GkCharMonster;
        if (charmonster == null)
            return null;

        Vector3 centerpos = TSingleton<GkMapManager>.Instance.GetAreaCenterPos(areanum);
        float areasize = TSingleton<GkMapManager>.Instance.GetCurrentMapAreaSize();
        GkBattleRoom battleroom = GetBattleRoom(areanum);
        if (battleroom != null)
        {
            centerpos = battleroom.GetCenterPos();
            areasize = battleroom.GetMapSize();
        }
        Vector3 spawnpos = centerpos;
        spawnpos.x += UnityEngine.Random.Range(-areasize / 4.0f, areasize / 4.0f);
        spawnpos.z += UnityEngine.Random.Range(-areasize / 4.0f, areasize / 4.0f);
        charmonster.SetReservePos(spawnpos.x, spawnpos.y, spawnpos.z);
        charmonster.SetMoveCenterPos(centerpos, areasize);
        TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_GENERATE1, spawnpos);

        return PrepareBattleEnemyChar(charmonster, areanum, allytype, bBoss, aitype);
    }

    /// <summary>
    /// Takes a character out of its room, the transit room and the lists, and resets it.
    /// </summary>
    private void RemoveBattleChar(GkBattleChar battlechar)
    {
        GkBattleRoom battleroom = GetBattleRoom(battlechar.GetAreaNum());
        if (battleroom != null)
            battleroom.LeaveBattleRoom(battlechar);
        // A commander leaving an area is put in the transit room; it is taken out of there too.
        GkBattleRoom transitroom = GetBattleRoom(TRANSIT_AREA_NUM);
        if (transitroom != null)
            transitroom.LeaveBattleRoom(battlechar);
        m_kBattleCharList.Remove(battlechar);
        m_kBattleCharDict.Remove(battlechar.GetBID());
    }

    /// <summary>
    /// A dead character is deleted on the next manager update, after the room loop it died in.
    /// </summary>
    public void ReserveDeleteChar(int areanum, int nBattleID)
    {
        foreach (int[] reserved in m_kReserveDeleteList)
        {
            if (reserved[1] == nBattleID)
                return;
        }
        m_kReserveDeleteList.Add(new int[] { areanum, nBattleID });
    }

    /// <summary>
    /// A reviving character plays its death and stays in its room until it revives. Any other is
    /// taken out of the battle and its own DeleteChar reports the loss (my character), frees the
    /// minimap marker and may leave a revived monster in the area it died in. In VS battles each
    /// death counts on the armies.
    /// </summary>
    private void ProcessReserveDeleteChar()
    {
        if (m_kReserveDeleteList.Count == 0)
            return;
        List<int[]> reservelist = new List<int[]>(m_kReserveDeleteList);
        m_kReserveDeleteList.Clear();

        foreach (int[] reserved in reservelist)
        {
            GkBattleChar battlechar = GetBattleChar(reserved[1]);
            if (battlechar == null)
                continue;

            if (IsBattleVSMode())
            {
                BattleVSStatusDlg vsdlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                if (vsdlg != null)
                    vsdlg.SetKilledChar(battlechar.GetBattleCharType(), battlechar.IsRevivalChar(), battlechar.GetExpReward());
            }

            if (battlechar.IsRevivalChar())
            {
                battlechar.DieChar();
                continue;
            }

            RemoveBattleChar(battlechar);
            battlechar.DeleteChar(reserved[0]);
        }
    }

    /// <summary>
    /// Recomputes the stats of the player characters after a level-up, equipment or item use;
    /// monsters do not change.
    /// </summary>
    public void ProcessCalcStat(bool bPotion)
    {
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.IsUserChar() && battlechar.GetCharBase() != null)
                battlechar.CalcStat(bPotion);
        }
    }

    /// <summary>
    /// Fills HP and MP of every character, before a PVP or VS start and outside dungeons.
    /// </summary>
    public void RecoverAllChar()
    {
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.IsValidChar() == false)
                continue;
            battlechar.SetHP(battlechar.GetMaxHP());
            battlechar.SetMP(battlechar.GetMaxMP());
        }
    }

    /// <summary>
    /// Beginners (below level 10) meet no monsters that call more monsters: every enemy made in
    /// this stage, now or later, has its calls used up.
    /// </summary>
    public void SetSafeMonsterCall()
    {
        m_bSafeMonsterCall = true;
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.GetBattleCharType() != MyCharType)
                battlechar.SetCallSafe();
        }
    }

    /// <summary>
    /// The nearest enemy in the attacker's room. It is also given to the attacker, so a network
    /// attack that named no target hits the one found.
    /// </summary>
    public GkBattleChar SearchAttackTarget(GkBattleChar pkBattleChar)
    {
        if (pkBattleChar == null)
            return null;
        GkBattleRoom battleroom = GetBattleRoom(pkBattleChar.GetAreaNum());
        if (battleroom == null)
            return null;
        GkBattleChar target = battleroom.FindAttackTarget(pkBattleChar);
        if (target != null && target.GetBID() != pkBattleChar.GetBattleTargetID())
            pkBattleChar.SetReserveBattleTarget(target);
        return target;
    }

    /// <summary>
    /// A character clicked in battle becomes my character's next target, when it is of the other
    /// side.
    /// </summary>
    public void SetReserveBattleTarget(int nBattleID)
    {
        GkBattleChar mychar = GetBattleChar(MY_BATTLE_ID);
        GkBattleChar target = GetBattleChar(nBattleID);
        if (mychar == null || target == null)
            return;
        if (target.GetBattleCharType() == mychar.GetBattleCharType())
            return;
        mychar.SetReserveBattleTarget(target);
    }

    public void SetMinimapSetting()
    {
        MiniMapDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MINIMAP_DLG) as MiniMapDlg;
        if (dlg == null)
            return;
        dlg.SetDungeonMapInfo();
        dlg.RefreshMonsterCount();
    }

    //---------------------------------------------------------------------
    // Skills, damage numbers, impact

    public void SkillAttackEffect(GkBattleCharSkill charskill, GkBattleChar pkAttacker, GkBattleChar pkTarget, int damage, bool critical, float delay)
    {
        if (charskill == null || charskill.SkillData == null || pkAttacker == null)
            return;
        m_kSkillEffect.SetSkillEffect(charskill, pkAttacker, pkTarget, damage, critical, delay);
    }

    public void AddRangeBullet(GkBattleSkillBullet kBullet)
    {
        if (kBullet != null)
            m_kSkillEffect.AddBullet(kBullet);
    }

    /// <summary>
    /// The reward skill chosen in BattleRewardDlg (or the bonus skill of BattleAutoSkillDlg) is
    /// cast by my character at its next attack, without cool time. It takes my own grade and level
    /// of the skill, or my vocation grade and a fifth of my level.
    /// </summary>
    public void SetUserRewardSkill(int skillid)
    {
        SKILL_INFO skilldata = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
        if (skilldata == null)
            return;

        GkBattleCharSkill rewardskill = new GkBattleCharSkill();
        rewardskill.SkillData = skilldata;
        GkCharUser myuser = TSingleton<GkCharManager>.Instance.GetMyChar();
        GkCharSkillInfo userskill = (myuser != null) ? myuser.GetSkillInfo(skillid) : null;
        if (userskill != null)
        {
            rewardskill.CharSkill.Set(userskill);
        }
        else
        {
            rewardskill.CharSkill.m_nSkillID = skillid;
            rewardskill.CharSkill.m_nGrade = (myuser != null) ? myuser.GetVocGrade() : 0;
            rewardskill.CharSkill.m_nLevel = (myuser != null) ? Math.Max(1, myuser.GetCharLevel() / 5) : 1;
        }
        rewardskill.CharSkill.m_nCoolTime = 0;
        rewardskill.InitCoolTime();
        m_kUserRewardSkill = rewardskill;

        GkBattleChar mychar = GetBattleChar(MY_BATTLE_ID);
        if (mychar != null)
            mychar.SetReadyRewardSkill();
    }

    public GkBattleCharSkill GetUserRewardSkill()
    {
        return m_kUserRewardSkill;
    }

    /// <summary>
    /// A floating number over a character: damage (negative) or healing (positive).
    /// </summary>
    public void PushBattleDamageCount(GkBattleChar pkTarget, int nValue)
    {
        if (pkTarget == null || nValue == 0 || pkTarget.GetCharBase() == null)
            return;
        GkBattleDamage battledamage = null;
        for (int i = 0; i < m_kBattleDamageList.Count; i++)
        {
            if (m_kBattleDamageList[i].IsSetData() == false)
            {
                battledamage = m_kBattleDamageList[i];
                break;
            }
        }
        if (battledamage == null)
        {
            battledamage = new GkBattleDamage();
            battledamage.Init();
            battledamage.CreateDamageEffect(m_kBattleDamageList.Count, GetDamageRoot(), GetDamageEffect());
            m_kBattleDamageList.Add(battledamage);
        }
        battledamage.SetBattleCharDamage(pkTarget, nValue);
    }

    public void PushBattleDamageCount(int nBattleID, int nValue)
    {
        PushBattleDamageCount(GetBattleChar(nBattleID), nValue);
    }

    public GameObject GetDamageRoot()
    {
        if (m_goDamageRoot == null)
            m_goDamageRoot = new GameObject("BattleDamageRoot");
        return m_goDamageRoot;
    }

    /// <summary>
    /// The template of the floating numbers, the HitCount prefab.
    /// </summary>
    public GameObject GetDamageEffect()
    {
        if (m_goDamageEffect == null)
        {
            m_goDamageEffect = Resources.Load("Prefabs/HitCount") as GameObject;
            if (m_goDamageEffect != null && m_goDamageEffect.GetComponent<HitCount>() == null)
                m_goDamageEffect.AddComponent<HitCount>();
        }
        return m_goDamageEffect;
    }

    /// <summary>
    /// The MP my character drained from a killed enemy flies from the enemy to the killer.
    /// </summary>
    public void PushBattleDropMana(GkBattleChar pkDeadChar, GkBattleChar pkAttacker, int manacount)
    {
        if (pkDeadChar == null || pkAttacker == null)
            return;
        if (m_goDropMana == null)
        {
            m_goDropMana = Resources.Load("Prefabs/DropMana") as GameObject;
            if (m_goDropMana != null && m_goDropMana.GetComponent<DropMana>() == null)
                m_goDropMana.AddComponent<DropMana>();
        }
        if (m_goDropMana == null)
            return;
        GameObject manaobj = GameObject.Instantiate(m_goDropMana) as GameObject;
        if (manaobj == null)
            return;
        manaobj.transform.parent = GetDamageRoot().transform;
        manaobj.transform.position = pkDeadChar.GetHeadPosition();
        DropMana dropmana = manaobj.GetComponent<DropMana>();
        if (dropmana != null)
            dropmana.SetManaCount(manacount, pkAttacker);
    }

    /// <summary>
    /// A heavy hit freezes the game for a moment: after skip seconds of game time, time runs at 5%
    /// for a short real-time hold, then the camera shakes.
    /// </summary>
    public void SetImpactSlowMotion(float fSkip)
    {
        if (m_bImpactReserved || m_fImpactEndRealTime > 0.0f)
            return;
        m_bImpactReserved = true;
        m_fImpactStartTime = Time.time + Mathf.Max(0.0f, fSkip);
    }

    private void UpdateImpactSlowMotion()
    {
        if (m_bImpactReserved && Time.time >= m_fImpactStartTime)
        {
            m_bImpactReserved = false;
            Time.timeScale = IMPACT_TIME_SCALE;
            m_fImpactEndRealTime = Time.unscaledTime + IMPACT_HOLD_TIME;
        }
        if (m_fImpactEndRealTime > 0.0f && Time.unscaledTime >= m_fImpactEndRealTime)
        {
            m_fImpactEndRealTime = 0.0f;
            Time.timeScale = 1.0f;
            TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraShake2");
        }
    }

    //---------------------------------------------------------------------
    // Kills, clears and rewards

    public void AddEnemyKillCount(int count) { m_nEnemyKillCount += count; }
    public void SetEnemyKillCount(int count) { m_nEnemyKillCount = count; }
    public int GetEnemyKillCount() { return m_nEnemyKillCount; }

    public void SetBattleSeed(int seed) { m_nBattleSeed = seed; }
    public int GetBattleSeed() { return m_nBattleSeed; }

    public void SetCrazyModeGage(int gage) { m_nCrazyModeGage = gage; }
    public float GetCrazyModeGage() { return m_nCrazyModeGage; }

    /// <summary>
    /// Set when the dungeon was entered while its boss is away (it comes back after a while); the
    /// boss room is then cleared without a boss.
    /// </summary>
    public void SetBossRegen(bool bRegen)
    {
        m_bBossRegen = bRegen;
    }

    /// <summary>
    /// An area of the dungeon is cleared.
    /// </summary>
    public void SetDungeonClear()
    {
        BattleRewardDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
        if (dlg != null && dlg.IsShow())
            dlg.ShowStageClear();
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_STAGECLEAR");
    }

    /// <summary>
    /// The boss room is cleared: the map counts as cleared once (the server gives the clear
    /// rewards through MAPCLEAR_UPDATE) and the rewards of the map are shown.
    /// </summary>
    public void SetBossClear()
    {
        if (m_bBossRegen)
        {
            SetDungeonClear();
            return;
        }
        if (m_bBossClear)
            return;
        m_bBossClear = true;

        BattleRewardDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
        if (dlg != null && dlg.IsShow())
            dlg.ShowBossClear();
        SendPacketMapClearInfo(0, 1);
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BOSSCLEAR");
    }

    /// <summary>
    /// Reports one try of the current map: died (ndie 1) or cleared (nclear 1).
    /// </summary>
    public void SendPacketMapClearInfo(int ndie, int nclear)
    {
        int mapindex = TSingleton<GkMapManager>.Instance.GetCurrentMapIndex();
        if (mapindex <= 0)
            return;
        SOCKET_MAPCLEAR_UPDATE_REQ packet = new SOCKET_MAPCLEAR_UPDATE_REQ();
        packet.mapindex = mapindex;
        packet.ntry = 1;
        packet.ndie = ndie;
        packet.nclear = nclear;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_MAPCLEAR_UPDATE_REQ, packet);
    }

    /// <summary>
    /// The VS reward of a map: DROPRATE is the exp bonus in twentieths, ITEMREWARD1/2 and
    /// KEYREWARD ("unique+count") the two items and the key.
    /// </summary>
    public void SetVSRewardInfo(MAP_INFO mapinfo)
    {
        m_nVSBonusRate = 0;
        for (int i = 0; i < m_nVSBonusItemUnique.Length; i++)
        {
            m_nVSBonusItemUnique[i] = 0;
            m_nVSBonusItemNum[i] = 0;
        }
        if (mapinfo == null)
            return;
        m_nVSBonusRate = mapinfo.DROPRATE;
        GkMapGroupInfo.ParseReward(mapinfo.ITEMREWARD1, out m_nVSBonusItemUnique[0], out m_nVSBonusItemNum[0]);
        GkMapGroupInfo.ParseReward(mapinfo.ITEMREWARD2, out m_nVSBonusItemUnique[1], out m_nVSBonusItemNum[1]);
        GkMapGroupInfo.ParseReward(mapinfo.KEYREWARD, out m_nVSBonusItemUnique[2], out m_nVSBonusItemNum[2]);
    }

    public void GetVSRewardInfo(ref int nBonusRate, ref int[] nBonusItemUnique, ref int[] nBonusItemNum)
    {
        nBonusRate = m_nVSBonusRate;
        for (int i = 0; i < m_nVSBonusItemUnique.Length; i++)
        {
            if (nBonusItemUnique != null && i < nBonusItemUnique.Length)
                nBonusItemUnique[i] = m_nVSBonusItemUnique[i];
            if (nBonusItemNum != null && i < nBonusItemNum.Length)
                nBonusItemNum[i] = m_nVSBonusItemNum[i];
        }
    }

    //---------------------------------------------------------------------
    // PVP, duel, stage rank

    public void SetPVPRoomID(int roomid) { m_nPVPRoomID = roomid; }
    public int GetPVPRoomID() { return m_nPVPRoomID; }

    /// <summary>
    /// The data-only opponent that the match packets fill before PrepareBattleFightUser makes it.
    /// </summary>
    public GkCharUser GetReservedPVPUser()
    {
        if (m_kReservedPVPUser == null)
        {
            m_kReservedPVPUser = new GkCharUser();
            m_kReservedPVPUser.Init();
        }
        return m_kReservedPVPUser;
    }

    public void SetReservedPVPCharType(eBattleCharType allytype)
    {
        m_eReservedPVPCharType = allytype;
    }

    /// <summary>
    /// The opponent monsters of a stage-rank fight: the char kinds in the map's DROPINFO, joined
    /// by "+".
    /// </summary>
    public void SetReservedPVPMonster(string monsterlist)
    {
        m_kReservedPVPMonsterList.Clear();
        if (monsterlist == null || monsterlist.Length == 0)
            return;
        foreach (string kind in monsterlist.Split(CharDefine.RewardSeperator, StringSplitOptions.RemoveEmptyEntries))
        {
            int charkind = 0;
            if (int.TryParse(kind, out charkind) && charkind > 0)
                m_kReservedPVPMonsterList.Add(charkind);
        }
    }

    public void SetReservedPVPAllyAreaNum(int areanum) { m_nReservedPVPAllyAreaNum = areanum; }
    public void SetReservedPVPEnemyAreaNum(int areanum) { m_nReservedPVPEnemyAreaNum = areanum; }

    /// <summary>
    /// HP of my side, the army of a stage-rank fight.
    /// </summary>
    public int GetReservedPVPAllyHP()
    {
        return GetSideHP(MyCharType);
    }

    public int GetReservedPVPEnemyHP()
    {
        return GetSideHP(GetOtherSide(MyCharType));
    }

    private int GetSideHP(eBattleCharType allytype)
    {
        int hp = 0;
        foreach (GkBattleChar battlechar in m_kBattleCharList)
        {
            if (battlechar.GetBattleCharType() == allytype && IsLivingChar(battlechar))
                hp += battlechar.GetHP();
        }
        return hp;
    }

    //---------------------------------------------------------------------
    // Wave battle
    //
    // The join packet's character list (clist): records split by "|", fields by ",":
    //   cuid,ready,slot,country,vocation,name,killcount
    // The clear packet's monster list (monlist): records "charkind,count[,areanum]" split by "|";
    // without an area the monsters go to the areas of the other side.

    public void SetWaveRoomID(int roomid)
    {
        m_nWaveRoomID = roomid;
    }

    /// <summary>
    /// Room id from the join (0 keeps it) and the current round. A new round answers any pending
    /// round request.
    /// </summary>
    public void SetWaveRound(int roomid, int round)
    {
        if (roomid > 0)
            m_nWaveRoomID = roomid;
        if (round != m_nWaveRound)
            m_fWaveRoundRequestTime = 0.0f;
        m_nWaveRound = round;
    }

    public int GetWaveRound()
    {
        return m_nWaveRound;
    }

    /// <summary>
    /// round: the round that started (0 for none); requesttime: the game time at which the next
    /// round is asked for by itself when no one asked before (0 stops it).
    /// </summary>
    public void SetWaveRoundRequest(int round, float requesttime)
    {
        if (round > 0)
            m_nWaveRound = round;
        m_fWaveRoundRequestTime = requesttime;
    }

    private void UpdateWaveRoundRequest()
    {
        if (m_fWaveRoundRequestTime <= 0.0f || Time.time < m_fWaveRoundRequestTime)
            return;
        m_fWaveRoundRequestTime = 0.0f;

        int nextround = m_nWaveRound + 1;
        if (TSingleton<GkGameDataManager>.Instance.GetBattleWaveInfo(nextround.ToString()) == null)
            return;
        GkWaveCharInfo mychar = GetWaveCharInfo(TSingleton<GameClient>.Instance.CharUnique);

        SOCKET_WAVE_ROUND_REQ packet = new SOCKET_WAVE_ROUND_REQ();
        packet.round = nextround;
        packet.kcount = (mychar != null) ? mychar.nKillCount : 0;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_WAVE_ROUND_REQ, packet);
    }

    public void SetWaveCharInfo(string clist)
    {
        m_kWaveCharList.Clear();
        if (clist == null || clist.Length == 0)
            return;
        foreach (string record in clist.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = record.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
            if (fields.Length < 7)
                continue;
            GkWaveCharInfo info = new GkWaveCharInfo();
            if (int.TryParse(fields[0], out info.nCharUnique) == false || int.TryParse(fields[1], out info.nReady) == false ||
                int.TryParse(fields[2], out info.nSlot) == false)
                continue;
            info.szCountry = fields[3];
            info.szVocation = fields[4];
            info.szName = fields[5];
            int.TryParse(fields[6], out info.nKillCount);
            m_kWaveCharList.Add(info);
        }
    }

    public List<GkWaveCharInfo> GetWaveCharList()
    {
        return m_kWaveCharList;
    }

    public GkWaveCharInfo GetWaveCharInfo(int charunique)
    {
        return m_kWaveCharList.Find(info => info.nCharUnique == charunique);
    }

    /// <summary>
    /// The data-only user of a wave partner, filled by the ready packet before
    /// PrepareBattleWaveUser makes it.
    /// </summary>
    public GkCharUser GetWaveUser(int charunique)
    {
        GkCharUser waveuser = null;
        if (m_kWaveUserDict.TryGetValue(charunique, out waveuser) == false)
        {
            waveuser = new GkCharUser();
            waveuser.Init();
            m_kWaveUserDict.Add(charunique, waveuser);
        }
        return waveuser;
    }

    /// <summary>
    /// A wave partner is on my side and moved by the network.
    /// </summary>
    public void PrepareBattleWaveUser(int charunique, int areanum)
    {
        GkCharUser waveuser = null;
        if (m_kWaveUserDict.TryGetValue(charunique, out waveuser) == false || waveuser.IsValidChar() == false)
            return;
        if (GetBattleCharByCharUnique(charunique) != null)
            return;
        GkCharUser clone = CreateUserClone(waveuser);
        if (clone != null)
            PrepareBattleUserChar(clone, areanum, MyCharType, true, "PVPAI", 0);
    }

    public void ReadyWaveChar(int charunique, int ready, int areanum)
    {
        GkWaveCharInfo info = GetWaveCharInfo(charunique);
        if (info == null)
            return;
        info.nReady = ready;
        BattleWaveStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) as BattleWaveStatusDlg;
        if (dlg != null)
            dlg.RefreshWaveCharStatus(true);
    }

    /// <summary>
    /// A partner left the room: its entry and its character go, and the area it was in gets its
    /// new controller.
    /// </summary>
    public void DelWaveChar(int charunique, int areanum, int controlunique)
    {
        m_kWaveCharList.RemoveAll(info => info.nCharUnique == charunique);
        m_kWaveUserDict.Remove(charunique);

        GkBattleChar battlechar = GetBattleCharByCharUnique(charunique);
        if (battlechar != null && battlechar.GetBID() != MY_BATTLE_ID)
        {
            GkCharBase charbase = battlechar.GetCharBase();
            RemoveBattleChar(battlechar);
            battlechar.Init();
            if (charbase != null)
                TSingleton<GkCharManager>.Instance.DeleteChar(charbase.GetID());
        }
        SetWaveControl(areanum, controlunique, true);
    }

    /// <summary>
    /// Which client drives the monsters of an area (the character unique of its controller).
    /// </summary>
    public void SetWaveControl(int areanum, int controlunique, bool bFromUser)
    {
        if (areanum <= 0)
            return;
        GkBattleRoom battleroom = GetBattleRoom(areanum);
        if (battleroom != null)
            battleroom.SetControlUnique(controlunique, bFromUser);
    }

    public void AddWaveCharKillCount(int charunique, int count)
    {
        UpdateWaveMonsterCount(count);
        GkWaveCharInfo info = GetWaveCharInfo(charunique);
        if (info == null)
            return;
        info.nKillCount += count;
        RefreshWaveKillCount(charunique);
    }

    public void SyncWaveCharKillCount(int charunique, int killcount)
    {
        GkWaveCharInfo info = GetWaveCharInfo(charunique);
        if (info == null)
            return;
        info.nKillCount = killcount;
        RefreshWaveKillCount(charunique);
    }

    private void RefreshWaveKillCount(int charunique)
    {
        BattleWaveStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) as BattleWaveStatusDlg;
        if (dlg != null)
            dlg.SetUserKillNum(charunique);
    }

    /// <summary>
    /// count monsters of the wave are gone (a negative count adds new ones).
    /// </summary>
    public void UpdateWaveMonsterCount(int count)
    {
        m_nWaveMonsterCount = Math.Max(0, m_nWaveMonsterCount - count);
        BattleWaveStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) as BattleWaveStatusDlg;
        if (dlg != null)
            dlg.SetMonsterCount();
    }

    public int GetWaveMonsterCount()
    {
        return m_nWaveMonsterCount;
    }

    /// <summary>
    /// The monsters of the current round (BATTLE_WAVEINFO: four kinds with their counts), in the
    /// areas of the other side. They count on the remaining monsters.
    /// </summary>
    public void PrepareBattleWaveMonster()
    {
        BATTLE_WAVEINFO waveinfo = TSingleton<GkGameDataManager>.Instance.GetBattleWaveInfo(m_nWaveRound.ToString());
        if (waveinfo == null)
            return;
        int count = 0;
        count += CreateWaveMonster(waveinfo.MONKIND1, waveinfo.MONNUM1, 0);
        count += CreateWaveMonster(waveinfo.MONKIND2, waveinfo.MONNUM2, 0);
        count += CreateWaveMonster(waveinfo.MONKIND3, waveinfo.MONNUM3, 0);
        count += CreateWaveMonster(waveinfo.MONKIND4, waveinfo.MONNUM4, 0);
        UpdateWaveMonsterCount(-count);
    }

    /// <summary>
    /// More monsters sent when an area is cleared; returns how many were made.
    /// </summary>
    public int AddWaveMonster(string monlist)
    {
        int count = 0;
        if (monlist == null || monlist.Length == 0)
            return 0;
        foreach (string record in monlist.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = record.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
            int charkind = 0;
            int monnum = 0;
            int areanum = 0;
            if (fields.Length < 2 || int.TryParse(fields[0], out charkind) == false || int.TryParse(fields[1], out monnum) == false)
                continue;
            if (fields.Length > 2)
                int.TryParse(fields[2], out areanum);
            count += CreateWaveMonster(charkind, monnum, areanum);
        }
        return count;
    }

    /// <summary>
    /// Monsters of one kind; without an area they are spread over the areas owned by the other
    /// side (over all areas when it owns none).
    /// </summary>
    private int CreateWaveMonster(int charkind, int monnum, int areanum)
    {
        if (charkind <= 0 || monnum <= 0)
            return 0;
        eBattleCharType enemytype = GetOtherSide(MyCharType);
        List<int> arealist = new List<int>();
        if (areanum > 0)
        {
            arealist.Add(areanum);
        }
        else
        {
            foreach (GkBattleRoom battleroom in m_kBattleRoomDict.Values)
            {
                if (battleroom.GetAreaNum() != TRANSIT_AREA_NUM && battleroom.GetRoomAllyType() == enemytype)
                    arealist.Add(battleroom.GetAreaNum());
            }
            if (arealist.Count == 0)
            {
                foreach (GkBattleRoom battleroom in m_kBattleRoomDict.Values)
                {
                    if (battleroom.GetAreaNum() != TRANSIT_AREA_NUM)
                        arealist.Add(battleroom.GetAreaNum());
                }
            }
            if (arealist.Count == 0)
                return 0;
        }

        int count = 0;
        for (int i = 0; i < monnum; i++)
        {
            if (CreateBattleMonster(charkind, arealist[i % arealist.Count], enemytype, true, "ATTACK") != null)
                count++;
        }
        return count;
    }
}
