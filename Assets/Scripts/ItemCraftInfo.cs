using BradaRen;

/// <summary>
/// Crafting recipe with up to four consumed items, each an item id paired with a count in the same
/// slot.
/// </summary>
public class ITEM_CRAFTINFO : GkBaseData
{
	public int CRAFTINDEX;				// 연성고유번호
	public int[] CRAFTITEM;				// 연성 소모 아이템 고유번호(최대 4개)
	public int[] CRAFTNUM;				// 연성 소모 아이템 갯수(최대 4개)

	public int ENCHANTITEM1;			// 마력 부여에 필요한 아이템1
	public int ENCHANTNUM1;				// 마력 부여에 사용할 아이템1 갯수
	public int ENCHANTITEM2;			// 마력 부여에 필요한 아이템2
	public int ENCHANTNUM2;				// 마력 부여에 사용할 아이템2 갯수

	public int NEEDCRYSTAL;				// 연성소모 크리스탈

	public ITEM_CRAFTINFO() : base(eGameDataType.eGDT_ITEM_CRAFTINFO)
	{
		// Arrays are sized before SetData writes into fixed slots 0 to 3; a fifth ingredient needs
		// both a larger array and a new column pair.
		CRAFTITEM = new int[4];
		CRAFTNUM = new int[4];
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;

		// Ingredient columns alternate item and count, so the sheet layout is item0, num0, item1,
		// num1 and so on.
		row.GetColumn(pos++, out this.CRAFTINDEX);
		row.GetColumn(pos++, out this.CRAFTITEM[0]);
		row.GetColumn(pos++, out this.CRAFTNUM[0]);
		row.GetColumn(pos++, out this.CRAFTITEM[1]);
		row.GetColumn(pos++, out this.CRAFTNUM[1]);
		row.GetColumn(pos++, out this.CRAFTITEM[2]);
		row.GetColumn(pos++, out this.CRAFTNUM[2]);
		row.GetColumn(pos++, out this.CRAFTITEM[3]);
		row.GetColumn(pos++, out this.CRAFTNUM[3]);

		row.GetColumn(pos++, out this.ENCHANTITEM1);
		row.GetColumn(pos++, out this.ENCHANTNUM1);
		row.GetColumn(pos++, out this.ENCHANTITEM2);
		row.GetColumn(pos++, out this.ENCHANTNUM2);

		row.GetColumn(pos++, out this.NEEDCRYSTAL);

		this.SetDataKey(this.CRAFTINDEX.ToString());
	}
}

// 아이템 연성 정보 테이블
public class TableItemCraftInfo : GkBaseTable
{
	public TableItemCraftInfo() : base()
	{
		this.SetPath("itemcraftinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<ITEM_CRAFTINFO>(row);
	}
}
