using BradaRen;

/// <summary>
/// Map row: entry requirements, grid dimensions, drops, rewards and display data.
/// </summary>
public class MAP_INFO : GkBaseData
{
	public int MAPINDEX;			// 맵 고유 인덱스
	public string MAPNAME = string.Empty;			// 맵 이름
	public int GROUPNUM;			// 맵 소속 지역(1:AURORA AREA, 2:MUSIARU, 3:에카톤지하실)
	public long MAPATB;			// 맵 입장정보 비트데이터(초보지역, 보스던전)
	public int MINLEVEL;			// 맵 최소 레벨
	public int MINGRADE;			// 맵 최소 계급
	public int NEEDKEYTYPE;			// 입장 필요한 열쇠 종류
	public int NEEDKEYNUM;

	public float BATTLETIME;		// 전투 지속 시간
	public int AREACOUNTX;			// 세로 몬스터 구역 갯수
	public int AREACOUNTY;			// 가로 몬스터 구역 갯수
	public int AREASIZE;			// 한 구역당 몬스터 출현이 가능한 기본 셀 갯수
	public int AREADISTANCE;		// (계산결과가 정상적이지 않아서 사용하지 않음)타입부터의 거리별로 레벨 측정시 1레벨 증가하는 거리(계산할 때 구역수/100)을 사용하자
	public int STARTAREANUM;		// 시작 구역 지정(없으면 랜덤)

	public string DROPINFO = string.Empty;			// 아이템 드랍 정보
	public int DROPRATE;			// 몬스터 드랍 추가 확률
	public string ITEMREWARD1 = string.Empty;		// 맵 클리어 보상1
	public string ITEMREWARD2 = string.Empty;		// 맵 클리어 보상2
	public string KEYREWARD = string.Empty;		// 구역 열쇠 보상

	public string BUNDLE = string.Empty;			// 추가될 번들 이름(맵 구성요소 없을 경우 null)
	public string EXPLAINKEY = string.Empty;		// 설명용 키
	public string SHORTNAME = string.Empty;			// 화면 표시명
	public string SOUNDKEY = string.Empty;			// 배경음악

	public MAP_INFO() : base(eGameDataType.eGDT_MAP_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;

		string MAPATB = string.Empty;

		row.GetColumn(pos++, out this.MAPINDEX);
		row.GetColumn(pos++, out this.MAPNAME);
		row.GetColumn(pos++, out this.GROUPNUM);

		row.GetColumn(pos++, out MAPATB);
		// Attribute text is parsed into bits with the map parser; area rows use a different
		// parser.
		this.MAPATB = GkATB_Manager.Instance.ParseMapATB(MAPATB);

		row.GetColumn(pos++, out this.MINLEVEL);
		row.GetColumn(pos++, out this.MINGRADE);
		row.GetColumn(pos++, out this.NEEDKEYTYPE);
		row.GetColumn(pos++, out this.NEEDKEYNUM);
		// BATTLETIME is read as a float column.
		row.GetColumn(pos++, out this.BATTLETIME);

		row.GetColumn(pos++, out this.AREACOUNTX);
		row.GetColumn(pos++, out this.AREACOUNTY);
		row.GetColumn(pos++, out this.AREASIZE);
		row.GetColumn(pos++, out this.AREADISTANCE);
		row.GetColumn(pos++, out this.STARTAREANUM);
		row.GetColumn(pos++, out this.DROPINFO);
		row.GetColumn(pos++, out this.DROPRATE);

		row.GetColumn(pos++, out this.ITEMREWARD1);
		row.GetColumn(pos++, out this.ITEMREWARD2);
		row.GetColumn(pos++, out this.KEYREWARD);
		row.GetColumn(pos++, out this.BUNDLE);

		row.GetColumn(pos++, out this.EXPLAINKEY);
		row.GetColumn(pos++, out this.SHORTNAME);
		row.GetColumn(pos++, out this.SOUNDKEY);

		this.SetDataKey(this.MAPINDEX.ToString());
	}

	/// <summary>
	/// Total grid cells; for example a 4 by 5 grid gives 20 areas. Either count at 0 yields 0.
	/// </summary>
	public int GetAreaCount()
	{
		return this.AREACOUNTX * this.AREACOUNTY;
	}

	/// <summary>
	/// True if any requested flag bit is set on the map.
	/// </summary>
	public bool IsATB(long atb)
	{
		// Any overlap counts; a test using only the sign bit would return false.
		if ((this.MAPATB & atb) > 0L)
			return true;

		return false;
	}
};

// 맵 기본 구역정보
public class TableMapInfo : GkBaseTable
{
	public TableMapInfo() : base()
	{
		this.SetPath("mapinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<MAP_INFO>(row);
	}
}
