/*
 * Keeps per-map clear statistics keyed by map index. AddClearInfo creates an entry or overwrites
 * the counts of an existing one, and GetClearInfo returns the entry or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class GkMapClearInfo
{
    private Dictionary<int, GkMapClearData> m_kMapClearInfo = null;
    /// <summary>
    /// Holds the result of the last GetClearInfo lookup. TryGetValue replaces the instance made in
    /// the constructor.
    /// </summary>
    private GkMapClearData kTempNewData = null;

    public GkMapClearInfo() 
    {
        m_kMapClearInfo = new Dictionary<int, GkMapClearData>();
        kTempNewData = new GkMapClearData();
    }

    public void Init()
    {
        m_kMapClearInfo.Clear();
    }

    public GkMapClearData GetClearInfo(int mapindex) 
    {
        if (!m_kMapClearInfo.ContainsKey(mapindex))
            return null;

        if (!m_kMapClearInfo.TryGetValue(mapindex, out kTempNewData))
            return null;

        return kTempNewData;
    }

    /// <summary>
    /// Passed values replace the stored counts rather than adding to them.
    /// </summary>
    public void AddClearInfo(int mapindex, int ntry, int nkill, int ndie, int nclear) 
    {
        GkMapClearData findClearData = GetClearInfo(mapindex);

        if (null == findClearData)
        {
            GkMapClearData findNewClearData = new GkMapClearData();
            findNewClearData.nMapIndex = mapindex;
            findNewClearData.nTryNum = ntry;
            findNewClearData.nKillNum = nkill;
            findNewClearData.nDieNum = ndie;
            findNewClearData.nClearNum = nclear;

            m_kMapClearInfo.Add(mapindex, findNewClearData);
        }
        else
        {
            findClearData.nTryNum = ntry;
            findClearData.nKillNum = nkill;
            findClearData.nDieNum = ndie;
            findClearData.nClearNum = nclear;
        }
    }

}
