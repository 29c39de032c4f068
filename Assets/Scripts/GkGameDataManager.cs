/*
 * Keeps every loaded game data table in memory and answers lookups by table type and key. SetData
 * files each record under the table number from its GetTypeIndex and its trimmed key, and the
 * typed getters read it back through GetGameDataInfo. Tables 1 to 20 each get their own
 * dictionary, and every public method rejects type numbers outside that range. A separate list
 * maps character age to a buff type; Start fills it, so Start must run before GetAgeBuffType
 * returns anything other than 0. Country codes serve random picks and flag sprite names.
 */
using System.Collections.Generic;
using UnityEngine;
using BradaRen;

//================================================================================
//GkGameDataManager
//================================================================================
public class GkGameDataManager : TSingleton<GkGameDataManager>
{
	//==========================================================
	//private member variable
	private Dictionary<string, GkBaseData>[] m_dicGameDataInfo;

	// 나이에 따른 버프 정보
	private List<GkAgeBuffInfo> m_kAgeBuffList;

	/// <summary>
	/// The 24 country codes that GetRandomNationalCode picks from, written in upper case to match
	/// the keys that GetNationalInfo looks up.
	/// </summary>
	private string[] szNationalCodes = { "AU", "AT", "BR", "CA", "CR", "DK", "FI", "FR", "DE", "IN", "IT", "JP", "MX",
							"NL", "NO", "CN", "RU", "KR", "ES", "SE", "CH", "TR", "GB", "US" };

	//==========================================================
	//functions
	//constructor
	GkGameDataManager()
	{
		// Slot 0 of the array is left null, so only indices 1 to 20 hold dictionaries; every range
		// check below keeps index 0 and 21 out.
		int nStart = 1;
		int nMax = 21;

		m_dicGameDataInfo = new Dictionary<string, GkBaseData>[nMax];

		for (int i = nStart; i < nMax; i++)
		{
			m_dicGameDataInfo[i] = new Dictionary<string, GkBaseData>();
		}

		m_kAgeBuffList = new List<GkAgeBuffInfo>();
	}

	/// <summary>
	/// Thresholds must stay in ascending age order, because GetAgeBuffType stops at the first
	/// threshold above the age.
	/// </summary>
	public void Start()
	{
		m_kAgeBuffList.Add(new GkAgeBuffInfo(10, 53));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(30, 54));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(60, 55));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(100, 56));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(150, 57));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(220, 58));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(300, 59));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(400, 60));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(500, 61));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(700, 62));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(900, 63));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(1200, 64));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(1500, 65));
		m_kAgeBuffList.Add(new GkAgeBuffInfo(2000, 66));
	}

	/// <summary>
	/// Returns the buff type of the highest threshold the age has reached, or 0 below the first
	/// one. For example, age 75 passes 10, 30 and 60, then stops at 100 and returns 55; age 5 stops
	/// at once and returns 0.
	/// </summary>
	public int GetAgeBuffType(int age)
	{
		int nType = 0;
		for(int i = 0; i < m_kAgeBuffList.Count; i++)
		{
			if(age < m_kAgeBuffList[i].nAge)
			{
				break;
			}

			nType = m_kAgeBuffList[i].nBuffType;
		}

		return nType;
	}

	/// <summary>
	/// Returns the live list, so changes made by callers alter the thresholds used by
	/// GetAgeBuffType.
	/// </summary>
	public List<GkAgeBuffInfo> GetAgeBuffList()
	{
		return m_kAgeBuffList;
	}

	/// <summary>
	/// The key is trimmed here, so lookups must pass keys without surrounding spaces. Returns false
	/// for an out-of-range type or a key already present.
	/// </summary>
	public bool SetData(GkBaseData kData)
	{
		GkBaseData.eGameDataType eType = kData.GetTypeIndex();
		int nType = (int)eType;
		string szKey = kData.GetDataKey();
		return AddGameDataInfo(nType, szKey.Trim(), kData);
	}

	bool AddGameDataInfo(int nGameDataType, string szDataKey, GkBaseData kDataTable)
	{
		if (nGameDataType <= 0 || nGameDataType >= 21)
			return false;

		// When a key repeats, the first record stays and the new one is dropped with no log.
		if(!m_dicGameDataInfo[nGameDataType].ContainsKey(szDataKey))
		{
			m_dicGameDataInfo[nGameDataType].Add(szDataKey, kDataTable);
			return true;
		}

		return false;
	}
	/// <returns>The data.</returns>
	/// <param name="eType">CHAR_KINDINFO = 1, CHAR_RACEINFO, CHAR_VOCATIONINFO, CHAR_MONSTERINFO, CHAR_EXPINFO, CHAR_POSINFO, CHAR_BUFFINFO . .</param>
	public Dictionary<string, GkBaseData> GetAllData(GkBaseData.eGameDataType eType)
	{
		// Returns the stored dictionary itself rather than a copy, so adding or removing entries
		// through it changes the shared table.
		if ((int)eType <= 0 || (int)eType >= 21)
			return null;

		int nType = (int)eType;
		return m_dicGameDataInfo[nType];
	}

	public List<T> GetListAllData<T>(GkBaseData.eGameDataType eType) where T : GkBaseData
	{
		if ((int)eType <= 0 || (int)eType >= 21)
			return null;

		int nType = (int)eType;
		List<T> reslut = new List<T>();
		T casting_data;
		foreach (var data in m_dicGameDataInfo[nType].Values)
		{
			// A direct cast, so a record in this table that is not a T throws
			// InvalidCastException. The result list follows the dictionary's enumeration order.
			casting_data = (T)data;
			reslut.Add( casting_data );
		}

		return reslut;
	}

	/// <summary>
	/// Returns null both for a type out of range and for a missing key.
	/// </summary>
	public GkBaseData GetGameDataInfo(GkBaseData.eGameDataType eType, string szDataKey)
	{
		if ((int)eType <= 0 || (int)eType >= 21)
			return null;

		int nType = (int)eType;
		if (!m_dicGameDataInfo[nType].ContainsKey(szDataKey))
			return null;

		return m_dicGameDataInfo[nType][szDataKey];
	}

	/// <summary>
	/// 기존 테이블의 것을 지우고 새로 읽히게 한다.
	/// </summary>
	public bool RemoveGameDataInfo(GkBaseData.eGameDataType eType)
	{
		if ((int)eType <= 0 || (int)eType >= 21)
			return false;

		int nType = (int)eType;
		// Empties only this one table so it can be loaded again through SetData; the other tables
		// are kept.
		m_dicGameDataInfo[nType].Clear();
		return true;
	}

	public int GetGameDataCount(GkBaseData.eGameDataType eType)
	{
		if ((int)eType <= 0 || (int)eType >= 21)
			return 0;

		int nType = (int)eType;
		return m_dicGameDataInfo[nType].Count;
	}

	public CHAR_KINDINFO GetCharKindInfo(string charkind)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_KINDINFO, charkind);
		if (kData == null)
			return null;

		// The getters use 'as', so a record stored under this type but of another class also comes
		// back as null.
		return kData as CHAR_KINDINFO;
	}

	public CHAR_RACEINFO GetCharRaceInfo(string charrace)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_RACEINFO, charrace);
		if (kData == null)
			return null;

		return kData as CHAR_RACEINFO;
	}

	public CHAR_VOCATIONINFO GetCharVocationInfo(string charvocation)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_VOCATIONINFO, charvocation);
		if (kData == null)
			return null;

		return kData as CHAR_VOCATIONINFO;
	}

	public CHAR_MONSTERINFO GetCharMonsterInfo(string charmonster)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_MONSTERINFO, charmonster);
		if (kData == null)
			return null;

		return kData as CHAR_MONSTERINFO;
	}

	public CHAR_EXPINFO GetCharExpInfo(string charlevel)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_EXPINFO, charlevel);
		if (kData == null)
			return null;

		return kData as CHAR_EXPINFO;
	}

	public CHAR_POSINFO GetCharPosInfo(string posindex)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_POSINFO, posindex);
		if (kData == null)
			return null;

		return kData as CHAR_POSINFO;
	}

	public CHAR_BUFFINFO GetCharBuffInfo(string bufftype)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_BUFFINFO, bufftype);
		if (kData == null)
			return null;

		return kData as CHAR_BUFFINFO;
	}

	public SKILL_INFO GetSkillInfo(string skillid)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_SKILL_INFO, skillid);
		if (kData == null)
			return null;

		return kData as SKILL_INFO;
	}

	public MAP_INFO GetMapInfo(string mapindex)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_MAP_INFO, mapindex);
		if (kData == null)
			return null;

		return kData as MAP_INFO;
	}

	public bool GetMapAreaInfo(int mapindex, ref List<MAP_AREAINFO> result)
	{
		var list = GetListAllData<MAP_AREAINFO>(GkBaseData.eGameDataType.eGDT_MAP_AREAINFO);
		if (null == list)
			return false;

		// The result is cleared only after the table lookup succeeds, so on a false return the
		// caller's list is left as it was. The caller must pass a non-null list.
		result.Clear();
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].MAPINDEX != mapindex)
				continue;

			result.Add(list[i]);
		}

		return true;
	}

	public ITEM_INFO GetItemInfo(string itemunique)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_ITEM_INFO, itemunique);
		if (kData == null)
			return null;

		return kData as ITEM_INFO;
	}

	public ITEM_DROPINFO GetItemDropInfo(string dropindex)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_ITEM_DROPINFO, dropindex);
		if (kData == null)
			return null;

		return kData as ITEM_DROPINFO;
	}

	public ITEM_CRAFTINFO GetItemCraftInfo(string dropindex)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_ITEM_CRAFTINFO, dropindex);
		if (kData == null)
			return null;

		return kData as ITEM_CRAFTINFO;
	}

	public CASHSHOP_INFO GetCashInfo(string cashindex)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CASHSHOP_INFO, cashindex);
		if (kData == null)
			return null;

		return kData as CASHSHOP_INFO;
	}

	public NATIONAL_INFO GetNationalInfo(string countrycode)
	{
		// Upper-casing makes "kr" and "KR" find the same record; a null code throws here.
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_NATIONAL_INFO, countrycode.ToUpper());
		if (kData == null)
			return null;

		return kData as NATIONAL_INFO;
	}

	public SOUND_INFO GetSoundInfo(string soundkey)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_SOUND_INFO, soundkey);
		if (kData == null)
			return null;

		return kData as SOUND_INFO;
	}

	public BATTLE_WAVEINFO GetBattleWaveInfo(string waveround)
	{
		GkBaseData kData = GetGameDataInfo(GkBaseData.eGameDataType.eGDT_BATTLE_WAVEINFO, waveround);
		if (kData == null)
			return null;

		return kData as BATTLE_WAVEINFO;
	}

	//==========================================================
	//
	public string GetRandomNationalCode()
	{
		// Random.Range with ints excludes the maximum, so the index runs 0 to 23.
		int code = Random.Range(0, szNationalCodes.Length);
		return szNationalCodes[code];
	}

	public string GetNationalFlagName(string countrycode)
	{
		var info = GetNationalInfo(countrycode);
		if (null == info)
			return null;

		// Flag names are zero-based while NATIONALINDEX is one-based: an index of 3 gives
		// "NationalFlag_2".
		return string.Format("NationalFlag_{0}", (int)(info.NATIONALINDEX - 1));
	}

	public T GetDataInfo<T>(GkBaseData.eGameDataType datatype, string datakey) where T : GkBaseData
	{
		GkBaseData basedata = GetGameDataInfo(datatype, datakey);
		if (null == basedata)
			return null;

		// Null when the key is missing or when the stored record is not a T.
		return basedata as T;
	}
}
