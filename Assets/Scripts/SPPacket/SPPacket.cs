using System;


namespace SPPacket
{
#region CONN_GET_SOCKETID
    /// <summary>
    /// The field names and types in this file are the socket message layouts shared with the
    /// server. Renaming or reordering a field, or changing its type, changes what is exchanged.
    /// </summary>
    public class SOCKET_GET_SOCKETID_REQ
    {
        public string authkey = string.Empty;
    }
    /// <summary>
    /// Any result other than 0 is one of the listed error codes.
    /// </summary>
    public class SOCKET_GET_SOCKETID_ACK
    {
        // Error Code : 0     - Success
        //              5001  - Invalid Server Authkey
        //              5002  - Duplicated Client Socket ID
        //              5003  - Invalid Client Protocal Version
        //              1001  - Server Busy
        public int result = 0;
    }
#endregion

#region COMM_PING_TIMER
    public class SOCKET_PING_TIMER_REQ
    {
        public int charunique = 0;
    }
    public class SOCKET_PING_TIMER_ACK
    {
        /// <summary>
        /// Both values are 64-bit, so keeping them long avoids truncation.
        /// </summary>
        public long charid = 0;             // long 8 byte
        public long curtime = 0;            // long 8 byte
        public int dayid = 0;               // int 4 byte(YYYYMMDD)
    }
#endregion

#region USER_LOGIN
    public class SOCKET_LOAD_CHAR_REQ
    {
        public long memid = 0;               //회원 번호 (request 메시지 시 로그인 key와 함께 서버로 보낼 정보들)
        public string loginkey = string.Empty;       //로그인키 인증을 위한 키(http로 인증 성공 후 얻어진 key)
        public string village = string.Empty;        // 1-생존자 마을, 2-기본 빌리지, 3-BG빌리지
    }
    /// <summary>
    /// Marked Serializable so Unity can serialize and store the loaded character state, unlike most
    /// packets here.
    /// </summary>
    [Serializable]
    public class SOCKET_LOAD_CHAR_ACK
    {
        public int result = 0;         //결과 코드(0-성공, 또는 에러코드)
        public int ssid = 0;            // 소켓아이디(긴 처리시간 요구)
        public int usid = 0;            // 캐릭터식별자(예약)
        public int unique = 0;          // caplock(사용하지 않는 기능)
        public long cid = 0;            // 캐릭터id
        public string loginkey = string.Empty;                         // 로그인키(인증 추가 체크)
        public string cakey = string.Empty;                       // 캐릭터인증(예약)
        public string name = string.Empty;                      // 캐릭터 명
        /// <summary>
        /// kind is a numeric type code, not a bit set, even though it is described in hex.
        /// </summary>
        public int kind = 0;              // hex 4 byte -> 캐릭터종류타입(0-여캐, 1-남캐, 5-나, 9-상층부러너, 10-레지스탕스)
        public int vsteam1 = 0;          // 플레이전팀점수
        public int vsteam2 = 0;          // 플레이후팀점수
        public int weapon = 0;           // ultimate weapon - ~100(100,75,60,50,40,30,20,10,0)
        public int age = 0;             // 캐릭터 나이정보 년단위(사계절 프로세스)
        public int oplevel = 0;         // 명성레벨(max110)
        public int team1time = 0;       // 시작 이벤트 부관
        public int team2time = 0;       // 종료 이벤트 부관
        public int clevel = 0;          // 캐릭터 레벨
        public long cexp = 0;           // 캐릭터 경험치(8 byte) 
        public int cstr = 0;            // 힘 스탯
        public int cdex = 0;            // 기술 스탯
        public int cphy = 0;            // 몸 스탯
        public int cint = 0;            // 지식 스탯
        public int cluc = 0;            // 운 스탯 => 도감도전점수저장
        public int chp = 0;             // HP
        public int cmp = 0;             // MP
        public int ahp = 0;             // Additional(추가) 힘 HP
        public int amp = 0;             // Additional(추가) 힘 MP
        public int mvoc = 0;            // 직업종료
        public int crystal = 0;             // crystal
        /// <summary>
        /// soul is counted in units of 10000 according to its own comment, so displayed amounts
        /// need scaling.
        /// </summary>
        public int soul = 0;                // 소울 수치로 수정(10000단위)
        public int gold = 0;            // gold
        public int key1 = 0;            // 일일열쇠
        public int key2 = 0;            // 휴일열쇠 => 시즌배지 
        public int key3 = 0;            // 무한열쇠 => 주간배지
        public string voc = string.Empty;
        public string ctry = string.Empty;                          // 국가(주소)
    }
#endregion

#region USER_LOGIN
    public class SOCKET_CHAR_CREATE_REQ
    {
        public long memid = 0;                   //회원번호
        public int vocindex = 0;            // 초기직업 index(추가예정)
        public int charkind = 0;            // 캐릭터 종류(0-여, 1-남)
        public string charname = string.Empty;           // 캐릭터 명
        public string race = string.Empty;               // 종족 지정(50char)
        public string vocation = string.Empty;    // 초기직업 선택(50char)
        public string country = string.Empty;            // 국가(주소)
    }
    /// <summary>
    /// A non-zero result means charid and charname do not describe a created character. The 7001 to
    /// 7008 codes are name and country validation failures, and -1 is a database error.
    /// </summary>
    public class SOCKET_CHAR_CREATE_ACK
    {
        public int result = 0;
        //       0     - Success
        //       100   - Interval Login Error!
        //       200   - Charid Duplicated.
        //       7001  - Empty Charname.  
        //       7002  - charname SP letter.
        //       7003  - charname Blank space.
        //       7004  - charname MAX letter.
        //       7005  - charname dupl letter check.
        //       7006  - Not Usable charname.
        //       7007  - Not Usable charname SW.
        //       7008  - no country info.
        //       -1    - DB Error.
        public long charid = 0;         //캐릭터id
        public string charname = string.Empty;       //캐릭터 명
    }
#endregion

#region USER_LOGIN
    public class SOCKET_USER_LOGIN_REQ
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
        public int mapindex = 0;        // 맵인덱스
        public float posx = 0f;           // 위치좌표
        public float posy = 0f;           // 위치좌표
        public float posz = 0f;           // 위치좌표
        public string village = string.Empty;        // 지역 코드
    }
    /// <summary>
    /// Only a result of 0 is a successful login. The other codes distinguish a full or locked
    /// village, a full battle, an invalid character and an invalid login key.
    /// </summary>
    public class SOCKET_USER_LOGIN_ACK
    {
        // Error Code : 0     - Success (login auth ok.)
        //              100   - Interval Login Error!
        //              101   - Village is FULL! (마을 인구가 포화되어 있음)
        //              102   - Village is LOCK! (마을 이전이 불가능 상태임)
        //              103   - Battle is FULL! (전투장)
        //              200   - Charid Duplicated.
        //              7009  - Invalid Character Info.
        //              1001  - Server Busy
        //              5002  - Invalid Loginkey
        public int a = 0;
        public long b = 0;                  // 캐릭터id
        public int d = 0;                  // 캐릭터 종류(0-여, 1-남)
        public int e = 0;                  // mget charkind,tmp.voc
        public float x = 0.0f;                  // mget x,y,z
        public float y = 0.0f;                  // mget x,y,z
        public float z = 0.0f;                  // mget x,y,z
        public string c = string.Empty;                 // 캐릭터 명
        public string g = string.Empty;                      // 종족 지정(50char)
        public string h = string.Empty;                        // 초기직업 선택(50char)
    }
    // BATCH.USER_LOGIN
    public class SOCKET_USER_LOGIN_NFY
    {
        public int a = 0;                  // 결과 코드(0-성공, 전역단말-1005, 마을단말-2011)
        public long b = 0;                  // 캐릭터id
        public int d = 0;                  // 캐릭터 종류(0-여, 1-남)
        public int e = 0;                  // mget charkind,tmp.voc
        public float x = 0.0f;                  // mget x,y,z
        public float y = 0.0f;                  // mget x,y,z
        public float z = 0.0f;                  // mget x,y,z
        public string c = string.Empty;                 // 캐릭터 명
        public string g = string.Empty;                      // 종족 지정(50char)
        public string h = string.Empty;                        // 초기직업 선택(50char)
    }
#endregion

#region USER_LOGOUT
    public class SOCKET_USER_LOGOUT_REQ
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
        public int charhp = 0;
        public int charmp = 0;
    }
    public class SOCKET_USER_LOGOUT_ACK
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
    }
    public class SOCKET_USER_LOGOUT_NFY
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
    }
#endregion

#region USER_RELOGIN
    public class SOCKET_USER_RELOGIN_REQ
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
        public string cakey = string.Empty;          // 캐릭터인증(예약)
    }
    public class SOCKET_USER_RELOGIN_ACK
    {
        public string cakey = string.Empty;          // 캐릭터인증(예약)
    }
#endregion

#region COMM_DISCONNECT
    public class SOCKET_DISCONNECT_REQ
    {
        public int charunique = 0;       // caplock(사용하지 않는 기능)
    }
    public class SOCKET_DISCONNECT_ACK
    {
        public int result = 0;
    }
#endregion

#region ACCOUNT_LINK
    public class SOCKET_ACCOUNT_LINK_REQ
    {
        public int charunique = 0;                   // caplock(사용하지 않는 기능)
        public int idtype = 0;                       // 로그인 계정 타입(1-일반계정, 2-게스트, 3-페이스북, 4-애플, 5-구글)
        public string userid = string.Empty;                     // 유저 아이디
        public string oldkey = string.Empty;                     // 이전 계정 인증키
        public string authkey = string.Empty;                    // 신규 계정 인증키
        public string name = string.Empty;                       // 캐릭터 이름
        public string email = string.Empty;                      // 유저 이메일
    }
    public class SOCKET_ACCOUNT_LINK_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
    }
#endregion

#region ACCOUNT_DELETE
    public class SOCKET_ACCOUNT_DELETE_REQ
    {
        public int charunique = 0;                   // caplock(사용하지 않는 기능)
    }
    public class SOCKET_ACCOUNT_DELETE_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
    }
#endregion

#region VILLAGE_MOVE
    public class SOCKET_VILLAGE_MOVE_REQ
    {
        public string village = string.Empty;                        // 지역 코드
    }
    public class SOCKET_VILLAGE_MOVE_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public string village = string.Empty;                        // 지역 코드
    }
#endregion

#region CHAR_OPMODE
    /// <summary>
    /// This request has no fields; only the message type is sent.
    /// </summary>
    public class SOCKET_CHAR_OPMODE_REQ
    {
    }
    public class SOCKET_CHAR_OPMODE_ACK
    {
        public int op1 = 0;
        public int op2 = 0;
        public int op3 = 0;
        public int op4 = 0;
        public int op5 = 0;
        public int op6 = 0;
    }
#endregion

#region DAILYBONUS
    public class SOCKET_DAILYBONUS_NFY
    {
        public int result = 0;
        public int dayid = 0;
        public int lbonus = 0;
        public int tbonus = 0;
        public int sbonus = 0;
        public int sdate = 0;
        public int mbonus = 0;
        public int m1 = 0;
        public int m2 = 0;
        public int m3 = 0;
        public int m4 = 0;
        public int m5 = 0;
        public int m6 = 0;
        public int m7 = 0;
        public int m8 = 0;
        public int m9 = 0;
        public int m10 = 0;
        public int m11 = 0;
        public int m12 = 0;
    }

    public class SOCKET_DAILYBONUS_REQ
    {
        public int charunique = 0;
        /// <summary>
        /// bonustype 5 is the only type that reads bonusparam, as the token number.
        /// </summary>
        public int bonustype = 0;               // 1-daily, 2-term, 3-season, 4-monthly, 5-token
        public int bonusparam = 0;              // 5-token num
    }
    public class SOCKET_DAILYBONUS_ACK
    {
        public int result = 0;                  // ACK_SP_COM_DAILY_BONUS_NFY = 7,  daily bonus 재화상황 정보 NFY packet
        public int crystal = 0;
        public int goldcoin = 0;
        public int key1 = 0;
        public int key2 = 0;
        public int key3 = 0;
        public string item = string.Empty;

        public int dayid = 0;                   // not-used
        public int bonustype = 0;               // 1-daily, 2-term, 3-season, 4-monthly, 5-token
        public int lbonus = 0;
        public int tbonus = 0;
        public int sbonus = 0;
        public int sdate = 0;
        /// <summary>
        /// mbonus runs from 0 to 12, matching the m1 to m12 fields of SOCKET_DAILYBONUS_NFY.
        /// </summary>
        public int mbonus = 0;                  // monthly correct step (0~12)
    }

#endregion

#region DAILYMISSION_UPDATE
    public class SOCKET_DAILYMISSION_REQ
    {
        public int charunique = 0;
        public int missionid = 0;
    }
    public class SOCKET_DAILYMISSION_ACK
    {
        public int result = 0;
        public int dayid = 0;
        public int mid = 0;
        public int mdata = 0;
    }
#endregion

#region COMM_SKILLBUFFINFO
    public class SOCKET_SKILLBUFFINFO_REQ
    {
        public int charunique = 0;
    }
    public class SOCKET_SKILLBUFFINFO_ACK
    {
        public string buffinfo = string.Empty;
        public string skillinfo = string.Empty;
        public string itemuse = string.Empty;
        public string autoskill = string.Empty;
    }
#endregion

#region COMM_OTHERUSER_BASICALL
    public class SOCKET_OTHERUSER_BASICALL_REQ
    {
        public int charunique = 0;
    }
    public class SOCKET_OTHERUSER_BASICALL_ACK
    {
        public int charunique = 0;
        public int weapon = 0;
        public int age = 0;
        public int oplevel = 0;
        public string buffinfo = string.Empty;
        public string skillinfo = string.Empty;
        public string itemuse = string.Empty;
        public string autoskill = string.Empty;
    }
#endregion

#region OTHERUSER_CHECKVALID
    public class SOCKET_OTHERUSER_CHECKVALID_REQ
    {
        public long charid = 0;
        public int charunique = 0;
    }
    public class SOCKET_OTHERUSER_CHECKVALID_ACK
    {
        public long charid = 0;
        public int charunique = 0;
    }
#endregion

#region COMM_REALTIMENOTICE
    public class SOCKET_REALTIMENOTICE_REQ
    {
        public int charunique = 0;
        public string lasttime = string.Empty;
    }

    public class SOCKET_REALTIMENOTICE_ACK
    {
        public string rtmsg = string.Empty;
    }
#endregion

#region ITEMINFO_GET
    // ITEM.GET_INFO
    public class SOCKET_ITEMINFO_GET_REQ
    {
    }
    public class SOCKET_ITEMINFO_GET_ACK
    {
        public string iteminfo = string.Empty;
    }
#endregion

#region ITEMINFO_UPDATE
    public class SOCKET_ITEMINFO_UPDATE_REQ
    {
        public int charunique = 0;       // char unique
        /// <summary>
        /// itemunique is read as the destination slot number only when updatetype is 3, a move.
        /// </summary>
        public int updatetype = 0;       // 0-장착, 1-신규획득, 2-합성, 3-이동
        public int itemunique = 0;       // 이동시 이동 슬롯 번호
        public int itemnum = 0;
        public int param = 0;
    }
    public class SOCKET_ITEMINFO_UPDATE_ACK
    {
        public int result = 0;
        public int updatetype = 0;
        public int itemunique = 0;
        public string iteminfo = string.Empty;
    }
#endregion

#region ITEM_USE
    public class SOCKET_ITEMINFO_USE_REQ
    {
        public int charunique = 0;
        public int usetype = 0;
        public int itemunique = 0;
        public int itemnum = 0;
    }
    public class SOCKET_ITEMINFO_USE_ACK
    {
        public int usetype = 0;
        public int itemunique = 0;
        public int usenum = 0;
        public string iteminfo = string.Empty;
    }
#endregion

#region ITEM_SELL
    public class SOCKET_ITEMINFO_SELL_REQ
    {
        public int itemunique = 0;
        public int itemnum = 0;
    }
    public class SOCKET_ITEMINFO_SELL_ACK
    {
        public int result = 0;
        public int goldcoin = 0;
        public string iteminfo = string.Empty;
    }
#endregion

#region ITEM_SET
    // 소진형 중복 사용 가능 아이템만 제작 가능
    public class SOCKET_ITEMINFO_BUFFSET_REQ
    {
        public int itemunique = 0;                   //아이템 id
    }

    public class SOCKET_ITEMINFO_BUFFSET_ACK
    {
        public int result = 0;
        public int charunique = 0;
        public string iteminfo = string.Empty;
        public string buffinfo = string.Empty;
    }
#endregion

#region ITEM_EQUIP
    public class SOCKET_ITEMINFO_EQUIP_REQ
    {
        public int charunique = 0;
        public int itemunique = 0;
    }
    public class SOCKET_ITEMINFO_EQUIP_ACK
    {
        public int result = 0;
        public int charunique = 0;
        public int weapon = 0;
        public string item1 = string.Empty;
        public string item2 = string.Empty;         // /none/INV (장착해제/배치리스트/인벤포인트)
    }
#endregion

#region ITEM_UNEQUIP
    public class SOCKET_ITEMINFO_UNEQUIP_REQ
    {
        public int charunique = 0;
    }
    public class SOCKET_ITEMINFO_UNEQUIP_ACK
    {
        public int result = 0;
        public int charunique = 0;
        public int weapon = 0;
        public string item1 = string.Empty;        // /none/INV (장착해제/배치리스트/인벤포인트)
    }
#endregion

#region ITEM_BUY
    public class SOCKET_ITEMINFO_BUY_REQ
    {
        public int itemunique = 0;
        public int itemnum = 0;
    }
    public class SOCKET_ITEMINFO_BUY_ACK
    {
        public int result = 0;
        public int goldcoin = 0;
        public string iteminfo = string.Empty;
    }
#endregion

#region ITEM_EXCHANGE
    public class SOCKET_ITEMINFO_EXCHANGE_REQ
    {
        public int itemunique = 0;
        public int tonum = 0;
    }
    public class SOCKET_ITEMINFO_EXCHANGE_ACK
    {
        public int result = 0;
        public int soulstone = 0;
        public string item1 = string.Empty;
        public string item2 = string.Empty;
    }
#endregion

#region ITEM_REMOVE
    /// <summary>
    /// Up to five item and count pairs are sent in one request. An item left at 0 presumably means
    /// an unused slot.
    /// </summary>
    public class SOCKET_ITEMINFO_REMOVE_REQ
    {
        public int usetype = 0;
        public int item1 = 0;
        public int num1 = 0;
        public int item2 = 0;
        public int num2 = 0;
        public int item3 = 0;
        public int num3 = 0;
        public int item4 = 0;
        public int num4 = 0;
        public int item5 = 0;
        public int num5 = 0;
    }
    /// <summary>
    /// Each itemN string answers the itemN and numN pair of the request.
    /// </summary>
    public class SOCKET_ITEMINFO_REMOVE_ACK
    {
        public int result = 0;
        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;
        public string item4 = string.Empty;
        public string item5 = string.Empty;
    }
#endregion

#region CHAT
    public class SOCKET_CHAR_CHAT_REQ
    {
        /// <summary>
        /// chatmode is 0 for public, 1 for private and 2 for system messages. village scopes the
        /// message.
        /// </summary>
        public int chatmode = 0;             // 0: pub_msg, 1: pri_msg, 2: sys_msg
        public string village = string.Empty;            // 마을 번호
        public string charname = string.Empty;           // 캐릭터 명
        public string chatmsg = string.Empty;            // 채팅 메시지
    }
    public class SOCKET_CHAR_CHAT_ACK
    {
        public int chatmode = 0;             // 0: pub_msg, 1: pri_msg, 2: sys_msg
        public string charname = string.Empty;           // 캐릭터 명
        public string chatmsg = string.Empty;            // 채팅 메시지
    }
#endregion

#region MOVE
    public class SOCKET_CHAR_MOVEPOS_REQ
    {
        public int c = 0;                            // 캐릭터1(1~30)
        /// <summary>
        /// m is a distance band from 0 to 4, not a coordinate.
        /// </summary>
        public int m = 0;                            // 위치정보 거리정보 값을 가짐(0-Line, 1-Back, 2-Center, 3-Front, 4-Hand)
        public float x = 0.0f;                            // 좌표 x
        public float y = 0.0f;                            // 좌표 y
        public float z = 0.0f;                            // 좌표 z
    }
    public class SOCKET_CHAR_MOVEPOS_ACK
    {
        public int c = 0;                            // 캐릭터1(1~30)
        public int m = 0;                            // 위치정보 거리정보 값을 가짐(0-Line, 1-Back, 2-Center, 3-Front, 4-Hand)
        public float x = 0.0f;                            // 좌표 x
        public float y = 0.0f;                            // 좌표 y
        public float z = 0.0f;                            // 좌표 z
    }
#endregion

#region BATTLEREWARD_SAVE
    // BATCH
    public class SOCKET_BATTLEREWARD_REPORT
    {
        public int a = 0;                                // [0] area
        public int b = 0;                                // [1] mapid
        public int c = 0;                                // [2] round
    }

    /// <summary>
    /// The offset comments on fid and finfo are byte positions in the server record layout, not in
    /// this class.
    /// </summary>
    public class SOCKET_BATTLEREWARD_SAVE_REQ
    {
        public int area = 0;                                // [0] area
        public int level = 0;                                // [1] level
        public int mapid = 0;                                // [2] round
        public int hp = 0;
        public int mp = 0;
        public long fid = 0;           // offset 16-24
        public int finfo = 0;          // offset 24-28 item.stone =>
        public string abc = string.Empty;
        public string skillinfo = string.Empty;
    }
    public class SOCKET_BATTLEREWARD_SAVE_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public long charid = 0;         // 캐릭터id
        public int charlevel = 0;           // 캐릭터 레벨
        public long charexp = 0;
        public int charhp = 0;
        public int charmp = 0;
        public int goldcoin = 0;
        public string skillinfo = string.Empty;
    }
#endregion

#region CHAR_VOCLEARN
    public class SOCKET_CHAR_VOCLEARN_REQ
    {
        public string vocation = string.Empty;    // 직업명 (초보자-default /기타(16종)/시즌(3종))
    }
    public class SOCKET_CHAR_VOCLEARN_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public long charexp = 0;       // 캐릭터 경험치 
        public int mastervoc = 0;           // 직업종료
    }
#endregion

#region CHAR_VOCENHANCE
    public class SOCKET_CHAR_VOCENHANCE_REQ
    {
        public string vocation = string.Empty;    // 직업명 (초보자-default /기타(16종)/시즌(3종))
    }
    public class SOCKET_CHAR_VOCENHANCE_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public int charunique = 0;       // char unique
        public long charexp = 0;       // 캐릭터 경험치 
        public int charstr = 0;            // 힘 스탯
        public int chardex = 0;            // 기술 스탯
        public int charphy = 0;            // 몸 스탯
        public int charint = 0;            // 지식 스탯
        public int charluc = 0;            // 운 스탯 => 도감도전점수저장
        public int mastervoc = 0;           // 직업종료
        public string vocation = string.Empty;    // 직업명 (초보자-default /기타(16종)/시즌(3종))
    }
#endregion

#region CHAR_INCSTAT
    public class SOCKET_CHAR_INCSTAT_REQ
    {
        public int statmode = 0;             // 1-str, 2-dex, 3-phy, 4-int, 5-luc
    }
    public class SOCKET_CHAR_INCSTAT_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public long charexp = 0;       // 캐릭터 경험치 
        public int charstr = 0;            // 힘 스탯
        public int chardex = 0;            // 기술 스탯
        public int charphy = 0;            // 몸 스탯
        public int charint = 0;            // 지식 스탯
        public int charluc = 0;            // 운 스탯 => 도감도전점수저장
        public int addhp = 0;              // 추가 hp
        public int addmp = 0;              // 추가 mp
    }
#endregion

#region CHAR_HPMP
    public class SOCKET_CHAR_HPMP_REQ
    {
        public int charhp = 0;
        public int charmp = 0;
    }
    public class SOCKET_CHAR_HPMP_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public long charid = 0;         //캐릭터id
        public int charhp = 0;
        public int charmp = 0;
    }
#endregion

#region MAPCLEAR_GET
    public class SOCKET_MAPCLEAR_GET_REQ
    {
        public int groupnum = 0;      // open map area num (smap start:3, 21) 
    }
    public class SOCKET_MAPCLEAR_GET_ACK
    {
        public int result = 0;                       // 결과 코드(0-성공, 또는 에러코드)
        public int groupnum = 0;
        public string clearinfo = string.Empty;      // open map area num (smap start:3, 21)
    }
#endregion

#region MAPCLEAR_UPDATE
    public class SOCKET_MAPCLEAR_UPDATE_REQ
    {
        public int mapindex = 0;                    // mapindex
        public int ntry = 0;                        // challenge count
        public int ndie = 0;                        // killed by monster
        public int nclear = 0;                      // cleared
    }
    public class SOCKET_MAPCLEAR_UPDATE_ACK
    {
        public int result = 0;
        public int mapindex = 0;
        public int ntry = 0;
        public int nkill = 0;
        public int ndie = 0;
        public int nclear = 0;
        public int key1 = 0;
        public int key2 = 0;
        public int key3 = 0;
        public string item1 = string.Empty;
        public string item2 = string.Empty;
    }
#endregion

#region MAPENTER_KEY
    public class SOCKET_MAPENTER_KEY_REQ
    {
        public int mapindex = 0;                    // mapindex
        /// <summary>
        /// ratio is the number of keys needed to enter the map, divided by 100.
        /// </summary>
        public int ratio = 0;                       // 맵진입에 필요한 키수량 / 100
    }
    public class SOCKET_MAPENTER_KEY_ACK
    {
        public int result = 0;
        public int mapindex = 0;
        public int ratio = 0;
        public int key1 = 0;
        public int key2 = 0;
        public int key3 = 0;
    }
#endregion

#region MAPENTER_BADGE
    public class SOCKET_MAPENTER_BADGE_REQ
    {
        public int mapindex = 0;                    // mapindex
    }
    public class SOCKET_MAPENTER_BADGE_ACK
    {
        public int result = 0;
        public int mapindex = 0;
        public string iteminfo = string.Empty;
    }
#endregion

#region DUNGEON_REPORT
    // BATCH
    public class SOCKET_DUNGEON_REPORT
    {
        public int mapid = 0;                        // mapid
        public int trycount = 0;
    }
    public class SOCKET_DUNGEON_RESULT
    {
        /// <summary>
        /// result is a long even though it holds the small stat codes 0 to 2.
        /// </summary>
        public long result = 0;        // DUNGEON_MONSTER(`stat`, 0- run, 1-clear, 2-execute)
        public int seed = 0;           // DUNGEON_OUTPUT(`seed`, `level`)
        public int rtime = 0;          // DUNGEON_OUTPUT(`rtime`) 
        public string cname = string.Empty;          // GAME_CHARACTER(`charname`)
    }
#endregion

#region SOULBUFF_SET
    public class SOCKET_SOULBUFF_SET_REQ
    {
        public int monkind = 0;      // kind
    }
    public class SOCKET_SOULBUFF_SET_ACK
    {
        public int result = 0;
        public int charunique = 0;
        public int soulstone = 0;
        public string buffinfo = string.Empty;
    }
#endregion

#region BATTLESHORTCUT_SET
    public class SOCKET_BATTLESHORTCUT_SET_REQ
    {
        public string itemuse = string.Empty;
        public string autoskill = string.Empty;
    }
    public class SOCKET_BATTLESHORTCUT_SET_ACK
    {
        public int result = 0;
        public string itemuse = string.Empty;
        public string autoskill = string.Empty;
    }
#endregion

#region SKILL_LEARN
    public class SOCKET_SKILL_LEARN_REQ
    {
        public int skillid = 0;              // skillid
    }
    public class SOCKET_SKILL_LEARN_ACK
    {
        public int result = 0;
        public int skillid = 0;              // skillid
        public int itemunique = 0;       // itemunique
        public int itemnum = 0;              // item subtracted
        public string skillinfo = string.Empty;
    }
#endregion

#region SKILL_ENHANCE
    public class SOCKET_SKILL_ENHANCE_REQ
    {
        public int skillid = 0;              // skillid
    }
    public class SOCKET_SKILL_ENHANCE_ACK
    {
        public int result = 0;
        public int skillid = 0;              // skillid
        /// <summary>
        /// skillgrade holds the new grade despite its copied comment.
        /// </summary>
        public int skillgrade = 0;           // skillid
        public int crystal = 0;              // current crystal
    }
#endregion

#region LEVELUP_ITEMGIVE
    public class SOCKET_LEVELUP_ITEMGIVE_REQ
    {
        public int charlevel = 0;
    }
    public class SOCKET_LEVELUP_ITEMGIVE_ACK
    {
        public int result = 0;
        public string item1 = string.Empty;
        public string item2 = string.Empty;
        public string item3 = string.Empty;
        public string item4 = string.Empty;
        public string item5 = string.Empty;
        public string item6 = string.Empty;
    }
#endregion

#region BATTLEVS_REPORT
    // BATCH
    public class SOCKET_BATTLEVS_REPORT
    {
        public int mapid = 0;                        // map id
    }
    public class SOCKET_BATTLEVS_RESULT_REQ
    {
        public int mapid = 0;                        // map id
        public int battletime = 0;                   // battle time
        public int battlepoint = 0;                  // battle apc score
    }
    public class SOCKET_BATTLEVS_RESULT_ACK
    {
        public int result = 0;
        /// <summary>
        /// charexp is the experience added by the battle, not the running total.
        /// </summary>
        public long charexp = 0;       // add battle exp (1 exp = 10date)
        public int key1 = 0;                         // Daily key
        public int key2 = 0;                         // Monthly key
        public int key3 = 0;                         // Infinte key
        public string item1 = string.Empty;          // min 7-item sys 
        public string item2 = string.Empty;          // min 7-item sys 
    }
#endregion

#region CASH_EXCHANGE
    public class SOCKET_CASH_EXCHANGE_REQ
    {
        /// <summary>
        /// cashtype values 4 to 6 all mean monthly. cashnum must stay between 1 and 20.
        /// </summary>
        public int cashtype = 0;             // 1-crystal, 2-goldcoin, 3-key, 4-6-monthly, 7-season, 8-weekly, 9-daily
        /// <summary>
        /// Values outside 1 to 20 are outside the range the server is documented to accept.
        /// </summary>
        public int cashnum = 0;              // 1~20
    }
    public class SOCKET_CASH_EXCHANGE_ACK
    {
        public int result = 0;
        public int cashtype = 0;             // 1-crystal, 2-goldcoin, 3-key, 4-6-monthly, 7-season, 8-weekly, 9-daily
        public int crystal = 0;
        public int goldcoin = 0;
        public int key1 = 0;                         // Daily key
        public int key2 = 0;                         // Monthly key
        public int key3 = 0;                         // Infinte key
    }
#endregion

#region CASH_CHECK
    /// <summary>
    /// This request has no matching reply class in this file.
    /// </summary>
    public class SOCKET_CASH_CHECK_REQ
    {
        public int cashid = 0;
    }
#endregion

}// SPPacket
