/*
 * Builds five lookup tables that map attribute code names to single-bit flag values (character,
 * skill, map, map area and item) and answers lookups against them. The constructor creates one
 * GkATBParse per kind and fills all tables through _LoadATBInfo, so they are ready once the
 * singleton instance exists. Loading sets m_eCurrentATBKind before each block, and
 * _InsertCurrentATB sends every following entry to that kind's table. The same code name can
 * appear in more than one table with a different value, such as "MONSTER" or "NOUSE", so callers
 * choose the table by calling the matching Get or Parse method. Initialize does no work and always
 * returns true.
 */
using System;

#region - [ATB Manager] -

public class GkATB_Manager : TSingleton<GkATB_Manager>
{
	/// <summary>
	/// Each member's integer value is an index into m_kATB_Kind. MAX_eATB_KIND must stay last
	/// because it sets the array size and is the bound checked on insert.
	/// </summary>
	enum eATB_KIND {

		eATB_KIND_CHAR = 0, 
		eATB_KIND_SKILL, 
		eATB_KIND_MAP, 
		eATB_KIND_MAPAREA, 
		eATB_KIND_ITEM, 
		
		MAX_eATB_KIND
	};

	/// <summary>
	/// One parser table per eATB_KIND, indexed by the enum value.
	/// </summary>
	GkATBParse[]					m_kATB_Kind;
	/// <summary>
	/// Selects the table that _InsertCurrentATB writes to. It is only meaningful while _LoadATBInfo
	/// is running.
	/// </summary>
	eATB_KIND						m_eCurrentATBKind;

	private GkATB_Manager()
	{
		int iSize = (int)eATB_KIND.MAX_eATB_KIND;
		
		m_kATB_Kind = new GkATBParse[iSize];
		
		for(int i=0; i<iSize; i++)
			m_kATB_Kind[i] = new GkATBParse();

		// The tables are filled here, in the constructor, so no separate load call is needed
		// before lookups.
		_LoadATBInfo ();
	}

	public bool Initialize()
	{
		return true;
	}

	#region - [Data Load] -

	private void _InsertCurrentATB(string strATB, long nATBValue)
	{
		int iCurrentKind = (int)m_eCurrentATBKind;

		// Rejects the MAX_eATB_KIND sentinel or anything beyond it, so inserts never index past
		// the array.
		if((int)eATB_KIND.MAX_eATB_KIND <= iCurrentKind)
			return;

		m_kATB_Kind[iCurrentKind].InsertCodeValue(strATB, nATBValue);
	}

	private void _LoadATBInfo()
	{
		// Within a block, each value is a distinct power of two, so codes can be OR-combined into
		// one long mask. For example, USER | BOSS = 0x01 | 0x10 = 0x11.
		m_eCurrentATBKind = eATB_KIND.eATB_KIND_CHAR;
		_InsertCurrentATB("USER", 			0x00000001);
		_InsertCurrentATB("MONSTER", 		0x00000002);
		_InsertCurrentATB("NPC", 			0x00000004);
		_InsertCurrentATB("OBJECT", 		0x00000008);
		_InsertCurrentATB("BOSS", 			0x00000010);
		_InsertCurrentATB("NOMOVE", 		0x00000020);
		_InsertCurrentATB("CANPICK", 		0x00000040);
		_InsertCurrentATB("MELEE", 			0x00000080);
		_InsertCurrentATB("RANGE", 			0x00000100);
		_InsertCurrentATB("REVIVE", 		0x00000200);
		_InsertCurrentATB("NOATTACK", 		0x00000400);
		_InsertCurrentATB("UIHIDE", 		0x00000800);
		_InsertCurrentATB("RAIDMON", 		0x00001000);
		_InsertCurrentATB("BOXMON", 		0x00002000);

		// Bit values restart for each kind. Skill MONSTER is 0x20 here but character MONSTER is
		// 0x02, so a mask only means something together with its table.
		m_eCurrentATBKind = eATB_KIND.eATB_KIND_SKILL;
		_InsertCurrentATB("BUFF", 			0x00000001);
		_InsertCurrentATB("BULLET", 		0x00000002);
		_InsertCurrentATB("BREATH", 		0x00000004);
		_InsertCurrentATB("TENSION", 		0x00000008);
		_InsertCurrentATB("STAGE", 			0x00000010);
		_InsertCurrentATB("MONSTER", 		0x00000020);
		_InsertCurrentATB("YPOSKEEP", 		0x00000040);
		_InsertCurrentATB("HEADPOS", 		0x00000080);
		_InsertCurrentATB("SPECIAL", 		0x00000100);
		_InsertCurrentATB("COLLECT", 		0x00000200);
		_InsertCurrentATB("SPLIT", 			0x00000400);
		_InsertCurrentATB("SELFCOL", 		0x00000800);
		_InsertCurrentATB("GROUND", 		0x00001000);
		_InsertCurrentATB("MULTI", 			0x00002000);
		
		m_eCurrentATBKind = eATB_KIND.eATB_KIND_MAP;
		_InsertCurrentATB("MULTIUSER", 		0x00000001);
		_InsertCurrentATB("VILLAGE", 		0x00000002);
		_InsertCurrentATB("GROUP", 			0x00000004);
		_InsertCurrentATB("DUN", 			0x00000008);
		_InsertCurrentATB("BOSSMAP", 		0x00000010);
		_InsertCurrentATB("BATTLEVS", 		0x00000020);
		_InsertCurrentATB("NODIR", 			0x00000040);
		_InsertCurrentATB("FIGHTMAP", 		0x00000080);
		_InsertCurrentATB("HIDDEN", 		0x00000100);
		_InsertCurrentATB("SECRET", 		0x00000200);
		_InsertCurrentATB("NOSHOW", 		0x00000400);
		_InsertCurrentATB("PVPMAP", 		0x00000800);
		_InsertCurrentATB("FIRSTSTAGE", 	0x00001000);
		_InsertCurrentATB("STAGEBATTLE", 	0x00002000);
		_InsertCurrentATB("ALONE", 			0x00004000);
		_InsertCurrentATB("COOLTIME", 		0x00008000);
		_InsertCurrentATB("REGENMAP", 		0x00010000);
		_InsertCurrentATB("RANDWARP", 		0x00020000);
		// MAP values extend past 32 bits' lower half up to 0x00100000, which still fits in the
		// long used for masks.
		_InsertCurrentATB("NEEDBADGE", 		0x00080000);
		_InsertCurrentATB("WAVE", 			0x00100000);

		m_eCurrentATBKind = eATB_KIND.eATB_KIND_MAPAREA;
		_InsertCurrentATB("NOUSE", 			0x00000001);
		_InsertCurrentATB("BLOCK", 			0x00000002);
		_InsertCurrentATB("TRAP", 			0x00000004);
		_InsertCurrentATB("LIFETREE", 		0x00000008);
		_InsertCurrentATB("FORALLY", 		0x00000010);
		_InsertCurrentATB("BOSSROOM", 		0x00000020);

		m_eCurrentATBKind = eATB_KIND.eATB_KIND_ITEM;
		_InsertCurrentATB("NOUSE", 			0x00000001);
		_InsertCurrentATB("MATERIAL", 		0x00000002);
		_InsertCurrentATB("EQUIP", 			0x00000004);
		_InsertCurrentATB("MAKESOUL", 		0x00000008);
		_InsertCurrentATB("NOBUY", 			0x00000010);
		_InsertCurrentATB("NOCRAFT", 		0x00000020);
		_InsertCurrentATB("COMBINE",		0x00000040);
		_InsertCurrentATB("VIPBUFF",		0x00000080);
	}

	#endregion

#region - [Char ATB] - 

	/// <summary>
	/// Looks up a single code name in the character table only. The lookup itself happens in
	/// GkATBParse.GetValue.
	/// </summary>
	public long GetCharATB(string strATBCode)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_CHAR].GetValue(strATBCode);
	}

	/// <summary>
	/// Passes a whole attribute text to the character table's ParseCode and returns the long that
	/// ParseCode produces.
	/// </summary>
	public long ParseCharATB(string strATBContents)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_CHAR].ParseCode(strATBContents);
	}

#endregion

#region - [Skill ATB] - 

	public long GetSkillATB(string strATBCode)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_SKILL].GetValue(strATBCode);
	}
	
	public long ParseSkillATB(string strATBContents)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_SKILL].ParseCode(strATBContents);
	}

	/// <summary>
	/// This is the reverse direction, from a value back to code text. Only the skill table exposes
	/// it.
	/// </summary>
	public string GetSkillATBString(long atbvalue)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_SKILL].GetCodeString(atbvalue);
	}

#endregion

#region - [Map ATB] - 
	
	public long GetMapATB(string strATBCode)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_MAP].GetValue(strATBCode);
	}
	
	public long ParseMapATB(string strATBContents)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_MAP].ParseCode(strATBContents);
	}

#endregion

#region - [Map Area ATB] - 
	
	public long GetMapAreaATB(string strATBCode)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_MAPAREA].GetValue(strATBCode);
	}
	
	public long ParseMapAreaATB(string strATBContents)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_MAPAREA].ParseCode(strATBContents);
	}

#endregion

#region - [Item ATB] - 
	
	public long GetItemATB(string strATBCode)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_ITEM].GetValue(strATBCode);
	}
	
	public long ParseItemATB(string strATBContents)
	{
		return m_kATB_Kind[(int)eATB_KIND.eATB_KIND_ITEM].ParseCode(strATBContents);
	}
	
#endregion
}
	
#endregion
