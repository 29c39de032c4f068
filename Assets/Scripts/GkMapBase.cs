/*
 * Holds the loaded map's table row, its grid of areas keyed by area number, the set of monster
 * kinds the map needs and its weighted item-drop table, and turns them into battle rooms, monsters
 * and area links. SetMapInfo resets everything through Init. It then fills the areas and monster
 * kinds for battle map types and parses the drop list for every map. Init destroys the cached map
 * root, so SetMapRootObject must run after SetMapInfo and before PrepareMonster, whose heal
 * effects attach to that root. PrepareMonster creates rooms, spawns monsters, tallies counts and
 * links neighbouring areas, and SetMoveArea then walks the player between linked areas.
 */
using UnityEngine;
using System.Collections.Generic;
using GAME;
using BradaRen;

public class GkMapBase : System.IDisposable
{
	/// <summary>
	/// Table row for the current map. It is null after Init until SetMapInfo assigns it. Most
	/// getters return 0 or a default while it is null, but IsMapATB and GetBattleTime need it set.
	/// </summary>
	protected MAP_INFO m_pkMapInfo;

    /// <summary>
    /// Areas keyed by their 1-based, row-by-row number from GetAreaNum. Only the first area seen
    /// for a number is kept.
    /// </summary>
    protected Dictionary<int, GkMapAreaInfo> m_kAreaInfoList;

    protected List<ItemDropInfo> m_kItemDropList;
    /// <summary>
    /// Distinct monster kinds the map uses, including the revive and call characters of listed
    /// monsters. Filled by SetMonsterList.
    /// </summary>
    protected List<int> m_kMonsterKindList;

    /// <summary>
    /// Area the player is in. It changes only through SetMapAreaInfo, which ignores 0.
    /// </summary>
    private int m_nCurrentAreaNum;
    /// <summary>
    /// Running totals built by PrepareMonster and the Add methods. Only Init resets them.
    /// </summary>
    private int m_nMapTotalMonsterCount;
    private int m_nMapEnemyMonsterCount;
    /// <summary>
    /// Sum of DROPRATE over all parsed drop entries, on the same 0 to 10000 scale GetDropItem rolls
    /// against.
    /// </summary>
    private int m_nTotalDropRate;

    /// <summary>
    /// Scene object found by SetMapRootObject. Init destroys it immediately.
    /// </summary>
    private GameObject m_goMapBaseRoot;

    /// <summary>
    /// Parent objects for the debug road-point markers and link lines, created on first use by
    /// CreatePositionGO and CreateLinkGo.
    /// </summary>
    private GameObject m_goRPPosition;
    private GameObject m_goRPLink;
    /// <summary>
    /// m_bCreatedRP limits CreateRoadPoint to one run per map. m_bShowRP is the current visibility
    /// that ShowToggleRoadPoint flips.
    /// </summary>
    private bool m_bCreatedRP = false;
    private bool m_bShowRP = false;

    /// <summary>
    /// Separator between drop-table indices in MAP_INFO.DROPINFO, e.g. "12+15".
    /// </summary>
    string[] DropSeperator = new string[] {"+"};

    public GkMapBase() 
    {
        m_kAreaInfoList = new Dictionary<int, GkMapAreaInfo>();
        m_kItemDropList = new List<ItemDropInfo>();
        m_kMonsterKindList = new List<int>();
	}

    /// <summary>
    /// Returns the object to its empty state: clears all lists and counters and immediately
    /// destroys the map root and both debug parents. Dispose and the start of SetMapInfo also run
    /// it.
    /// </summary>
    public virtual void Init()
    {
        m_pkMapInfo = null;
        m_kAreaInfoList.Clear();
        m_kItemDropList.Clear();
        m_kMonsterKindList.Clear();
        m_nCurrentAreaNum = 0;
        m_nMapTotalMonsterCount = 0;
        m_nMapEnemyMonsterCount = 0;
        m_nTotalDropRate = 0;

        if (m_goMapBaseRoot != null)
        {
            GameObject.DestroyImmediate(m_goMapBaseRoot);
            m_goMapBaseRoot = null;
        }
        if (m_goRPPosition != null)
        {
            GameObject.DestroyImmediate(m_goRPPosition);
            m_goRPPosition = null;
        }
        if (m_goRPLink != null)
        {
            GameObject.DestroyImmediate(m_goRPLink);
            m_goRPLink = null;
        }
        m_bCreatedRP = false;
        m_bShowRP = false;
    }

    public virtual void Dispose()
    {
        Init();
    }

    public void SetMapInfo(MAP_INFO mapinfo) 
    {
        // Clearing the previous map first keeps area, monster and drop data from mixing between
        // maps.
        Init();

        m_pkMapInfo = mapinfo;

        // Areas and monster kinds load only for the battle map types in this mask, and any one bit
        // set is enough. Other maps get no areas, so area lookups on them return null or 0.
        if (IsMapATB((long)(eMAP_ATB.MAP_PVP | eMAP_ATB.MAP_TEAM | eMAP_ATB.MAP_ATKDEF | eMAP_ATB.MAP_BOSSBATTLE | eMAP_ATB.MAP_GUARDBATTLE | eMAP_ATB.MAP_CONTINENT_PVP) | MapDefine.ATB_STAGEBATTLE))
        {
            Dictionary<string, GkBaseData> datalist = TSingleton<GkGameDataManager>.Instance.GetAllData(GkBaseData.eGameDataType.eGDT_MAP_AREAINFO);
            if (datalist != null)
            {
                foreach (var item in datalist.Values)
                {
                    var areainfo = item as MAP_AREAINFO;
                    if (null == areainfo)
                        break;

                    // The data table holds areas of every map, so only rows for this map are kept.
                    if (areainfo.MAPINDEX != m_pkMapInfo.MAPINDEX)
                        continue;

                    GkMapAreaInfo newarea = new GkMapAreaInfo();
                    newarea.SetAreaInfo(areainfo, mapinfo.AREASIZE, mapinfo.AREADISTANCE, mapinfo.AREACOUNTY);

                    // Number from the area's grid position, e.g. x 2, y 3 on a 4-wide grid gives
                    // 10.
                    int areanum = GetAreaNum(newarea);

                    // A repeated number keeps the first area, but the later one is still scanned
                    // for monster kinds below.
                    if (!m_kAreaInfoList.ContainsKey(areanum))
                        m_kAreaInfoList.Add(areanum, newarea);

                    int[] kchararr = newarea.GetMonsterCharKind();

                    for (int i = 0; i < kchararr.Length; ++i )
                        SetMonsterList(kchararr[i]);

                    // A boss kind of 0 or less means the area has no boss.
                    int charkind = newarea.GetBossCharKind();

                    if (0 < charkind)
                        SetMonsterList(charkind);
                }
            }
        }

        // Drop data is parsed for every map type, after Init has reset the total drop rate.
        SetItemDropInfo(m_pkMapInfo.DROPINFO);
    }

    public virtual void Update() {}

    /// <summary>
    /// Looks up the scene's map root under either capitalisation. It stays null if neither exists.
    /// </summary>
    public void SetMapRootObject() 
    {
        m_goMapBaseRoot = GameObject.Find("_MapBase");
        if (m_goMapBaseRoot == null)
            m_goMapBaseRoot = GameObject.Find("_mapbase");
    }

    public GameObject GetMapRootObject() 
    {
        return m_goMapBaseRoot;
    }

    public MAP_INFO GetMapInfo()
    {
        return m_pkMapInfo;
    }

    public int GetMapIndex()
    {
        if (null == m_pkMapInfo)
            return 0;
        
        return m_pkMapInfo.MAPINDEX;
    }

    public string GetMapName()
    {
        if (null == m_pkMapInfo)
            return "No Name.";
        
        return TSingleton<GkTextManager>.Instance.GetTextFromMap(m_pkMapInfo.MAPNAME);
    }

    public int GetGroupNum()
    {
        if (null == m_pkMapInfo)
            return 0;
        
        return m_pkMapInfo.GROUPNUM;
    }

    public int GetMinGrade() 
    {
        if (null == m_pkMapInfo)
            return 0;

        return m_pkMapInfo.MINGRADE;
    }

    /// <summary>
    /// True when any bit of atb is set in the map's attributes, so a combined mask matches a map
    /// that has any one of the flags.
    /// </summary>
    public bool IsMapATB(long atb) 
    {

        if ((m_pkMapInfo.MAPATB & atb) > 0)
            return true;

        return false;
    }

    public float GetBattleTime()
    {
        return m_pkMapInfo.BATTLETIME;
    }

    public int GetAreaCountX()
    {
        if (null == m_pkMapInfo)
            return 0;
        
        return m_pkMapInfo.AREACOUNTX;
    }

    public int GetAreaCountY()
    {
        if (null == m_pkMapInfo)
            return 0;

        return m_pkMapInfo.AREACOUNTY;
    }

    public int GetAreaCount()
    {
        if (null == m_pkMapInfo)
            return 0;

        return m_pkMapInfo.GetAreaCount();
    }

    public int GetAreaSize()
    {
        if (null == m_pkMapInfo)
            return 0;

        return m_pkMapInfo.AREASIZE;
    }

    public int GetStartAreaNum()
    {
        if (null == m_pkMapInfo)
            return 0;

        return m_pkMapInfo.STARTAREANUM;
    }

    public string GetSoundKey()
    {
        if (null == m_pkMapInfo)
            return string.Empty;

        return m_pkMapInfo.SOUNDKEY;
    }

    /// <summary>
    /// Returns 0 for an unknown area number.
    /// </summary>
    public int GetAreaMonsterCount(int areanum)
    {
        GkMapAreaInfo areainfo = GetAreaInfo(areanum);
        if (null == areainfo)
            return 0;

        return areainfo.GetMonsterCount();
    }

    public void AddMapTotalMonsterCount(int addcount)
    {
        m_nMapTotalMonsterCount += addcount;
    }

    public int GetMapTotalMonsterCount()
    {
        return m_nMapTotalMonsterCount;
    }

    public void AddMapEnemyMonsterCount(int addcount)
    {
        m_nMapEnemyMonsterCount += addcount;
    }

    public int GetMapEnemyMonsterCount()
    {
        return m_nMapEnemyMonsterCount;
    }

    public GkMapAreaInfo GetAreaInfo(int areanum)
    {
        if (!m_kAreaInfoList.ContainsKey(areanum))
            return null;

        return m_kAreaInfoList[areanum];
    }

    /// <summary>
    /// Finds an area by world position. It returns the first area, in dictionary order, whose
    /// centre lies within half the area size minus 2 units. With AREASIZE 40 the radius is 18, so
    /// points near area edges and corners match no area and return null. The distance is 3D, so
    /// height differences count.
    /// </summary>
    public GkMapAreaInfo GetAreaInfo(Vector3 charpos)
    {
        float checkdist = (GetAreaSize() / 2.0f) - 2.0f;

        foreach (GkMapAreaInfo areainfo in m_kAreaInfoList.Values)
        {
            if (Vector3.Distance(areainfo.GetCenterPos(), charpos) <= checkdist)
                return areainfo;
        }

        return null;
    }

    public GkMapAreaInfo GetCurrentAreaInfo()
    {
        return GetAreaInfo(m_nCurrentAreaNum);
    }

    public int GetCurrentAreaNum()
    {
        return m_nCurrentAreaNum;
    }

    public Vector3 GetAreaCenterPos()
    {
        GkMapAreaInfo areainfo = GetCurrentAreaInfo();
        if (null == areainfo)
            return Vector3.zero;
        
        return areainfo.GetCenterPos();
    }

    /// <summary>
    /// Returns zero for an unknown area number.
    /// </summary>
    public Vector3 GetAreaCenterPos(int areanum)
    {
        GkMapAreaInfo areainfo = GetAreaInfo(areanum);
        if (null == areainfo)
            return Vector2.zero;
 
        return areainfo.GetCenterPos();
    }

    /// <summary>
    /// Keeps targetpos when the area is unknown or the position passes IsSafePos. Otherwise it
    /// moves x and z to a random point within 10 units of the area centre, keeps y, and tries once
    /// more. The second random point is returned as is.
    /// </summary>
    public Vector3 GetSafePos(int areanum, Vector3 targetpos, float checkbound)
    {
        if (!m_kAreaInfoList.ContainsKey(areanum))
            return targetpos;

        if (!m_kAreaInfoList[areanum].IsSafePos(targetpos, checkbound))
        {
            Vector3 areacenter = GetAreaCenterPos(areanum);
            targetpos.x = areacenter.x + Random.Range(-10f, 10f);
            targetpos.z = areacenter.z + Random.Range(-10f, 10f);

            if (!m_kAreaInfoList[areanum].IsSafePos(targetpos, checkbound))
            {
                targetpos.x = areacenter.x + Random.Range(-10f, 10f);
                targetpos.z = areacenter.z + Random.Range(-10f, 10f);
            }
        }
        
        return targetpos;
    }

    /// <summary>
    /// Float coordinates are truncated toward zero before numbering.
    /// </summary>
    private int GetAreaNum(GkMapAreaInfo areainfo)
    {
        return GetAreaNum(areainfo.GetAreaPosX(), areainfo.GetAreaPosY());
    }

    private int GetAreaNum(float x, float y)
    {
        return GetAreaNum((int)x, (int)y);
    }

    /// <summary>
    /// Areas are numbered row by row from 1, with x and y as 1-based grid coordinates. With
    /// AREACOUNTX 4, (1,1) is 1, (4,1) is 4 and (2,3) is 2 + 2*4 = 10. Returns 0 before a map is
    /// set.
    /// </summary>
    private int GetAreaNum(int x, int y)
    {
        if (null == m_pkMapInfo)
            return 0;

        int countx = m_pkMapInfo.AREACOUNTX;

        return (x + ((y - 1) * countx));
    }

    /// <summary>
    /// True when the current area is the map's start area. It is also true when both are 0 before a
    /// map is set.
    /// </summary>
    public bool IsStartAreaNum()
    {
        if (GetStartAreaNum() == m_nCurrentAreaNum)
            return true;

        return false;
    }

    /// <summary>
    /// Area 0 is not a valid number, so 0 leaves the current area unchanged. This keeps a 0 result
    /// from PrepareBattleAllyChar from clearing it.
    /// </summary>
    public void SetMapAreaInfo(int areanum)
    {
        if (0 == areanum)
            return;

        m_nCurrentAreaNum = areanum;
    }

    /// <summary>
    /// Each map attribute selects a battle mode, checked in this fixed order. PrepareMonster counts
    /// enemies against MyCharType, so its enemy tally depends on this having run first.
    /// </summary>
    public void SetMapBattleMode()
    {
        if (IsMapATB((long)eMAP_ATB.MAP_PVP))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.BATTLEMODE_PVP);

        if (IsMapATB((long)eMAP_ATB.MAP_TEAM))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.BATTLEMODE_VS);

        if (IsMapATB((long)eMAP_ATB.MAP_ATKDEF))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.BATTLEMODE_FIGHT);

        if (IsMapATB((long)eMAP_ATB.MAP_BOSSBATTLE))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.BATTLEMODE_DUNGEON);

        if (IsMapATB((long)eMAP_ATB.MAP_GUARDBATTLE))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.BATTLEMODE_WAVE);

        if (IsMapATB((long)eMAP_ATB.MAP_CONTINENT_PVP))
            TSingleton<GkBattleManager>.Instance.SetBattleMode(eBattleMode.WORLDPVP);

        // In PVP battles MyCharType is left as the match packet set it. Every other mode forces the
        // local side to Player.
        if (GkBattleManager.BattleMode != eBattleMode.BATTLEMODE_PVP)
            GkBattleManager.MyCharType = eBattleCharType.ALLY;
    }

    /// <summary>
    /// Builds one battle room per area, sets its modes, spawns its monsters, adds them to the map
    /// totals and records its links to the four neighbours. It then places the allies, sets the
    /// current area to the start area they return and, for the listed battle types, prepares the
    /// opposing user.
    /// </summary>
    public void PrepareMonster()
    {
        int areanum = 0;
        int totalcount = 0;
        int linknum = 0;
        Vector3 roomcenterpos = Vector3.zero;

        foreach (GkMapAreaInfo areainfo in m_kAreaInfoList.Values)
        {
            areanum = GetAreaNum(areainfo);
            roomcenterpos = areainfo.GetCenterPos();
            // The room centre is moved to the ground height the raycast finds at the area's x and
            // z.
            roomcenterpos = TSingleton<GameClient>.Instance.GetRaycastPos(roomcenterpos.x, roomcenterpos.z);

            GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.CreateBattleRoom(areanum);
            if (null != battleroom)
            {
                // Each matching area attribute calls SetRoomMode in turn. The LIFETREE check below
                // reads whatever mode the room ends with.
                if (areainfo.IsAreaATB((long)eMAPAREA_ATB.MAPAREA_BLOCKED))
                    battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_BLOCK);

                if (areainfo.IsAreaATB((long)eMAPAREA_ATB.MAPAREA_PROTECTED))
                    battleroom.SetRoomMode(eBattleRoomMode.PROTECTED);

                if (areainfo.IsAreaATB((long)eMAPAREA_ATB.MAPAREA_HPMODE))
                {
                    battleroom.SetRoomMode(eBattleRoomMode.BATTLEROOM_LIFETREE);
                    Vector3 hppos = roomcenterpos;
                    hppos.y += 0.5f;
                    // Effect scale follows area size: 50 units gives 1.0 and 100 gives 2.0. The
                    // effect sits 0.5 above the ground centre and is parented to the map root.
                    float effscale = GetAreaSize() / 50.0f;
                    TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_HEALINGSTAGE, m_goMapBaseRoot, hppos, effscale);
                }
                if (areainfo.IsAreaATB((long)eMAPAREA_ATB.MAPAREA_MPMODE))
                {
                    battleroom.SetRoomMode(eBattleRoomMode.MPMODE);
                    Vector3 hppos = roomcenterpos;
                    hppos.y += 0.5f;
                    float effscale = GetAreaSize() / 50.0f;
                    TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_HEALMPEFF, m_goMapBaseRoot, hppos, effscale);
                }

                // Start-array areas and the map's start area belong to the ally side. The start
                // area is also reserved as the ally area.
                if ((areainfo.IsAreaATB((long)eMAPAREA_ATB.MAPAREA_STARTARRAY))
                    || (areanum == GetStartAreaNum()))
                {
                    battleroom.SetRoomAllyType(eBattleCharType.ALLY);

                    if (areanum == GetStartAreaNum())
                        TSingleton<GkBattleManager>.Instance.SetReservedPVPAllyAreaNum(areanum);
                }

                battleroom.SetCenterPos(roomcenterpos);
                battleroom.SetMapSize(GetAreaSize());

                // Life-tree rooms are reserved per side, so the battle manager knows each side's
                // area.
                if (eBattleRoomMode.BATTLEROOM_LIFETREE == battleroom.GetRoomMode())
                {
                    if (eBattleCharType.ALLY == battleroom.GetRoomAllyType())
                    {
                        TSingleton<GkBattleManager>.Instance.SetReservedPVPAllyAreaNum(areanum);
                    }
                    else
                    {
                        TSingleton<GkBattleManager>.Instance.SetReservedPVPEnemyAreaNum(areanum);
                    }
                }
            }

            // Both the area's own count and the number MakeAreaMonster returns are added to the
            // totals.
            totalcount = areainfo.MakeAreaMonster(GetAreaSize(), areanum);

            m_nMapTotalMonsterCount += areainfo.GetMonsterCount();
            m_nMapTotalMonsterCount += totalcount;

            // Areas whose char type differs from the local side's count toward the enemy total.
            if (areainfo.GetAllyCharType() != GkBattleManager.MyCharType)
            {
                m_nMapEnemyMonsterCount += areainfo.GetMonsterCount();
                m_nMapEnemyMonsterCount += totalcount;
            }

            // Neighbour links: right is east and up is north, since Vector2.up adds 1 to the grid
            // y. GetMoveAreaNum returns 0 when there is no passable neighbour, and then no link is
            // set.
            linknum = GetMoveAreaNum(areanum, Vector2.right);
            if (linknum > 0)
                areainfo.SetLinkAreaNum(eMapAreaDirType.AREADIR_EAST, linknum);

            linknum = GetMoveAreaNum(areanum, Vector2.left);
            if (linknum > 0)
                areainfo.SetLinkAreaNum(eMapAreaDirType.AREADIR_WEST, linknum);

            linknum = GetMoveAreaNum(areanum, Vector2.up);
            if (linknum > 0)
                areainfo.SetLinkAreaNum(eMapAreaDirType.AREADIR_NORTH, linknum);

            linknum = GetMoveAreaNum(areanum, Vector2.down);
            if (linknum > 0)
                areainfo.SetLinkAreaNum(eMapAreaDirType.AREADIR_SOUTH, linknum);
        }

        // The ally placement reports the area the allies start in. A result of 0 keeps the current
        // area.
        int findstartareanum = TSingleton<GkBattleManager>.Instance.PrepareBattleAllyChar();
        SetMapAreaInfo(findstartareanum);

        // The stage-rank opponent and the PVP room owner that a joiner meets are reserved before
        // the stage, like the duel clone.
        if (IsMapATB((long)eMAP_ATB.MAP_ATKDEF) ||
            IsMapATB((long)eMAP_ATB.MAP_BOSSBATTLE) ||
            IsMapATB((long)eMAP_ATB.MAP_GUARDBATTLE) ||
            IsMapATB(MapDefine.ATB_STAGEBATTLE | (long)eMAP_ATB.MAP_PVP))
        {
            TSingleton<GkBattleManager>.Instance.PrepareBattleFightUser();
        }
    }

    /// <summary>
    /// Asks each loaded area to make its boss monster. Maps with no areas do nothing.
    /// </summary>
    public void PrepareBossMonster()
    {
        foreach (GkMapAreaInfo areainfo in m_kAreaInfoList.Values)
        {
            areainfo.MakeBossMonster();
        }
    }

    /// <summary>
    /// Steps from an area's grid position by calc, truncated to whole cells. It returns 0 when the
    /// step leaves the 1..AREACOUNTX by 1..AREACOUNTY grid, lands on a number with no loaded area,
    /// or lands on a blocked area. Example: from (4,2) on a 4-wide grid, right gives x 5 and
    /// returns 0.
    /// </summary>
    private int GetTargetAreaNum(int fromareanum, Vector2 calc)
    {
        if (!m_kAreaInfoList.ContainsKey(fromareanum))
            return 0;

        int countx = m_pkMapInfo.AREACOUNTX;
        int county = m_pkMapInfo.AREACOUNTY;

        int cx = m_kAreaInfoList[fromareanum].GetAreaPosX();
        int cy = m_kAreaInfoList[fromareanum].GetAreaPosY();
        int nx = cx + (int)calc.x;
        int ny = cy + (int)calc.y;
        if ((nx <= 0) || (nx > countx) || (ny <= 0) || (ny > county))
            return 0;

        int areanum = GetAreaNum(nx, ny);
        if (!m_kAreaInfoList.ContainsKey(areanum))
            return 0;

        if (m_kAreaInfoList[areanum].IsAreaATB((long)eMAPAREA_ATB.MAPAREA_BLOCKED))
            return 0;

        return areanum;
    }

    /// <summary>
    /// Adds source-side rules to GetTargetAreaNum. Unknown source areas, source areas matching the
    /// PROTECTED or MPMODE mask, and directions with a blocking object all return 0.
    /// </summary>
    public int GetMoveAreaNum(int fromareanum, Vector2 movearea)
    {
        if (!m_kAreaInfoList.ContainsKey(fromareanum))
            return 0;

        if (m_kAreaInfoList[fromareanum].IsAreaATB((long)(eMAPAREA_ATB.MAPAREA_PROTECTED | eMAPAREA_ATB.MAPAREA_MPMODE)))
            return 0;

        if (m_kAreaInfoList[fromareanum].IsHaveBlockObject(movearea))
            return 0;

        return GetTargetAreaNum(fromareanum, movearea);
    }

    /// <summary>
    /// Changes the current area only for a step to a different, existing area. In that case the
    /// local character (battle char 1) gets action control back and leaves the old room. The
    /// computed number is returned either way, so 0 or the source number means no move.
    /// </summary>
    public int SetMoveArea(int fromareanum, Vector2 movearea)
    {
        int areanum = GetMoveAreaNum(fromareanum, movearea);
        if (0 < areanum && areanum != fromareanum)
        {
            SetMapAreaInfo(areanum);
            GkBattleChar mychar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
            if (null != mychar)
            {
                mychar.SetActionControl(true);

                GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(fromareanum);
                if (null != battleroom)
                    battleroom.LeaveBattleRoom(mychar);
            }
        }

        return areanum;
    }

    /// <summary>
    /// Parses DROPINFO as '+'-separated drop-table indices, where an empty string or "N" means no
    /// drops. Pieces that are not integers or have no table row are skipped, so "12+x+15" adds at
    /// most two entries.
    /// </summary>
    private void SetItemDropInfo(string dropinfo) 
    {
        if ((dropinfo.Length <= 0) || (dropinfo == "N"))
            return;

        int findindex = 0;
        ITEM_DROPINFO droptable = null;
        string[] linestring = dropinfo.Split(DropSeperator, System.StringSplitOptions.RemoveEmptyEntries);
        for ( int i = 0 ; i < linestring.Length ; ++i )
        {
            if (int.TryParse(linestring[i], out findindex))
            {
                droptable = TSingleton<GkGameDataManager>.Instance.GetItemDropInfo(findindex.ToString());
                if (null != droptable)
                {
                    m_kItemDropList.Add(new ItemDropInfo(droptable.DROPINDEX, droptable.DROPRATE, droptable.ITEMUNIQUE, droptable.ITEMNUM));
                    m_nTotalDropRate += droptable.DROPRATE;
                }
            }
        }
    }

    /// <summary>
    /// Rolls one drop. checkrate is the roll scaled to 0 to 10000, plus the map's DROPRATE times
    /// 100. A drop happens only when checkrate exceeds 10000 minus the total entry rate. The
    /// running sum then starts at that same point, and the first entry whose sum reaches checkrate
    /// wins. Example: entries 1000 and 2000, map DROPRATE 0, roll 0.75 gives checkrate 7500, start
    /// 7000, and the first entry wins at 8000. Roll 0.5 gives 5000, below 7000, so no drop. A
    /// checkrate above 10000 matches no entry.
    /// </summary>
    public bool GetDropItem(ref int itemunique, ref int itemnum, ref int dropindex, float randomvalue)
    {
        if (m_kItemDropList.Count == 0)
            return false;

        int checkrate = (int)(randomvalue * 10000.0f);
        checkrate += (m_pkMapInfo.DROPRATE * 100);

        if (checkrate + m_nTotalDropRate <= 10000)
            return false;

        int droprate = 10000 - m_nTotalDropRate;
        for ( int i = 0 ; i < m_kItemDropList.Count ; ++i ) 
        {
            droprate += m_kItemDropList[i].nDropRate;

            if (droprate >= checkrate)
            {
                itemunique = m_kItemDropList[i].nItemUnique;

                // The int Random.Range excludes its upper bound, so nItemNum 3 yields 1 to 3
                // items.
                if (m_kItemDropList[i].nItemNum > 1)
                    itemnum = Random.Range(1, m_kItemDropList[i].nItemNum + 1);
                else
                    itemnum = m_kItemDropList[i].nItemNum;

                dropindex = m_kItemDropList[i].nDropIndex;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds the kind once. Then, through its kind row and monster row, it adds the kinds it revives
    /// into and calls, each only if positive and not yet listed. This goes one level deep, so the
    /// revive and call kinds' own links are not followed. A failed lookup stops the method after
    /// the kind itself is added.
    /// </summary>
    private void SetMonsterList(int monkind)
    {
        if (false == IsMapMonsterKind(monkind))
            m_kMonsterKindList.Add(monkind);

        CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(monkind.ToString());
        if (null == kindinfo)
            return;

        CHAR_MONSTERINFO charmoninfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
        if (null == charmoninfo)
            return;

        if ((charmoninfo.REVIVECHAR > 0) && (false == IsMapMonsterKind(charmoninfo.REVIVECHAR)))
            m_kMonsterKindList.Add(charmoninfo.REVIVECHAR);

        if ((charmoninfo.CALLCHAR > 0) && (false == IsMapMonsterKind(charmoninfo.CALLCHAR)))
            m_kMonsterKindList.Add(charmoninfo.CALLCHAR);
    }

    public bool IsMapMonsterKind(int monkind)
    {
        return m_kMonsterKindList.Contains(monkind);
    }

    /// <summary>
    /// Only PVP and team maps show debug road points. Markers are built on first use, and each call
    /// then flips their visibility.
    /// </summary>
    public void ShowToggleRoadPoint()
    {
        if (false == IsMapATB((long)(eMAP_ATB.MAP_PVP | eMAP_ATB.MAP_TEAM)))
            return;

        if (false == m_bCreatedRP)
            CreateRoadPoint();

        if (false == m_bShowRP)
            m_bShowRP = true;
        else
            m_bShowRP = false;

        if (m_goRPPosition != null)
            m_goRPPosition.SetActive(m_bShowRP);
        if (m_goRPLink != null)
            m_goRPLink.SetActive(m_bShowRP);
    }

	/// <summary>
	/// Creates a marker for each area and a line for each of its four link directions, casting the
	/// values 0 to 3 to eMapAreaDirType. PrepareMonster sets the links, so before it runs only
	/// markers appear.
	/// </summary>
	public void CreateRoadPoint()
	{
		int findareanum = 0;
		foreach (GkMapAreaInfo areainfo in m_kAreaInfoList.Values)
		{
			CreatePositionGO(areainfo);

			for (int i = 0; i < 4; ++i)
			{
				findareanum = (int)areainfo.GetLinkAreaNum((eMapAreaDirType)i);
				if (findareanum > 0)
					CreateLinkGo(areainfo.GetAreaNum(), findareanum);
			}
		}

		m_bCreatedRP = true;
	}

    /// <summary>
    /// The marker is a red cylinder with a label child, placed 2 units above the area centre. A
    /// marker already found by name is reused and is only re-parented and moved.
    /// </summary>
    private void CreatePositionGO(GkMapAreaInfo pkMapAreaInfo)
    {
        if (pkMapAreaInfo == null)
            return;

        if (m_goRPPosition == null)
        {
            m_goRPPosition = ObvaTec.SPUtil.FindOrCreate("RPPosition");
            if (m_goRPPosition == null) return;
        }

        Vector3 pos = Vector3.zero;
        pos = pkMapAreaInfo.GetCenterPos();
        pos.y += 2.0f;
        string sName = string.Format("RP_{0}", pkMapAreaInfo.GetAreaNum());

        GameObject go = GameObject.Find(sName);
        if (go == null)
        {
            go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            go.name = sName;
            go.transform.localScale = new Vector3(2, 1.5f, 2);
            MeshRenderer objRenderer = go.GetComponent<MeshRenderer>();
            if (objRenderer != null)
            {
                objRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                objRenderer.receiveShadows = false;
                objRenderer.sharedMaterial.color = Color.red;
            }
            Collider objColl = go.GetComponent<Collider>();
            if (objColl != null)
                objColl.enabled = false;
            GameObject go1 = new GameObject(sName + "_Text");
            TextMesh tEffObj = go1.AddComponent<TextMesh>();
            tEffObj.fontStyle = FontStyle.Bold;
            tEffObj.fontSize = 18;
            tEffObj.color = Color.white;
            tEffObj.text = sName;
            go1.transform.parent = go.transform;
            // Rotated 90 degrees about x so the label lies flat.
            go1.transform.localRotation = Quaternion.Euler(90, 0, 0);
            go1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        go.transform.parent = m_goRPPosition.transform;
        go.transform.localPosition = pos;
    }

    /// <summary>
    /// Draws one line per ordered pair and skips names already in the scene. The lower-to-higher
    /// direction ends green and is offset by -1 in x and z. The reverse ends blue with no offset,
    /// so a two-way link shows as two separate lines.
    /// </summary>
    private void CreateLinkGo(int fromAreaNum, int toAreaNum)
    {
        GkMapAreaInfo fromAreaInfo = GetAreaInfo((int)fromAreaNum);
        GkMapAreaInfo toAreaInfo = GetAreaInfo((int)toAreaNum);
        if (fromAreaInfo == null || toAreaInfo == null)
            return;

        if (m_goRPLink == null)
        {
            m_goRPLink = ObvaTec.SPUtil.FindOrCreate("RPLink");
            if (m_goRPLink == null) return;
        }

        string sName = string.Format("Link_{0}_{1}", fromAreaNum, toAreaNum);
        if (GameObject.Find(sName) != null)
            return;

        GameObject go = new GameObject(sName);
        go.transform.parent = m_goRPLink.transform;
        LineRenderer lRenderer = go.AddComponent<LineRenderer>();
        if (fromAreaNum < toAreaNum)
        {
            lRenderer.startColor = Color.yellow;
            lRenderer.endColor = Color.green;
        }
        else
        {
            lRenderer.startColor = Color.yellow;
            lRenderer.endColor = Color.blue;
        }
        lRenderer.positionCount = 2;
        lRenderer.startWidth = 1.0f;
        lRenderer.endWidth = 1.0f;

        Vector3 linkVec;
        linkVec = fromAreaInfo.GetCenterPos();
        linkVec.y += 2;
        if (fromAreaNum < toAreaNum)
        {
            linkVec.x -= 1.0f;
            linkVec.z -= 1.0f;
        }
        lRenderer.SetPosition(0, linkVec);

        linkVec = toAreaInfo.GetCenterPos();
        linkVec.y += 2;
        if (fromAreaNum < toAreaNum)
        {
            linkVec.x -= 1.0f;
            linkVec.z -= 1.0f;
        }
        lRenderer.SetPosition(1, linkVec);

        // The material is applied only if the resource loads; otherwise the renderer keeps its
        // default.
        Material mat = (Material)Resources.Load("Materials/DefaultTint");
        if (mat != null)
            lRenderer.material = mat;
    }

}
