using BradaRen;

/// <summary>
/// One cell of a map grid, tied to its map by MAPINDEX and keyed by its own AREAINDEX.
/// </summary>
public class MAP_AREAINFO : GkBaseData
{
	public int AREAINDEX;			// 구역지정 인덱스
	public int MAPINDEX;			// 맵 고유지정 인덱스
	public int AREAPOSX;			// 구역지정(세로)
	public int AREAPOSY;			// 구역지정(가로)
	public long AREAATB;			// 배치요소(시작, 종료, 보스 구역)
	public string EWSNOBJECT = string.Empty;			// 제작된 맵의 오브젝트 이름(지형, 장식물 등)
	public string MONSTERCHARKIND = string.Empty;	// 몬스터 이름
	public int BOSSKIND;			// 보스설정 인덱스(어떤 보스를 배치시킬 것인지, 13000 단위)
	public string BOSSACTION = string.Empty;	// 보스 등장연출 지정(남아있는 몬스터가 3마리 이하이면 효과 실행)
	public int REWARDITEM;			// 보상 아이템 고유번호(없으면 0)
	public int REWARDNUM;			// 아이템 보상갯수(없으면 0, 일반적으로 1개)

	public MAP_AREAINFO() : base(eGameDataType.eGDT_MAP_AREAINFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;
		// Raw text for the area attribute column, parsed with the map-area rules rather than the
		// map rules.
		string MAPATB = string.Empty;

		row.GetColumn(pos++, out this.AREAINDEX);
		row.GetColumn(pos++, out this.MAPINDEX);
		row.GetColumn(pos++, out this.AREAPOSX);
		row.GetColumn(pos++, out this.AREAPOSY);

		row.GetColumn(pos++, out MAPATB);
		// Parsed right after reading, before the next column; the order does not affect pos.
		this.AREAATB = GkATB_Manager.Instance.ParseMapAreaATB(MAPATB);

		row.GetColumn(pos++, out this.EWSNOBJECT);
		row.GetColumn(pos++, out this.MONSTERCHARKIND);
		row.GetColumn(pos++, out this.BOSSKIND);
		row.GetColumn(pos++, out this.BOSSACTION);
		row.GetColumn(pos++, out this.REWARDITEM);
		row.GetColumn(pos++, out this.REWARDNUM);

		this.SetDataKey(this.AREAINDEX.ToString());
	}
};

// 맵 상세 구역정보 테이블
public class TableMapAreaInfo : GkBaseTable
{
	public TableMapAreaInfo() : base()
	{
		this.SetPath("mapareainfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<MAP_AREAINFO>(row);
	}
}
