using System.Collections.Generic;

// 서버 리스트 정보
public class ServerInfo {
    public string ip;       // 서버 Address
    public int sid;         // 월드컨트롤러 시스템 번호
    public int cid;         // 채널 번호
    public int usernum;     // 최대 유저수
    public int curnum;      // 현재 유저수
    public int eastnum;     // 동쪽 마을 유저 수
    public int westnum;     // 서쪽 마을 유저 수
    public int southnum;    // 남쪽 마을 유저 수
    public int northnum;    // 북쪽 마을 유저 수
    public long rtime;      // 현재 기준 시간

    public ServerInfo() {
        Init();
    }

    public void Init() {
        ip = string.Empty;
        sid = 0;
        cid = 0;
        usernum = 0;
        curnum = 0;
        eastnum = 0;
        westnum = 0;
        southnum = 0;
        northnum = 0;
        rtime = 0;
    }

    public string ProperVillage( string prvil ) {
        switch (prvil) {
            // The requested village is kept only while its count is below usernum, which here
            // serves as a per-village cap.
            case "east": { if (eastnum < usernum) { return prvil; } } break;
            case "west": { if (westnum < usernum) { return prvil; } } break;
            case "south": { if (southnum < usernum) { return prvil; } } break;
            case "north": { if (northnum < usernum) { return prvil; } } break;
        }

        // Half of usernum; for example a usernum of 200 gives 100.
        int nchk = usernum * 50 / 100;
        int maxvalue = eastnum;
        string minvil = "west";
        
        // Each step switches only while the current count is above half capacity and above the
        // compared village; the returned name is the one paired in each line, not always the
        // village with the lowest count.
        if (maxvalue > nchk && maxvalue > westnum) { maxvalue = westnum; minvil = "east"; }
        if (maxvalue > nchk && maxvalue > southnum) { maxvalue = southnum; minvil = "north"; }
        if (maxvalue > nchk && maxvalue > northnum) { minvil = "south"; }

        return minvil;
    }

    public bool IsFull() {
        // Full once curnum passes four villages' capacity less 10; for example a usernum of 100 is
        // full above 390.
        if (curnum > ((usernum * 4) - 10)) {
            return true;
        }
        return false;
    }
}
// 가질 수 있는 보상 방법
// 2시간마다 1회 보상, 2시간마다 접속 보상을 받습니다.
// 2시간 -> 2,4,6,8 같은 2시간 간격만 보상 체크됨, 2,3,6,7 X

public class DailyBonusInfo {
	public int DayID;										// 데이터의 날짜 식별자(리셋 체크)
	public int[] DayBonusType;                              // 보상의 최대 갯수 
	public int[] DayMissionType;							// 미션의 최대 갯수 
	public int StayDate;									// 마을 체류 시간 시작값 UnixTime

	int[] StayWaitTime;										// 체류시간 보상 기준 시간
	int[] MissionCount;										// 미션 완료 조건값

	public DailyBonusInfo() {
        DayBonusType = new int[4];
        DayMissionType = new int[12];

        StayWaitTime = new int[30];
        MissionCount = new int[12];
    }

	public void Init()
	{
		DayID = 0;

		// 보상 데이터
		for(int i = 0; i < 4; i++)
		{
			DayBonusType[i] = 0;
		}

		// 체류시간 기준값 목록 초기화
		for(int i = 0; i < 30; i++)
		{
			StayWaitTime[i] = 0;
		}

		// 미션 시도값
		for(int i = 0; i < 12; i++)
		{
			DayMissionType[i] = 0;
			MissionCount[i] = 0;
		}

		StayDate = 0;
	}

    public void SetMissionCount() {
        // 이미 데이터가 존재한다 -> 미션 완료 조건값과 체류 시간 기준값만 대입해주면 된다
		List<DAILYBONUS_INFO> plist = TSingleton<GkGameDataManager>.Instance.GetListAllData<DAILYBONUS_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_DAILYBONUS_INFO);
        if(plist == null || plist.Count <= 0) {
            return;
        }

        // 정렬
        plist.Sort(CompareBonusParam);
        
        // 기준값 세팅
		int index = 0;
		for(int i = 0; i < plist.Count; i++) {
            if(plist[i] == null) { continue; }

            if (plist[i].BONUSTYPE != (int)GAME.eDailyBonus.DAYBONUS_STAY) { continue; }
            
			// Entries are sorted by BONUSPARAM, so stay thresholds end up in ascending order. The
			// list holds 30 slots, and a 31st stay entry would overflow it.
			StayWaitTime[index++] = plist[i].BONUSPARAM;
        }

		// 미션 완료값 세팅
		for(int i = 0; i < plist.Count; i++) {
            if(plist[i] == null) { continue; }

            if (plist[i].BONUSTYPE != (int)GAME.eDailyBonus.DAYBONUS_MISSION) { continue; }

			// BONUSPARAM is a 1-based mission number; a value of 0 or above 12 throws.
			MissionCount[plist[i].BONUSPARAM - 1] = plist[i].NEEDCOUNT;
        }
    }

	int CompareBonusParam(DAILYBONUS_INFO a, DAILYBONUS_INFO b) {
        return a.BONUSPARAM.CompareTo(b.BONUSPARAM);
    }

	public void SetDailyBonus(GAME.eDailyBonus bonustype, int bonusdata, int staytime) {
		int type = (int)bonustype;

		// API 값은 1 ~ 이므로 -1 처리
		type -= 1;

		if(type < 0 || type >= 4) {
			return;
		}

		DayBonusType[type] = bonusdata;     // type : 보상 타입, value : dailyGameDataManager[bonusdata].data = 체크비트값

		// 특별 처리. 체류 시간
		if(bonustype == GAME.eDailyBonus.DAYBONUS_STAY) {             // 체류 시간의 경우.

			// -1인 경우 느낌표 띄우기 전
			if(bonusdata < 0) {
				// A negative value means the stay reward has not yet been triggered, so the stay
				// clock restarts from the current UTC time.
				StayDate = (int)ObvaTec.SPUtil.DateTimeToUnixTimestamp(System.DateTime.UtcNow);
			}
			else {
				StayDate = staytime;
			}
		}
	}

	// 값 설정
	public void SetDailyMission(GAME.eDailyMission missiontype, int missiondata) {
		int type = (int)missiontype;

		// API 값은 1 ~ 이므로 -1 처리
		type -= 1;

		if(type < 0 || type >= 12) {
			return;
		}

		DayMissionType[type] = missiondata;
	}

	// 값 읽기
	public int GetBonusData(GAME.eDailyBonus bonustype) {
		int type = (int)bonustype;

		// API 값은 1 ~ 이므로 -1 처리
		type -= 1;

		if(type < 0 || type >= 4) {
			return 0;
		}

		return DayBonusType[type];
	}

	public int GetMissionData(GAME.eDailyMission missiontype) {
		int type = (int)missiontype;

		// API 값은 1 ~ 이므로 -1 처리
		type -= 1;

		if(type < 0 || type >= 12) {
			return 0;
		}

		return DayMissionType[type];
	}

	// 마을 체류시간을 리턴, 시작 시간 값을 UnixTime으로 리턴
	public int GetStayTime() {
		return StayDate;
	}
	
	// 마을 체류시간을 리턴, 남은 시간을 리턴
	public int GetNextStayWaitTime() {
		// 대기시간 리스트를 조회한다

		int accesscount = GetBonusData(GAME.eDailyBonus.DAYBONUS_STAY);

		for(int i = 0; i < StayWaitTime.Length; i++) {
			if(StayWaitTime[i] == 0) { continue; }

			// Returns the first nonzero threshold above the stored stay value; slots left at 0 are
			// skipped, and 0 means none remain.
			if(StayWaitTime[i] > accesscount) {
				return StayWaitTime[i];
			}
		}

		return 0;
	}
	
	// 접속 보상 남은 시간
	public int GetTimeBonusRemain() {
		int curhour = System.DateTime.UtcNow.Hour;

		// 2시간 간격 체크
		if(curhour % 2 != 0) {
			return 0;
		}

		int acceshour = GetBonusData(GAME.eDailyBonus.DAYBONUS_TIME);

		// 2시간 단위 보상 획득
		if(acceshour >= curhour) {
			return 0;
		}

		// 접속 보상은 매시간 0분 ~ 29분 사이에만 느낌표가 활성화 됨
		int curmin = System.DateTime.UtcNow.Minute;
		if(curmin < 0 || curmin > 29) {
			return 0;
		}

		// 남은 시간 계산
		int remainsec = 0 + (29 - curmin) * 60 + (60 - System.DateTime.UtcNow.Second);

		return remainsec;
	}
	
	// 마을 체류 보상 남은 시간
	public int GetStayBonusRemain() {

		// Thresholds are in minutes and become seconds here; the result goes negative once the
		// wait has passed.
		int minute = GetNextStayWaitTime() * 60;
		int elapsedsec = (int)ObvaTec.SPUtil.GetPassedSeconds((double)StayDate);

		int remainsec = minute - elapsedsec;

		return remainsec;
	}

	// 특정 미션의 보상을 얻었는지 판별
	public bool IsGetMissionReward(GAME.eDailyMission missiontype) {
		int curbouns = GetBonusData(GAME.eDailyBonus.DAYBONUS_MISSION);		// 전체 비트값
		int reqtype = (int)missiontype - 1; // 현재 의도된 비트값
            
		// The mission bonus value is a bitmask with bit n-1 for mission n; for example mission 3
		// checks the value 4.
		int reqval = 1 << reqtype;

		return ((curbouns & reqval) > 0) ? true : false;
	}

	// 미션 보상 중 완료되지 않은 보상이 있는지
	public bool IsHaveMissionReward() {

		// 전체 목록 순회
		for(int i = 0; i < 12; i++) {
			// 완료 조건을 채우지 못 했다
			if(DayMissionType[i] < MissionCount[i]) { continue; }

			// 이미 보상을 획득했다
			if(IsGetMissionReward((GAME.eDailyMission)(i+1))) { continue; }

			return true;
		}

		return false;
	}
}
