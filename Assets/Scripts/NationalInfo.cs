/*
 * Loads country entries from the "nationalinfo" table, reading the index, standard code, alternate
 * code and name by position into NATIONAL_INFO.
 */
using BradaRen;

public class NATIONAL_INFO : GkBaseData
{
	public int NATIONALINDEX;		// 국가 고유번호
	public string SHORTCODE = string.Empty;			// 국가코드 약자(표준)
	public string ALTCODE = string.Empty;			// 대체되는 국가코드 약자
	public string COUNTRYNAME = string.Empty;		// 국가명

	public NATIONAL_INFO() : base(eGameDataType.eGDT_NATIONAL_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;
		row.GetColumn(pos++, out this.NATIONALINDEX);
		row.GetColumn(pos++, out this.SHORTCODE);
		row.GetColumn(pos++, out this.ALTCODE);
		row.GetColumn(pos++, out this.COUNTRYNAME);

		// Entries are keyed by the SHORTCODE string, not the numeric index, so lookups go by
		// country code and rows with the same code share one key.
		this.SetDataKey(this.SHORTCODE);
	}
};

// 국가지정 데이터 테이블
public class TableNationalInfo : GkBaseTable
{
	public TableNationalInfo() : base()
	{
		this.SetPath("nationalinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<NATIONAL_INFO>(row);
	}
}
