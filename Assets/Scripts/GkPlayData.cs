/*
 * Plain data holders for a player's per-map statistics and for ranking information: map clear
 * counts, ranking entries, the player's own rank, top rankers and weekly stage rank state. Each
 * constructor calls its class's Init, so a new object and a reset object hold the same starting
 * values: zero numbers, empty strings and, for stage rank data, the CHALLENGE status. The two
 * SetData methods copy values in from another instance.
 */
using UnityEngine;

public class GkMapClearData
{
    public int nMapIndex;   // 맵번호
    public int nTryNum;     // 시도 회수
    public int nKillNum;    // 몬스터 잡은 회수
    public int nDieNum;     // 죽은 회수
    public int nClearNum;   // 클리어 회수

    public GkMapClearData()
    {
        Init();
    }

    /// <summary>
    /// Public, so an existing instance can be reset and reused; every counter goes back to zero.
    /// </summary>
    public void Init()
    {
        nMapIndex = 0;
        nTryNum = 0;
        nKillNum = 0;
        nDieNum = 0;
        nClearNum = 0;
    }
}

public class GkMapRankData
{
    public long nCharID;            // 캐릭터 UID
    public string szCharName;       // 캐릭터 이름
    public string szCharNational;   // 나라 코드
    public string szCharVocation;   // 클래스 코드
    public int nBattlePoint;        // 전투력 ( 파라미터 총합 )
    public int nTeamMonKind1, nTeamMonKind2;    // 팀 몬스터 종류
    public int nWeapon;             // 📌 무기 종류
    public int nAge;
    
    public GkMapRankData()
    {
        Init();
    }

    public void Init()
    {
        nCharID = 0;
        szCharName = string.Empty;
        szCharNational = string.Empty;
        szCharVocation = string.Empty;
        nBattlePoint = 0;
        nTeamMonKind1 = 0;
        nTeamMonKind2 = 0;
        nWeapon = 0;            // 📌 무기 종류
        nAge = 0;
    }

    /// <summary>
    /// Copies every field of pkdata into this object one by one, leaving two distinct objects with
    /// equal values. A null pkdata throws NullReferenceException on the first field access.
    /// </summary>
    public void SetData(GkMapRankData pkdata)
    {
        nCharID = pkdata.nCharID;
        szCharName = pkdata.szCharName;
        szCharNational = pkdata.szCharNational;
        szCharVocation = pkdata.szCharVocation;
        nBattlePoint = pkdata.nBattlePoint;
        nTeamMonKind1 = pkdata.nTeamMonKind1;
        nTeamMonKind2 = pkdata.nTeamMonKind2;
        nWeapon = pkdata.nWeapon;            // 📌 무기 종류
        nAge = pkdata.nAge;
    }
}

public class GkMyRankData
{
    public int nMyRank;
    public int nMyPoint;
    public int nReward;

    public GkMyRankData()
    {
        Init();
    }

    public void Init()
    {
        nMyRank = 0;
        nMyPoint = 0;
        nReward = 0;
    }
}


public class GkTopRankerData
{
    /// <summary>
    /// Only 0 and 1 are described in the comment; nothing here limits the value to them.
    /// </summary>
    public int nMapGroupNum;    // [0] : 아시아, [1] : 유럽
    public int nRank;
    public string szCharName;
    public string szCountry;

    public GkTopRankerData()
    {
        Init();
    }

    public void Init()
    {
        nMapGroupNum = 0;
        nRank = 0;
        szCharName = string.Empty;
        szCountry = string.Empty;
    }
}

public class GkStageRankData
{
    public GAME.eStageRankMode eCurStatus;	// 현재 랭킹 상태
    public int nWeekID;     // 이번주 ID
    public int nMapID;      // 맵번호
    public int nRank;
    public long nCoolTime;
    public string szCharName;
    public string szVocation;
    public string szCountry;

    public GkStageRankData()
    {
        Init();
    }

    public void Init()
    {
        // Reset to CHALLENGE, not to the enum's default value.
        eCurStatus = GAME.eStageRankMode.CHALLENGE;
        nWeekID = 0;
        nMapID = 0;
        nRank = 0;
        nCoolTime = 0;
        szCharName = string.Empty;
        szVocation = string.Empty;
        szCountry = string.Empty;
    }

    /// <summary>
    /// Copies the week, map, rank, cool time and text fields only. eCurStatus is not copied, so
    /// this instance keeps its own status.
    /// </summary>
    public void SetData(GkStageRankData data)
    {
        nWeekID = data.nWeekID;
        nMapID = data.nMapID;
        nRank = data.nRank;
        nCoolTime = data.nCoolTime;

        szCharName = data.szCharName;
        szVocation = data.szVocation;
        szCountry = data.szCountry;
    }
}
