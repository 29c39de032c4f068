/*
 * Wraps one character skill for battle: it pairs the character's skill record with its table data
 * and derives damage, MP cost, buff or debuff parameters and sound from them. A skill is usable
 * only while it has table data, a non-zero ID and no remaining cooldown. The cooldown is kept as a
 * local deadline on Time.time and as a value in the skill record, and CheckCoolTime turns the
 * record value back into the deadline.
 */
using UnityEngine;
using GAME;
using System;
using SPSound;
using ObvaTec;

public class GkBattleCharSkill
{
    public GkCharSkillInfo CharSkill;
    public SKILL_INFO SkillData;
    /// <summary>
    /// Cooldown deadline in Time.time seconds, truncated to int; 0 means no cooldown is running.
    /// </summary>
    int nCurrentCoolTime;
    int nSlotIndex;

    public GkBattleCharSkill()
    {
        CharSkill = new GkCharSkillInfo();

        Init();
    }

    /// <summary>
    /// Clears table data, cooldown and slot, so IsValidSkill is false until SkillData is assigned
    /// again.
    /// </summary>
    public void Init()
    {
        CharSkill.Init();

        SkillData = null;
        InitCoolTime();
        nSlotIndex = 0;
    }

    public bool IsValidSkill()
    {
        if (SkillData == null)
            return false;

        if (CharSkill.m_nSkillID == 0)
            return false;

        if (GetRemainCoolTime() > 0)
            return false;

        return true;
    }

    public int GetSkillID()
    {
        return CharSkill.m_nSkillID;
    }

    public int GetGrade()
    {
        return CharSkill.m_nGrade;
    }

    public string GetSkillName()
    {
        return SkillData.SKILLNAME;
    }

    public bool IsATB(Int64 skillatb)
    {
        return SkillData.IsATB(skillatb);
    }

    public int GetOwnDamage()
    {
        if (!IsValidSkill())
            return 0;

        return SkillData.NUMPARAM1;
    }

    /// <summary>
    /// Each of these three getters reads NUMPARAM2, but only when its own attribute flag is set;
    /// otherwise it returns 0.
    /// </summary>
    public int GetMultiCount()
    {
        if (!IsATB(8192))
            return 0;

        return SkillData.NUMPARAM2;
    }

    public int GetTensionRange()
    {
        if (!IsATB(8))
            return 0;

        return SkillData.NUMPARAM2;
    }

    public int GetSplitDamageRate()
    {
        if (!IsATB(1024))
            return 0;

        return SkillData.NUMPARAM2;
    }


    /// <summary>
    /// The grade and level percentage bonuses are both taken from the base damage and do not
    /// compound. With base 100, grade rate 20 and level rate 10, the result is 130. It is 0 during
    /// cooldown.
    /// </summary>
    public int GetTotalDamage()
    {
        int damage = GetOwnDamage();
        damage += (GetOwnDamage() * CharSkill.GetGradeIncRate()) / 100;
        damage += (GetOwnDamage() * CharSkill.GetLevelIncRate()) / 100;

        return damage;
    }

    public int GetAddSkillAttack(int damage, int enemygrade)
    {
        if (enemygrade == 0)
        {
            return 0;
        }

        // The enemy grade is scaled by difficulty. Only a negative gap gives a value, 30 percent
        // of damage per grade short. For example, grade 3 against enemy grade 2 at difficulty 2
        // gives a gap of -1, and damage 200 gives -60.
        int gradegap = CharSkill.m_nGrade - enemygrade * GkBattleManager.Difficulty;
        if (gradegap >= 0)
        {
            return 0;
        }

        return damage * (gradegap * 30) / 100;
    }

    public int GetNeedMP()
    {
        if (!IsValidSkill())
            return 0;

        return SkillData.NEEDMP + CharSkill.NeedMPByGrade(SkillData.NEEDMP, 0);
    }

    public void InitCoolTime()
    {
        nCurrentCoolTime = 0;
    }

    /// <summary>
    /// For users with play age 10 or more, age / 5 seconds come off, clamped at 0, then one more
    /// for humans or two for elves. For example, cooldown 30, age 20 and an elf give 24. The result
    /// is also written to the user's own copy of the skill, if one is found.
    /// </summary>
    public void SetCoolTime(GkCharUser pkUser)
    {
        int cooltime = SkillData.COOLTIME;

        if (pkUser != null)
        {
            if (pkUser.GetPlayAge() >= 10)
            {
                cooltime = Math.Max(0, cooltime - pkUser.GetPlayAge() / 5);
                if (pkUser.GetRaceType() == eCharRaceType.RACE_HUMAN)
                    cooltime--;
                else if (pkUser.GetRaceType() == eCharRaceType.RACE_ELF)
                    cooltime -= 2;

                GkCharSkillInfo userskill = pkUser.GetSkillInfo(GetSkillID());
                if (userskill != null)
                    userskill.m_nCoolTime = (int)(SPUtil.GetAddCurrentTime(cooltime));
            }
        }       

        nCurrentCoolTime = (int)(Time.time + cooltime);
        CharSkill.m_nCoolTime = (int)(SPUtil.GetAddCurrentTime(cooltime));
    }

    public void SetCoolTime()
    {
        nCurrentCoolTime = (int)(Time.time + SkillData.COOLTIME);
        CharSkill.m_nCoolTime = (int)(SPUtil.GetAddCurrentTime(SkillData.COOLTIME));
    }

    public void CheckCoolTime()
    {
        // Rebuilds the local deadline from the stored record, and clears the cooldown if it has
        // already run out.
        double remainseconds = SPUtil.GetRemainSeconds(CharSkill.m_nCoolTime);
        if (remainseconds <= 0)
        {
            InitCoolTime();
            return;
        }

        nCurrentCoolTime = (int)(Time.time + remainseconds);
    }

    public int GetRemainCoolTime()
    {
        if (nCurrentCoolTime <= 0)
            return 0;

        // The result is truncated to whole seconds, so a deadline of 50 at time 47.3 gives 2. An
        // expired deadline is reset here, so later calls return early.
        int remaincool = (int)(nCurrentCoolTime - Time.time);
        if (remaincool <= 0)
        {
            InitCoolTime();
            return 0;
        }
        else
        {
            return remaincool;
        }
    }

    public void SetSlotIndex(int slotindex)
    {
        nSlotIndex = slotindex;
    }

    public float GetLifeTime()
    {
        return SkillData.LIFETIME;
    }


    public eBattleDamageType GetDamageType()
    {
        return (eBattleDamageType)SkillData.DAMAGETYPE;
    }

    public int GetDamageParam()
    {
        int param = SkillData.DAMAGEPARAM;

        param += CharSkill.GetInreaseParam(SkillData, 0);

        return param;
    }

    public float GetDamageTime(bool bUser)
    {
        float time = SkillData.DAMAGETIME;
        time += CharSkill.GetInreaseTime(SkillData);

        return time;
    }    

    public void SetSkillDamageType(GkBattleChar attack, GkBattleChar target)
    {
        if (target == null)
            return;

        if (!target.IsValidChar())
            return;

        // With flag 8 the target gets tension instead of a buff or debuff. Otherwise a positive
        // damage type is applied as a debuff when flag 1 is set, and as a buff when it is not.
        if (IsATB(8))
        {
            target.SetDamageTension(attack);
        }
        else if (SkillData.DAMAGETYPE > 0)
        {
            eBattleDamageKind damagekind = eBattleDamageKind.DMGKIND_NONE;
            if (IsATB(1))
                damagekind = eBattleDamageKind.DMGKIND_DEBUFF;
            else
                damagekind = eBattleDamageKind.DMGKIND_BUFF;

            int param = GetDamageParam();
            if (attack != null)
            {
                // For non-user attackers the parameter is cut to 80 percent, so 50 becomes 40. A
                // null attacker keeps the full value.
                if (!attack.IsUserChar())
                    param = (param * 80) / 100;
            }
            target.SetDamageType(damagekind, GetDamageType(), GetDamageTime(attack != null && attack.IsUserChar()), param);
        }
    }

    public int GetEffectNum()
    {
        return SkillData.EFFECTNUM;
    }

    public void PlaySkillSound()
    {
        string strSoundKey = string.Empty;

        // Keys shorter than five characters fall back to a default chosen by attribute flags. If
        // neither flag matches, the empty key is passed on.
        if (SkillData == null || SkillData.SOUNDKEY.Length < 5)
        {
            if (SkillData != null && IsATB(10))
                strSoundKey = "SFX_SKILLATTACK";
            else if (SkillData != null && IsATB(1))
                strSoundKey = "SFX_HEALUP";
        }
        else strSoundKey = SkillData.SOUNDKEY;

        TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.SFX, strSoundKey);
    }
}
