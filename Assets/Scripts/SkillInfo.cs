using BradaRen;

/// <summary>
/// Skill row; the attribute text is parsed into a bit mask once all columns are read.
/// </summary>
public class SKILL_INFO : GkBaseData
{
	public int SKILLID;									// 스킬 고유번호
	public string SKILLNAME = string.Empty;							// 스킬명
	public long SKILLATB;								// 스킬 사용자 특정 속성(magic, fight, common, active, passive, hold)
	public int SKILLFUNC;								// 스킬 기능 분류
	public int NUMPARAM1;
	public int NUMPARAM2;
	public string STRPARAM = string.Empty;								// 스킬 기능에 필요한 문자열
	public int DIFFICULTY;								// 스킬 난이도(100~1000 지정가능, 낮을수록 획득 쉬움)
	public int NEEDMP;									// 사용에 필요한 마력
	public int COOLTIME;								// 스킬 쿨다운(단위: ms)
	public float LIFETIME;								// 스킬 유지시간(단위: s)
	public float WAITINGTIME;							// 스킬 유지 중단

	public int DAMAGETYPE;								// 스킬 데미지 종류
	public int DAMAGEPARAM;								// 스킬의 공격력 기반 추가 데미지(0~100 정수값, 음수값도 가능)
	public float DAMAGETIME;							// 피격 시간 정도

	public string NEEDRACE = string.Empty;							// 스킬 사용가능 종족값(대상의 종족이다 중복 설정 가능.x|x|x|x)
	public string NEEDVOCATION = string.Empty;							// 스킬 사용가능 직업값(대상의 직업이다 중복 설정 가능. 설정되지 않으면 모든 직업)

	public int LEARNITEMUNIQUE;							// 스킬 배우기에 소모될 아이템 고유번호(배우는 속도 상승 아이템, 필수는 아님)
	public int LEARNITEMNUM;							// 스킬 배우기에 소모될 아이템 개수(추가로 소모됨, 0이면 영향 없음)

	public string ICONNAME = string.Empty;								// 아이콘 명칭
	public string BUNDLE = string.Empty;								// 일부 스킬에 적용될 번들
	public float BUNDLESCALE;							// 추가 번들에 적용할 확대/축소 비율(기본값은 1.0)
	public int EFFECTNUM;								// 스킬 사용시 효과(일단은 어설트 이펙트 전용)

	public string EXPLAINKEY = string.Empty;							// 설명키

	public string SOUNDKEY = string.Empty;

	public SKILL_INFO() : base(eGameDataType.eGDT_SKILL_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		int pos = 0;
		// Holds the attribute text; SKILLATB is set only after the remaining columns are read.
		string skillATB = string.Empty;

		row.GetColumn(pos++, out this.SKILLID);
		row.GetColumn(pos++, out this.SKILLNAME);

		row.GetColumn(pos++, out skillATB);

		row.GetColumn(pos++, out this.SKILLFUNC);
		row.GetColumn(pos++, out this.NUMPARAM1);
		row.GetColumn(pos++, out this.NUMPARAM2);
		row.GetColumn(pos++, out this.STRPARAM);
		row.GetColumn(pos++, out this.DIFFICULTY);
		row.GetColumn(pos++, out this.NEEDMP);
		row.GetColumn(pos++, out this.COOLTIME);
		row.GetColumn(pos++, out this.LIFETIME);
		row.GetColumn(pos++, out this.WAITINGTIME);

		row.GetColumn(pos++, out this.DAMAGETYPE);
		row.GetColumn(pos++, out this.DAMAGEPARAM);
		row.GetColumn(pos++, out this.DAMAGETIME);

		row.GetColumn(pos++, out this.NEEDRACE);
		row.GetColumn(pos++, out this.NEEDVOCATION);

		row.GetColumn(pos++, out this.LEARNITEMUNIQUE);
		row.GetColumn(pos++, out this.LEARNITEMNUM);
		row.GetColumn(pos++, out this.ICONNAME);
		// Unlike the field declarations, the sheet puts the scale column before the bundle name,
		// so these two reads must stay in this order.
		row.GetColumn(pos++, out this.BUNDLESCALE);
		row.GetColumn(pos++, out this.BUNDLE);
		row.GetColumn(pos++, out this.EFFECTNUM);
		row.GetColumn(pos++, out this.EXPLAINKEY);

		row.GetColumn(pos++, out this.SOUNDKEY);

		// Parses with the skill-specific rules into the flag mask used by IsATB.
		this.SKILLATB = GkATB_Manager.Instance.ParseSkillATB(skillATB);

		this.SetDataKey(this.SKILLID.ToString());
	}

	/// <summary>
	/// True if any bit of the given mask is set on this skill.
	/// </summary>
	public bool IsATB(long atb)
	{
		if ((this.SKILLATB & atb) > 0L)
			return true;

		return false;
	}

	/// <summary>
	/// Sort key putting item id first and count second, for example id 7 with count 3 gives 7003.
	/// It works only while the count stays under 1000, and large ids can overflow int.
	/// </summary>
	public int NeedItemSort()
	{
		return this.LEARNITEMUNIQUE * 1000 + this.LEARNITEMNUM;
	}
}

// 스킬 정보 테이블
public class TableSkillInfo : GkBaseTable
{
	public TableSkillInfo() : base()
	{
		this.SetPath("skillinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<SKILL_INFO>(row);
	}
}
