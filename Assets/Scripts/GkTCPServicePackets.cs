/*
 * Holds client-side records that packet handling fills: a friend's experience data, a snapshot of
 * a character for cloning, and a mail entry with up to three item attachments. GkCharCloneInfo
 * copies a GkCharUser through its getters into its own containers, and SetStatInfo reads the level
 * that SetMakeInfo stored, so make info must be set first. GkCharPostInfo localizes and fills in
 * its title and body while the data is being set.
 */
using System.Collections.Generic;

public class GkCharFriendInfo
{
	public long m_nFriendID;
	public long m_nExpReward;
	public long m_nTotalExp;
	public int m_nWeapon;
	public int m_nAge;
	public NEW_MAKECHAR_INFO m_kMakeInfo;
	public int m_nTotalLevel;

	public GkCharFriendInfo(long id, long expreward, long totalexp, int weapon, int age)
	{
		m_nFriendID = id;
		m_nExpReward = expreward;
		m_nTotalExp = totalexp;
		m_nWeapon = weapon;
		m_nAge = age;
		m_kMakeInfo = new NEW_MAKECHAR_INFO();
		// Zero makes GetExpFee return 0 until a caller sets the total level.
		m_nTotalLevel = 0;
	}

	/// <summary>
	/// Uses integer division with a floor of 5, e.g. total 30 and level 10 give 30*70/(30+10) =
	/// 2100/40 = 52, while total 1 and level 100 give 70/101 = 0, raised to 5.
	/// </summary>
	public int GetExpFee(int level)
	{
		if (m_nTotalLevel <= 0) 
		{
			return 0;
		}
		return System.Math.Max(5, m_nTotalLevel * 70 / (m_nTotalLevel + level));
	}
}

public class GkCharCloneInfo
{
	public NEW_MAKECHAR_INFO		m_kMakeInfo;
	public GkCharStatInfo			m_kStatInfo;
	public GkCharEquipInfo			m_kEquipInfo;
	public List<GkCharBuffInfo>		m_kBuffList;
	public List<GkCharSkillInfo>	m_kSkillList;
	public List<int>				m_kAutoSkillList;
	public int						m_nAge;

	public GkCharCloneInfo()
	{
		m_kMakeInfo = new NEW_MAKECHAR_INFO();
		m_kStatInfo = new GkCharStatInfo();
		m_kEquipInfo = new GkCharEquipInfo();
		m_kBuffList = new List<GkCharBuffInfo>();
		m_kSkillList = new List<GkCharSkillInfo>();
		m_kAutoSkillList = new List<int>();
		m_nAge = 0;
	}

	public void SetMakeInfo(int unique, long cid, string cname, int level, int kind, string race, string voc, string country)
	{
		m_kMakeInfo.CharUnique = unique;
		m_kMakeInfo.CharID = cid;
		m_kMakeInfo.CharName = cname;
		m_kMakeInfo.CharLevel = level;
		m_kMakeInfo.CharKind = kind;
		m_kMakeInfo.CharRace = race;
		m_kMakeInfo.CharVocation = voc;
		m_kMakeInfo.CharCountry = country;
	}

	public void SetCloneUser(GkCharUser pkUser)
	{
		if (pkUser == null)
		{
			return;
		}
		// Each list below is cleared and then refilled element by element, so the clone keeps its
		// own list objects and later adds or removes on the user's lists do not change which
		// entries the clone holds.
		SetMakeInfo(pkUser.GetCharUnique(), pkUser.GetCharID(), pkUser.GetCharName(), pkUser.GetCharLevel(), pkUser.GetCharKind(), pkUser.GetCharRace(), pkUser.GetCharVocation(), pkUser.GetCharCountryCode());
		m_kStatInfo.Set(pkUser.GetStatInfo());
		m_kEquipInfo.Set(pkUser.GetEquipInfo());
		List<GkCharBuffInfo> pkBuff = pkUser.GetBuffList();
		m_kBuffList.Clear();
		for (int i = 0; i < pkBuff.Count; i++)
		{
			m_kBuffList.Add(pkBuff[i]);
		}
		List<GkCharSkillInfo> pkSkill = pkUser.GetSkillListInfo();
		m_kSkillList.Clear();
		for (int i = 0; i < pkSkill.Count; i++)
		{
			m_kSkillList.Add(pkSkill[i]);
		}
		List<int> pkAuto = pkUser.GetBattleAutoSkillList();
		m_kAutoSkillList.Clear();
		for (int i = 0; i < pkAuto.Count; i++)
		{
			m_kAutoSkillList.Add(pkAuto[i]);
		}
		m_nAge = pkUser.GetPlayAge();
	}

	/// <summary>
	/// Level comes from m_kMakeInfo rather than a parameter, so calling this before SetMakeInfo or
	/// SetCloneUser stores the level of a default NEW_MAKECHAR_INFO.
	/// </summary>
	public void SetStatInfo(int nSTR, int nDEX, int nPHY, int nINT, int nLUC, int nHP, int nMP, int nAddHP, int nAddMP)
	{
		m_kStatInfo.m_nLevel = m_kMakeInfo.CharLevel;
		m_kStatInfo.m_nSTR = nSTR;
		m_kStatInfo.m_nDEX = nDEX;
		m_kStatInfo.m_nPHY = nPHY;
		m_kStatInfo.m_nINT = nINT;
		m_kStatInfo.m_nLUC = nLUC;
		m_kStatInfo.m_nHP = nHP;
		m_kStatInfo.m_nMP = nMP;
		m_kStatInfo.m_nAddHP = nAddHP;
		m_kStatInfo.m_nAddMP = nAddMP;
	}
}

public class GkCharPostInfo
{
    public long m_nPostID;
    public int m_nReadMsg;
    public int m_nPosType;
    public int[] m_nItemUnique;
    public int[] m_nItemNum;
    public long m_nPostDate;
    public int m_nCrystal;
    public string m_szParam;
    public string m_szTitle;
    public string m_szMessage;

    public GkCharPostInfo()
    {
        // Three fixed slots; a zero item unique marks a slot as empty for AddItem.
        m_nItemUnique = new int[3];
        m_nItemNum = new int[3];
        for (int i = 0; i < 3; ++i)
        {
            m_nItemUnique[i] = 0;
            m_nItemNum[i] = 0;
        }
        m_nCrystal = 0;
        m_szParam = string.Empty;
        m_szTitle = string.Empty;
        m_szMessage = string.Empty;
    }

    /// <summary>
    /// m_szParam and m_szTitle are assigned before GetParseMail runs because it reads both and
    /// replaces m_szTitle with its localized text.
    /// </summary>
    public void SetPostData(long id, int readmsg, int postype, string title, string msg, string param, long postdate)
    {
        m_nPostID = id;
        m_nReadMsg = readmsg;
        m_nPosType = postype;
        m_szParam = param;
        m_nPostDate = postdate;
        m_szTitle = title;
        m_szMessage = GetParseMail(msg); 
    }

    /// <summary>
    /// Fills the first empty slot and returns false when all three are used; adding unique 0 leaves
    /// that slot still looking empty.
    /// </summary>
    public bool AddItem(int itemunique, int itemnum)
    {
        for (int i = 0; i < 3; ++i)
        {
            if (m_nItemUnique[i] == 0)
            {
                m_nItemUnique[i] = itemunique;
                m_nItemNum[i] = itemnum;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the amount rather than adding to it.
    /// </summary>
    public void AddCrystal(int crystal)
    {
        m_nCrystal = crystal;
    }

    private string GetParseMail(string msg)
    {
            // For a typed post, type text is appended to the title and body keys before lookup,
            // e.g. key "MAIL" with type 3 looks up "MAIL3".
            if (m_nPosType > 0)
            {
                m_szTitle = TSingleton<GkTextManager>.Instance.GetTextFromUI(m_szTitle + m_nPosType.ToString());
                msg = TSingleton<GkTextManager>.Instance.GetTextFromUI(msg + m_nPosType.ToString());

                switch (m_nPosType)
                {
                    case (int)GAME.ePOSTTYPE.POSTTYPE_SO_SUCCESS:
                    case (int)GAME.ePOSTTYPE.POSTTYPE_SO_FAIL:
                        string[] szParam = m_szParam.Split(GAME.CharDefine.RewardSeperator, System.StringSplitOptions.RemoveEmptyEntries);
                        // Needs exactly three parts: user name, map key and a numeric rank; any
                        // other count leaves the placeholders unreplaced, and a non-numeric rank
                        // makes int.Parse throw a FormatException.
                        if (szParam.Length == 3)
                        {
                            string szMap = string.Empty;
                            MAP_INFO pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(szParam[1]);
                            if (pkMapInfo != null)
                            {
                                szMap = pkMapInfo.MAPNAME;
                            }
                            int stageRankValue = int.Parse(szParam[2]);
                            // Ranks above Knights are clamped so the enum name printed is always a
                            // defined one.
                            if (stageRankValue > (int)GAME.eStageRankType.Knights)
                            {
                                stageRankValue = (int)GAME.eStageRankType.Knights;
                            }
                            string szRank = ((GAME.eStageRankType)stageRankValue).ToString();
                            msg = msg.Replace("[USER]", szParam[0]);
                            msg = msg.Replace("[MAP]", szMap);
                            msg = msg.Replace("[RANK]", szRank);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                msg = msg.Replace("[PARAM]", m_szParam);
            }
        // The two-sequence form is replaced first; otherwise the single "\\r" and "\\n" rules
        // would turn one escaped pair into two line breaks.
        msg = msg.Replace("\\r\\n", "\r\n");
        msg = msg.Replace("\\n", "\r\n");
        msg = msg.Replace("\\r", "\r\n");
        msg = msg.Replace("[LOS]", "[Lord of Stage]");
        msg = msg.Replace("[GM]", "[Stage Master]");
        return msg;
    }
}
