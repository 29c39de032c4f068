// 캐릭터 스탯 관리
public class GkCharStatInfo
{
    public int m_nLevel;

    public long m_nEXP;

    public int m_nSTR;            // 힘
    public int m_nDEX;            // 민첩
    public int m_nPHY;            // 건강
    public int m_nINT;            // 지능
    public int m_nLUC;            // 행운

    public int m_nHP;             // stat status
    public int m_nMP;             // stat status
    public int m_nAddHP;          // 계산되지 않은 hp포인트
    public int m_nAddMP;          // 계산되지 않은 mp포인트

    public int m_nMasterVocation;

    /// <summary>
    /// Kept private, so these are only changed by SetMaxHP, SetMaxMP and Init, and read through the
    /// getters.
    /// </summary>
    int m_nMaxHP;
    int m_nMaxMP;

    public GkCharStatInfo()
    {
        Init();
    }

    public void Init()
    {
        m_nLevel = 0;
        m_nEXP = 0;

        m_nSTR = 0;
        m_nDEX = 0;
        m_nPHY = 0;
        m_nINT = 0;
        m_nLUC = 0;

        m_nHP = 0;
        m_nMP = 0;
        m_nAddHP = 0;
        m_nAddMP = 0;

        m_nMasterVocation = 0;

        m_nMaxHP = 0;
        m_nMaxMP = 0;
    }

    /// <summary>
    /// Copies level, experience, the stats from SetStat and the vocation mask, but not the maximum
    /// HP and MP, which keep their current values.
    /// </summary>
    public void Set(GkCharStatInfo pkStatInfo)
    {
        m_nLevel = pkStatInfo.m_nLevel;
        m_nEXP = pkStatInfo.m_nEXP;
        SetStat(pkStatInfo);
        m_nMasterVocation = pkStatInfo.m_nMasterVocation;
    }

    /// <summary>
    /// Leaves level, experience, vocation and the maximum HP and MP untouched, so it can refresh
    /// stats alone.
    /// </summary>
    public void SetStat(GkCharStatInfo pkStatInfo)
    {
        m_nSTR = pkStatInfo.m_nSTR;
        m_nDEX = pkStatInfo.m_nDEX;
        m_nPHY = pkStatInfo.m_nPHY;
        m_nINT = pkStatInfo.m_nINT;
        m_nLUC = pkStatInfo.m_nLUC;

        m_nHP = pkStatInfo.m_nHP;
        m_nMP = pkStatInfo.m_nMP;
        m_nAddHP = pkStatInfo.m_nAddHP;
        m_nAddMP = pkStatInfo.m_nAddMP;
    }

    public void SetExp(long exp)
    {
        m_nEXP = exp;
    }

    public void AddExp(long exp)
    {
        // No bounds are applied, so a negative amount lowers the experience.
        m_nEXP += exp;
    }

    public void SetMaxHP(int maxhp)
    {
        m_nMaxHP = maxhp;
    }

    public int GetMaxHP()
    {
        return m_nMaxHP;
    }

    public void SetMaxMP(int maxmp)
    {
        m_nMaxMP = maxmp;
    }

    public int GetMaxMP()
    {
        return m_nMaxMP;
    }

    public bool IsHaveVocation(int addvoc)
    {
        // Treats the vocation as bit flags and is true if any bit of addvoc is set in it: with
        // m_nMasterVocation 5, addvoc 4 gives 4 and true, while addvoc 2 gives 0 and false.
        if ((addvoc & m_nMasterVocation) > 0)
        {
            return true;
        }

        return false;
    }
}
