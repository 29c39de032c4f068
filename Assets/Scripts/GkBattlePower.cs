using System;
using UnityEngine;

/// <summary>
/// Stat block of one battle character. It reads the base stats of the bound GkCharBase (STR, DEX,
/// PHY, INT, LUC and level), the kind row (range, intervals, evasion, damage times) and the race
/// row (double hit and miss percents); users add their equipment and buff rates, monsters their
/// random grade. The powers are weighted sums in the manner of GkCharUser.SetMaxHPMP: the main
/// stat counts 70%, the second 30% and luck 10%, plus a tenth of the level.
/// HP and MP stay in the character itself, so potions and server values that change the
/// character are what the battle reads, and battle damage is what the character keeps.
/// </summary>
public class GkBattlePower
{
    // Scale of the weighted stat sums: attack and skill power count 5 per stat point, defenses 2.
    private const int POWER_SCALE = 5;
    private const int DEFENSE_SCALE = 2;
    // A summoned follower fights at half power; a soul summon then gets a quarter back.
    private const int FOLLOWER_REDUCE_PERCENT = 50;
    private const int SUMMON_INCREASE_PERCENT = 25;

    private GkCharBase m_pkChar = null;
    private bool m_bSetStat = false;

    private int m_nAttackPower = 0;
    private int m_nDefensePower = 0;
    private int m_nSkillPower = 0;
    private int m_nMagicDefensePower = 0;

    private float m_fAttackRange = 0.0f;
    private float m_fAttackInterval = 0.0f;
    private float m_fSkillInterval = 0.0f;
    private float m_fDamageTime1 = 0.0f;
    private float m_fDamageTime2 = 0.0f;

    private float m_fCriticalRate = 0.0f;
    private float m_fEvasionRate = 0.0f;
    private float m_fDoubleHitRate = 1.0f;
    private float m_fMissingRate = 0.0f;
    private int m_nCriticalDamage = 0;
    private int m_nMinDamage = 0;
    private int m_nStealRate = 0;

    private int m_nCharGrade = 0;
    private int m_nRandomGrade = 0;
    private int m_nExpReward = 0;
    private int m_nGoldReward = 0;

    // Percent added to every power: IncreaseAbility, follower and summon changes.
    private int m_nAbilityPercent = 0;
    // Monster HP and MP before the ability percent, as the character row gave them.
    private int m_nBaseMaxHP = 0;
    private int m_nBaseMaxMP = 0;

    public GkBattlePower()
    {
    }

    /// <summary>
    /// Binds the block to a character and clears every computed value; CalcStat computes them.
    /// </summary>
    public void SetCharInfo(GkCharBase pkChar)
    {
        m_pkChar = pkChar;
        m_bSetStat = false;
        m_nAbilityPercent = 0;
        m_nRandomGrade = 0;
        m_nBaseMaxHP = 0;
        m_nBaseMaxMP = 0;
        if (m_pkChar == null)
            return;

        GkCharMonster pkMonster = m_pkChar as GkCharMonster;
        if (pkMonster != null)
        {
            m_nBaseMaxHP = pkMonster.GetMaxHP();
            m_nBaseMaxMP = pkMonster.GetMaxMP();
            m_nRandomGrade = FindRandomGrade(pkMonster);
        }
    }

    /// <summary>
    /// GkCharMonster rolls a grade of 0..MONGRADE and adds (MAXHP * grade / 100) * 2 HP. The grade
    /// is found again from that bonus, the highest grade that gives it.
    /// </summary>
    private int FindRandomGrade(GkCharMonster pkMonster)
    {
        CHAR_MONSTERINFO info = pkMonster.GetMonsterInfo();
        if (info == null)
            return 0;
        int addhp = pkMonster.GetStatInfo().m_nAddHP;
        for (int grade = info.MONGRADE; grade > 0; grade--)
        {
            if ((info.MAXHP * grade / 100) * 2 == addhp)
                return grade;
        }
        return 0;
    }

    /// <summary>
    /// Recomputes every derived value. bPotion is set after an item use: the user's buff rates are
    /// taken again and HP/MP are left as they are. Without it a monster is refilled to its battle
    /// maximum.
    /// </summary>
    public void CalcStat(bool bPotion)
    {
        if (m_pkChar == null)
            return;

        GkCharUser pkUser = m_pkChar as GkCharUser;
        GkCharMonster pkMonster = m_pkChar as GkCharMonster;

        if (pkUser != null && bPotion && pkUser.GetCharVocationInfo() != null)
            pkUser.SetMaxHPMP();

        int nSTR = m_pkChar.GetSTR();
        int nDEX = m_pkChar.GetDEX();
        int nPHY = m_pkChar.GetPHY();
        int nINT = m_pkChar.GetINT();
        int nLUC = m_pkChar.GetLUC();
        int level = m_pkChar.GetCharLevel();

        m_nAttackPower = (nSTR * 70 + nDEX * 30 + nLUC * 10) * POWER_SCALE / 100 + level * POWER_SCALE / 10;
        m_nDefensePower = (nPHY * 70 + nSTR * 30 + nLUC * 10) * DEFENSE_SCALE / 100 + level * DEFENSE_SCALE / 10;
        m_nSkillPower = (nINT * 70 + nDEX * 30 + nLUC * 10) * POWER_SCALE / 100 + level * POWER_SCALE / 10;
        m_nMagicDefensePower = (nINT * 70 + nPHY * 30 + nLUC * 10) * DEFENSE_SCALE / 100 + level * DEFENSE_SCALE / 10;

        CHAR_KINDINFO kindinfo = m_pkChar.GetCharKindInfo();
        m_fAttackRange = (kindinfo != null) ? kindinfo.ATTACKRANGE : 1.0f;
        m_fAttackInterval = (kindinfo != null) ? kindinfo.ATTACKINTERVAL : 1.0f;
        m_fSkillInterval = (kindinfo != null) ? kindinfo.SKILLINTERVAL : 1.0f;
        m_fDamageTime1 = (kindinfo != null) ? kindinfo.DAMAGETIME1 : 0.3f;
        m_fDamageTime2 = (kindinfo != null) ? kindinfo.DAMAGETIME2 : 0.0f;
        // Evasion is a fraction: the kind's own rate plus 0.1% per luck point, at most 50%.
        m_fEvasionRate = Mathf.Min(0.5f, ((kindinfo != null) ? kindinfo.EVATIONRATE : 0.0f) + nLUC / 1000.0f);

        // The race gives the double hit and miss percents; a double needs a roll above the
        // threshold, a miss a roll at or below the miss rate.
        CHAR_RACEINFO raceinfo = m_pkChar.GetCharRaceInfo();
        m_fDoubleHitRate = 1.0f - ((raceinfo != null) ? raceinfo.DOUBLERATE : 10) / 100.0f;
        m_fMissingRate = ((raceinfo != null) ? raceinfo.MISSRATE : 5) / 100.0f;

        if (pkUser != null)
        {
            m_nAttackPower += m_nAttackPower * pkUser.GetBuffAttackRate() / 100 + pkUser.GetEquipAttack();
            m_nDefensePower += m_nDefensePower * pkUser.GetBuffDefenseRate() / 100 + pkUser.GetEquipDefense();
            m_nSkillPower += m_nSkillPower * pkUser.GetBuffSkillRate() / 100 + pkUser.GetEquipSkillPower();
            m_nMagicDefensePower += m_nMagicDefensePower * pkUser.GetBuffMagicDefRate() / 100 + pkUser.GetEquipMagicDefense();

            m_fAttackRange += pkUser.GetEquipAttackAddRange();
            m_fAttackInterval -= pkUser.GetEquipAttackReduceInterval();

            // Weapon critical percent plus a percent per 5 luck; a crit adds 150% plus STR/10.
            m_fCriticalRate = (pkUser.GetEquipCriticalRate() + nLUC / 5) / 100.0f;
            m_nCriticalDamage = 150 + nSTR / 10;
            // Up to 30% of a killed enemy's MP is taken, 1% per 5 luck.
            m_nStealRate = Math.Min(30, nLUC / 5);
            m_nCharGrade = 0;
            m_nExpReward = 0;
            m_nGoldReward = 0;
        }
        else
        {
            CHAR_MONSTERINFO monsterinfo = GetCharMonsterInfo();
            m_nCharGrade = (monsterinfo != null) ? monsterinfo.MONGRADE : 0;
            m_fCriticalRate = m_nCharGrade * 0.02f;
            m_nCriticalDamage = 150;
            m_nStealRate = 0;

            // The random grade adds twice its percent, as it does to the monster's HP.
            int gradeper = m_nRandomGrade * 2;
            m_nAttackPower += m_nAttackPower * gradeper / 100;
            m_nDefensePower += m_nDefensePower * gradeper / 100;
            m_nSkillPower += m_nSkillPower * gradeper / 100;
            m_nMagicDefensePower += m_nMagicDefensePower * gradeper / 100;

            int takeexp = (monsterinfo != null) ? monsterinfo.TAKEEXP : 0;
            m_nExpReward = takeexp + takeexp * gradeper / 100;
            m_nGoldReward = m_nExpReward / 2;
        }

        if (m_nAbilityPercent != 0)
        {
            m_nAttackPower = Math.Max(1, m_nAttackPower + m_nAttackPower * m_nAbilityPercent / 100);
            m_nDefensePower = Math.Max(0, m_nDefensePower + m_nDefensePower * m_nAbilityPercent / 100);
            m_nSkillPower = Math.Max(1, m_nSkillPower + m_nSkillPower * m_nAbilityPercent / 100);
            m_nMagicDefensePower = Math.Max(0, m_nMagicDefensePower + m_nMagicDefensePower * m_nAbilityPercent / 100);
            if (pkUser == null)
            {
                m_nExpReward = Math.Max(0, m_nExpReward + m_nExpReward * m_nAbilityPercent / 100);
                m_nGoldReward = Math.Max(0, m_nGoldReward + m_nGoldReward * m_nAbilityPercent / 100);
            }
        }

        m_fAttackInterval = Mathf.Max(0.3f, m_fAttackInterval);
        m_fSkillInterval = Mathf.Max(0.5f, m_fSkillInterval);
        // The minimum damage is a negative HP delta, as SetDamage compares it: a tenth of the attack.
        m_nMinDamage = -Math.Max(1, m_nAttackPower / 10);

        if (pkMonster != null && bPotion == false)
        {
            int maxhp = Math.Max(1, m_nBaseMaxHP + m_nBaseMaxHP * m_nAbilityPercent / 100);
            int maxmp = Math.Max(0, m_nBaseMaxMP + m_nBaseMaxMP * m_nAbilityPercent / 100);
            pkMonster.SetMonsterChangedHP(maxhp);
            pkMonster.SetMonsterChangedMP(maxmp);
        }

        m_bSetStat = true;
    }

    public bool IsSetStat() { return m_bSetStat; }

    public int GetAttackPower() { return m_nAttackPower; }
    public int GetDefensePower() { return m_nDefensePower; }
    public int GetSkillPower() { return m_nSkillPower; }
    public int GetMagicDefensePower() { return m_nMagicDefensePower; }

    public float GetAttackRange() { return m_fAttackRange; }
    public float GetAttackInterval() { return m_fAttackInterval; }
    public float GetSkillInterval() { return m_fSkillInterval; }
    public float GetDamageTime1() { return m_fDamageTime1; }
    public float GetDamageTime2() { return m_fDamageTime2; }
    public float GetCriticalRate() { return m_fCriticalRate; }
    public float GetEvasionRate() { return m_fEvasionRate; }
    public float GetDoubleHitRate() { return m_fDoubleHitRate; }
    public float GetMissingRate() { return m_fMissingRate; }
    public int GetCriticalDamage() { return m_nCriticalDamage; }
    public int GetMinDamage() { return m_nMinDamage; }
    public int GetStealRate() { return m_nStealRate; }

    /// <summary>
    /// Like a skill against a higher grade: each grade the weapon level falls short of the enemy
    /// grade times the difficulty takes 30% of the attack away. A level at or above it adds
    /// nothing.
    /// </summary>
    public int GetAddWeaponAttack(int enemygrade)
    {
        GkCharUser pkUser = m_pkChar as GkCharUser;
        if (pkUser == null || enemygrade == 0)
            return 0;
        int gradegap = pkUser.GetWeaponLevel() - enemygrade * GkBattleManager.Difficulty;
        if (gradegap >= 0)
            return 0;
        return m_nAttackPower * (gradegap * 30) / 100;
    }

    /// <summary>
    /// Users pay 1% less per 10 INT, at most 30% less.
    /// </summary>
    public int GetReducedNeedMP(int skillneedmp)
    {
        if ((m_pkChar as GkCharUser) == null)
            return skillneedmp;
        int reduce = Math.Min(30, m_pkChar.GetINT() / 10);
        return skillneedmp - skillneedmp * reduce / 100;
    }

    public int GetHP() { return (m_pkChar != null) ? m_pkChar.GetHP() : 0; }
    public int GetMaxHP() { return (m_pkChar != null) ? m_pkChar.GetMaxHP() : 0; }
    public int GetMP() { return (m_pkChar != null) ? m_pkChar.GetMP() : 0; }
    public int GetMaxMP() { return (m_pkChar != null) ? m_pkChar.GetMaxMP() : 0; }

    public void SetHP(int hp)
    {
        if (m_pkChar != null)
            m_pkChar.SetChangeHP(hp);
    }

    public void SetMP(int mp)
    {
        if (m_pkChar != null)
            m_pkChar.SetChangeMP(mp);
    }

    /// <summary>
    /// Adds a delta (negative for damage) and returns the new HP. HP does not fall below 0 and is
    /// held at the maximum by the character.
    /// </summary>
    public int UpdateAddHP(int calc)
    {
        SetHP(Math.Max(0, GetHP() + calc));
        return GetHP();
    }

    public int UpdateAddMP(int calc)
    {
        SetMP(Math.Max(0, GetMP() + calc));
        return GetMP();
    }

    /// <summary>
    /// Raises (or with a negative percent lowers) every power, the rewards and a monster's maximum
    /// HP/MP by a percent, and recomputes at once.
    /// </summary>
    public void IncreaseAbility(int percent)
    {
        m_nAbilityPercent += percent;
        if (m_bSetStat)
            CalcStat(false);
    }

    public void ReduceFollwer()
    {
        IncreaseAbility(-FOLLOWER_REDUCE_PERCENT);
    }

    public void SummonIncrease()
    {
        IncreaseAbility(SUMMON_INCREASE_PERCENT);
    }

    public int GetCharGrade() { return m_nCharGrade; }
    public int GetVocationGrade() { return (m_pkChar != null) ? m_pkChar.GetVocGrade() : 0; }
    public int GetDamageLevel() { return (m_pkChar != null) ? m_pkChar.GetCharLevel() : 0; }
    public int GetRandomGrade() { return m_nRandomGrade; }
    public int GetCharKind() { return (m_pkChar != null) ? m_pkChar.GetCharKind() : 0; }
    public int GetCharLevel() { return (m_pkChar != null) ? m_pkChar.GetCharLevel() : 0; }

    public CHAR_MONSTERINFO GetCharMonsterInfo()
    {
        GkCharMonster pkMonster = m_pkChar as GkCharMonster;
        if (pkMonster == null)
            return null;
        return pkMonster.GetMonsterInfo();
    }

    public int GetExpReward() { return m_nExpReward; }
    public int GetGoldReward() { return m_nGoldReward; }

    /// <summary>
    /// Exp of the monster row, before grade and ability.
    /// </summary>
    public int GetOriginExp()
    {
        CHAR_MONSTERINFO info = GetCharMonsterInfo();
        return (info != null) ? info.TAKEEXP : 0;
    }

    public int GetStatSum()
    {
        if (m_pkChar == null)
            return 0;
        return m_pkChar.GetSTR() + m_pkChar.GetDEX() + m_pkChar.GetPHY() + m_pkChar.GetINT() + m_pkChar.GetLUC();
    }
}
