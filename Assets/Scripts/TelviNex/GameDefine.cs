namespace TelviNex
{
    /// <summary>
    /// Results are numbered from zero in order, so inserting a member shifts every later code the
    /// server sends; RESULT_WAVESTART is pinned at 11, right after RESULT_SERVERCLOSE at 10.
    /// </summary>
    public enum eSERVER_RESULT
    {
        RESULT_SUCCESS = 0,
        RESULT_FAIL,
        RESULT_ERROR,
        RESULT_CANCELCONN,
        RESULT_FAILEDCONN,
        RESULT_NORECORD,
        RESULT_SAMEDATA,
        RESULT_INCORRECTSERVER,
        RESULT_DUPLICATELOGIN,
        RESULT_BLOCKUSER,
        RESULT_SERVERCLOSE,
        /// <summary>
        /// The explicit 11 equals the implicit next value; if a member is added above, two names
        /// would share a code.
        /// </summary>
        RESULT_WAVESTART = 11,
        RESULT_END = 9999,
    }

    /// <summary>
    /// Values count up from MEMID_NONE = 0, so reordering changes the stored login type.
    /// </summary>
    public enum eMEMBER_IDTYPE
    {
        MEMID_NONE = 0,
        MEMID_ANDROID,
        MEMID_IOS,
        MEMID_GOOGLE,
        MEMID_APPLE,
        MEMID_FACEBOOK,
        MEMID_TWITTER,
        MEMID_LINE,
    }

    public enum ePLATFORM_TYPE
    {
        PLATFORM_EDITOR = 0,
        PLATFORM_AND,
        PLATFORM_IOS,
        PLATFORM_PC,
        PLATFORM_TIZEN,
    }

    /// <summary>
    /// MAX_LANG_NUM is 14 and can size per-language tables; new languages go before it.
    /// </summary>
    public enum eLANGUAGE_TYPE
    {
        English = 0,
        Korean,
        Spanish,
        German,
        French,
        Russian,
        Vietnamese,
        /// <summary>
        /// Chinese is pinned at 7, which equals its implicit position after Vietnamese at 6.
        /// </summary>
        Chinese = 7,
        Japanese,
        Indonesian,
        Portuguese,
        Thai,
        Italian,
        Turkish,
        MAX_LANG_NUM,
    }

    /// <summary>
    /// 채팅글 출력 모드 (색상 변경용)
    /// </summary>
    public enum eChatMsgMode
    {
        SYSTEM = 0,     // 하얀색, 시스템 메시지
        NOTICE,         // 주황색, 전체 알림
        GREETING,
        SPELL,
        GETITEM,
        GMMSG,          // 보라색, GM 채팅
        USERMSG,        // 하늘색, 유저 채팅
    }

    public enum eSERVICE_AREA
    {
        SVC_AND_DEV = 0,
        SVC_IOS_DEV,
        SVC_AND_LIVE,
        SVC_IOS_LIVE,
    }

    /// <summary>
    /// MAX_DBLOG_NUM counts the log kinds (25) only while new kinds are added above it.
    /// </summary>
    public enum eDBLOG_TYPE
    {
        DBLOG_LOGIN = 0,
        DBLOG_ITEMBUY,
        DBLOG_WEAPONCRAFT,
        DBLOG_WEAPONENCHANT,
        DBLOG_CHANGEGOLD,
        DBLOG_CALLMONSTER,
        DBLOG_ITEMSELL,
        DBLOG_MAKESOULSTONE,
        DBLOG_CASHBUY,
        DBLOG_DAILYREWARD,
        DBLOG_ENTERDUNGEON,
        DBLOG_CHARENHANCE,
        DBLOG_SKILLLEARN,
        DBLOG_SKILLENHANCE,
        DBLOG_BATTLEREWARD,
        DBLOG_VSRESULT,
        DBLOG_PVPRESULT,
        DBLOG_VSREWARD,
        DBLOG_STAGEREWARD,
        DBLOG_USETICKET,
        DBLOG_GETRAREITEM,
        DBLOG_LOGOUT,
        DBLOG_STAGERANK,
        DBLOG_VSTEAM,
        DBLOG_INCSTAT,

        MAX_DBLOG_NUM,
    }

    /// <summary>
    /// 간단한 공지를 위한 메시지 종류
    /// </summary>
    public enum eRealTimeMsgType
    {
        GMCHAT = 0,         // GM 채팅 (회의시/이벤트시 입력)
        LEVELUP,            // 레벨업시
        UPGRADE,            // 무기강화시
        STAGERANK,          // 스테이지 기록 갱신
        RAREITEM,           // 레어 아이템 획득시
        JACKPOT,            // 슬롯머신 대박시
    }

    /// <summary>
    /// 우편물의 회신타입
    /// </summary>
    public enum ePOST_TYPE
    {
        MAIL_DEFAULT = 0,   // 메일
        MAIL_NEWUSER,       // 신규유저 축하
        MAIL_FRIENDLEVEL,   // 친구의 레벨
        MAIL_MAXLEVEL,      // 랭킹 최대레벨 돌파
        MAIL_MASTERGRADE,   // 전직 챌린지 보상
        MAIL_STAGEWIN,      // 투기장 승리
        MAIL_STAGELOSE,     // 투기장 패배
        MAIL_CASHBUY,       // 상점 크리스탈 구입 보상
    }
}
