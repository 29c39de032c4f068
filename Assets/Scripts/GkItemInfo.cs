/*
 * Wraps one ITEM_INFO data row. SetItemInfo stores the row and caches its unique, type, level,
 * function and converted vocation, and the getters read either those cached fields or the row
 * itself. Most of the code builds display text from that row in two parallel forms: one with Unity
 * rich-text color tags (GetFuncExplain, GetItemDesc, GetTooltipExplain, GetEnchantDesc) and one
 * plain (the ...Text methods). The item function code drives the text. Buff and skill details come
 * from GkGameDataManager, labels and names from GkTextManager, and related items from
 * GkItemManager.
 */
using System;
using System.Text;
using GAME;

public class GkItemInfo : IDisposable
{
	/// <summary>
	/// Row passed to SetItemInfo; Init does not clear it. Getters other than GetItemName,
	/// GetIconName and GetExplain dereference it without a null check, so SetItemInfo must run
	/// first.
	/// </summary>
	protected ITEM_INFO m_pkITEMINFO;
	int					m_nItemUnique;
	int					m_nItemType;
	int					m_nItemLevel;
	int					m_nItemFunc;
	eCharBaseVocation	m_eNeedConvertVocation;

	public GkItemInfo()
	{
	}

	/// <summary>
	/// Resets the cached fields but keeps m_pkITEMINFO; Dispose calls this as well.
	/// </summary>
	virtual public void Init()
	{
		m_nItemUnique			= 0;
		m_nItemType				= 0;
		m_nItemLevel			= 0;
		m_nItemFunc				= 0;
		m_eNeedConvertVocation	= (eCharBaseVocation)(-1);
	}

	virtual public void Dispose()
	{
		Init();
	}

	/// <summary>
	/// Init runs first so no cached value from a previous row survives. The vocation string is
	/// converted once here and later served by GetConvertVocation.
	/// </summary>
	public void SetItemInfo(ITEM_INFO iteminfo)
	{
		Init();
		m_pkITEMINFO			= iteminfo;

		m_nItemUnique			= iteminfo.ITEMUNIQUE;
		m_nItemType				= iteminfo.ITEMTYPE;
		m_nItemLevel			= iteminfo.ITEMLEVEL;
		m_nItemFunc				= iteminfo.ITEMFUNC;
		m_eNeedConvertVocation	= CharDefine.ConvertBaseVocation(iteminfo.NEEDVOCATION);
	}

	virtual public void Update()
	{
	}

	/// <summary>
	/// Returns the stored row itself; GetEnchantDesc reads a target item's stats through it.
	/// </summary>
	public ITEM_INFO GetItemData()
	{
		return m_pkITEMINFO;
	}

	public int GetItemUnique()
	{
		return m_nItemUnique;
	}

	public int GetItemType()
	{
		return m_nItemType;
	}

	public int GetItemLevel()
	{
		return m_nItemLevel;
	}

	public int GetItemFunc()
	{
		return m_nItemFunc;
	}

	/// <summary>
	/// Unlike the cached fields, this getter and the ones below read the stored row on every call.
	/// </summary>
	public int GetMinLevel()
	{
		return m_pkITEMINFO.MINLEVEL;
	}

	public string GetNeedVocation()
	{
		return m_pkITEMINFO.NEEDVOCATION;
	}

	public eCharBaseVocation GetConvertVocation()
	{
		return m_eNeedConvertVocation;
	}

	public int GetWeight()
	{
		return m_pkITEMINFO.WEIGHT;
	}

	public int GetUseHour()
	{
		return m_pkITEMINFO.USEHOUR;
	}

	public int GetBuyPrice()
	{
		return m_pkITEMINFO.BUYPRICE;
	}

	public int GetSellPrice()
	{
		return m_pkITEMINFO.SELLPRICE;
	}

	/// <summary>
	/// NUMPARAM1 is read as the weapon type only for weapon items; any other type yields 0.
	/// </summary>
	public int GetWeaponType()
	{
		if (m_nItemType != (int)eItemType.ITEMTYPE_WEAPON)
			return 0;

		return GetNumParam1();
	}

	public string GetItemName()
	{
		if (m_pkITEMINFO == null)
			return string.Empty;

		return m_pkITEMINFO.ITEMNAME;
	}

	/// <summary>
	/// True when any bit of atb is also set in ITEMATB. For example, ITEMATB 6 with atb 4 gives 4,
	/// which is greater than 0, so true; with atb 1 it gives 0, so false.
	/// </summary>
	public bool IsItemATB(long atb)
	{
		return (m_pkITEMINFO.ITEMATB & atb) > 0;
	}

	public int GetNumParam1()
	{
		return m_pkITEMINFO.NUMPARAM1;
	}

	public int GetNumParam2()
	{
		return m_pkITEMINFO.NUMPARAM2;
	}

	public int GetNumParam3()
	{
		return m_pkITEMINFO.NUMPARAM3;
	}

	public string GetStringParam()
	{
		return m_pkITEMINFO.STRPARAM;
	}

	public string GetIconName()
	{
		if (m_pkITEMINFO == null)
			return string.Empty;

		return m_pkITEMINFO.ICONNAME;
	}

	/// <summary>
	/// Looks up localized text by the explain key and falls back to the key itself when the lookup
	/// returns an empty string.
	/// </summary>
	public string GetExplain()
	{
		if (m_pkITEMINFO == null)
			return string.Empty;

		string explain						= TSingleton<GkTextManager>.Instance.GetTextFromItem(m_pkITEMINFO.EXPLAINKEY);
		if (explain.Length == 0)
			explain							= m_pkITEMINFO.EXPLAINKEY;

		return explain;
	}

	/// <summary>
	/// Builds colored lines describing what the item does, chosen by the cached function code, with
	/// each line ending in \r\n. A function code with no case yields an empty string.
	/// </summary>
	public string GetFuncExplain()
	{
		string ret							= string.Empty;

		switch(m_nItemFunc)
		{
			case (int)eItemFunction.ITEMFUNC_INCHP:
			{
				// Flat and percent amounts each appear only when positive. NUMPARAM1 50 and
				// NUMPARAM2 10 give "Recover HP  <color=red>+50</color> <color=red>+10%</color>"
				// and then a line break.
				ret							+= "Recover HP ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" <color=red>+{0}</color>", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(" <color=red>+{0}%</color>", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_INCMP:
			{
				ret							+= "Recover MP ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" <color=blue>+{0}</color>", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(" <color=blue>+{0}%</color>", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_RECOVERHPMP:
			{
				// Here NUMPARAM1 is the HP amount and NUMPARAM2 the MP amount, each shown only
				// when positive.
				ret							+= "Recover ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" HP <color=red>+{0}</color>", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(", MP <color=blue>+{0}</color>", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_BUFF:
			{
				// NUMPARAM1 is the buff key, passed as a string; if no buff matches, nothing is
				// added. Otherwise each positive buff field adds one labeled line.
				CHAR_BUFFINFO buffinfo		= TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(m_pkITEMINFO.NUMPARAM1.ToString());
				if (buffinfo != null)
				{
					if (buffinfo.ADDINVEN > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("invenslot");
						ret					+= string.Format(" <color=orange>+{0}</color>", buffinfo.ADDINVEN);
						ret					+= "\r\n";
					}

					if (buffinfo.SAVEWEIGHT > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("expandweight");
						ret					+= string.Format(" <color=green>+{0}</color>", buffinfo.SAVEWEIGHT);
						ret					+= "\r\n";
					}

					if (buffinfo.HPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("hpinc");
						ret					+= string.Format(" <color=red>+{0}%</color>", buffinfo.HPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.MPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("mpinc");
						ret					+= string.Format(" <color=blue>+{0}%</color>", buffinfo.MPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.EXPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("expinc");
						ret					+= string.Format(" <color=yellow>+{0}%</color>", buffinfo.EXPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.ATTACKRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("apinc");
						ret					+= string.Format(" <color=orange>+{0}%</color>", buffinfo.ATTACKRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.DEFENSERATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("definc");
						ret					+= string.Format(" <color=green>+{0}%</color>", buffinfo.DEFENSERATE);
						ret					+= "\r\n";
					}

					if (buffinfo.SKILLRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("spinc");
						ret					+= string.Format(" <color=#F76DFF>+{0}%</color>", buffinfo.SKILLRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.MAGICDEFRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("mdefinc");
						ret					+= string.Format(" <color=green>+{0}%</color>", buffinfo.MAGICDEFRATE);
						ret					+= "\r\n";
					}
				}
				break;
			}
			case (int)eItemFunction.ITEMFUNC_SOULSTONE:
			case (int)eItemFunction.ITEMFUNC_PICKCOLLECTION:
			case (int)eItemFunction.ITEMFUNC_PICKBOXITEM:
			{
				// Used as the result name when NUMPARAM1 is not positive or names no known item.
				string soulname				= "Soul Stone";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					GkItemInfo info			= TSingleton<GkItemManager>.Instance.GetItemInfo(m_pkITEMINFO.NUMPARAM1);
					if (info != null)
					{
						soulname				= info.GetItemName();
					}
				}

				// Shows this item's name, the count from NUMPARAM2 and the resulting item's name;
				// a count of 3 reads "Name (x 3) = Result" with colors.
				ret							+= string.Format("{0} (x <color=yellow>{1}</color>) = <color=#F76DFF>{2}</color>", GetItemName(), m_pkITEMINFO.NUMPARAM2, soulname);
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_ENCHANT:
			{
				// Stats are paired two to a line and tab-separated. A line is written only when at
				// least one of its pair is positive.
				if (m_pkITEMINFO.ADDHP > 0 || m_pkITEMINFO.ADDMP > 0)
				{
					if (m_pkITEMINFO.ADDHP > 0)
					{
						ret				+= string.Format("<color=red>HP +{0}</color>\t", m_pkITEMINFO.ADDHP);
					}

					if (m_pkITEMINFO.ADDMP > 0)
					{
						ret				+= string.Format("<color=blue>MP +{0}</color>", m_pkITEMINFO.ADDMP);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.ADDATTACK > 0 || m_pkITEMINFO.ADDDEFENSE > 0)
				{
					if (m_pkITEMINFO.ADDATTACK > 0)
					{
						ret				+= string.Format("<color=orange>AP +{0}</color>\t", m_pkITEMINFO.ADDATTACK);
					}

					if (m_pkITEMINFO.ADDDEFENSE > 0)
					{
						ret				+= string.Format("<color=green>Def +{0}</color>", m_pkITEMINFO.ADDDEFENSE);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.ADDSKILLPOWER > 0 || m_pkITEMINFO.ADDMAGICDEF > 0)
				{
					if (m_pkITEMINFO.ADDSKILLPOWER > 0)
					{
						ret				+= string.Format("<color=#F76DFF>SP +{0}</color>\t", m_pkITEMINFO.ADDSKILLPOWER);
					}

					if (m_pkITEMINFO.ADDMAGICDEF > 0)
					{
						ret				+= string.Format("<color=green>M.Def +{0}</color>", m_pkITEMINFO.ADDMAGICDEF);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.CRITICALRATE > 0)
				{
					ret					+= string.Format("<color=white>{0} +{1}%</color>\t", TSingleton<GkTextManager>.Instance.GetTextFromUI("critical"), m_pkITEMINFO.CRITICALRATE);
				}

				// The maximum critical damage line is written even when its value is 0.
				ret						+= string.Format("<color=yellow>{0} +{1}</color>", TSingleton<GkTextManager>.Instance.GetTextFromUI("maxcridmg"), GetMaxCriticalDamage());
				ret						+= "\r\n";

				if (m_pkITEMINFO.ADDRANGE > 0 || m_pkITEMINFO.REDUCEINTERVAL > 0)
				{
					if (m_pkITEMINFO.ADDRANGE > 0)
					{
						ret				+= string.Format("<color=white>Range +{0}</color>\t", m_pkITEMINFO.ADDRANGE);
					}

					if (m_pkITEMINFO.REDUCEINTERVAL > 0)
					{
						ret				+= string.Format("<color=yellow>Interval -{0}s</color>", m_pkITEMINFO.REDUCEINTERVAL);
					}
					ret					+= "\r\n";
				}
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Plain-text counterpart of GetFuncExplain, with the same cases and order but no color tags.
	/// The buff case also adds the linked skill name and the use duration. The exchange case passes
	/// both names through GetTextFromItem.
	/// </summary>
	public string GetFuncExplainText()
	{
		string ret							= string.Empty;

		switch(m_nItemFunc)
		{
			case (int)eItemFunction.ITEMFUNC_INCHP:
			{
				ret							+= "Recover HP ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" +{0}", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(" +{0}%", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_INCMP:
			{
				ret							+= "Recover MP ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" +{0}", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(" +{0}%", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_RECOVERHPMP:
			{
				ret							+= "Recover ";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					ret						+= string.Format(" HP +{0}", m_pkITEMINFO.NUMPARAM1);
				}
				if (m_pkITEMINFO.NUMPARAM2 > 0)
				{
					ret						+= string.Format(", MP +{0}", m_pkITEMINFO.NUMPARAM2);
				}
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_BUFF:
			{
				CHAR_BUFFINFO buffinfo		= TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(m_pkITEMINFO.NUMPARAM1.ToString());
				if (buffinfo != null)
				{
					if (buffinfo.ADDINVEN > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("invenslot");
						ret					+= string.Format(" +{0}", buffinfo.ADDINVEN);
						ret					+= "\r\n";
					}

					if (buffinfo.SAVEWEIGHT > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("expandweight");
						ret					+= string.Format(" +{0}", buffinfo.SAVEWEIGHT);
						ret					+= "\r\n";
					}

					if (buffinfo.HPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("hpinc");
						ret					+= string.Format(" +{0}%", buffinfo.HPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.MPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("mpinc");
						ret					+= string.Format(" +{0}%", buffinfo.MPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.EXPRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("expinc");
						ret					+= string.Format(" +{0}%", buffinfo.EXPRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.ATTACKRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("apinc");
						ret					+= string.Format(" +{0}%", buffinfo.ATTACKRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.DEFENSERATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("definc");
						ret					+= string.Format(" +{0}%", buffinfo.DEFENSERATE);
						ret					+= "\r\n";
					}

					if (buffinfo.SKILLRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("spinc");
						ret					+= string.Format(" +{0}%", buffinfo.SKILLRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.MAGICDEFRATE > 0)
					{
						ret					+= TSingleton<GkTextManager>.Instance.GetTextFromUI("mdefinc");
						ret					+= string.Format(" +{0}%", buffinfo.MAGICDEFRATE);
						ret					+= "\r\n";
					}

					if (buffinfo.SKILLID > 0)
					{
						// SKILLID is looked up as a string key; an unknown skill adds nothing.
						SKILL_INFO skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(buffinfo.SKILLID.ToString());
						if (skillinfo != null)
						{
							ret				+= string.Format("{0} Skill", skillinfo.SKILLNAME);
							ret				+= "\r\n";
						}
					}

					int duringHour			= GetUseHour();
					if (duringHour > 0)
					{
						// The "itemduring" UI text is used as a format string that receives the
						// hour count.
						ret					+= string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("itemduring"), duringHour);
						ret					+= "\r\n";
					}
				}
				break;
			}
			case (int)eItemFunction.ITEMFUNC_SOULSTONE:
			case (int)eItemFunction.ITEMFUNC_PICKCOLLECTION:
			case (int)eItemFunction.ITEMFUNC_PICKBOXITEM:
			{
				string soulname				= "Soul Stone";
				if (m_pkITEMINFO.NUMPARAM1 > 0)
				{
					GkItemInfo info			= TSingleton<GkItemManager>.Instance.GetItemInfo(m_pkITEMINFO.NUMPARAM1);
					if (info != null)
					{
						soulname				= info.GetItemName();
					}
				}

				ret							+= string.Format("{0} (x {1}) = {2}", TSingleton<GkTextManager>.Instance.GetTextFromItem(GetItemName()), m_pkITEMINFO.NUMPARAM2, TSingleton<GkTextManager>.Instance.GetTextFromItem(soulname));
				ret							+= "\r\n";
				break;
			}
			case (int)eItemFunction.ITEMFUNC_ENCHANT:
			{
				if (m_pkITEMINFO.ADDHP > 0 || m_pkITEMINFO.ADDMP > 0)
				{
					if (m_pkITEMINFO.ADDHP > 0)
					{
						ret				+= string.Format("HP +{0}\t ", m_pkITEMINFO.ADDHP);
					}

					if (m_pkITEMINFO.ADDMP > 0)
					{
						ret				+= string.Format("MP +{0}", m_pkITEMINFO.ADDMP);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.ADDATTACK > 0 || m_pkITEMINFO.ADDDEFENSE > 0)
				{
					if (m_pkITEMINFO.ADDATTACK > 0)
					{
						ret				+= string.Format("AP +{0}\t ", m_pkITEMINFO.ADDATTACK);
					}

					if (m_pkITEMINFO.ADDDEFENSE > 0)
					{
						ret				+= string.Format("Def +{0}", m_pkITEMINFO.ADDDEFENSE);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.ADDSKILLPOWER > 0 || m_pkITEMINFO.ADDMAGICDEF > 0)
				{
					if (m_pkITEMINFO.ADDSKILLPOWER > 0)
					{
						ret				+= string.Format("SP +{0}\t ", m_pkITEMINFO.ADDSKILLPOWER);
					}

					if (m_pkITEMINFO.ADDMAGICDEF > 0)
					{
						ret				+= string.Format("M.Def +{0}", m_pkITEMINFO.ADDMAGICDEF);
					}
					ret					+= "\r\n";
				}

				if (m_pkITEMINFO.CRITICALRATE > 0)
				{
					ret					+= string.Format("{0} +{1}%\t ", TSingleton<GkTextManager>.Instance.GetTextFromUI("critical"), m_pkITEMINFO.CRITICALRATE);
				}

				ret						+= string.Format("{0} +{1}", TSingleton<GkTextManager>.Instance.GetTextFromUI("maxcridmg"), GetMaxCriticalDamage());
				ret						+= "\r\n";

				if (m_pkITEMINFO.ADDRANGE > 0 || m_pkITEMINFO.REDUCEINTERVAL > 0)
				{
					if (m_pkITEMINFO.ADDRANGE > 0)
					{
						ret				+= string.Format("Range +{0}\t ", m_pkITEMINFO.ADDRANGE);
					}

					if (m_pkITEMINFO.REDUCEINTERVAL > 0)
					{
						ret				+= string.Format("Interval -{0}s", m_pkITEMINFO.REDUCEINTERVAL);
					}
				}
				// This break is written even when neither range nor interval is positive, so the
				// enchant text always ends with it, unlike the colored version.
				ret						+= "\r\n";
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Function text comes first, then the explanation. AppendLine adds a break after function text
	/// that already ends in one, so a blank line separates them whenever the function text is not
	/// empty.
	/// </summary>
	public string GetItemDesc()
	{
		StringBuilder builder					= new StringBuilder();
		builder.AppendLine(GetFuncExplain());
		builder.AppendFormat("<color=#B2E2FF>{0}</color>", GetExplain());
		return builder.ToString();
	}

	public string GetItemDescText()
	{
		StringBuilder builder					= new StringBuilder();
		builder.AppendLine(GetFuncExplainText());
		builder.AppendFormat("{0}", GetExplain());
		return builder.ToString();
	}

	/// <summary>
	/// Buff items get no function text. Enchant items get only the range and interval line, with
	/// both values printed once either is positive. Other items get the full GetFuncExplain text.
	/// The explanation follows in white.
	/// </summary>
	public string GetTooltipExplain()
	{
		StringBuilder builder					= new StringBuilder();
		if (m_nItemFunc != (int)eItemFunction.ITEMFUNC_BUFF)
		{
			if (m_nItemFunc == (int)eItemFunction.ITEMFUNC_ENCHANT)
			{
				if (m_pkITEMINFO.ADDRANGE > 0 || m_pkITEMINFO.REDUCEINTERVAL > 0)
				{
					builder.Append(string.Format("<color=white>Range +{0}</color>, ", m_pkITEMINFO.ADDRANGE));
					builder.AppendLine(string.Format("<color=yellow>Interval -{0}s</color>", m_pkITEMINFO.REDUCEINTERVAL));
					builder.AppendLine();
				}
			}
			else
			{
				builder.AppendLine(GetFuncExplain());
			}
		}
		builder.AppendFormat("<color=white>{0}</color>", GetExplain());
		return builder.ToString();
	}

	/// <summary>
	/// Same layout as GetTooltipExplain in plain text, except that buff items show the linked skill
	/// name and use duration. A blank line follows the duration when one is shown.
	/// </summary>
	public string GetTooltipExplainText()
	{
		StringBuilder builder					= new StringBuilder();
		if (m_nItemFunc != (int)eItemFunction.ITEMFUNC_BUFF)
		{
			if (m_nItemFunc == (int)eItemFunction.ITEMFUNC_ENCHANT)
			{
				if (m_pkITEMINFO.ADDRANGE > 0 || m_pkITEMINFO.REDUCEINTERVAL > 0)
				{
					builder.Append(string.Format("Range +{0}, ", m_pkITEMINFO.ADDRANGE));
					builder.AppendLine(string.Format("Interval -{0}s", m_pkITEMINFO.REDUCEINTERVAL));
					builder.AppendLine();
				}
			}
			else
			{
				builder.AppendLine(GetFuncExplainText());
			}
		}
		else
		{
			CHAR_BUFFINFO buffinfo				= TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(m_pkITEMINFO.NUMPARAM1.ToString());
			if (buffinfo != null)
			{
				if (buffinfo.SKILLID > 0)
				{
					SKILL_INFO skillinfo		= TSingleton<GkGameDataManager>.Instance.GetSkillInfo(buffinfo.SKILLID.ToString());
					if (skillinfo != null)
					{
						builder.AppendFormat("< {0} > Skill", skillinfo.SKILLNAME);
						builder.AppendLine();
					}
				}

				int duringHour				= GetUseHour();
				if (duringHour > 0)
				{
					builder.AppendFormat(TSingleton<GkTextManager>.Instance.GetTextFromUI("itemduring"), duringHour);
					builder.AppendLine();
					builder.AppendLine();
				}
			}
		}
		builder.Append(GetExplain());
		return builder.ToString();
	}

	/// <summary>
	/// Compares this item with the item that toitemunique names, printing each stat's current value
	/// and the gain, which is target minus current. For example, ADDATTACK 10 here and 15 there
	/// gives "AP 10 (+5)". Returns an empty string when the target item or its row is missing.
	/// </summary>
	public string GetEnchantDesc(int toitemunique)
	{
		GkItemInfo info							= TSingleton<GkItemManager>.Instance.GetItemInfo(toitemunique);
		if (info == null)
			return string.Empty;

		ITEM_INFO data							= info.GetItemData();
		if (data == null)
			return string.Empty;

		StringBuilder builder					= new StringBuilder();
		builder.Append(string.Format("<color=red>HP {0}</color> (<color=white>+{1}</color>)\t", m_pkITEMINFO.ADDHP,		data.ADDHP			- m_pkITEMINFO.ADDHP));
		builder.AppendLine(string.Format("<color=blue>MP {0}</color> (<color=white>+{1}</color>)",	m_pkITEMINFO.ADDMP,		data.ADDMP			- m_pkITEMINFO.ADDMP));
		builder.Append(string.Format("<color=orange>AP {0}</color> (<color=white>+{1}</color>)\t",	m_pkITEMINFO.ADDATTACK, data.ADDATTACK		- m_pkITEMINFO.ADDATTACK));
		builder.AppendLine(string.Format("<color=green>Def {0}</color> (<color=white>+{1}</color>)",	m_pkITEMINFO.ADDDEFENSE,data.ADDDEFENSE		- m_pkITEMINFO.ADDDEFENSE));
		builder.Append(string.Format("<color=#F76DFF>SP {0}</color> (<color=white>+{1}</color>)\t",	m_pkITEMINFO.ADDSKILLPOWER, data.ADDSKILLPOWER - m_pkITEMINFO.ADDSKILLPOWER));
		builder.AppendLine(string.Format("<color=green>M.Def {0}</color> (<color=white>+{1}</color>)", m_pkITEMINFO.ADDMAGICDEF,data.ADDMAGICDEF	- m_pkITEMINFO.ADDMAGICDEF));
		builder.AppendLine(string.Format("<color=white>Critical {0}%</color> (<color=white>+{1}%</color>)\t",	m_pkITEMINFO.CRITICALRATE,data.CRITICALRATE	- m_pkITEMINFO.CRITICALRATE));
		// Max critical damage is compared by calling GetMaxCriticalDamage on both items rather
		// than reading a raw field.
		builder.AppendLine(string.Format("<color=yellow>Max.CriDMG {0}</color> (<color=white>+{1}</color>)", GetMaxCriticalDamage(), info.GetMaxCriticalDamage() - GetMaxCriticalDamage()));
		builder.AppendLine(string.Format("<color=white>Range {0}</color> (<color=white>+{1}</color>)        ", m_pkITEMINFO.ADDRANGE,data.ADDRANGE -		m_pkITEMINFO.ADDRANGE));
		// The difference is printed after a minus sign because the stat is a reduction.
		builder.AppendLine(string.Format("<color=yellow>Interval {0}s</color> (<color=white>-{1}s</color>)",	m_pkITEMINFO.REDUCEINTERVAL,data.REDUCEINTERVAL - m_pkITEMINFO.REDUCEINTERVAL));

		return builder.ToString();
	}

	/// <summary>
	/// ADDATTACK times the level-based rate from ItemDefine.MAX_CRIDMG_RATE, divided by 100 in
	/// integer math. ADDATTACK 33 with rate 150 gives 4950 / 100 = 49, with the fraction dropped.
	/// </summary>
	public int GetMaxCriticalDamage()
	{
		return m_pkITEMINFO.ADDATTACK * ItemDefine.MAX_CRIDMG_RATE(m_pkITEMINFO.ITEMLEVEL) / 100;
	}

	/// <summary>
	/// Effect names are returned from the row as stored.
	/// </summary>
	public string GetBulletEffect()
	{
		return m_pkITEMINFO.BULLETEFFECT;
	}

	public string GetHitEffect()
	{
		return m_pkITEMINFO.HITEFFECT;
	}
}
