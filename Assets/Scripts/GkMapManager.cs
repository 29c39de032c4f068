/*
 * Holds the singleton state for the map now loaded, plus the per-map progress data kept across
 * loads: group lists built from game data, clear records parsed from server strings, and ranking
 * data forwarded to GkMapRankInfo. LoadMapInfo picks the target map, reuses or creates the
 * GkMapBase and loads its bundles. Update then polls CompleteLoadMap until the camera, spawn
 * position and reserved character creations are in place, shows the area-name notice once and
 * retries the audio listener. SetMapMoveArea and MoveCameraTarget set m_bMovingArea, and Update
 * watches character 1 until it is close enough to start the area battle through GoToAreaBattle.
 * Initialize is meant to run at login to reset the cached data before the lookups are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ObvaTec;
using GAME;
using RenbeRia;
using SPSound;
using PrivaRa;
using BradaRen;

//---------------------------------------------------------------------
/// <summary>
/// 맵정보 관리 Class
/// </summary>
public class GkMapManager : TSingleton<GkMapManager>
{
    // 시설프 국가전 정보(GROUPNUM, INFO)
    private Dictionary<int, List<GkMapGroupInfo>> m_kGroupMapInfo = null;
    /// <summary>
    /// Used as the out target of TryGetValue in GetGroupMapList, so after a lookup this field
    /// refers to the live list stored in m_kGroupMapInfo for that group, not to a separate copy.
    /// </summary>
    private List<GkMapGroupInfo> m_kTempGroupMapList = null;
    // 시설별 CLEAR INFO(MAPINDEX, INFO)
    private GkMapClearInfo m_kMapClearInfo = null;
    // 시설프 클리어 정보(-1:원정정보 수신시도) 
    private List<int> m_kGroupClearSetInfo = null;

    // 시설프 국가전 랭킹 정보(GROUP, RANKINFO)
    private GkMapRankInfo m_kMapRankInfo = null;

    // 맵Info
    private GkMapBase m_pkCurrentMap = null;
    // 맵Load 했는지
    private bool m_bLoadMap = false;
    // 맵Load 끝났는지
    private bool m_bLoadCompleted = false;
    // 맵이름 Notice감
    private bool m_bShowAreaName = false;
    // 맵내 AudioListener 위치 설정여부
    private bool m_bAudioListener = false;
    // 맵Camera    
    private Camera mainCamera = null;
    /// <summary>
    /// Added to the "Main Camera" object by FindMainCamera and cleared by LoadMapInfo, so it is
    /// null between a load request and the first CompleteLoadMap pass. It also stays null in the
    /// lobby scene. Every camera helper below returns early or does nothing while it is null.
    /// </summary>
    private MapCameraController cameraContoller = null;
    /// <summary>
    /// Spawn marker found by FindCharPos. CompleteLoadMap only calls FindCharPos while this is
    /// null, and LoadMapInfo resets it so each load searches again.
    /// </summary>
    private GameObject CharPos = null;

    // BATTLEROOM
    private int m_nTargetMapIndex = 0;

    // LAST VILLAGE POS
    private Vector3 m_kLastVillagePos = Vector3.zero;
    /// <summary>
    /// Set only by SaveLastVillagePos. When true, FindCharPos places the character at
    /// m_kLastVillagePos instead of at a random CharPos marker in the village.
    /// </summary>
    private bool m_bSavedLastPos = false;

    // CameraMoving
    private bool m_bMovingArea = false;

    //---------------------------------------------------------------------
    private GkMapManager()
    {
        // The containers are created once here. Initialize and the loaders clear and refill the
        // same objects instead of replacing them, so references handed out earlier, for example by
        // GetMapClearInfo, stay attached to live data.
        m_kGroupMapInfo = new Dictionary<int, List<GkMapGroupInfo>>();
        m_kTempGroupMapList = new List<GkMapGroupInfo>();
        m_kMapClearInfo = new GkMapClearInfo();
        m_kGroupClearSetInfo = new List<int>();
        m_kMapRankInfo = new GkMapRankInfo();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Login하고 맵초기화
    /// </summary>
    public bool Initialize()
    {
        // The group map dictionary is cleared before the temp list. The temp list may still refer
        // to one of the dictionary's lists, so clearing it only empties a list the dictionary no
        // longer holds.
        m_kGroupMapInfo.Clear();
        m_kTempGroupMapList.Clear();
        m_kMapClearInfo.Init();
        m_kGroupClearSetInfo.Clear();
        m_kMapRankInfo.Init();
        // Dropping the map object makes the next CreateMapInfo build a fresh GkMapBase instead of
        // reusing the previous session's one. Camera references are not reset here; LoadMapInfo
        // resets them.
        m_pkCurrentMap = null;
        m_bLoadMap = false;
        m_bLoadCompleted = false;
        m_bShowAreaName = false;
        m_bAudioListener = false;

        // A zero target makes LoadMapInfo fall back to map 1 and makes CheckEnterBattleMap look up
        // map 0 when it is also passed 0.
        m_nTargetMapIndex = 0;
        m_kLastVillagePos = Vector3.zero;
        m_bSavedLastPos = false;
        m_bMovingArea = false;
        return true;
    }

    //---------------------------------------------------------------------
    public void Start()
    {
    }

    //---------------------------------------------------------------------
    public void Update()
    {
        // CompleteLoadMap is polled every frame until it sets m_bLoadCompleted. While no bundle
        // load has been started (m_bLoadMap false), the call returns without changing anything.
        if( !m_bLoadCompleted )
        {
            CompleteLoadMap();
        }

        // The area-name notice is shown once per load. It waits until the camera controller
        // exists, is no longer positioning itself (IsControlPos false) and the loading page is
        // gone. The flag is set even when the dialog cannot be found, so a missing dialog is not
        // retried until LoadMapInfo clears the flag.
        if( !m_bShowAreaName && cameraContoller != null && !cameraContoller.IsControlPos() &&
            !GkUIManager.Instance.IsShowLoadingPage() )
        {
            MapNoticeAreaDlg dlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_MAPNOTICEAREA_DLG)
                as MapNoticeAreaDlg;
            if( dlg != null )
            {
                dlg.SetAreaName(m_pkCurrentMap.GetMapName());
            }
            m_bShowAreaName = true;
        }

        // SetAudioListener keeps retrying each frame until the sound manager accepts the camera.
        // In the lobby scene FindMainCamera sets this flag directly, which stops the retries there
        // because no camera is stored.
        if( !m_bAudioListener )
        {
            SetAudioListener();
        }

        // 맵 이동
        if( m_bMovingArea ) // 맵 이동중
        {
            // Arrival check for an area move. Battle starts when the area move has ended, or when
            // no further move is queued and the character is within a threshold distance of its
            // move target.
            GkCharUser pkChar = GkCharManager.Instance.GetChar(1) as GkCharUser;
            if( pkChar != null )
            {
                bool bfightmode = false;
                // A finished area move always starts the battle. The distance test below runs only
                // while the area move is still active and no next move is queued.
                if( !pkChar.GetCharMove().IsAreaMoving() )
                {
                    bfightmode = true;
                }
                else if( !pkChar.GetCharMove().IsNextMove() )
                {
                    int enemycount = 0;
                    // Default arrival radius, used when the current area's battle room is missing
                    // or has no enemies.
                    float targetdist = 10f;
                    GkBattleRoom pkBattleRoom = GkBattleManager.Instance.GetBattleRoom(
                        m_pkCurrentMap.GetCurrentAreaNum());
                    if (pkBattleRoom != null)
                    {
                        enemycount = pkBattleRoom.GetEnemyCharCount(GkBattleManager.MyCharType);
                        if( enemycount > 0 ) // 적이 있으면 
                        {
                            // With enemies present, the radius scales with the area, so the fight
                            // starts farther out. GetAreaSize is divided as an integer before it
                            // becomes a float: size 60 gives 20, and size 62 also gives 20.
                            targetdist = m_pkCurrentMap.GetAreaSize() / 3;
                        }
                    }
                    // The start area overrides both earlier values with a tight radius of 5, even
                    // when enemies are present.
                    if( m_pkCurrentMap.IsStartAreaNum() )
                    {
                        targetdist = 5f;
                    }
                    if( pkChar.GetCharMove().GetTargetDistance() < targetdist )
                    {
                        bfightmode = true;
                    }
                }

                if( bfightmode )
                { // 전투 씬으로 이동
                    // The character is stopped before the battle starts. GoToAreaBattle clears
                    // m_bMovingArea, so this branch fires only once per move.
                    pkChar.GetCharMove().MoveStop(true, true);
                    GoToAreaBattle(m_pkCurrentMap.GetCurrentAreaNum());
                }
            }
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당GroupNum의 List를 가져옴
    /// </summary>
    public List<GkMapGroupInfo> GetGroupMapList(int groupnum)
    {
        // 해당 groupnum 없으면 
        if( !m_kGroupMapInfo.ContainsKey(groupnum) )
        {
            // An unknown group returns null rather than an empty list. AddGroupMapInfo relies on
            // this to know when it must create the group's list.
            return null;
        }
        // The list returned is the one stored in the dictionary, so callers that add to it change
        // the cached group data directly.
        if( !m_kGroupMapInfo.TryGetValue(groupnum, out m_kTempGroupMapList) )
        {
            return null;
        }
        return m_kTempGroupMapList;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재 맵groupnum에 해당하는 track에  해당 맵의 Info를 리턴
    /// </summary>
    public GkMapGroupInfo GetCurrentMapGroupInfo()
    {
        // Linear search through the current map's group list for the entry whose nMapIndex equals
        // the current map index. The result is null when no map is loaded, the group is unknown or
        // no entry matches.
        if( m_pkCurrentMap == null )
        {
            return null;
        }
        int groupnum = m_pkCurrentMap.GetGroupNum();
        // 해당 groupnum 없으면 
        if( !m_kGroupMapInfo.ContainsKey(groupnum) )
        {
            return null;
        }
        for( int ii = 0; ii < m_kGroupMapInfo[groupnum].Count; ii++ )
        {
            // mapindex 갔은 인포를 찾는다.
            if( m_pkCurrentMap.GetMapIndex() == m_kGroupMapInfo[groupnum][ii].nMapIndex )
            {
                return m_kGroupMapInfo[groupnum][ii];
            }
        }
        return null;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 전달받은 MAPINFO로 국가전 인포를 가져옴
    /// </summary>
    public GkMapGroupInfo GetMapGroupInfo(MAP_INFO mapinfo)
    {
        // Same search as GetCurrentMapGroupInfo, but keyed by the GROUPNUM and MAPINDEX of the
        // given MAP_INFO, and it skips null entries in the list.
        if( mapinfo == null )
        {
            return null;
        }
        // 해당 groupnum 없으면 
        if( !m_kGroupMapInfo.ContainsKey(mapinfo.GROUPNUM) )
        {
            return null;
        }
        for( int ii = 0; ii < m_kGroupMapInfo[mapinfo.GROUPNUM].Count; ii++ )
        {
            if( m_kGroupMapInfo[mapinfo.GROUPNUM][ii] == null )
            {
                continue;
            }
            // mapindex 갔은 인포를 찾는다.
            if( m_kGroupMapInfo[mapinfo.GROUPNUM][ii].nMapIndex == mapinfo.MAPINDEX )
            {
                return m_kGroupMapInfo[mapinfo.GROUPNUM][ii];
            }
        }
        return null;
    }

    //---------------------------------------------------------------------
    private void AddGroupMapInfo(int groupnum, GkMapGroupInfo pkinfo)
    {
        // The first info for a group creates that group's list. Later infos are appended through
        // the live list returned by GetGroupMapList unless List.Contains already reports them
        // present.
        List<GkMapGroupInfo> groupmapinfo = GetGroupMapList(groupnum);
        if( groupmapinfo == null )
        {
            List<GkMapGroupInfo> addlist = new List<GkMapGroupInfo>();
            addlist.Add(pkinfo);
            m_kGroupMapInfo.Add(groupnum, addlist);
        }
        else
        {
            // 이미 있으면 추가 안함
            if( !groupmapinfo.Contains(pkinfo) )
            {
                groupmapinfo.Add(pkinfo);
            }
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 파일읽어들여서 각 정보들 Set
    /// </summary>
    public void SetGroupMapInfo()
    {
        // Scratch list passed by ref to GetMapAreaInfo for every map, so one list is reused across
        // the whole scan instead of allocating per map.
        List<MAP_AREAINFO> pkMapAreas = new List<MAP_AREAINFO>();
        Dictionary<string, GkBaseData> mapdict = TSingleton<GkGameDataManager>.Instance
            .GetAllData(GkBaseData.eGameDataType.eGDT_MAP_INFO);
        foreach( GkBaseData data in mapdict.Values )
        {
            MAP_INFO mapinfo = data as MAP_INFO;
            if( mapinfo == null )
            {
                // A value that is not a MAP_INFO ends the whole scan, so later maps in the
                // dictionary are not added. Village maps below are only skipped.
                break;
            }
            // 시장 스타팅 지역은 제외
            if( mapinfo.IsATB(MapDefine.ATB_VILLAGE) )
            {
                // Village (starting) maps never enter the group lists. Group lookups therefore
                // return null for them.
                continue;
            }

            GkMapGroupInfo pkInfo = new GkMapGroupInfo();
            pkInfo.SetGroupData(mapinfo.MAPINDEX, mapinfo.MAPNAME, mapinfo.NEEDKEYTYPE, mapinfo.NEEDKEYNUM,
                mapinfo.MINLEVEL, mapinfo.MINGRADE);
            pkInfo.SetRewardData(mapinfo.ITEMREWARD1, mapinfo.ITEMREWARD2, mapinfo.KEYREWARD);

            // 보스랜덤 찾기
            if( TSingleton<GkGameDataManager>.Instance.GetMapAreaInfo(mapinfo.MAPINDEX,
                ref pkMapAreas) )
            {
                // Each area with a nonzero BOSSKIND can add a random boss drop. A boss is skipped
                // when its kind is missing, is a clone (ATB_BUNSIN), has no monster info, or has
                // RDROPITEM 0. A map with several qualifying bosses calls SetBossRandom several
                // times.
                for( int ii = 0; ii < pkMapAreas.Count; ii++ )
                {
                    if( pkMapAreas[ii].BOSSKIND == 0 )
                    {
                        continue;
                    }
                    CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(
                        pkMapAreas[ii].BOSSKIND.ToString());
                    // 캐릭터가 없거나 분신이면 스킵
                    if( kindinfo == null || kindinfo.IsATB(CharDefine.ATB_BUNSIN) )
                    {
                        continue;
                    }
                    CHAR_MONSTERINFO monsterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(
                        kindinfo.NAMEKEY);
                    if( monsterinfo == null )
                    {
                        continue;
                    }
                    if( monsterinfo.RDROPITEM == 0 )
                    {
                        continue;
                    }
                    pkInfo.SetBossRandom(monsterinfo.RDROPITEM, monsterinfo.RDROPNUM,
                        monsterinfo.RDROPRATE);
                    // 다시 부활 해야 하면
                    if( monsterinfo.REVIVECHAR > 0 )
                    {
                        kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(
                            monsterinfo.REVIVECHAR.ToString());
                        // 캐릭터가 없거나 분신이면 스킵
                        if( kindinfo == null || kindinfo.IsATB(CharDefine.ATB_BUNSIN) )
                        {
                            continue;
                        }
                        monsterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(
                            kindinfo.NAMEKEY);
                        if( monsterinfo == null )
                        {
                            continue;
                        }
                        if( monsterinfo.RDROPITEM == 0 )
                        {
                            continue;
                        }
                        pkInfo.SetBossRandom(monsterinfo.RDROPITEM, monsterinfo.RDROPNUM,
                            monsterinfo.RDROPRATE);
                    }
                }
            }

            // Every non-village map is added to its group, whether or not any boss drop was found.
            AddGroupMapInfo(mapinfo.GROUPNUM, pkInfo);
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Clear정보 셋팅
    /// </summary>
    public void SetMapClearInfo(string clearinfo)
    {
        // Parses the server's clear string. Records are split by ServerInfoSeperator and the
        // fields inside a record by ServerDataSeperator. The first five fields are map index,
        // tries, kills, deaths and clears, in that order. A record whose fields read 12, 3, 40, 1,
        // 2 becomes AddClearInfo(12, 3, 40, 1, 2).
        if( clearinfo == null || clearinfo.Length <= 0 )
        {
            return;
        }
        string[] splitclear = clearinfo.Split(GAME.CharDefine.ServerInfoSeperator,
            StringSplitOptions.None);
        if( splitclear.Length <= 0 )
        {
            return;
        }
        for( int ii = 0; ii < splitclear.Length; ii++ )
        {
            // Empty records, such as one left by a trailing separator, are skipped.
            if( splitclear[ii].Length <= 0 )
            {
                continue;
            }
            string[] splitinfo = splitclear[ii].Split(GAME.CharDefine.ServerDataSeperator,
                StringSplitOptions.None);
            // Records with fewer than five fields are skipped, and fields after the fifth are
            // ignored.
            if( splitinfo.Length < 5 )
            {
                continue;
            }
            // int.Parse throws on a non-numeric field. That exception leaves this method, so
            // records after the bad one are not stored.
            int mapindex = int.Parse(splitinfo[0]);
            int trynum = int.Parse(splitinfo[1]);
            int killnum = int.Parse(splitinfo[2]);
            int dienum = int.Parse(splitinfo[3]);
            int clearnum = int.Parse(splitinfo[4]);
            m_kMapClearInfo.AddClearInfo(mapindex, trynum, killnum, dienum, clearnum);
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Clear정보 셋팅(맵에 따라 바로셋팅)
    /// </summary>
    public void SetMapClearInfo(int mapindex, int ntry, int nkill,
        int ndie, int nclear)
    {
        // Map index 0 is treated as "no map" and never stored, so GetCurrentMapIndex's 0 fallback
        // cannot create a record.
        if( mapindex == 0 )
        {
            return;
        }
        m_kMapClearInfo.AddClearInfo(mapindex, ntry, nkill, ndie, nclear);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// ClearInfo 가져오기
    /// </summary>
    public GkMapClearData GetMapClearData(int mapindex)
    {
        // Returns whatever GkMapClearInfo holds for the index. IsMapClear treats a null result as
        // not cleared.
        return m_kMapClearInfo.GetClearInfo(mapindex);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// ClearInfo 클래스 통채로 
    /// </summary>
    public GkMapClearInfo GetMapClearInfo()
    {
        return m_kMapClearInfo;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재 맵을 조련 했는지
    /// </summary>
    public bool IsCurrentMapClear()
    {
        // With no map loaded, GetCurrentMapIndex gives 0. SetMapClearInfo never stores index 0, so
        // the answer is false unless the string parser added a record for 0.
        return IsMapClear(GetCurrentMapIndex());
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// mapindex의 맵을 조련 했는지
    /// </summary>
    public bool IsMapClear(int mapindex)
    {
        // A map counts as cleared only when its record exists and its clear count is above zero.
        // Tries, kills and deaths alone do not count.
        GkMapClearData data = m_kMapClearInfo.GetClearInfo(mapindex);
        if( data == null )
        {
            return false;
        }
        return ( data.nClearNum > 0 );
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 groupnum이 클리어 INFO를 받았는지 체크
    /// </summary>
    public bool IsGroupClearInfo(int groupnum)
    {
        // Membership list of groups whose clear info has arrived, set by SetGroupClearInfo.
        return m_kGroupClearSetInfo.Contains(groupnum);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 groupnum이 클리어INFO 받았다고 SET
    /// </summary>
    public void SetGroupClearInfo(int groupnum)
    {
        // Group 0 is ignored and duplicates are not added, so each group appears at most once.
        if( groupnum == 0 )
        {
            return;
        }
        if( !IsGroupClearInfo(groupnum) )
        {
            m_kGroupClearSetInfo.Add(groupnum);
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Load끝남?
    /// </summary>
    public bool IsLoadCompleted()
    {
        // Turns true once CompleteLoadMap has finished its single full pass for the current load.
        // It does not report whether a camera was found.
        return m_bLoadCompleted;
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// MainCamera 가져오기
    /// </summary>
    public Camera GetMapCamera()
    {
        return mainCamera;
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// CameraController 가져오기
    /// </summary>
    public MapCameraController GetCameraController()
    {
        return cameraContoller;
    }
    //----------------------------------------------------------------
    /// <summary>
    /// 맵이동중?
    /// </summary>
    public bool IsMovingArea()
    {
        return m_bMovingArea;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Load대상 맵의 Index set
    /// </summary>
    public void SetTargetMapIndex(int mapindex)
    {
        // Read by LoadMapInfo, which resets it to 0 after a load, and by CheckEnterBattleMap when
        // that method is passed 0.
        m_nTargetMapIndex = mapindex;
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// Load대상 맵의 Index 리턴
    /// </summary>
    public int GetTargetMapIndex()
    {
        return m_nTargetMapIndex;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵정보 레이아웃 파일
    /// </summary>
    public bool LoadMapInfo()
    {
        // A zero target falls back to map 1. Since a load resets the target to 0 afterwards, a
        // second LoadMapInfo without SetTargetMapIndex loads map 1.
        if( m_nTargetMapIndex == 0 )
        {
            m_nTargetMapIndex = 1;
        }
        MAP_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(
            m_nTargetMapIndex.ToString());
        // An unknown index returns false before anything changes, so the previous map, its flags
        // and the target index remain as they were.
        if( pkInfo == null )
        {
            return false;
        }
        
        // These per-load flags and references are reset so Update's CompleteLoadMap, area-name
        // notice and audio listener steps all run again for the new map.
        m_bLoadCompleted = false;
        m_bShowAreaName = false;
        m_bAudioListener = false;

        mainCamera = null;
        cameraContoller = null;
        CharPos = null;

        // CreateMapInfo must come first, because LoadMapBundle reads the new map's attributes and
        // index from m_pkCurrentMap.
        CreateMapInfo(pkInfo);
        // LoadMapBundle as written returns true, so the target index is cleared and Update starts
        // polling CompleteLoadMap.
        m_bLoadMap = LoadMapBundle();
        if (m_bLoadMap)
        {
            m_nTargetMapIndex = 0;
        }
        return m_bLoadMap;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵정보 생성
    /// </summary>
    private void CreateMapInfo(MAP_INFO mapinfo)
    {
        // The GkMapBase object is reused across loads and created only when Initialize has dropped
        // it or at the first load. SetMapInfo then replaces its contents.
        if( m_pkCurrentMap == null )
        {
            m_pkCurrentMap = new GkMapBase();
        }
        m_pkCurrentMap.SetMapInfo(mapinfo);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵번들 로드
    /// </summary>
    private bool LoadMapBundle()
    {
        // When IsMapATB does not match the combined battle, fight, PVP, stage battle and wave
        // attributes, the map's own bundle is loaded by index. Otherwise the skybox and a village
        // bundle are loaded, whose name is GameClient.Village followed by "village".
        if( !m_pkCurrentMap.IsMapATB(MapDefine.ATB_BATTLEVS | MapDefine.ATB_FIGHTMAP | MapDefine.ATB_PVPMAP | MapDefine.ATB_STAGEBATTLE | MapDefine.ATB_WAVE) )
        {
            GkBundleManager.Instance.LoadMap(m_pkCurrentMap.GetMapIndex());
        }
        else
        {
            GkBundleManager.Instance.LoadSkyBox();
            string villageroot = TSingleton<GameClient>.Instance.Village + "village";
            GkBundleManager.Instance.LoadMap(villageroot);
        }
        // The map root object is set after the bundle load, so GetMapRootObject in FindMainCamera
        // can find the loaded scene root.
        m_pkCurrentMap.SetMapRootObject();
        return true;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵로드 완료
    /// </summary>
    private void CompleteLoadMap()
    {
        // The whole body runs once per load. m_bLoadCompleted is set at the end even if no camera
        // or spawn marker was found, so those searches are not repeated on later frames.
        if( m_bLoadMap )
        {
            if( mainCamera == null )
            {
                // 맵Camera검출
                FindMainCamera();
            }
            if( CharPos == null )
            {
                FindCharPos();
            }
            // 전투씬이면 전체영역 보이게
            if( GkScene.IsBattleScene() )
            {
                m_pkCurrentMap.SetMapBattleMode();
                m_pkCurrentMap.PrepareMonster();
                if( GkBattleManager.IsBattleVSMode() )
                {
                    TSingleton<GkBattleManager>.Instance.SetVSRewardInfo(m_pkCurrentMap.GetMapInfo());
                    SetRaceFlag(eBattleCharType.ALLY);
                    SetRaceFlag(eBattleCharType.ENEMY);
                }
            }

            // 몬스터 생성
            Dictionary<string, GkBaseData> posdict = TSingleton<GkGameDataManager>.Instance
                .GetAllData(GkBaseData.eGameDataType.eGDT_CHAR_POSINFO);
            // Creation of monsters, NPCs and objects placed on this map is reserved. Each
            // CHAR_POSINFO whose MAPINDEX matches the current map and whose kind has one of those
            // attributes becomes one reserved creation in GkCharManager.
            if( posdict != null && posdict.Count > 0 )
            {
                foreach( GkBaseData data in posdict.Values )
                {
                    CHAR_POSINFO posinfo = data as CHAR_POSINFO;
                    if( posinfo == null )
                    {
                        // A value that is not a CHAR_POSINFO ends the scan here, so later
                        // placements are not reserved.
                        break;
                    }
                    // 현제 맵이 아니면 스킵
                    if( posinfo.MAPINDEX != m_pkCurrentMap.GetMapIndex() )
                    {
                        continue;
                    }
                    CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(
                        posinfo.CHARKIND.ToString());
                    if( kindinfo == null )
                    {
                        continue;
                    }
                    // 몬스터 캐릭터 이면
                    if( kindinfo.IsATB(CharDefine.ATB_MONSTER | CharDefine.ATB_NPC | CharDefine.ATB_OBJECT) )
                    {
                        NEW_MAKECHAR_INFO reserveinfo = new NEW_MAKECHAR_INFO();
                        // Identifiers come from the placement index: POSINDEX 5 gives CharUnique
                        // 100006 and CharID 1006. Distinct POSINDEX values therefore give distinct
                        // identifiers. Level is fixed at 127 and the country code is picked at
                        // random.
                        reserveinfo.CharUnique = 100001 + posinfo.POSINDEX;
                        reserveinfo.CharID = 1001 + posinfo.POSINDEX;
                        reserveinfo.CharName = posinfo.NAME;
                        reserveinfo.CharLevel = 127;
                        reserveinfo.CharKind = posinfo.CHARKIND;
                        reserveinfo.CharRace = kindinfo.CHARRACE;
                        reserveinfo.CharVocation = "Master";
                        reserveinfo.CharCountry = TSingleton<GkGameDataManager>.Instance.GetRandomNationalCode();

                        // 예약생성 리스트에 
                        TSingleton<GkCharManager>.Instance.AddReservedCharMakeInfo(reserveinfo);

                        // 중립 NPC라면
                        if( kindinfo.IsATB(CharDefine.ATB_NPC) && posinfo.NUMINFO > 0 )
                        {
                            MAP_INFO addinfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(
                                posinfo.NUMINFO.ToString());
                            if( addinfo != null &&
                                !addinfo.IsATB(MapDefine.ATB_NEEDBADGE | MapDefine.ATB_NOTSAVECLEARINFO) )
                            {
                                GkBattleRoom pkBattleRoom = GkBattleManager.Instance.GetBattleRoom(
                                    posinfo.AREANUM);
                                if( pkBattleRoom != null )
                                {
                                    pkBattleRoom.SetLastGateArea(reserveinfo.CharUnique);
                                }
                            }
                        }
                    }
                }
            }
            m_bLoadCompleted = true;
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 깃발 세우기
    /// </summary>
    private void SetRaceFlag(GAME.eBattleCharType allytype)
    {
        // The flag is parented to the camera's parent, so nothing is placed without a camera. An
        // area number of 0 from FindLifeAreaNum means no matching living area, and no flag is
        // placed.
        if( mainCamera == null )
        {
            return;
        }

        int areanum = GkBattleManager.Instance.FindLifeAreaNum(allytype);
        if( areanum == 0 )
        {
            return;
        }

        // The flag is offset from the area center: the ally flag goes to center + (-15, 0, -10)
        // and the enemy flag to center + (15, 0, -10), one on each side of the area.
        Vector3 centerpos = m_pkCurrentMap.GetAreaCenterPos(areanum);
        Vector3 marginpos = Vector3.zero;
        GameObject flagobj = null;
        if( allytype == eBattleCharType.ALLY ) // 아군깃발 세우기
        {
            // The ally flag uses the race of GetMyChar's character, so no ally flag object is
            // loaded when that character is missing. The enemy flag uses
            // GkBattleManager.m_szEnemyRace.
            GkCharUser myuser = GkCharManager.Instance.GetMyChar();
            if( myuser != null )
            {
                string raceprefab = myuser.GetCharRace();
                flagobj = GkBundleManager.Instance.LoadMiscFlag(raceprefab, "Blue");
            }
            marginpos = Vector3.left * 15f + Vector3.back * 10f;
        }
        else
        {
            flagobj = GkBundleManager.Instance.LoadMiscFlag(GkBattleManager.m_szEnemyRace, "Red");
            marginpos = Vector3.right * 15f + Vector3.back * 10f;
        }
        if( flagobj != null )
        {
            // Position is set as localPosition after reparenting, so the offset is relative to the
            // camera's parent. Scale grows by 1.6 from the prefab's own scale.
            flagobj.transform.parent = mainCamera.transform.parent;
            flagobj.transform.localPosition = centerpos + marginpos;
            flagobj.transform.localScale *= 1.6f;
        }
    }

    //---------------------------------------------------------------------
    private void FindMainCamera()
    {
        // Looks the camera up by the object name "Main Camera". A missing object only logs,
        // leaving mainCamera null, so the flag, camera and listener steps that need it are
        // skipped.
        if( mainCamera != null )
        {
            return;
        }
        GameObject camObject = GameObject.Find("Main Camera");
        if( camObject == null )
        {
            Debug.Log("Missing Main Camera - MapManager!");
            return;
        }
        // 로비 씬이면
        if( GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE) )
        {
            // 맵이 있으면 환경 설정해줌
            if( m_pkCurrentMap != null )
            {
                GameObject mapobj = m_pkCurrentMap.GetMapRootObject();
                if( mapobj != null )
                {
                    Light light = mapobj.GetComponentInChildren<Light>();
                    if( light != null )
                    {
                        light.intensity *= 0.6f;
                    }
                }
            }
            m_bAudioListener = true;
            return;
        }
        // A new MapCameraController is added to the camera object on each load where this branch
        // runs. MSAA is turned off on the camera.
        mainCamera = camObject.GetComponent<Camera>();
        cameraContoller = camObject.AddComponent<MapCameraController>();
        mainCamera.allowMSAA = false;

        // First listener attempt right away. If the sound manager refuses, Update retries each
        // frame.
        SetAudioListener();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 리스너 설정
    /// </summary>
    private void SetAudioListener()
    {
        if (mainCamera == null)
        {
            return;
        }

        // The flag takes the sound manager's result, so a false return keeps Update retrying.
        m_bAudioListener = TSingleton<GkSoundManager>.Instance.ChangeAudioListener(mainCamera.gameObject);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 캐릭터 등장 위치
    /// </summary>
    private void FindCharPos()
    {
        // Chooses where character 1 appears. Battle scenes are skipped entirely, and the spawn
        // there is left to the battle code.
        GkCharBase pkChar = GkCharManager.Instance.GetChar(1);
        if( pkChar == null )
        {
            return;
        }

        Vector3 charpos = Vector3.zero;
        // 전투 씬이 아닐때만 이동
        if( !GkScene.IsBattleScene() )
        {
            // 시장 맵이면
            if( GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE) )
            {
                // 시장에서 마지막 좌표를 저장 했으면 거기로 
                if( m_bSavedLastPos )
                {
                    charpos = m_kLastVillagePos;
                }
                else
                {
                    // Unity's integer Random.Range excludes its upper bound, so this picks
                    // CharPos1 or CharPos2. When neither marker exists the start point is the
                    // origin, still with the offset below.
                    int ranPos = UnityEngine.Random.Range(1, 3);
                    CharPos = GameObject.Find("CharPos" + ranPos.ToString());
                    if( CharPos != null )
                    {
                        charpos = CharPos.transform.position;
                    }
                    // 랜덤 오프셋
                    charpos.x += UnityEngine.Random.Range(-5f, 5f);
                    charpos.z += UnityEngine.Random.Range(-5f, 5f);
                }
                // 떠있는 제목 있으니 레이케스팅 해서 땅에 위치 잡아줌
                Vector3 raypos = TSingleton<GameClient>.Instance.GetRaycastPos(
                    charpos.x, charpos.z);
                pkChar.SetReservePos(raypos.x, raypos.y, raypos.z);
            }
            else
            {
                // Other maps use a single "CharPos" marker without an offset or raycast, and fall
                // back to the origin when it is missing.
                CharPos = GameObject.Find("CharPos");
                if( CharPos != null )
                {
                    charpos = CharPos.transform.position;
                }
                pkChar.SetReservePos(charpos.x, charpos.y, charpos.z);
            }
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 시장에서 마지막 좌표 저장(이페이스만 저장하잔)
    /// </summary>
    public void SaveLastVillagePos(Vector3 charpos)
    {
        // A position is kept only when both x and z exceed 10. For example, (12, 0, 30) is saved,
        // while (5, 0, 30) clears the saved flag, so the next village entry uses a random marker.
        if( charpos.x > 10f && charpos.z > 10f )
        {
            m_kLastVillagePos = charpos;
            m_bSavedLastPos = true;
        }
        else
        {
            m_bSavedLastPos = false;
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 시장에서 마지막 좌표 초기화
    /// </summary>
    public void ClearLastVillagePos()
    {
        // Zero fails the x/z > 10 test, so this only clears the saved flag and keeps the old
        // stored vector.
        SaveLastVillagePos(Vector3.zero);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵정보 구해 오기
    /// </summary>
    public GkMapBase GetCurrentMapInfo()
    {
        return m_pkCurrentMap;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 그룹맵ID 리턴
    /// </summary>
    public int GetCurrentGroupMapID()
    {
        // These accessors return 0, false or null while no map is loaded, instead of throwing.
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetGroupNum();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵Index 구해 오기
    /// </summary>
    public int GetCurrentMapIndex()
    {
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetMapIndex();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재맵 atb체크
    /// </summary>
    public bool IsCurrentMapATB(Int64 atb)
    {
        if( m_pkCurrentMap == null )
        {
            return false;
        }
        return m_pkCurrentMap.IsMapATB(atb);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵WPS 전투 에스 구해오기
    /// </summary>
    public float GetMapBattleTime()
    {
        if( m_pkCurrentMap == null )
        {
            return 0f;
        }
        return m_pkCurrentMap.GetBattleTime();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Area사이즈 리턴
    /// </summary>
    public int GetCurrentMapAreaSize()
    {
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetAreaSize();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재맵에서 Area센터 Pos 리턴
    /// </summary>
    public Vector3 GetAreaCenterPos()
    {
        if( m_pkCurrentMap == null )
        {
            // Vector2.zero converts to Vector3.zero, so callers get the origin when no map is
            // loaded.
            return Vector2.zero;
        }
        return m_pkCurrentMap.GetAreaCenterPos();
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 현재맵에서 Area센터 
    /// </summary>
    public Vector3 GetAreaCenterPos(int areanum)
    {
        if( m_pkCurrentMap == null )
        {
            return Vector2.zero;
        }
        return m_pkCurrentMap.GetAreaCenterPos(areanum);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵에서   AreaInfo구해 오기
    /// </summary>
    public GkMapAreaInfo GetCurrentMapAreaInfo()
    {
        if( m_pkCurrentMap == null )
        {
            return null;
        }
        return m_pkCurrentMap.GetCurrentAreaInfo();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당번호 AreaInfo 가져오기
    /// </summary>
    public GkMapAreaInfo GetMapAreaInfo(int areanum)
    {
        if( m_pkCurrentMap == null )
        {
            return null;
        }
        return m_pkCurrentMap.GetAreaInfo(areanum);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 world pos의 AreaInfo 가져오기
    /// </summary>
    public GkMapAreaInfo GetMapAreaInfoByPos(Vector3 charpos)
    {
        if( m_pkCurrentMap == null )
        {
            return null;
        }
        return m_pkCurrentMap.GetAreaInfo(charpos);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 방향벡터의 AreaInfo 가져오기
    /// </summary>
    public GkMapAreaInfo GetMapAreaInfoByDir(Vector2 todir)
    {
        if( m_pkCurrentMap == null )
        {
            return null;
        }
        // Asks the map for the neighbour of the current area in the given direction. A number of 0
        // or below means no area lies that way.
        int toidx = m_pkCurrentMap.GetMoveAreaNum(m_pkCurrentMap.GetCurrentAreaNum(), todir);
        if( toidx <= 0 )
        {
            return null;
        }
        return m_pkCurrentMap.GetAreaInfo(toidx);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// areanum의 몬스터 숫자 count
    /// </summary>
    public int GetAreaMonsterCount(int areanum)
    {
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetAreaMonsterCount(areanum);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재맵의 몬스터 숫자 카운트
    /// </summary>
    public int GetCurrentMapTotalMonsterCount()
    {
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetMapTotalMonsterCount();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 현재맵의 몬스터 숫자 카운트(몬스터 숫자 카운트)
    /// </summary>
    public int GetCurrentMapEnemyMonsterCount()
    {
        if( m_pkCurrentMap == null )
        {
            return 0;
        }
        return m_pkCurrentMap.GetMapEnemyMonsterCount();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 상대방향으로 이동하는 area setting
    /// </summary>
    public void SetMapMoveArea(Vector2 moveto)
    {
        // 적이 있으면 
        int enemycount = 0;
        // Leaving an area is refused while its battle room still has enemies for my side. No
        // message or sound is given for this case.
        GkBattleRoom pkBattleRoom = GkBattleManager.Instance.GetBattleRoom(
            m_pkCurrentMap.GetCurrentAreaNum());
        if (pkBattleRoom != null)
        {
            enemycount = pkBattleRoom.GetEnemyCharCount(GkBattleManager.MyCharType);
        }
        if( enemycount > 0 )
        {
            return;
        }

        GkBattleChar pkBattleChar = GkBattleManager.Instance.GetBattleChar(1);
        // 캐릭이 없거나 HP 없으면 
        if( pkBattleChar == null || pkBattleChar.GetHP() <= 1 )
        {
            // 메시지 표시
            string nohpmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("nohp");
            GkUIManager.Instance.SetGeneralNotice(nohpmsg);
            // 에러사운드 출력
            TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_ERROR");
            return;
        }
        if( m_pkCurrentMap != null )
        {
            int currentareanum = m_pkCurrentMap.GetCurrentAreaNum();
            // SetMoveArea returns the destination area. Zero, a negative number or the same area
            // means there is nowhere to go, and nothing below runs.
            int tomoveareanum = m_pkCurrentMap.SetMoveArea(currentareanum, moveto);
            if( tomoveareanum > 0 && tomoveareanum != currentareanum )
            {
                // The camera is recentered on the current area's center. The old area number is
                // passed to ChangeCameraTarget, which only continues if the map's current area
                // differs from it.
                cameraContoller.SetAreaCenterPos(m_pkCurrentMap.GetAreaCenterPos());
                ChangeCameraTarget(true, pkBattleChar.GetCharBase(), currentareanum, false);
                // Arms Update's arrival check, which starts the battle in the new area once
                // character 1 has arrived.
                m_bMovingArea = true;
                // 내캐릭터 minimap에 표시 이동
                pkBattleChar.SetMinimapPos(tomoveareanum);
                // 팔로워 동작
                pkBattleChar.FollowerAction();
            }
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵 카메라 해당방향으로 이동
    /// </summary>
    public bool PatrolMapCamera(Vector2 moveto)
    {
        // Only moves the camera's patrol point to the neighbouring area's center. The map's
        // current area is not changed. A zero center is treated as no area.
        int moveareanum = m_pkCurrentMap.GetMoveAreaNum(m_pkCurrentMap.GetCurrentAreaNum(), moveto);
        if( moveareanum > 0 )
        {
            Vector3 moveareapos = m_pkCurrentMap.GetAreaCenterPos(moveareanum);
            if( moveareapos != Vector3.zero )
            {
                cameraContoller.SetPatrolPos(moveareapos);
                return true;
            }
        }
        return false;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Camera 타겟 바꿔주기, false면 동일한 지역임
    /// </summary>
    public bool ChangeCameraTarget(bool bBattleStatus, GkCharBase pkChar, int fromareanum, bool bWarp)
    {
        // Returns false without doing anything when the given from-area is already the current
        // area. A from-area of 0 skips this test and is replaced by the current area, so
        // MoveAreaTargetPos then gets the same area as source and destination.
        if( fromareanum > 0 && m_pkCurrentMap.GetCurrentAreaNum() == fromareanum )
        {
            return false;
        }
        if( cameraContoller != null )
        {

            if( fromareanum == 0 )
            {
                fromareanum = m_pkCurrentMap.GetCurrentAreaNum();
            }
            // Ground point under the current area's center. The raycast uses only its x and z, and
            // the result is the move target and the PVP position sent below.
            Vector3 rawayPos = GetAreaCenterPos();
            Vector3 raycastpos = TSingleton<GameClient>.Instance.GetRaycastPos(
                rawayPos.x, rawayPos.z);
            // 공격,비행모드 체크	
            cameraContoller.SetBattleCamera(bBattleStatus);

            if( pkChar != null )
            {
                // The camera follows the character's root object, and ATB_MOUNT is passed so the
                // controller knows whether the character is mounted.
                GameObject charobj = pkChar.Get3DChar().GetRootGameObject();
                if( charobj != null )
                {
                    // 캐릭터와 고정 마운트 체크
                    cameraContoller.SetCameraTarget(charobj.transform,
                        pkChar.IsCharATB(CharDefine.ATB_MOUNT));
                }
                MoveAreaTargetPos(fromareanum, m_pkCurrentMap.GetCurrentAreaNum(),
                    raycastpos, pkChar, bWarp);
                // Battle character 1 reports the new area in PVP (position plus area) or WAVE
                // (area only) mode. It then drops its current target and battle options in every
                // mode.
                GkBattleChar mychar = GkBattleManager.Instance.GetBattleChar(1);
                if( mychar != null )
                {
                    if( GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP ) // 1vs1 이면
                    {
                        mychar.SendAICharPos(raycastpos, 0, m_pkCurrentMap.GetCurrentAreaNum());
                    }
                    else if( GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE ) // 10vs10 이면
                    {
                        mychar.SendAICharArea(m_pkCurrentMap.GetCurrentAreaNum());
                    }
                    mychar.DeleteBattleTarget();
                    mychar.CleanBattleOption();
                }
            }
            // Returns true whenever a camera controller exists, even with a null pkChar. Without a
            // controller it returns false and moves nothing.
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Camera 타겟 바꿔주기
    /// </summary>
    public void MoveCameraTarget(int areanum)
    {
        // Area 0 is ignored. With a camera controller present, the camera is recentered and
        // m_bMovingArea is set, so Update's arrival check can start the area battle. Without a
        // controller only the map's area changes.
        if( areanum == 0 )
        {
            return;
        }

        if( m_pkCurrentMap != null )
        {
            m_pkCurrentMap.SetMapAreaInfo(areanum);
        }
        if( cameraContoller != null )
        {
            cameraContoller.SetAreaCenterPos(m_pkCurrentMap.GetAreaCenterPos());
            m_bMovingArea = true;
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 카메라 타겟과의 거리 변경
    /// </summary>
    public void SetMapCameraDistRate(bool toMe)
    {
        if( cameraContoller != null )
        {
            cameraContoller.SetTargetDistRate(toMe);
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 지역으로 이동
    /// </summary>
    public void MoveAreaTargetPos(int fromareanum, int toareanum, Vector3 targetpos, GkCharBase pkChar,
        bool bWarp)
    {
        // The destination area and the moving state go to whichever of monster or user the
        // character is. Warping counts as not moving.
        if( pkChar != null )
        {
            GkCharMonster pkMonster = pkChar as GkCharMonster;
            if( pkMonster != null )
            {
                pkMonster.SetBattleAreaNum(toareanum);
                pkMonster.SetBattleMoving(!bWarp);
            }
            GkCharUser pkUser = pkChar as GkCharUser;
            if( pkUser != null )
            {
                pkUser.SetBattleAreaNum(toareanum);
                pkUser.SetBattleMoving(!bWarp);
            }
            if( !bWarp )
            {
                // Distance to the target is measured before the target is adjusted through
                // GetSafePos.
                Vector3 curpos = pkChar.GetCharPos();
                float dist = Vector3.Distance(curpos, targetpos);
                // 타겟 위치를 보정
                targetpos = TSingleton<GkBattleManager>.Instance.GetSafePos(toareanum, targetpos,
                    pkChar.GetCharBoundX());
                Vector3 oldareapos = m_pkCurrentMap.GetAreaCenterPos(fromareanum);
                float oldareadist = Vector3.Distance(curpos, oldareapos);
                // Route choice: within 10 of the old area center, or closer to the target than
                // that center is, the character goes straight. Otherwise it goes through the old
                // center first. Example: old center (0,0,0), target (60,0,0). A character at
                // (30,0,0) goes straight (30 < 60); one at (-20,0,0) goes via the center (80 >
                // 60).
                if( oldareadist < 10f ) // 10미터 이내면 바로 이동
                {
                    pkChar.MoveCharFast(targetpos.x, targetpos.y, targetpos.z, 0f, 0f, 0f);
                }
                else if( dist < Vector3.Distance(oldareapos, targetpos) )
                {
                    pkChar.MoveCharFast(targetpos.x, targetpos.y, targetpos.z, 0f, 0f, 0f);
                }
                else
                {
                    pkChar.MoveCharFast(oldareapos.x, oldareapos.y, oldareapos.z,
                        targetpos.x, targetpos.y, targetpos.z);
                }
            }
            else
            {
                // 타겟 위치를 보정
                targetpos = TSingleton<GkBattleManager>.Instance.GetSafePos(toareanum, targetpos,
                    pkChar.GetCharBoundX());
                // A warp places non-monsters directly. Monsters instead get a new spawn position.
                if( pkMonster == null )
                {
                    pkChar.SetCharPos(targetpos.x, targetpos.y, targetpos.z);
                }
                else
                {
                    pkMonster.SetSpawnPos(targetpos);
                }
            }
        }
    }

    //---------------------------------------------------------------------
    private void GoToAreaBattle(int areanum)
    {
        // Starts the battle for character 1 in the area and ends the moving state, so Update's
        // arrival branch stops.
        GkBattleManager.Instance.StartBattle(1, areanum);
        m_bMovingArea = false;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 우리편 이동 체크
    /// </summary>
    public float CheckCharMoveArea(GkBattleChar pkChar)
    {
        // Returns the remaining margin before the character leaves the usable part of the current
        // area: half the area size minus 10, minus the distance to the center. Integer math: size
        // 60 gives 20, and a distance of 25 returns -5. A negative result means outside. A null
        // character returns 0.
        if( pkChar == null )
        {
            return 0f;
        }
        // Area Center 와의 거리
        float dist = Vector3.Distance(pkChar.GetCharPos(), GetAreaCenterPos());
        // Area Size의  1/2보다 크면 
        int sizehalf = GetCurrentMapAreaSize() / 2 - 10;
        return ( sizehalf - dist );
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 카메라 타겟의 Pos를 직접 지정함
    /// </summary>
    public void SetCameraEnemyPos(Vector3 pos)
    {
        if( cameraContoller == null )
        {
            return;
        }
        cameraContoller.SetEnemyPos(pos);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 카메라 포커스모드로 변경
    /// </summary>
    public void SetCameraFocus()
    {
        if( cameraContoller == null )
        {
            return;
        }
        cameraContoller.SetFocusMode();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 카메라 웨이브모드로 변경
    /// </summary>
    public void SetCameraWave()
    {
        if( cameraContoller == null )
        {
            return;
        }
        cameraContoller.SetWaveMode();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 카메라에 부착된 Animation 실행
    /// </summary>
    public void PlayCameraAnimation(string aniname)
    {
        if( cameraContoller == null )
        {
            return;
        }
        cameraContoller.PlayAnimation(aniname);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 맵Index가 조건이 맞는지 체크하여 타이틀에서  변경
    /// </summary>
    public bool CheckEnterBattleMap(int mapindex)
    {
        // Zero falls back to the pending target index. An unknown map fails silently, without a
        // notice.
        if( mapindex == 0 )
        {
            mapindex = m_nTargetMapIndex;
        }
        MAP_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(mapindex.ToString());
        if( pkInfo == null )
        {
            return false;
        }
        int userkeynum = 0;
        GkCharUser pkUser = GkCharManager.Instance.GetChar(1) as GkCharUser;
        if( pkUser != null )
        {
            // A low level fails with a "notlevel" notice filled with the map's MINLEVEL. Without a
            // user character the level check is skipped, and the key count stays 0.
            if( pkUser.GetCharLevel() < pkInfo.MINLEVEL )
            {
                string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("notlevel");
                string lvstring = string.Format(msg, pkInfo.MINLEVEL);
                GkUIManager.Instance.SetGeneralNotice(lvstring);
                return false;
            }
            userkeynum = pkUser.GetKeyCount(pkInfo.NEEDKEYTYPE);
        }
        // 열쇠 갯수 체크
        if( userkeynum < pkInfo.NEEDKEYNUM )
        {
            string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("notkey");
            GkUIManager.Instance.SetGeneralNotice(msg);
            return false;
        }
        return true;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// Boss 전투 시간 초기화
    /// </summary>
    public void InitBossBattleCoolTime()
    {
        // The try counter is kept in PlayerPrefs, so it persists locally on the device between
        // sessions. The key is "BossBattleTryCount" plus the current map index, for example
        // "BossBattleTryCount37". Only maps with ATB_COOLTIME use it.
        if( IsCurrentMapATB( (Int64)MapDefine.ATB_COOLTIME ) )
        {
            string key = string.Format("{0}{1}", "BossBattleTryCount",
                GetCurrentMapIndex());
            PlayerPrefs.SetInt(key, 0);
        }
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// Boss 전투 시도
    /// </summary>
    public void AddBossBattleCoolTime()
    {
        if( IsCurrentMapATB( (Int64)MapDefine.ATB_COOLTIME ) )
        {
            string key = string.Format("{0}{1}", "BossBattleTryCount",
                GetCurrentMapIndex());
            // Read-modify-write: a missing key counts as 0, so the first try stores 1.
            int trycount = PlayerPrefs.GetInt(key, 0);
            PlayerPrefs.SetInt(key, trycount + 1);
        }
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// Boss 전투 횟수 체크
    /// </summary>
    public int GetBossBattleCoolTime()
    {
        if( IsCurrentMapATB( (Int64)MapDefine.ATB_COOLTIME ) )
        {
            string key = string.Format("{0}{1}", "BossBattleTryCount",
                GetCurrentMapIndex());
            // Maps without ATB_COOLTIME always report 0 tries.
            return PlayerPrefs.GetInt(key, 0);
        }
        return 0;
    }

    //------------------------------------------------------------
    //-------------------아래부터는 VS모드

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 국가전 랭킹정보 SET->디큐
    /// </summary>
    public void SetVSRankInfo(int mapgroupid, string rankinfo, int lastweek)
    {
        // The ranking, experience and stage-record methods from here on only forward to
        // m_kMapRankInfo. Parsing and storage happen there.
        m_kMapRankInfo.SetRankData(mapgroupid, rankinfo, lastweek);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지역별 경험치
    /// </summary>
    public void SetMapExpInfo(string expinfo, int lastweek)
    {
        // The string form stores the experience info and then records the receive time with the
        // same lastweek value. The per-group overload below stores only the info.
        m_kMapRankInfo.SetSavedExpInfo(expinfo, lastweek);
        m_kMapRankInfo.SetSavedExpReceiveTime(lastweek);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 지역별 경험치의 정보 SET->디큐
    /// </summary>
    public void SetMapExpInfo(int mapgroupid, long exp, int lastweek)
    {
        m_kMapRankInfo.SetSavedExpInfo(mapgroupid, exp, lastweek);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 지역별 경험치의 정보 GET
    /// </summary>
    public long GetMapExpInfo(int mapgroupid, bool lastweek)
    {
        return m_kMapRankInfo.GetSavedExpInfo(mapgroupid, lastweek);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 국가전 랭킹정보 준비 되었는지 체크->디큐
    /// </summary>
    public bool IsReadyRankData(int mapgroupid, bool lastweek)
    {
        // Rank data counts as ready only if it was received (a time above 0) and is at most 3600
        // seconds old. For example, data received 3000 seconds ago is ready, while 4000 seconds
        // ago it is not, and callers would request it again.
        int receivetime = m_kMapRankInfo.GetRankReceivedTime(mapgroupid, lastweek);
        if( receivetime <= 0 )
        {
            return false;
        }
        // 1시간이면 재갱신
        if( SPUtil.GetPassedSeconds(receivetime) > ( 60.0f * 60.0f ) )
        {
            return false;
        }
        return true;
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지역 경험치 체크
    /// </summary>
    public bool IsReadyExpData(bool lastweek)
    {
        // Same one-hour freshness rule as IsReadyRankData, applied to the saved experience info
        // for this week or last week.
        int receivetime = m_kMapRankInfo.GetSavedExpReceivedTime(lastweek);
        if( receivetime <= 0 )
        {
            return false;
        }
        // 1시간이면 재갱신
        if( SPUtil.GetPassedSeconds(receivetime) > ( 60.0f * 60.0f ) )
        {
            return false;
        }
        return true;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 국가전 랭킹List 가져오기 ->디큐
    /// </summary>
    public List<GkMapRankData> GetRankDataList(int mapgroupid, bool lastweek)
    {
        return m_kMapRankInfo.GetRankList(mapgroupid, lastweek);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 내국가전 랭킹정보 SET
    /// </summary>
    public void SetMyRankInfo(string rankinfo)
    {
        // The string form parses the server's rank text inside GkMapRankInfo. The overload below
        // sets one group's values directly.
        m_kMapRankInfo.SetMyRankInfo(rankinfo);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내국가전 랭킹정보 SET->디큐
    /// </summary>
    public void SetMyRankInfo(int mapgroupid, int myrank, int mypoint, int reward)
    {
        m_kMapRankInfo.SetMyRankInfo(mapgroupid, myrank, mypoint, reward);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내국가전 정보 구하기
    /// </summary>
    public GkMyRankData GetVSMyRankData(int mapgroupid)
    {
        return m_kMapRankInfo.GetMyRankData(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내국가전 정보 구하기- > 디큐
    /// </summary>
    public int GetVSMyRank(int mapgroupid)
    {
        return m_kMapRankInfo.GetMyRank(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내국가전 정보 구하기
    /// </summary>
    public int GetVSMyPoint(int mapgroupid)
    {
        return m_kMapRankInfo.GetMyPoint(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내지난주랭킹정보 SET
    /// </summary>
    public void SetMyLastRankInfo(string rankinfo)
    {
        m_kMapRankInfo.SetLastRankInfo(rankinfo);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내지난주 랭킹정보 SET->디큐
    /// </summary>
    public void SetMyLastRankInfo(int mapgroupid, int myrank, int mypoint, int reward)
    {
        m_kMapRankInfo.SetLastRankInfo(mapgroupid, myrank, mypoint, reward);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지난주 랭킹정보 SET->디큐
    /// </summary>
    public void SetMyLastRankInfo(int mapgroupid, int myrank, int mypoint)
    {
        m_kMapRankInfo.SetLastRankInfo(mapgroupid, myrank, mypoint);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지난주내국가전 정보 구하기
    /// </summary>
    public GkMyRankData GetVSMyLastRankData(int mapgroupid)
    {
        return m_kMapRankInfo.GetLastRankData(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지난주내국가전 정보 구하기 - > 디큐
    /// </summary>
    public int GetVSMyLastRank(int mapgroupid)
    {
        return m_kMapRankInfo.GetLastRank(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 지난주내국가전 정보 구하기
    /// </summary>
    public int GetVSMyLastPoint(int mapgroupid)
    {
        return m_kMapRankInfo.GetLastPoint(mapgroupid);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 랭킹보상 신청했다는 시간 전달
    /// </summary>
    public void SetMyRankReceiveTime()
    {
        // Records the time of the reward request. IsReadyMyRankData measures its one-hour window
        // from this time.
        m_kMapRankInfo.SetMyRankReceiveTime();
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 내랭킹정보 준비 되었는지 체크
    /// </summary>
    public bool IsReadyMyRankData()
    {
        // Same one-hour rule as the other ready checks: no recorded time or a time older than 3600
        // seconds means not ready.
        int receivetime = m_kMapRankInfo.GetMyRankReceivedTime();
        if( receivetime <= 0 )
        {
            return false;
        }
        // 1시간이면 재갱신
        if( SPUtil.GetPassedSeconds(receivetime) > ( 60.0f * 60.0f ) )
        {
            return false;
        }
        return true;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 이전시즌에 자신이 세운 기록 정보 SET
    /// </summary>
    public void SetTopRankerInfo(string rankinfo, string myinfo)
    {
        // The ranker list is stored first, and then the player's own stage record is updated from
        // the second string.
        m_kMapRankInfo.SetTopRankerInfo(rankinfo);
        UpdateMyStageRank(myinfo);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 이전시즌에 자신이 세운 기록 정보 List 가져오기 
    /// </summary>
    public List<GkTopRankerData> GetMapRankerInfo()
    {
        return m_kMapRankInfo.GetTopRankerInfo();
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 이전시즌에 자신이 세운 기록 정보 UPDATE 하기
    /// </summary>
    public void UpdateMyStageRank(string myinfo)
    {
        m_kMapRankInfo.SetMyStageRank(myinfo);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 이전시즌에 자신이 세운 기록 정보 구하기
    /// </summary>
    public GkStageRankData GetMyLastStageRankData()
    {
        return m_kMapRankInfo.GetMyLastStageRank();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 2주간 자신이 세운 기록 정보 SET
    /// </summary>
    public void SetTopRankerNewInfo(string rankinfo)
    {
        m_kMapRankInfo.SetTopRankerNewInfo(rankinfo);
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 1위 ~ 10위 5판 신규 정보 List 가져오기 
    /// </summary>
    public List<GkTopRankerData> GetMapRankerNewInfo()
    {
        return m_kMapRankInfo.GetTopRankerNewInfo();
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 잠재력 도전기록 정보 SET->디큐
    /// </summary>
    public void SetStageRankInfo(int mapid, string rankinfo)
    {
        m_kMapRankInfo.SetStageRankInfo(mapid, rankinfo);
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 잠재력 도전기록 정보 SET->디큐
    /// </summary>
    public void SetStageRankData(int mapid, int rank, string rankdata)
    {
        // When AddStageRankData reports failure, the entry for this map and rank is cleared
        // instead, so stale rows are not kept.
        if (!m_kMapRankInfo.AddStageRankData(mapid, rankdata))
        {
            m_kMapRankInfo.ClearStageRankData(mapid, rank);
        }
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 잠재력 도전기록 정보 준비 되었는지 체크->디큐
    /// </summary>
    public bool IsReadyStageRankData(int mapid)
    {
        // Stage records use a much shorter window: data older than 60 seconds is no longer treated
        // as ready.
        int receivetime = m_kMapRankInfo.GetStageRankReceiveTime(mapid);
        if (receivetime <= 0)
        {
            return false;
        }
        // 1분이면 재갱신
        if (SPUtil.GetPassedSeconds(receivetime) > (60.0f))
        {
            return false;
        }
        return true;
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 해당 잠재력 도전기록 List 가져오기 ->디큐
    /// </summary>
    public List<GkStageRankData> GetStageRankDataList(int mapid)
    {
        // Returns GkMapRankInfo's list for the map. Callers should check IsReadyStageRankData
        // first to know whether it is fresh.
        return m_kMapRankInfo.GetStageRankDataList(mapid);
    }
}
