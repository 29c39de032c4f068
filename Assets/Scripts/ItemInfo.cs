using BradaRen;
using UnityEngine;

/// <summary>
/// Item row; the attribute column arrives as text and is turned into a bit mask after all columns
/// are read.
/// </summary>
public class ITEM_INFO : GkBaseData
{
	public int ITEMUNIQUE;			// 아이템 고유번호
	public string ITEMNAME = string.Empty;			// 아이템 이름
	public int ITEMTYPE;			// 아이템 종류
	public long ITEMATB;			// 아이템 특성(장착 가능 장비일 경우 유의미)
	public int ITEMLEVEL;			// 아이템 등급
	public int ITEMFUNC;			// 아이템 효과 처리 종류
	public int NUMPARAM1;
	public int NUMPARAM2;
	public int NUMPARAM3;
	public string STRPARAM = string.Empty;			// 문자열 변수
	public int WEIGHT;				// 아이템 무게(장비일 경우 추가 무게)
	public int USEHOUR;				// 사용기한(장착 이후 ID단위로 설정, 0일 경우 기한 없음)
	public int BUYPRICE;			// 판매시 가격(대량의 경우 한번에 1개만 구매하는 비용)
	public int SELLPRICE;			// 획득시 가격(대량의 경우 1개 단위 가격)
	public int MINLEVEL;			// 착용 최소 레벨
	public string NEEDVOCATION = string.Empty;		// 상세 착용제한 특성
	public int ADDHP;				// 추가 체력(길드별 개별 적용용)
	public int ADDMP;				// 추가 마력(길드별 개별 적용용)
	public int ADDATTACK;			// 추가 공격력
	public int ADDDEFENSE;			// 추가 방어력
	public int ADDSKILLPOWER;		// 추가 스킬파워
	public int ADDMAGICDEF;			// 추가 마법방어력
	public int CRITICALRATE;		// 치명타 확률
	public float ADDRANGE;			// 사거리 추가
	public float REDUCEINTERVAL;	// 공격주기 단축 추가(afmv_rate 룬을 발동하면 이 값의 절반)
	public string ICONNAME = string.Empty;			// 아이콘 이름(이미지 동일하나 세부 설정 변경을 위해서 별도 처리)

	public string EXPLAINKEY = string.Empty;		// 설명문 키
	public string BUNDLENAME = string.Empty;		// 장착시 추가될 번들 이름
	public float BUNDLESCALE = 1.0f;		// 장착시 추가될 번들의 배율 기본은 1.0
	public string BULLETEFFECT = string.Empty;		// 타격 이펙트. 비어있을 경우 무기마다 기본값을 넣어주는 것 우선
	public string HITEFFECT = string.Empty;			// 타격받는 대상의 타격 이펙트. 비어있을 경우 무기마다 기본값을 넣어주는 것 우선

	public ITEM_INFO() : base(eGameDataType.eGDT_ITEM_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;
		// Holds the raw attribute text until parsing; ITEMATB itself is not filled from the row.
		string strATB = string.Empty;

		row.GetColumn(pos++, out this.ITEMUNIQUE);
		row.GetColumn(pos++, out this.ITEMNAME);
		row.GetColumn(pos++, out this.ITEMTYPE);
		// The fourth column is the attribute text, not a number.
		row.GetColumn(pos++, out strATB);
		row.GetColumn(pos++, out this.ITEMLEVEL);
		row.GetColumn(pos++, out this.ITEMFUNC);
		row.GetColumn(pos++, out this.NUMPARAM1);
		row.GetColumn(pos++, out this.NUMPARAM2);
		row.GetColumn(pos++, out this.NUMPARAM3);
		row.GetColumn(pos++, out this.STRPARAM);
		row.GetColumn(pos++, out this.WEIGHT);
		row.GetColumn(pos++, out this.USEHOUR);
		row.GetColumn(pos++, out this.BUYPRICE);
		row.GetColumn(pos++, out this.SELLPRICE);
		row.GetColumn(pos++, out this.MINLEVEL);
		row.GetColumn(pos++, out this.NEEDVOCATION);
		row.GetColumn(pos++, out this.ADDHP);
		row.GetColumn(pos++, out this.ADDMP);
		row.GetColumn(pos++, out this.ADDATTACK);
		row.GetColumn(pos++, out this.ADDDEFENSE);
		row.GetColumn(pos++, out this.ADDSKILLPOWER);
		row.GetColumn(pos++, out this.ADDMAGICDEF);
		row.GetColumn(pos++, out this.CRITICALRATE);
		row.GetColumn(pos++, out this.ADDRANGE);
		row.GetColumn(pos++, out this.REDUCEINTERVAL);
		row.GetColumn(pos++, out this.ICONNAME);

		row.GetColumn(pos++, out this.EXPLAINKEY);
		row.GetColumn(pos++, out this.BUNDLENAME);
		// The column value replaces the 1.0 initializer.
		row.GetColumn(pos++, out this.BUNDLESCALE);

		row.GetColumn(pos++, out this.BULLETEFFECT);
		row.GetColumn(pos++, out this.HITEFFECT);

		// Converts the attribute text into flag bits via the shared attribute manager.
		this.ITEMATB = GkATB_Manager.Instance.ParseItemATB(strATB);

		this.SetDataKey(this.ITEMUNIQUE.ToString());
	}

	/// <summary>
	/// True if any bit of the given mask is set on this item, so passing several flags means "any
	/// of", not "all of".
	/// </summary>
	public bool IsATB(long itematb)
	{
		// Compares with > 0, so a mask whose only match is the sign bit returns false.
		if ((this.ITEMATB & itematb) > 0L)
			return true;

		return false;
	}
}

// 아이템 정보 테이블
public class TableItemInfo : GkBaseTable
{
	public TableItemInfo() : base()
	{
		this.SetPath("iteminfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<ITEM_INFO>(row);
	}
}
