/*
 * Caches ranking replies from the server, by map group or by map id, and keeps this week's and
 * last week's data in separate containers that a lastweek flag chooses between. Rank lists, top
 * rankers and stage rank lists are replaced whole by each reply. My rank and saved exp are changed
 * entry by entry, so a group missing from a reply keeps its old values. The Set methods for my
 * rank and saved exp do not stamp a time; the caller must call SetMyRankReceiveTime or
 * SetSavedExpReceiveTime itself. Getters hand out the stored objects, not copies, and give null or
 * 0 when nothing was received.
 */
using System;
using System.Collections.Generic;
using GAME;

/// <summary>
/// Rank cache of GkMapManager: the VS rank lists per map group and week, my rank and points per
/// group, the saved exp per group, the top rankers and the stage-rank slots per map. Each cache
/// keeps the unix time it was received at, which GkMapManager.IsReady* compares with the clock.
///
/// Server strings: records are separated by CharDefine.ServerInfoSeperator ("|"), fields by
/// CharDefine.ServerDataSeperator (","); a record with too few or non-numeric fields is skipped.
///   rank list     charid,name,national,vocation,battlepoint,teammon1,teammon2,weapon,age
///   my rank       mapgroupid,rank,point,reward
///   saved exp     mapgroupid,exp
///   top rankers   mapgroupid,rank,name,country
///   stage rank    weekid,mapid,rank,cooltime,name,vocation,country
/// </summary>
public class GkMapRankInfo
{
    /// <summary>
    /// Keyed by map group id. Each list is replaced, not merged, by SetRankData.
    /// </summary>
    private Dictionary<int, List<GkMapRankData>> m_kRankList;
    private Dictionary<int, List<GkMapRankData>> m_kLastRankList;
    private Dictionary<int, int> m_kRankReceivedTime;
    /// <summary>
    /// Stays without an entry until a list is received, so the getter reports 0 for such a group.
    /// </summary>
    private Dictionary<int, int> m_kLastRankReceivedTime;

    /// <summary>
    /// Each GkMyRankData is created once per group and then changed in place, so a reference taken
    /// from GetMyRankData sees later updates.
    /// </summary>
    private Dictionary<int, GkMyRankData> m_kMyRank;
    private Dictionary<int, GkMyRankData> m_kLastRank;
    /// <summary>
    /// One time for all groups. Parsing never sets it; only SetMyRankReceiveTime does.
    /// </summary>
    private int m_nMyRankReceivedTime;

    /// <summary>
    /// Exp is held as long, and the saved exp text is parsed as long too.
    /// </summary>
    private Dictionary<int, long> m_kSavedExp;
    private Dictionary<int, long> m_kLastSavedExp;
    private int m_nSavedExpReceivedTime;
    private int m_nLastSavedExpReceivedTime;

    /// <summary>
    /// ParseTopRanker clears and refills these same List instances, so a list taken from a getter
    /// shows the next reply's contents.
    /// </summary>
    private List<GkTopRankerData> m_kTopRankerList;
    private List<GkTopRankerData> m_kTopRankerNewList;

    /// <summary>
    /// This object is kept for the lifetime of the cache; SetMyStageRank resets it and copies into
    /// it instead of replacing it.
    /// </summary>
    private GkStageRankData m_kMyLastStageRank;
    private Dictionary<int, List<GkStageRankData>> m_kStageRankList;
    private Dictionary<int, int> m_kStageRankReceivedTime;

    public GkMapRankInfo()
    {
        m_kRankList = new Dictionary<int, List<GkMapRankData>>();
        m_kLastRankList = new Dictionary<int, List<GkMapRankData>>();
        m_kRankReceivedTime = new Dictionary<int, int>();
        m_kLastRankReceivedTime = new Dictionary<int, int>();
        m_kMyRank = new Dictionary<int, GkMyRankData>();
        m_kLastRank = new Dictionary<int, GkMyRankData>();
        m_kSavedExp = new Dictionary<int, long>();
        m_kLastSavedExp = new Dictionary<int, long>();
        m_kTopRankerList = new List<GkTopRankerData>();
        m_kTopRankerNewList = new List<GkTopRankerData>();
        m_kMyLastStageRank = new GkStageRankData();
        m_kStageRankList = new Dictionary<int, List<GkStageRankData>>();
        m_kStageRankReceivedTime = new Dictionary<int, int>();
        // Init runs last because it clears the containers and calls Init on the stage rank object,
        // which must exist by then.
        Init();
    }

    public void Init()
    {
        m_kRankList.Clear();
        m_kLastRankList.Clear();
        m_kRankReceivedTime.Clear();
        m_kLastRankReceivedTime.Clear();
        m_kMyRank.Clear();
        m_kLastRank.Clear();
        m_nMyRankReceivedTime = 0;
        m_kSavedExp.Clear();
        m_kLastSavedExp.Clear();
        m_nSavedExpReceivedTime = 0;
        m_nLastSavedExpReceivedTime = 0;
        m_kTopRankerList.Clear();
        m_kTopRankerNewList.Clear();
        m_kMyLastStageRank.Init();
        m_kStageRankList.Clear();
        m_kStageRankReceivedTime.Clear();
    }

    private static int GetCurrentTime()
    {
        // Cast to int to fit the int receive times stored in this class.
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static string[] SplitRecords(string info)
    {
        // An empty reply yields no records. SetRankData then stores an empty list, while my rank
        // and saved exp stay unchanged.
        if (info == null || info.Length == 0)
            return new string[0];
        // Empty records are dropped, so a trailing separator adds nothing: "a|b|" gives two
        // records.
        return info.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.RemoveEmptyEntries);
    }

    private static string[] SplitFields(string record)
    {
        // Empty fields are kept so field positions stay fixed: "5,,KR" gives three fields, the
        // second one empty.
        return record.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
    }

    //---------------------------------------------------------------------
    // VS rank lists

    public void SetRankData(int mapgroupid, string rankinfo, int lastweek)
    {
        List<GkMapRankData> ranklist = new List<GkMapRankData>();
        foreach (string record in SplitRecords(rankinfo))
        {
            string[] fields = SplitFields(record);
            // A record needs nine fields. It is skipped only when the char id or battle point
            // fails to parse.
            if (fields.Length < 9)
                continue;
            GkMapRankData data = new GkMapRankData();
            if (long.TryParse(fields[0], out data.nCharID) == false ||
                int.TryParse(fields[4], out data.nBattlePoint) == false)
                continue;
            data.szCharName = fields[1];
            data.szCharNational = fields[2];
            data.szCharVocation = fields[3];
            // Results are ignored here. A failed TryParse leaves 0 in the field, and the record is
            // still added.
            int.TryParse(fields[5], out data.nTeamMonKind1);
            int.TryParse(fields[6], out data.nTeamMonKind2);
            int.TryParse(fields[7], out data.nWeapon);
            int.TryParse(fields[8], out data.nAge);
            ranklist.Add(data);
        }

        // A lastweek value above 0 selects last week's cache, and 0 or below selects this week's.
        // In both cases the list and its time are replaced.
        if (lastweek > 0)
        {
            m_kLastRankList[mapgroupid] = ranklist;
            m_kLastRankReceivedTime[mapgroupid] = GetCurrentTime();
        }
        else
        {
            m_kRankList[mapgroupid] = ranklist;
            m_kRankReceivedTime[mapgroupid] = GetCurrentTime();
        }
    }

    /// <summary>
    /// Returns the stored list itself, or null for a group never received. Changing the returned
    /// list changes the cache.
    /// </summary>
    public List<GkMapRankData> GetRankList(int mapgroupid, bool lastweek)
    {
        List<GkMapRankData> ranklist = null;
        if (lastweek)
            m_kLastRankList.TryGetValue(mapgroupid, out ranklist);
        else
            m_kRankList.TryGetValue(mapgroupid, out ranklist);
        return ranklist;
    }

    public int GetRankReceivedTime(int mapgroupid, bool lastweek)
    {
        int receivetime = 0;
        if (lastweek)
            m_kLastRankReceivedTime.TryGetValue(mapgroupid, out receivetime);
        else
            m_kRankReceivedTime.TryGetValue(mapgroupid, out receivetime);
        return receivetime;
    }

    //---------------------------------------------------------------------
    // My rank (this week and last week)

    private static GkMyRankData GetOrAddRank(Dictionary<int, GkMyRankData> ranks, int mapgroupid)
    {
        GkMyRankData data = null;
        // The entry is created on first use, so the setters also work for groups not seen before.
        if (ranks.TryGetValue(mapgroupid, out data) == false)
        {
            data = new GkMyRankData();
            ranks.Add(mapgroupid, data);
        }
        return data;
    }

    private static void ParseMyRank(Dictionary<int, GkMyRankData> ranks, string rankinfo)
    {
        foreach (string record in SplitRecords(rankinfo))
        {
            string[] fields = SplitFields(record);
            // All four fields must be integers. A bad record is skipped while the other records
            // are still applied.
            if (fields.Length < 4)
                continue;
            int mapgroupid, myrank, mypoint, reward;
            if (int.TryParse(fields[0], out mapgroupid) == false || int.TryParse(fields[1], out myrank) == false ||
                int.TryParse(fields[2], out mypoint) == false || int.TryParse(fields[3], out reward) == false)
                continue;
            // Only groups named in the reply are touched; other groups keep their earlier values.
            SetRank(ranks, mapgroupid, myrank, mypoint, reward);
        }
    }

    private static void SetRank(Dictionary<int, GkMyRankData> ranks, int mapgroupid, int myrank, int mypoint, int reward)
    {
        GkMyRankData data = GetOrAddRank(ranks, mapgroupid);
        data.nMyRank = myrank;
        data.nMyPoint = mypoint;
        data.nReward = reward;
    }

    public void SetMyRankInfo(string rankinfo)
    {
        ParseMyRank(m_kMyRank, rankinfo);
    }

    public void SetMyRankInfo(int mapgroupid, int myrank, int mypoint, int reward)
    {
        SetRank(m_kMyRank, mapgroupid, myrank, mypoint, reward);
    }

    public void SetLastRankInfo(string rankinfo)
    {
        ParseMyRank(m_kLastRank, rankinfo);
    }

    public void SetLastRankInfo(int mapgroupid, int myrank, int mypoint, int reward)
    {
        SetRank(m_kLastRank, mapgroupid, myrank, mypoint, reward);
    }

    /// <summary>
    /// The rank list reply carries no reward state, so the one already known is kept.
    /// </summary>
    public void SetLastRankInfo(int mapgroupid, int myrank, int mypoint)
    {
        GkMyRankData data = GetOrAddRank(m_kLastRank, mapgroupid);
        data.nMyRank = myrank;
        data.nMyPoint = mypoint;
    }

    public GkMyRankData GetMyRankData(int mapgroupid)
    {
        GkMyRankData data = null;
        m_kMyRank.TryGetValue(mapgroupid, out data);
        return data;
    }

    public GkMyRankData GetLastRankData(int mapgroupid)
    {
        GkMyRankData data = null;
        m_kLastRank.TryGetValue(mapgroupid, out data);
        return data;
    }

    public int GetMyRank(int mapgroupid)
    {
        GkMyRankData data = GetMyRankData(mapgroupid);
        // 0 stands for both "no data" and a stored rank of 0.
        return (data != null) ? data.nMyRank : 0;
    }

    public int GetMyPoint(int mapgroupid)
    {
        GkMyRankData data = GetMyRankData(mapgroupid);
        return (data != null) ? data.nMyPoint : 0;
    }

    public int GetLastRank(int mapgroupid)
    {
        GkMyRankData data = GetLastRankData(mapgroupid);
        return (data != null) ? data.nMyRank : 0;
    }

    public int GetLastPoint(int mapgroupid)
    {
        GkMyRankData data = GetLastRankData(mapgroupid);
        return (data != null) ? data.nMyPoint : 0;
    }

    public void SetMyRankReceiveTime()
    {
        m_nMyRankReceivedTime = GetCurrentTime();
    }

    public int GetMyRankReceivedTime()
    {
        return m_nMyRankReceivedTime;
    }

    //---------------------------------------------------------------------
    // Saved exp per map group

    public void SetSavedExpInfo(string expinfo, int lastweek)
    {
        foreach (string record in SplitRecords(expinfo))
        {
            string[] fields = SplitFields(record);
            if (fields.Length < 2)
                continue;
            int mapgroupid;
            long exp;
            // A record whose group or exp does not parse is skipped, and the stored value is kept.
            if (int.TryParse(fields[0], out mapgroupid) == false || long.TryParse(fields[1], out exp) == false)
                continue;
            // Each record goes through the single-value overload, so the same lastweek rule
            // applies to it.
            SetSavedExpInfo(mapgroupid, exp, lastweek);
        }
    }

    public void SetSavedExpInfo(int mapgroupid, long exp, int lastweek)
    {
        // This takes lastweek as an int (above 0 means last week), while the getters take a bool.
        if (lastweek > 0)
            m_kLastSavedExp[mapgroupid] = exp;
        else
            m_kSavedExp[mapgroupid] = exp;
    }

    public long GetSavedExpInfo(int mapgroupid, bool lastweek)
    {
        long exp = 0;
        if (lastweek)
            m_kLastSavedExp.TryGetValue(mapgroupid, out exp);
        else
            m_kSavedExp.TryGetValue(mapgroupid, out exp);
        return exp;
    }

    public void SetSavedExpReceiveTime(int lastweek)
    {
        // Only stamps the time. Call it after the matching SetSavedExpInfo so the time belongs to
        // the stored values.
        if (lastweek > 0)
            m_nLastSavedExpReceivedTime = GetCurrentTime();
        else
            m_nSavedExpReceivedTime = GetCurrentTime();
    }

    public int GetSavedExpReceivedTime(bool lastweek)
    {
        return lastweek ? m_nLastSavedExpReceivedTime : m_nSavedExpReceivedTime;
    }

    //---------------------------------------------------------------------
    // Top rankers

    private static void ParseTopRanker(List<GkTopRankerData> rankers, string rankinfo)
    {
        // The list is cleared even when the text is empty or unreadable, so such a reply leaves an
        // empty list.
        rankers.Clear();
        foreach (string record in SplitRecords(rankinfo))
        {
            string[] fields = SplitFields(record);
            if (fields.Length < 4)
                continue;
            GkTopRankerData data = new GkTopRankerData();
            // Group and rank must parse. Name and country are taken as given, and may be empty.
            if (int.TryParse(fields[0], out data.nMapGroupNum) == false || int.TryParse(fields[1], out data.nRank) == false)
                continue;
            data.szCharName = fields[2];
            data.szCountry = fields[3];
            rankers.Add(data);
        }
    }

    public void SetTopRankerInfo(string rankinfo)
    {
        ParseTopRanker(m_kTopRankerList, rankinfo);
    }

    public List<GkTopRankerData> GetTopRankerInfo()
    {
        return m_kTopRankerList;
    }

    public void SetTopRankerNewInfo(string rankinfo)
    {
        ParseTopRanker(m_kTopRankerNewList, rankinfo);
    }

    public List<GkTopRankerData> GetTopRankerNewInfo()
    {
        return m_kTopRankerNewList;
    }

    //---------------------------------------------------------------------
    // Stage rank

    private static GkStageRankData ParseStageRank(string record)
    {
        if (record == null)
            return null;
        string[] fields = SplitFields(record);
        if (fields.Length < 7)
            return null;
        GkStageRankData data = new GkStageRankData();
        // The first four fields must parse, with the cool time read as long. Otherwise null is
        // returned and callers treat the record as absent.
        if (int.TryParse(fields[0], out data.nWeekID) == false || int.TryParse(fields[1], out data.nMapID) == false ||
            int.TryParse(fields[2], out data.nRank) == false || long.TryParse(fields[3], out data.nCoolTime) == false)
            return null;
        data.szCharName = fields[4];
        data.szVocation = fields[5];
        data.szCountry = fields[6];
        return data;
    }

    /// <summary>
    /// My own last record. An empty or unreadable text clears it.
    /// </summary>
    public void SetMyStageRank(string myinfo)
    {
        GkStageRankData data = ParseStageRank(myinfo);
        // The reset happens before the null check, so a failed parse leaves a cleared record
        // rather than the old one.
        m_kMyLastStageRank.Init();
        if (data != null)
            m_kMyLastStageRank.SetData(data);
    }

    public GkStageRankData GetMyLastStageRank()
    {
        return m_kMyLastStageRank;
    }

    public void SetStageRankInfo(int mapid, string rankinfo)
    {
        List<GkStageRankData> ranklist = new List<GkStageRankData>();
        foreach (string record in SplitRecords(rankinfo))
        {
            GkStageRankData data = ParseStageRank(record);
            if (data != null)
                ranklist.Add(data);
        }
        // The list and its time are replaced for this map only; other maps keep their lists.
        m_kStageRankList[mapid] = ranklist;
        m_kStageRankReceivedTime[mapid] = GetCurrentTime();
    }

    /// <summary>
    /// Puts one slot into the map's list, in place of the slot of the same rank. Returns false
    /// when the text holds no slot.
    /// </summary>
    public bool AddStageRankData(int mapid, string rankdata)
    {
        GkStageRankData data = ParseStageRank(rankdata);
        if (data == null)
            return false;
        List<GkStageRankData> ranklist = null;
        if (m_kStageRankList.TryGetValue(mapid, out ranklist) == false)
        {
            ranklist = new List<GkStageRankData>();
            // A list created here gets no receive time, so GetStageRankReceiveTime still gives 0
            // for that map.
            m_kStageRankList.Add(mapid, ranklist);
        }
        // Slots of the same rank are removed and the new one is appended, so the order is not
        // kept: ranks [1,2,3] plus a new rank 2 gives [1,3,2].
        ranklist.RemoveAll(slot => slot.nRank == data.nRank);
        ranklist.Add(data);
        return true;
    }

    /// <summary>
    /// Frees the slot of a rank, so it shows as an empty (monster) slot.
    /// </summary>
    public void ClearStageRankData(int mapid, int rank)
    {
        List<GkStageRankData> ranklist = null;
        // A map that has no list is left alone.
        if (m_kStageRankList.TryGetValue(mapid, out ranklist))
            ranklist.RemoveAll(slot => slot.nRank == rank);
    }

    public List<GkStageRankData> GetStageRankDataList(int mapid)
    {
        List<GkStageRankData> ranklist = null;
        m_kStageRankList.TryGetValue(mapid, out ranklist);
        return ranklist;
    }

    public int GetStageRankReceiveTime(int mapid)
    {
        int receivetime = 0;
        // 0 when the map's list has never been received through SetStageRankInfo.
        m_kStageRankReceivedTime.TryGetValue(mapid, out receivetime);
        return receivetime;
    }
}
