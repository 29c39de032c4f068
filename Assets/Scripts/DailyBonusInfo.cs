/*
 * Maps one row of the daily bonus table onto a DAILYBONUS_INFO record, reading twelve columns in
 * fixed order and keying the record by its index. TableDailyBonusInfo points the loader at
 * "dailybonusinfo" and passes each row to SaveTableData.
 */
using BradaRen;


public class DAILYBONUS_INFO : GkBaseData
{
	public int BONUSINDEX;			// 인덱스
	public string BONUSNAME = string.Empty;			// 보상명
	public int BONUSTYPE;			// 조건
	public int BONUSPARAM;			// 대상
	public int NEEDCOUNT;			// 필요횟수
	public int ITEMUNIQUE;			// 아이템 고유번호
	public int ITEMNUM;				// 아이템 보상갯수
	public int KEYINDEX;			// 지역열쇠 보상
	public int KEYNUM;				// 지역열쇠 보상갯수
	public int CRYSTAL;				// 크리스탈
	public int GOLDCOIN;			// 금화
	public string EXPLAINKEY = string.Empty;		// 설명키

	public DAILYBONUS_INFO() : base(eGameDataType.eGDT_DAILYBONUS_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		// Columns are read by position, so the field order here must match the table's column
		// order; an inserted column shifts every later field.
		int pos = 0;
		row.GetColumn(pos++, out this.BONUSINDEX);
		row.GetColumn(pos++, out this.BONUSNAME);
		row.GetColumn(pos++, out this.BONUSTYPE);
		row.GetColumn(pos++, out this.BONUSPARAM);
		row.GetColumn(pos++, out this.NEEDCOUNT);
		row.GetColumn(pos++, out this.ITEMUNIQUE);
		row.GetColumn(pos++, out this.ITEMNUM);
		row.GetColumn(pos++, out this.KEYINDEX);
		row.GetColumn(pos++, out this.KEYNUM);
		row.GetColumn(pos++, out this.CRYSTAL);
		row.GetColumn(pos++, out this.GOLDCOIN);
		row.GetColumn(pos++, out this.EXPLAINKEY);

		// The key is BONUSINDEX as decimal text, so index 7 is stored under "7".
		this.SetDataKey(this.BONUSINDEX.ToString());
	}
}

// 일일 보상 테이블
public class TableDailyBonusInfo : GkBaseTable
{
	public TableDailyBonusInfo() : base()
	{
		this.SetPath("dailybonusinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<DAILYBONUS_INFO>(row);
	}
};
