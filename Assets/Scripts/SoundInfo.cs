using BradaRen;

/// <summary>
/// Sound row, keyed by AUDIOKEY; PLAYCOUNT is loaded from the sheet like any other column.
/// </summary>
public class SOUND_INFO : GkBaseData
{
	public string AUDIOKEY = string.Empty;			// 오디오 키값
	public int MUTE;				// 음소거 여부(플레이어 설정도 가능)
	public int LOOP;				// 반복 재생 여부
	public float VOLUME;			// 재생 볼륨(0 ~ 1)
	public int AUDIOTYPE;			// 채음 종류(BGM, SE, ETC, CHAMPAIGN, VOICE)
	public float OVERPLAY;			// 동시 재생시 최대 재생 개수(정수 외는 소수점 위치가 초단위)
	public int PLAYCOUNT;			// 현재 재생 횟수(내부 자체적으로 체크)
	public string NEXTPLAY = string.Empty;			// 재생이 종료된 후 다른 음원 자동재생 여부(AUDIOKEY, none일경우 돌아간 후 반복, 비워두면 재생 정지)
	public string BUNDLE = string.Empty;			// 번들 이름

	public SOUND_INFO() : base(eGameDataType.eGDT_SOUND_INFO)
	{
	}

	public override void SetData(BradaRen.GkDataPaser row)
	{
		// Columns are read in declaration order; the sheet must follow it.
		int pos = 0;
		row.GetColumn(pos++, out this.AUDIOKEY);
		row.GetColumn(pos++, out this.MUTE);
		row.GetColumn(pos++, out this.LOOP);
		row.GetColumn(pos++, out this.VOLUME);
		row.GetColumn(pos++, out this.AUDIOTYPE);
		row.GetColumn(pos++, out this.OVERPLAY);
		row.GetColumn(pos++, out this.PLAYCOUNT);
		row.GetColumn(pos++, out this.NEXTPLAY);
		row.GetColumn(pos++, out this.BUNDLE);

		// Sound rows are looked up by their audio key string.
		this.SetDataKey(this.AUDIOKEY);
	}
}

// 사운드 정보 테이블
public class TableSoundInfo : GkBaseTable
{
	public TableSoundInfo() : base()
	{
		this.SetPath("soundinfo");
	}

	public override bool ParseData(GkDataPaser row)
	{
		return this.SaveTableData<SOUND_INFO>(row);
	}
}
