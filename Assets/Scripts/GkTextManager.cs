/*
 * Holds localized strings in five text tables (character, item, UI, map, system), keyed by text
 * id. SetData takes the string for the current language from each record, turns literal escape
 * sequences into line breaks and stores it. Lookups fall back to the key itself when nothing is
 * found. The language must be set before loading; switching it later needs ClearData and a fresh
 * load.
 */
using System.Collections.Generic;
using UnityEngine;
using BradaRen;

//================================================================================
//GkTextManager
//================================================================================
public class GkTextManager : TSingleton<GkTextManager>
{
	/// <summary>
	/// eTXT_START and eTXT_MAX only mark the bounds; tables live at 1 to 5 and slot 0 stays null.
	/// </summary>
	public enum eTextType : int
	{
		eTXT_START = 0,
		eTXT_CHAR = 1,
		eTXT_ITEM = 2,
		eTXT_UI = 3,
		eTXT_MAP = 4,
		eTXT_SYSTEM = 5,
		eTXT_MAX = 6
	}

	//==========================================================
	//private member variable
	private Dictionary<string, string>[] m_dicTextDataInfo;
	private TelviNex.eLANGUAGE_TYPE m_eLanguageType;

	//==========================================================
	//functions
	//constructor
	GkTextManager()
	{
		int nStart = (int)eTextType.eTXT_CHAR;
		int nMax = (int)eTextType.eTXT_MAX;

		m_dicTextDataInfo = new Dictionary<string, string>[nMax];

		for (int i = nStart; i < nMax; i++)
		{
			m_dicTextDataInfo[i] = new Dictionary<string, string>();
		}
	}
	//<summary> UI에서 현재 사용하고 있는 언어 타입을 받아온다. </summary>
	public void SetLanguageType(TelviNex.eLANGUAGE_TYPE lang)
	{
		// Only affects records added after this call, because the text is chosen when it is
		// stored.
		m_eLanguageType = lang;
	}

	//<summary> 기존 읽힌 정보를 지우고 다시 읽게 한다. </summary>
	public void ClearData()
	{
		int nStart = (int)eTextType.eTXT_CHAR;
		int nMax = (int)eTextType.eTXT_MAX;

		for (int i = nStart; i < nMax; i++)
		{
			m_dicTextDataInfo[i].Clear();
		}
	}

	/// <param name="eType">eTXT_START = 0, eTXT_CHAR = 1, eTXT_ITEM = 2, eTXT_UI, eTXT_MAP, eTXT_SYSTEM . .</param>
	public bool SetData(eTextType eType, GkBaseData kData)
	{
		int nType = (int)eType;
		string szKey = kData.GetDataKey();
		return AddTextDataInfo(nType, szKey, kData.GetTextData((int)m_eLanguageType));
	}

	bool AddTextDataInfo(int nTextType, string textKey, string textData)
	{
		if (nTextType <= (int)eTextType.eTXT_START || nTextType >= (int)eTextType.eTXT_MAX)
			return false;

		// Order matters: the two-part sequence is replaced first so it becomes one CRLF. Done the
		// other way, a literal backslash-r backslash-n would turn into two line breaks.
		textData = textData.Replace("\\r\\n", "\r\n");
		textData = textData.Replace("\\n", "\r\n");
		textData = textData.Replace("\\r", "\r\n");
		// All double quotes are removed, so stored text can never contain one.
		textData = textData.Replace("\"", string.Empty);

		if(!m_dicTextDataInfo[nTextType].ContainsKey(textKey))
		{
			m_dicTextDataInfo[nTextType].Add(textKey, textData);
			return true;
		}

		// The first text for a key is kept and the later one is dropped.
		Debug.LogWarning("kDataKey is duplicated. key = " + textKey);
		return false;
	}

	private string GetTextDataInfo(eTextType eType, string szDataKey)
	{
		// Returning the key itself lets a missing text still show something readable instead of
		// null.
		if (eType <= eTextType.eTXT_START || eType >= eTextType.eTXT_MAX)
			return szDataKey;

		int nType = (int)eType;
		if (!m_dicTextDataInfo[nType].ContainsKey(szDataKey))
			return szDataKey;

		return m_dicTextDataInfo[nType][szDataKey];
	}

	/// <returns>The char resource data info.</returns>
	/// <param name="textkey">Text key</param>
	public string GetTextFromChar(string textkey)
	{
		return GetTextDataInfo(eTextType.eTXT_CHAR, textkey);
	}

	/// <returns>The item resource data info.</returns>
	/// <param name="textkey">Text key</param>
	public string GetTextFromItem(string textkey)
	{
		return GetTextDataInfo(eTextType.eTXT_ITEM, textkey);
	}

	/// <returns>The ui resource data info.</returns>
	/// <param name="textkey">Text key</param>
	public string GetTextFromUI(string textkey)
	{
		return GetTextDataInfo(eTextType.eTXT_UI, textkey);
	}

	public string GetTextFromMap(string textkey)
	{
		return GetTextDataInfo(eTextType.eTXT_MAP, textkey);
	}

	public string GetTextFromSystem(string textkey)
	{
		return GetTextDataInfo(eTextType.eTXT_SYSTEM, textkey);
	}
}
