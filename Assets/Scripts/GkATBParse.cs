using System.Collections.Generic;
using System.Text;

//================================================================================
//GkATBParse
//================================================================================
/// <summary>
/// The attribute codes of one kind: each code name stands for a bit value. A code list such as
/// "USER|BOSS" is the OR of its codes, and a value turns back into the list of its codes.
/// </summary>
public class GkATBParse
{
	private Dictionary<string, long> m_dicCodeValue;
	private List<string> m_kCodeOrder;

	public GkATBParse()
	{
		m_dicCodeValue = new Dictionary<string, long>();
		m_kCodeOrder = new List<string>();
	}

	public void InsertCodeValue(string strATB, long nATBValue)
	{
		if (m_dicCodeValue.ContainsKey(strATB))
			return;

		m_dicCodeValue.Add(strATB, nATBValue);
		m_kCodeOrder.Add(strATB);
	}

	// An unknown code has the value 0.
	public long GetValue(string strATBCode)
	{
		long nValue = 0;
		if (strATBCode == null)
			return 0;

		m_dicCodeValue.TryGetValue(strATBCode.Trim(), out nValue);
		return nValue;
	}

	// Codes are joined with '|', for example "MELEE|BOSS".
	public long ParseCode(string strATBContents)
	{
		long nValue = 0;
		if (string.IsNullOrEmpty(strATBContents))
			return 0;

		string[] szCodes = strATBContents.Split('|');
		for (int i = 0; i < szCodes.Length; i++)
		{
			nValue |= GetValue(szCodes[i]);
		}
		return nValue;
	}

	// The codes whose bits are all set in the value, in the order they were inserted.
	public string GetCodeString(long atbvalue)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < m_kCodeOrder.Count; i++)
		{
			long nCode = m_dicCodeValue[m_kCodeOrder[i]];
			if (nCode == 0 || (atbvalue & nCode) != nCode)
				continue;

			if (sb.Length > 0)
				sb.Append('|');
			sb.Append(m_kCodeOrder[i]);
		}
		return sb.ToString();
	}
}
