
// Small enums and constant sets. Attribute values are bits of the masks GkATB_Manager parses from
// the game data codes (skill, map, map area, char kind and item tables); a name that matches a
// code takes that code's bit, and a name no code stands for takes the next bit the table leaves
// free, so no data row sets it.

/// <summary>
/// Skill attribute bits tested with SKILL_INFO.IsATB (skill codes of GkATB_Manager).
/// </summary>
public enum eSkillConst
{
	eSkillConst_SUPPORT = 0x00000001,		// BUFF
	eSkillConst_BULLET = 0x00000002,		// BULLET
	eSkillConst_BREATH = 0x00000004,		// BREATH
	eSkillConst_TENSION = 0x00000008,		// TENSION
	eSkillConst_COLLECT = 0x00000200,		// COLLECT
	// Bullet or tension skills are the attack skills (GkBattleCharSkill.PlaySkillSound plays
	// the attack sound for IsATB(10)).
	eSkillConst_ATTACK = eSkillConst_BULLET | eSkillConst_TENSION,
	eSkillConst_PASSIVE = 0x00004000,		// no skill code
}

/// <summary>
/// Map attribute bits tested with GkMapBase.IsMapATB (map codes of GkATB_Manager). The battle
/// mode of a map follows from them (GkMapBase.SetMapBattleMode).
/// </summary>
public enum eMAP_ATB : long
{
	MAP_BOSSBATTLE = 0x00000010,			// BOSSMAP
	MAP_TEAM = 0x00000020,					// BATTLEVS
	MAP_ATKDEF = 0x00000080,				// FIGHTMAP: the fight against another user's clone
	MAP_PVP = 0x00000800,					// PVPMAP
	MAP_GUARDBATTLE = 0x00100000,			// WAVE: defending the entrance against the waves
	MAP_CONTINENT_PVP = 0x00200000,			// no map code
}

/// <summary>
/// Map area attribute bits tested with GkMapAreaInfo.IsAreaATB (map area codes of GkATB_Manager).
/// </summary>
public enum eMAPAREA_ATB : long
{
	MAPAREA_BLOCKED = 0x00000002,			// BLOCK
	MAPAREA_HPMODE = 0x00000008,			// LIFETREE: the area heals HP
	MAPAREA_STARTARRAY = 0x00000010,		// FORALLY: an area of the player's side
	MAPAREA_PROTECTED = 0x00000040,			// no area code
	MAPAREA_MPMODE = 0x00000080,			// no area code
}

/// <summary>
/// More map area attribute bits (same table as eMAPAREA_ATB).
/// </summary>
public enum eMapAreaATB : long
{
	ATB_FRIENDLYAREA = 0x00000010,			// FORALLY
	ATB_NONMONMIDDLE = 0x00000100,			// no area code
}

/// <summary>
/// Map attribute bits of the map layout (same table as eMAP_ATB).
/// </summary>
public enum eMapLayoutATB : long
{
	MATB_FRIENDLYAREA = 0x00400000,			// no map code
	MATB_CHARACTERPOSITION = 0x00800000,	// no map code
}

/// <summary>
/// Char kind attribute bit tested with CHAR_KINDINFO.IsATB (char codes of GkATB_Manager).
/// </summary>
public enum XNCHAR_ATB : long
{
	XNCHAR_ATB_IS_AVATAR = 0x00000001,		// USER: built from the user character model
}

/// <summary>
/// Char kind attribute bit of battle characters (same table as XNCHAR_ATB).
/// </summary>
public enum eBattleCharKindATB : long
{
	BC_NONBOSS = 0x00004000,				// no char code
}

/// <summary>
/// Item attribute bit tested with ITEM_INFO.IsATB (item codes of GkATB_Manager).
/// </summary>
public enum eItemATB : long
{
	IATB_CANTBUY = 0x00000010,				// NOBUY
}

/// <summary>
/// Item attribute constants passed to IsATB / IsItemATB as long.
/// </summary>
public static class ITEMATB
{
	public const long WEAPON = 0x00000004;	// EQUIP: items that can be equipped are the weapons
}

/// <summary>
/// Item type numbers (ITEM_INFO.ITEMTYPE), as GAME.eItemType counts them.
/// </summary>
public enum ITEMTYPE
{
	WEAPON = (int)GAME.eItemType.ITEMTYPE_WEAPON,
}

/// <summary>
/// Equipment kinds, compared with ITEM_INFO.ITEMTYPE, so they take the item type numbers.
/// </summary>
public enum eItemEquipType
{
	IET_WEAPON = (int)GAME.eItemType.ITEMTYPE_WEAPON,
}

/// <summary>
/// Item function numbers handled by GkItemManager.ProcessItemFunction, as GAME.eItemFunction counts
/// them; the HP and MP potion takes the next number.
/// </summary>
public enum eItemFunc
{
	POTION_HP = (int)GAME.eItemFunction.ITEMFUNC_INCHP,
	POTION_MP = (int)GAME.eItemFunction.ITEMFUNC_INCMP,
	POTION_HPMP = (int)GAME.eItemFunction.ITEMFUNC_COMBINE + 1,
}

/// <summary>
/// Weapon type numbers, as GAME.eWeaponType counts them (sword 1, bow 2, axe 4). Each race
/// equips one type (GkCharUser.IsPossibleEquip); the shield and the bare hand take the two numbers
/// left, 3 and 5.
/// </summary>
public enum eWEAPON_TYPE
{
	SWORD = (int)GAME.eWeaponType.WEAPON_SWORD,
	BOW = (int)GAME.eWeaponType.WEAPON_BOW,
	SHIELD = (int)GAME.eWeaponType.WEAPON_BLADE,
	AXE = (int)GAME.eWeaponType.WEAPON_AXE,
	HAND = (int)GAME.eWeaponType.WEAPON_STAFF,
}

/// <summary>
/// Item grades (ITEM_INFO.ITEMLEVEL), lowest first.
/// </summary>
public enum GRADE
{
	GRADE_BLUE = 1,
	GRADE_RED,
	GRADE_SILVER,
	GRADE_GOLD,
	GRADE_PLATINUM,
}

/// <summary>
/// Vocation grades (CHAR_VOCATIONINFO.GRADE; 0 when no vocation info). Stair effects are
/// eEffectType.EFFECT_FAKESHADOW + grade.
/// </summary>
public enum eVocGradeType
{
	NORMAL = 0,
	ENHANCE = 1,
	DRAGON_SILVER = 2,
}

/// <summary>
/// Monster kinds that stand for the player's VS team monsters in a map area's BOSSKIND: the area
/// then makes the team monster of slot 1 or 2.
/// </summary>
public enum eBattleCharKind
{
	MON_TEST_TREE1 = 9001,
	MON_TEST_TREE2 = 9002,
}

/// <summary>
/// Auto potion thresholds, in percent of max HP or MP (saved as AutoHPStatus / AutoMPStatus).
/// </summary>
public static class eBattleAutoPotion
{
	public const int LOWER_30 = 30;
	public const int LOWER_50 = 50;
	public const int LOWER_70 = 70;
}

/// <summary>
/// Character slots of GkCharManager.
/// </summary>
public static class eCharViewType
{
	public const int CVT_MYCHAR = 1;		// the player's character is always slot 1
}

/// <summary>
/// Skill attribute bits of the auto skill buttons (same table as eSkillConst).
/// </summary>
public class AppDefine
{
	public enum eTBASKILL : long
	{
		IMMEDIATELY = 0x00008000,			// no skill code
		NOT_MP_GAGE = 0x00000200,			// COLLECT: the group spell, cast at once and offered to the others
	}
}

/// <summary>
/// Item gacha tables.
/// </summary>
public class Item
{
	public enum eGACHA_TBL_INDEX
	{
		SHARETREASURE = 1,
	}
}

/// <summary>
/// Languages the client offers, numbered as TelviNex.eLANGUAGE_TYPE (saved as GOpLanguage).
/// </summary>
public class Language
{
	public enum Template
	{
		Eng = (int)TelviNex.eLANGUAGE_TYPE.English,
	}
}

namespace GAME
{
	/// <summary>
	/// Client ids of characters (GkCharManager slots).
	/// </summary>
	public enum eClientID
	{
		MAIN_USER = 1,
	}

	/// <summary>
	/// Trigger ids: a trigger reports the client id of the character that entered it.
	/// </summary>
	public enum eCharTriggerType
	{
		PLAYER = (int)eClientID.MAIN_USER,
	}

	/// <summary>
	/// Mail types with parameters, numbered as TelviNex.ePOST_TYPE: the stage battle won or lost.
	/// </summary>
	public enum ePOSTTYPE
	{
		POSTTYPE_SO_SUCCESS = (int)TelviNex.ePOST_TYPE.MAIL_STAGEWIN,
		POSTTYPE_SO_FAIL = (int)TelviNex.ePOST_TYPE.MAIL_STAGELOSE,
	}

	/// <summary>
	/// Dungeon gate attributes: the HIDDEN and SECRET map bits a gate keeps of its target map
	/// (GkCharObject keeps MAPATB &amp; 768).
	/// </summary>
	public enum eDungeonAttr : long
	{
		EDA_HIDDEN = MapDefine.ATB_HIDDEN,
		EDA_SECRET = MapDefine.ATB_SECRET,
	}

	/// <summary>
	/// Gate attributes on the minimap, from the same two bits (GkCharObject.GetDungeonATB); the
	/// minimap draws both kinds of gate red.
	/// </summary>
	public enum eMapGateATB
	{
		MGATB_RAIDGATE = (int)MapDefine.ATB_HIDDEN,
		MGATB_BOSSGATE = (int)MapDefine.ATB_SECRET,
	}

	/// <summary>
	/// Char kind attribute constants passed to IsCharATB as long.
	/// </summary>
	public static class eCharATB
	{
		// BOXMON: item box monsters, which stay where they are put
		public const long LISTATB_BATTLE_ROYAL_ITEM = 0x00002000;
	}

	/// <summary>
	/// Battle difficulty (GkBattleManager.Difficulty; 1 is normal).
	/// </summary>
	public enum eBattleType
	{
		HARD = 2,
	}

	/// <summary>
	/// Item attributes of the weapon craft list (item codes of GkATB_Manager).
	/// </summary>
	public class GkItem
	{
		public enum eItemATB : long
		{
			NOT_SALE = 0x00000020,			// NOCRAFT: left out of the craft list
			NOT_TRADE = 0x00000100,			// no item code
		}
	}
}

namespace SPDefine
{
	/// <summary>
	/// Store of an in-app purchase, sent as storetype with the cash requests.
	/// </summary>
	public enum eInAppStoreType
	{
		INS_DEFAULT = 0,
		INS_ANDROID,
		INS_IOS,
	}
}
