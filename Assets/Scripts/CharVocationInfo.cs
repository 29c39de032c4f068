using BradaRen;


/// <summary>
/// One row of the class table: stat bonuses and caps, granted skills, and the experience needed to
/// advance.
/// </summary>
public class CHAR_VOCATIONINFO : GkBaseData
{
	public string NAMEKEY = string.Empty;			// 이름키(직업명 키)
	public int	GRADE;								// 획득 등급(티어)
	public int VOCINDEX;							// 진화고유번호
	public int	ADDSTR;								// 힘 추가수치
	public int	ADDDEX;								// 민첩 추가수치
	public int	ADDPHY;								// 건강 추가수치
	public int	ADDINT;								// 학습 추가수치
	public int	ADDLUC;								// 운 추가수치
	public int	MAXSTR;								// 힘 최대치
	public int	MAXDEX;								// 민첩 최대치
	public int	MAXPHY;								// 건강 최대치
	public int	MAXINT;								// 학습 최대치
	public int	MAXLUC;								// 운 최대치
	public int	MAXWEIGHT;							// 최대중량
	public int	MAXHP;								// 최대체력
	public int	MAXMP;								// 최대마력

	public string ADDSKILL1 = string.Empty;			// 추가스킬1
	public string ADDSKILL2 = string.Empty;			// 추가스킬2
	public string ADDSKILL3 = string.Empty;			// 추가스킬3

	public int	ISENHANCE;							// 성장가능여부(전직 가능여부)
	public long ENHANCEEXP;							// 전직 최소경험치
	public string NEXTGRADE = string.Empty;			// 전직 대상(를 넘기면 성장, 아니면 전직)
	public long GRADEEXP;							// 승급 최소경험치

	public string NAMECOLOR = string.Empty;			// 명칭 색상 지정

	public string EXPLAINKEY = string.Empty;		// 설명문 키

	public CHAR_VOCATIONINFO() : base(eGameDataType.eGDT_CHAR_VOCATIONINFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		// Columns are read strictly in sequence, so field order here must match the sheet's column
		// order; inserting a column shifts every later field.
		int pos = 0;
		row.GetColumn(pos++, out this.NAMEKEY);
		row.GetColumn(pos++, out this.GRADE);
		row.GetColumn(pos++, out this.VOCINDEX);
		row.GetColumn(pos++, out this.ADDSTR);
		row.GetColumn(pos++, out this.ADDDEX);
		row.GetColumn(pos++, out this.ADDPHY);
		row.GetColumn(pos++, out this.ADDINT);
		row.GetColumn(pos++, out this.ADDLUC);
		row.GetColumn(pos++, out this.MAXSTR);
		row.GetColumn(pos++, out this.MAXDEX);
		row.GetColumn(pos++, out this.MAXPHY);
		row.GetColumn(pos++, out this.MAXINT);
		row.GetColumn(pos++, out this.MAXLUC);
		row.GetColumn(pos++, out this.MAXWEIGHT);
		row.GetColumn(pos++, out this.MAXHP);
		row.GetColumn(pos++, out this.MAXMP);
		row.GetColumn(pos++, out this.ADDSKILL1);
		row.GetColumn(pos++, out this.ADDSKILL2);
		row.GetColumn(pos++, out this.ADDSKILL3);
		row.GetColumn(pos++, out this.ISENHANCE);
		row.GetColumn(pos++, out this.ENHANCEEXP);
		row.GetColumn(pos++, out this.NEXTGRADE);
		row.GetColumn(pos++, out this.GRADEEXP);
		row.GetColumn(pos++, out this.NAMECOLOR);
		row.GetColumn(pos++, out this.EXPLAINKEY);

		// Both thresholds are stored in the sheet in units of 10000, so a cell value of 25 becomes
		// 250000 experience; long keeps the product from overflowing.
		this.ENHANCEEXP *= 10000L;
		this.GRADEEXP *= 10000L;

		// Records are keyed by the name key string, so two rows with the same NAMEKEY collide on
		// lookup.
		this.SetDataKey(this.NAMEKEY);
	}
}

// 캐릭터 직업 정보 테이블
public class TableCharVocationInfo : GkBaseTable
{
	public TableCharVocationInfo() : base()
	{
		this.SetPath("charvocationinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<CHAR_VOCATIONINFO>(row);
	}
};
