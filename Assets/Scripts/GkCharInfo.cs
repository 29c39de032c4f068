/// <summary>
/// Character creation data. CharCountry defaults to "us".
/// </summary>
public class NEW_MAKECHAR_INFO
{
    /// <summary>
    /// Filled once for each spawned monster by GkMapAreaInfo.CreateDungeonChar and then handed to
    /// GkCharManager.SetChar. Kind, level and the strings come from the kind and monster tables
    /// there.
    /// </summary>
    public int CharUnique = 0;
    public long CharID = 0;
    public int CharLevel = 0;
    public int CharKind = 0;

    public string CharName = string.Empty;
    public string CharRace = string.Empty;
    public string CharVocation = string.Empty;
    public string CharCountry = "us";
};

// 캐릭터 아이디 정보
public class GkCharIDInfo
{
    /// <summary>
    /// Each id uses -1 as its unset value. The field initializers set it, and Init restores it, so
    /// a reset object reads the same as a fresh one.
    /// </summary>
    public int m_nClientID = -1;
    public int m_nCharUnique = -1;
    public long m_nCharID = -1;

    /// <summary>
    /// This is the only constructor, so every instance starts with real ids; Init is the way to
    /// clear them afterwards.
    /// </summary>
    public GkCharIDInfo(int id, int charunique, long charid)
    {
        m_nClientID = id;
        m_nCharUnique = charunique;
        m_nCharID = charid;
    }

    public void Init()
    {
        m_nClientID = -1;
        m_nCharUnique = -1;
        m_nCharID = -1;
    }
};

// 캐릭터 기본정보
public class GkCharBasicInfo
{
    /// <summary>
    /// A kind of 0 is the reset value, and IsValid treats any kind of 0 or less as invalid.
    /// </summary>
    public int m_nCharKind = 0;

    // 실제로 인명으로 사용되는 정보 값
    public string m_szCharName = string.Empty;
    public string m_szCharRace = string.Empty;    
    public string m_szCharVocation = string.Empty;
    public string m_szCharCountry = string.Empty;

    public GkCharBasicInfo()
    {
        Init();
    }

    public void Init()
    {
        m_szCharName = string.Empty;
        m_nCharKind = 0;
        m_szCharRace = string.Empty;
        m_szCharVocation = string.Empty;
        m_szCharCountry = string.Empty;
    }

    /// <summary>
    /// Copies field by field into this instance, so later changes to pkBasicInfo's fields do not
    /// reach it. A null argument throws on the first read.
    /// </summary>
    public void Set(GkCharBasicInfo pkBasicInfo)
    {
        m_szCharName = pkBasicInfo.m_szCharName;
        m_nCharKind = pkBasicInfo.m_nCharKind;
        m_szCharRace = pkBasicInfo.m_szCharRace;
        m_szCharVocation = pkBasicInfo.m_szCharVocation;
        m_szCharCountry = pkBasicInfo.m_szCharCountry;
    }
    
    /// <summary>
    /// Valid needs a kind above 0, a name that is not empty, and a race that is not empty. Vocation
    /// and country are not checked.
    /// </summary>
    public bool IsValid()
    {
        if (m_nCharKind <= 0)
            return false;

        if (m_szCharName.Length <= 0)
            return false;

        if (m_szCharRace.Length <= 0)
            return false;

        return true;
    }
};

// 장비정보
public class GkCharEquipInfo
{
    /// <summary>
    /// Holds one slot, index 0. GetEquipItemUnique and GetEquipItemRank index it by the equip type
    /// cast to int, so only a type whose value is 0 is in range; any other value throws.
    /// </summary>
    public int[] m_nItemUnique = new int[1];       
    /// <summary>
    /// The rank at each index belongs to the item unique at the same index.
    /// </summary>
    public int[] m_nItemRank = new int[1];

    public GkCharEquipInfo()
    {
        Init();
    }

    public void Init()
    {
        // The loop bound of 1 matches the array length, so this clears every slot.
        for (int i = 0; i < 1; i++)
        {
            m_nItemUnique[i] = 0;
            m_nItemRank[i] = 0;
        }
    }

    /// <summary>
    /// Copies the element values into this object's own arrays, so the two objects never share an
    /// array.
    /// </summary>
    public void Set(GkCharEquipInfo equipinfo)
    {
        for (int i = 0; i < 1; i++)
        {
            m_nItemUnique[i] = equipinfo.m_nItemUnique[i];
            m_nItemRank[i] = equipinfo.m_nItemRank[i];
        }
    }

    public int GetEquipItemUnique(GAME.eCharEquipType equiptype)
    {
        return m_nItemUnique[(int)equiptype];
    }

    public int GetEquipItemRank(GAME.eCharEquipType equiptype)
    {
        return m_nItemRank[(int)equiptype];
    }

    /// <summary>
    /// Empty slots (unique 0 or less) and items with no data entry add nothing. This applies to
    /// every Equip sum below.
    /// </summary>
    public int GetEquipAddHP()
    {
        // Like every Equip sum, this adds up across all slots, and a slot with an empty or unknown
        // item adds nothing.
        int addhp = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            // The item table is keyed by the unique's decimal text; unique 1203 is looked up as
            // "1203".
            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            addhp += pkInfo.ADDHP;
        }

        return addhp;
    }

    public int GetEquipAddMP()
    {
        int addmp = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            addmp += pkInfo.ADDMP;
        }

        return addmp;
    }

    public int GetEquipAddAttack()
    {
        int addattack = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            // The base attack is added whatever NUMPARAM1 is. With ADDATTACK 20, ADDSKILLPOWER 35
            // and value 5, the slot gives 20 + 3 = 23.
            addattack += pkInfo.ADDATTACK;

            // NUMPARAM1 adds a bonus on top of the base attack, rounded down. For example,
            // ADDATTACK 55 gives +5 at 2 and +2 at 3. At 5, 10% of the skill power is added
            // instead.
            if (pkInfo.NUMPARAM1 == 2)
                addattack += ((pkInfo.ADDATTACK * 10) / 100);
            else if (pkInfo.NUMPARAM1 == 3)
                addattack += ((pkInfo.ADDATTACK * 5) / 100);
            else if (pkInfo.NUMPARAM1 == 5)
                addattack += ((pkInfo.ADDSKILLPOWER * 10) / 100);
        }

        return addattack;
    }

    public int GetEquipAddDefense()
    {
        int adddefense = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            // Values 2 and 5 give no defence bonus. ADDDEFENSE 40 with value 3 gives 40 + 2 = 42.
            adddefense += pkInfo.ADDDEFENSE;

            // For defence, 1 and 4 add 10% and 3 adds 5%. For example, ADDDEFENSE 40 with value 1
            // gives 44.
            if (pkInfo.NUMPARAM1 == 1)
                adddefense += ((pkInfo.ADDDEFENSE * 10) / 100);
            else if (pkInfo.NUMPARAM1 == 3)
                adddefense += ((pkInfo.ADDDEFENSE * 5) / 100);
            else if (pkInfo.NUMPARAM1 == 4)
                adddefense += ((pkInfo.ADDDEFENSE * 10) / 100);
        }

        return adddefense;
    }

    public int GetEquipAddSkillPower()
    {
        int addskillpower = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            // Only NUMPARAM1 value 5 adds a bonus here, 10% rounded down; ADDSKILLPOWER 35 gives
            // 38. The same value 5 also raises attack and magic defence in the sums above, so one
            // item can lift three stats.
            addskillpower += pkInfo.ADDSKILLPOWER;

            if (pkInfo.NUMPARAM1 == 5)
                addskillpower += ((pkInfo.ADDSKILLPOWER * 10) / 100);
        }

        return addskillpower;
    }

    public int GetEquipAddMagicDefense()
    {
        int addmagicdef = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            addmagicdef += pkInfo.ADDMAGICDEF;

            // For magic defence, 2 adds 10%, 3 adds 5% and 5 adds 15%. For example, ADDMAGICDEF 20
            // with value 5 gives 23.
            if (pkInfo.NUMPARAM1 == 2)
                addmagicdef += ((pkInfo.ADDMAGICDEF * 10) / 100);
            else if (pkInfo.NUMPARAM1 == 3)
                addmagicdef += ((pkInfo.ADDMAGICDEF * 5) / 100);
            else if (pkInfo.NUMPARAM1 == 5)
                addmagicdef += ((pkInfo.ADDMAGICDEF * 15) / 100);
        }

        return addmagicdef;
    }

    public int GetEquipCriticalRate()
    {
        int criticalrate = 0;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            // Critical rate is summed as stored, with no NUMPARAM1 bonus.
            criticalrate += pkInfo.CRITICALRATE;            
        }

        return criticalrate;
    }

    public float GetEquipAddRange()
    {
        // Range and reduce interval are float sums of the table values, with no NUMPARAM1 bonus.
        float addrange = 0.0f;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            addrange += pkInfo.ADDRANGE;
        }

        return addrange;
    }

    public float GetEquipReduceInterval()
    {
        float reduceinterval = 0.0f;
        for (int i = 0; i < 1; i++)
        {
            if (m_nItemUnique[i] <= 0)
                continue;

            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(m_nItemUnique[i].ToString());
            if (pkInfo == null)
                continue;

            reduceinterval += pkInfo.REDUCEINTERVAL;
        }

        return reduceinterval;
    }

    /// <summary>
    /// With no main weapon, or no data for it, the weapon level is 1.
    /// </summary>
    public int GetWeaponLevel()
    {
        // Unlike the Equip sums, this reads only the slot at the weapon index and returns the
        // item's ITEMLEVEL unchanged.
        int weaponnuique = m_nItemUnique[(int)GAME.eCharEquipType.EQUIP_WEAPON];
        if (weaponnuique > 0)
        {
            ITEM_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(weaponnuique.ToString());
            if (pkInfo != null)
            {
                return pkInfo.ITEMLEVEL;
            }
        }

        return 1;
    }
};
