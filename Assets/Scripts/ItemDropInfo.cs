/*
 * Loads drop entries (index, base rate, item number and count) from the "itemdropinfo" table,
 * reading columns by position into ITEM_DROPINFO.
 */
using BradaRen;

public class ITEM_DROPINFO : GkBaseData
{
	public int DROPINDEX;		// 드랍고유번호
	public int DROPRATE;		// 드랍이 되는 기본 확률
	public int ITEMUNIQUE;		// 아이템 고유번호(없으면 0)
	public int ITEMNUM;			// 아이템 갯수(없으면 0, 일반적으로 1개)

	public ITEM_DROPINFO() : base(eGameDataType.eGDT_ITEM_DROPINFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;
		row.GetColumn(pos++, out this.DROPINDEX);
		row.GetColumn(pos++, out this.DROPRATE);
		row.GetColumn(pos++, out this.ITEMUNIQUE);
		row.GetColumn(pos++, out this.ITEMNUM);

		// Lookups must use the index's string form, so index 105 is found under "105".
		this.SetDataKey(this.DROPINDEX.ToString());
	}
};

// 아이템 드랍 정보 테이블
public class TableItemDropInfo : GkBaseTable
{
	public TableItemDropInfo() : base()
	{
		this.SetPath("itemdropinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<ITEM_DROPINFO>(row);
	}
}
