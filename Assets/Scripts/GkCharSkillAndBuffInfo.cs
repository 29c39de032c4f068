/*
 * Turns server text records into a character's skill and buff state, and derives skill progression
 * numbers from that state. GkCharSkillInfo splits a skill string on CharDefine.ServerDataSeperator
 * into ID, grade, level and optional exp and cooldown. It then takes the skill's DIFFICULTY from
 * GkGameDataManager as a percentage weight that scales the exp needed per level. Grade and level
 * feed integer formulas for damage, duration, MP, crystal cost and start rate. GkCharBuffInfo
 * parses a buff string, looks up its CHAR_BUFFINFO by buff type, and checks its end timestamp
 * against the current UTC Unix time.
 */
using GAME;
using ObvaTec;
using System;

public class GkCharSkillInfo
{
	// Fields of one skill entry in the server's skill text.
	public enum eSKILLDATA { SKILLID = 0, LEVEL, EXP, eMAX }

	public int m_nSkillID;
	public int m_nGrade;
	public int m_nLevel;
	public int m_nExp;
	public int m_nCoolTime;
	/// <summary>
	/// A percentage scale for next-level exp, where 100 means unscaled; it keeps its previous value
	/// when the skill lookup finds nothing.
	/// </summary>
	public int m_nWeight;

	public GkCharSkillInfo()
	{
		this.Init();
	}

	public void Init()
	{
		this.m_nSkillID = 0;
		this.m_nGrade = 0;
		this.m_nLevel = 0;
		this.m_nExp = 0;
		this.m_nCoolTime = 0;
		this.m_nWeight = 100;
	}

	public void Set(GkCharSkillInfo pkinfo)
	{
		this.m_nSkillID = pkinfo.m_nSkillID;
		this.m_nGrade = pkinfo.m_nGrade;
		this.m_nLevel = pkinfo.m_nLevel;
		this.m_nExp = pkinfo.m_nExp;
		this.m_nCoolTime = pkinfo.m_nCoolTime;
		// The weight is looked up again from the data table rather than copied from pkinfo.
		this.SetWeight();
	}

	private void SetWeight()
	{
		SKILL_INFO skillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(this.m_nSkillID.ToString());
		if (skillInfo == null)
		{
			return;
		}
		this.m_nWeight = skillInfo.DIFFICULTY;
	}

	public bool SetSkillData(string skilldata)
	{
		if (skilldata.Length <= 0)
		{
			return false;
		}
		string[] szFields = skilldata.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
		// At least three fields are needed: ID, grade and level; exp and cooldown are read only if
		// present.
		if (szFields.Length < 3)
		{
			return false;
		}
		this.m_nSkillID = int.Parse(szFields[0]);
		this.m_nGrade = int.Parse(szFields[1]);
		this.m_nLevel = int.Parse(szFields[2]);
		if (szFields.Length > 3)
		{
			this.m_nExp = int.Parse(szFields[3]);
		}
		if (szFields.Length > 4)
		{
			this.m_nCoolTime = int.Parse(szFields[4]);
		}
		this.SetWeight();
		return true;
	}

	public int GetGradeIncRate()
	{
		return this.GetGradeIncRateByParam(this.m_nGrade);
	}

	public int GetGradeIncRateByParam(int grade)
	{
		// Grade 3 gives 3*3*10 = 90.
		return grade * grade * 10;
	}

	public int GetLevelIncRate()
	{
		// Level 1 adds nothing, and each level above it adds 10, so level 5 gives 40.
		return (this.m_nLevel - 1) * 10;
	}

	public bool IsMaxGrade()
	{
		return this.m_nGrade >= CharDefine.MAX_SKILL_GRADE;
	}

	public bool IsMaxLevel()
	{
		return this.m_nLevel >= CharDefine.MAX_SKILL_LEVEL;
	}

	public int GetNextLevelExp()
	{
		if (this.IsMaxLevel())
		{
			return this.m_nExp;
		}
		// Level 5 with weight 150 gives 5*5*40 = 1000, then 1000*150/100 = 1500; at max level the
		// current exp is returned as the requirement.
		return (this.m_nLevel * this.m_nLevel * 40) * this.m_nWeight / 100;
	}

	public int UpgradeCrystalNum()
	{
		if (this.IsMaxGrade())
		{
			return 0;
		}
		int nNextGrade = this.m_nGrade + 1;
		// This is (grade+1) to the fourth power times 10, so grade 2 costs 3^4*10 = 810.
		return (int)(Math.Pow((double)nNextGrade, 2.0) * Math.Pow((double)nNextGrade, 2.0) * 10.0);
	}

	public int NeedMPByGrade(int origin, int incgrade)
	{
		// With origin 50, grade 2 and incgrade 1 this gives 50*3/10 = 15.
		return origin * (this.m_nGrade + incgrade) / 10;
	}

	private int GetDamagePercentByGrade(int dmgtype, int grade)
	{
		switch (dmgtype)
		{
		// Cure and recover scale by grade squared times 10 percent; every other type scales by
		// grade squared times 4.
		case (int)eBattleDamageType.DMGTYPE_CURE:
		case (int)eBattleDamageType.DMGTYPE_RECOVER:
			return grade * grade * 10;
		default:
			return grade * grade * 4;
		}
	}

	private int GetDamagePercentByLevel(int dmgtype)
	{
		return (this.m_nLevel - 1) * 4;
	}

	public int GetInreaseParam(SKILL_INFO skillinfo, int addgrade)
	{
		if (skillinfo == null)
		{
			return 0;
		}
		// Grade and level parts are truncated separately: with DAMAGEPARAM 200, grade 2 and level
		// 3 on a non-cure type, 200*16/100 = 32 plus 200*8/100 = 16 gives 48.
		int nIncrease = skillinfo.DAMAGEPARAM * this.GetDamagePercentByGrade(skillinfo.DAMAGETYPE, this.m_nGrade + addgrade) / 100;
		nIncrease += skillinfo.DAMAGEPARAM * this.GetDamagePercentByLevel(skillinfo.DAMAGETYPE) / 100;
		return nIncrease;
	}

	public float GetInreaseTime(SKILL_INFO skillinfo)
	{
		float fLevelTime = skillinfo.DAMAGETIME * (float)this.m_nLevel * 4f / 100f;
		// Level adds 4 percent of DAMAGETIME per level, and each grade adds 2/9 of it.
		return fLevelTime + skillinfo.DAMAGETIME * (float)this.m_nGrade * 2f / 9f;
	}

	public int GetStageStartRate()
	{
		// Grade 2 at level 5 gives 2*6 + 5/2 + 40 = 12 + 2 + 40 = 54.
		int nRate = this.m_nGrade * (4 + this.m_nGrade);
		nRate += this.m_nLevel / 2;
		return nRate + 40;
	}
}

public class GkCharBuffInfo
{
	public int m_nBuffID;
	public int m_nBuffType;
	public int m_nBuffParam;
	public int m_nItemUnique;
	public int m_nEndDate;
	private CHAR_BUFFINFO m_pkBuffInfo;

	public GkCharBuffInfo()
	{
		this.Init();
	}

	public void Init()
	{
		this.m_nBuffID = 0;
		this.m_nBuffType = 0;
		this.m_nBuffParam = 0;
		this.m_nItemUnique = 0;
		this.m_nEndDate = 0;
		this.m_pkBuffInfo = null;
	}

	public void Set(GkCharBuffInfo pkinfo)
	{
		this.m_nBuffID = pkinfo.m_nBuffID;
		this.m_nBuffType = pkinfo.m_nBuffType;
		this.m_nBuffParam = pkinfo.m_nBuffParam;
		this.m_nItemUnique = pkinfo.m_nItemUnique;
		this.m_nEndDate = pkinfo.m_nEndDate;
		this.m_pkBuffInfo = TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(this.m_nBuffType.ToString());
	}

	public bool SetBuffData(string buffdata)
	{
		if (buffdata.Length <= 0)
		{
			return false;
		}
		string[] array = buffdata.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
		// Five fields are required: ID, type, param, a flag, and end time in Unix seconds.
		if (array.Length < 5)
		{
			return false;
		}
		this.m_nBuffID = int.Parse(array[0]);
		this.m_nBuffType = int.Parse(array[1]);
		this.m_nBuffParam = int.Parse(array[2]);
		int num = int.Parse(array[3]);
		this.m_nEndDate = int.Parse(array[4]);
		// The fields are already stored when a zero flag rejects the record.
		if (num == 0)
		{
			return false;
		}
		this.m_pkBuffInfo = TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(this.m_nBuffType.ToString());
		if (this.m_pkBuffInfo == null)
		{
			return false;
		}
		// The item comes from the table's NEEDITEM, not from the server string.
		this.m_nItemUnique = this.m_pkBuffInfo.NEEDITEM;
		return true;
	}

	public bool IsValidBuff()
	{
		return this.m_nBuffType > 0 && this.m_pkBuffInfo != null && !this.IsExpiredTime();
	}

	public bool IsItemType(GAME.eItemType itemtype)
	{
		if (this.m_nItemUnique <= 0)
		{
			return false;
		}
		ITEM_INFO itemInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(this.m_nItemUnique.ToString());
		return itemInfo != null && itemInfo.ITEMTYPE == (int)itemtype;
	}

	public double GetRemainTime()
	{
		return SPUtil.GetRemainSeconds((double)this.m_nEndDate);
	}

	public bool IsExpiredTime()
	{
		int num = (int)SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
		// A buff counts as expired from its end second onward.
		return num >= this.m_nEndDate;
	}

	public CHAR_BUFFINFO GetBuffDataInfo()
	{
		return this.m_pkBuffInfo;
	}

	public int GetBuffKind()
	{
		if (this.m_pkBuffInfo == null)
		{
			return 0;
		}
		return this.m_pkBuffInfo.BUFFKIND;
	}

	public int GetSkillID()
	{
		if (this.m_pkBuffInfo == null)
		{
			return 0;
		}
		return this.m_pkBuffInfo.SKILLID;
	}
}
