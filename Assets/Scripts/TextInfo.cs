/*
 * Holds localized strings: each row gives a key and fourteen per-language columns, and GetTextData
 * picks one by language index. TableTextInfo sets no path and stores rows through SaveTextData.
 */
using BradaRen;

public class TEXT_INFO : GkBaseData
{
	public string TEXTKEY = string.Empty; 		// 텍스트 키
	public string[] TEXTDATA;	// 각 국가별 데이터

	public TEXT_INFO() : base(eGameDataType.eGDT_TEXT_INFO)
	{
		// Sized 14 to match the fourteen language columns SetData reads after the key.
		this.TEXTDATA = new string[14];
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;

		row.GetColumn(pos++, out this.TEXTKEY);
		row.GetColumn(pos++, out this.TEXTDATA[0]);
		row.GetColumn(pos++, out this.TEXTDATA[1]);
		row.GetColumn(pos++, out this.TEXTDATA[2]);
		row.GetColumn(pos++, out this.TEXTDATA[3]);
		row.GetColumn(pos++, out this.TEXTDATA[4]);
		row.GetColumn(pos++, out this.TEXTDATA[5]);
		row.GetColumn(pos++, out this.TEXTDATA[6]);
		row.GetColumn(pos++, out this.TEXTDATA[7]);
		row.GetColumn(pos++, out this.TEXTDATA[8]);
		row.GetColumn(pos++, out this.TEXTDATA[9]);
		row.GetColumn(pos++, out this.TEXTDATA[10]);
		row.GetColumn(pos++, out this.TEXTDATA[11]);
		row.GetColumn(pos++, out this.TEXTDATA[12]);
		row.GetColumn(pos++, out this.TEXTDATA[13]);

		this.SetDataKey(this.TEXTKEY);
	}

	public override string GetTextData(int lang)
	{
		// Slot 0 is the fallback: a lang of 14 or more, or an empty cell, returns TEXTDATA[0], so
		// lang 2 with an empty cell gives slot 0.
		if (this.TEXTDATA.Length <= lang || this.TEXTDATA[lang].Length == 0)
			return this.TEXTDATA[0];

		return this.TEXTDATA[lang];
	}
}

// 텍스트 정보 테이블
public class TableTextInfo : GkBaseTable
{
	public TableTextInfo() : base()
	{
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTextData<TEXT_INFO>(row);
	}
}
