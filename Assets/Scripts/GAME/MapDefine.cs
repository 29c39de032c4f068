using ObvaTec;
using TelviNex;

namespace GAME
{
    /// <summary>
    /// Map flags are single bits in a long and are combined with bitwise OR; each must keep a
    /// distinct bit.
    /// </summary>
    public static class MapDefine
    {
        public const int MAX_AREA_SIDE_NUM = 7;
        public const int MAX_MAP_AREA_NUM = 50;
        public const int MAX_AREA_MONSTER_NUM = 20;

        /// <summary>
        /// A map with ATB_VILLAGE | ATB_MULTIUSER has the value 3.
        /// </summary>
        public const long ATB_MULTIUSER = (1 << 0);                // 여러명이 이동할 수 있는 맵
        public const long ATB_VILLAGE = (1 << 1);                  // 마을(맵)
        public const long ATB_GROUP = (1 << 2);                    // 파티맵 
        public const long ATB_DUNGEON = (1 << 3);                  // 던젼맵
        public const long ATB_BOSSMAP = (1 << 4);                  // 보스 맵
        public const long ATB_BATTLEVS = (1 << 5);                 // 대전 맵
        public const long ATB_NODIRECT = (1 << 6);                 // UICastleMap 으로 이동하지 않도록함.
        /// <summary>
        /// These shifts are int shifts widened to long, so only bits 0 to 30 are usable as written;
        /// bit 31 would become negative.
        /// </summary>
        public const long ATB_FIGHTMAP = (1 << 7);
        public const long ATB_HIDDEN = (1 << 8);                   // 감춰진 맵
        public const long ATB_SECRET = (1 << 9);                   // 비밀 맵
        public const long ATB_NOSHOW = (1 << 10);                  // UI 상에서 표시가 안돼는 경우
        public const long ATB_PVPMAP = (1 << 11);                  // 투기장
        public const long ATB_FIRSTSTAGE = (1 << 12);              // CS모드 시작 스테이지
        public const long ATB_STAGEBATTLE = (1 << 13);             // 전직 챌린지
        public const long ATB_ALONE = (1 << 14);
        public const long ATB_COOLTIME = (1 << 15);                // 쿨타임 적용
        public const long ATB_REGENMAP = (1 << 16);                // 몬스터 리젠 가능한 맵
        public const long ATB_RANDWARP = (1 << 17);                // 랜덤이동만 하는 맵
        public const long ATB_NOWARP = (1 << 18);                  // 워프 맵이 아닌 경우
        public const long ATB_NEEDBADGE = (1 << 19);               // [레벨 챌린지] 신규 입장시 레벨 제한을 건다
        public const long ATB_WAVE = (1 << 20);                    // [ATB_NEEDBADGE와 연계] 레벨 챌린지
        public const long ATB_NOTSAVECLEARINFO = (1 << 24);        // its clear record is not kept

        /// <summary>
        /// Area flags reuse the same bit positions as map flags, so area and map attribute values
        /// must never be mixed in one field.
        /// </summary>
        public const long ATB_AREA_NOUSE = (1 << 0);
        public const long ATB_AREA_BLOCK = (1 << 1);
        public const long ATB_AREA_TRAP = (1 << 2);
        public const long ATB_AREA_LIFETREE = (1 << 3);
        public const long ATB_AREA_FORALLY = (1 << 4);
        public const long ATB_AREA_BOSSROOM = (1 << 5);            // 보스룸

        public const int HARDMODE_CLEARNUM = 150;                  // 하드모드가 오픈되는 몬스터 정리 갯수
        /// <summary>
        /// Map indexes 6 to 9 are fixed maps used by specific battle modes.
        /// </summary>
        public const int FIGHT_MAPINDEX = 6;
        public const int PVP_MAPINDEX = 7;                         // 투기장
        public const int STAGEBATTLE_MAPINDEX = 8;                 // 전직 챌린지
        public const int EASTWAVE_MAPINDEX = 9;                    // 동부요새 전투
    }
    
    /// <summary>
    /// Battle mode values count from zero in the order shown; BATTLEMODE_WAVE is 5.
    /// </summary>
    public enum eBattleMode
    {
        BATTLEMODE_DUNGEON = 0,
        BATTLEMODE_VS,
        BATTLEMODE_FIGHT,
        BATTLEMODE_PVP,
        BATTLEMODE_STAGE,
        BATTLEMODE_WAVE,    // 웨이브전투 (입구 진영)

        // Names callers use that no member above means; appended so the values above stay unchanged.
        WORLDPVP,
        COMPETITION,
        STORY,
        RESULT,
        TEAMATTACK,
    }

    /// <summary>
    /// MAX_BATTLECHAR_TYPE is 3 and sizes per-side arrays; new sides go before it.
    /// </summary>
    public enum eBattleCharType
    {
        ALLY = 0,       // 아군
        ENEMY,          // 적군
        NEUTRAL,        // 중립

        MAX_BATTLECHAR_TYPE,
    }

    public enum eBattleRoomMode
    {
        BATTLEROOM_WAITING = 0,
        BATTLEROOM_NORMAL,
        BATTLEROOM_LIFETREE,
        BATTLEROOM_BLOCK,
        BATTLEROOM_TRAP,
        BATTLEROOM_BOSS,
        BATTLEROOM_TOWER,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        EMBT_CLEARED,
        PROTECTED,
        MPMODE,
        RAID,
    }

    /// <summary>
    /// MAX_DMBBUFF_NUM is 6, one slot per timed buff.
    /// </summary>
    public enum eBuffTimeType
    {
        DMGBUFF_STONEBODY = 0,
        DMGBUFF_OVERMIND,
        DMGBUFF_INVISIBLE,
        DMGBUFF_REFLECT,
        DMGBUFF_PROTECT,
        DMGBUFF_HOLYSPIRIT,
        MAX_DMBBUFF_NUM,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        SKILL_TIMER,
    }

    /// <summary>
    /// MAX_BUFFRATE_NUM is 10 and counts the rate kinds declared above it.
    /// </summary>
    public enum eBuffRateType
    {
        BUFFRATE_SLOT = 0,
        BUFFRATE_WEIGHT,
        BUFFRATE_HP,
        BUFFRATE_MP,
        BUFFRATE_EXP,
        BUFFRATE_GOLD,
        BUFFRATE_ATTACK,
        BUFFRATE_DEF,
        BUFFRATE_SKILL,
        BUFFRATE_MDEF,

        MAX_BUFFRATE_NUM,
    }

    /// <summary>
    /// Stats are indexed from zero: STR 0 through MP 6.
    /// </summary>
    public enum eCharStatMode
    {
        STAT_STR = 0,
        STAT_DEX,
        STAT_PHY,
        STAT_INT,
        STAT_LUC,
        STAT_HP,
        STAT_MP,
    }

    /// <summary>
	/// 전투 참여 유무 및 보상지급 조건 타입
	/// </summary>
	public enum eBattleDamageKind
    {
        DMGKIND_NONE = 0,				// 보상지급 없음, 전투 미참여
        DMGKIND_STATUS,					// 보상지급 있음, 전투 참여
        DMGKIND_BUFF,					// 보상지급 있음, 전투 미참여
        DMGKIND_DEBUFF,					// 보상지급 없음, 전투 미참여

        MAX_DMGKIND_NUM,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        SELFNORMAL,
        CRITICAL,
        DMKIND_POS_UP,
    };

    /// <summary>
    /// Values run continuously, so MAX_DMGTYPE_NUM is 20; blank lines only group the kinds.
    /// </summary>
    public enum eBattleDamageType
    {
        DMGTYPE_NONE = 0,
        DMGTYPE_CRITICAL,
        DMGTYPE_DOUBLEHIT,

        DMGTYPE_SLEEP,
        DMGTYPE_POISON,
        DMGTYPE_DARK,
        DMGTYPE_FREEZE,
        DMGTYPE_FEAR,
        DMGTYPE_WEAKEN,
        DMGTYPE_FAINT,

        DMGTYPE_CURE,
        DMGTYPE_RECOVER,
        DMGTYPE_PROTECT,
        DMGTYPE_STONEBODY,
        DMGTYPE_INVISIBLE,
        DMGTYPE_REFLECT,
        DMGTYPE_HOLYSPIRIT,

        DMGTYPE_MISSEDHIT,
        DMGTYPE_OVERMIND,

        DMGTYPE_EMP,

        MAX_DMGTYPE_NUM,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        STUN,
        LIMIT_SPELL,
        SHOCKED,
        SLOWED,
        CONFUSED,
        SPORE,
        SETDELAY,
        ATTACK,
        VIOLENCE,
        FEARLESS,
        MINIMAL,
        HP,
        FORBIDDEN,
        SPEEDDRAIN_POTION,
        BUFF_AVOID_UP,
        BUFF_ATTACKSPEED_UP,
        BUFF_CRITICAL_UP,
        BUFF_HITSUCCESS_UP,
        SKILL_GIGANTIC,
        SKILL_BARRIER,
        SKILL_UNDERSTANDING,
        SKILL_TACTICS,
        SKILL_SHIELD,
        SKILL_SMITE,
        COOKIE_DMG_STIGMA,
        COOKIE_DMG_ADVERSE,
        COOKIE_DMG_RIP,
        COOKIE_DMG_DEFNESSDN,
        COOKIE_DMG_PENALTYST,
        COOKIE_DMG_CURINGOFF,
        COOKIE_DMG_CURINGOFFDN,
        COOKIE_DMG_DAMAGEDN,
        COOKIE_DMG_DAMAGEALL,
        COOKIE_DMG_PENALTY,
        COOKIE_DMG_GAUGEPENALTY,
        eBattleDamageType_SUPPORT_BLOOD,
        eBattleDamageType_SUPPORT_ATDOWN,
        eBattleDamageType_SUPPORT_EVADE,
        eBattleDamageType_SUPPORT_REATTACK,
        eBattleDamageType_SUPPORT_BAREATTACK,
        eBattleDamageType_SUPPORT_ATTACKUP,
        eBattleDamageType_CURSE,
        eBattleDamageType_TIME,
        eBattleDamageType_ATTACK_2,
    }


    /// <summary>
    /// 몬스터 종류
    /// </summary>
    public enum eCharKindType : byte
    {
        CKT_USER = 0,   // 유저 캐릭터
        CKT_MONSTER,    // 몬스터 캐릭터
        CKT_NPC,        // NPC 캐릭터
        CKT_OBJECT,     // 사물 캐릭터

        // Names callers use that no member above means; appended so the values above stay unchanged.
        CHAR_USER_FRIEND,
    }

    /// <summary>
    /// VOC_None is -1 so that 0 stays the first real vocation; MAX_BASEVOC_NUM is 18.
    /// </summary>
    public enum eCharBaseVocation
    {
        /***************************** 장착 무기의 종류에 따른 전직 *************************/
        VOC_None = -1,
        VOC_Swordman = 0,       // 검
        VOC_Assassin,           // 나이프*2
        VOC_Warrior,            // 도끼
        VOC_Hunter,             // 활
        /***************************** 스텟에 따른 전직 *************************/
        VOC_Thief,              // STR, DEX
        VOC_Poet,               // STR, INT
        VOC_Magician,           // DEX, LUC
        VOC_Summoner,           // DEX, INT
        VOC_Musician,           // STR, LUC
        /***************************** 단계에 따른 전직 *************************/
        VOC_Master,             // 전체 마스터
        VOC_Super,
        VOC_Ruler,
        VOC_Lord,
        VOC_Vanquish,
        VOC_Immortal,
        VOC_God,
        VOC_Absolute,
        VOC_Unique,
        MAX_BASEVOC_NUM,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        KNIGHT,
        MESSANGER,
        CLERIC,
        RANGER,
        SENIOR_SAGE,
        DRUID,
        SHADOW,
        WRIGGLE,
        VOC_DARK,
        VOC_POISON,
        VOC_GRAVITY,
        VOC_TELEKINESIS,
        VOC_LIGHTNING,
        VOC_CHARM,
        VOC_DOWSING,
        VOC_KARMA,
    }

    public enum eVocationStatus
    {
        NOT_MASTERED = 0,
        MASTER_DONE,
        MASTER_WAIT,
    }

    /// <summary>
    /// Missions start at 1, so DAYMISSION_PVPJOIN is 12, equal to MAX_DAYMISSION_NUM; a zero-based
    /// array needs an offset of one.
    /// </summary>
    public enum eDailyMission
    {
        DAYMISSION_SELLITEM = 1,    // 상점에서 물건을 판매
        DAYMISSION_USEKEY,
        DAYMISSION_MONSTERKILL,     // 몬스터 사냥
        DAYMISSION_STAGECLEAR,      // 마을에서 스테이지 도전 성공
        DAYMISSION_JOINSPELL,
        DAYMISSION_INCSTAT,         // 스텟 상승 성공
        DAYMISSION_MAKESOULSTONE,   // 아이템 창고 소울스톤 변환
        DAYMISSION_SUMMONSOUL,      // 소울 몬스터 소환
        DAYMISSION_FRIENDSOUL,      // 소울 친구 변신
        DAYMISSION_WINBATTLEVS,     // 동부요새 승리
        DAYMISSION_FIGHTUSER,       // 투기장 유저 도전
        DAYMISSION_PVPJOIN,         // 투기장 유저 전투 참여 등록여부

        /// <summary>
        /// The explicit 12 must be raised by hand whenever a mission is added.
        /// </summary>
        MAX_DAYMISSION_NUM = 12,
    }

    public enum eDailyBonus
    {
        DAYBONUS_LOGIN = 1,                                         // 출첵 보상
        DAYBONUS_TIME = 2,                                          // 온라인 보상
        DAYBONUS_STAY = 3,                                          // 체류 보상 (30일치 - 배열순서)
        DAYBONUS_MISSION = 4,                                       // 미션 완료 보상 (12개 미션)

        /// <summary>
        /// MAX_DAYBONUS_NUM equals DAYBONUS_MISSION because bonuses start at 1.
        /// </summary>
        MAX_DAYBONUS_NUM = 4,
        /// <summary>
        /// The stay bonus covers 30 days, one array entry per day.
        /// </summary>
        MAX_STAYBONUS_NUM = 30,
    }
}

namespace TelviNex
{
    /// <summary>
    /// Sizes the server loop and per-step packet batches.
    /// </summary>
    public static class SysDefine
    {
        public const int DEFAULT_PORT = 9410;
        public const int PACKET_SEND_NUM = 5;           // 서버에서 한번에 보내는 패킷 기본수량

        public const int PACKET_PROCESS_NUM = 10;       // 클라이언트에서 한번에 프로세스 하는 패킷 기본수량
        public const int MAX_CHANGE_COUNTRY_COUNT = 3;  // 국적 변경 제한 횟수
        
        public const int MAX_SERVER_NUM = 20;           // 전체 잡을 수 있는 서버 ID
    }
}

namespace PrivaRa
{
    /// <summary>
    /// The param string carries extra data for the button event.
    /// </summary>
    public delegate void ButtonActionEvent(object sender, eUIButtonEvent eEvent, string param);
    public delegate void MapClearViewSelect(int mapindex);

    public enum eUIButtonEvent
    {
        UIBTNEVENT_CLOSE = 0,
        UIBTNEVENT_OK,
        UIBTNEVENT_APPQUIT,
        UIBTNEVENT_LOGOUT,
        UIBTNEVENT_LOGINFAILED,      // 로그인 틀리면 타이틀로 복귀
        UIBTNEVENT_DELETEACCOUNT,    // 계정 삭제 후 타이틀로 복귀
        UIBTNEVENT_GOTOTREE,
        UIBTNEVENT_GOTOVILLAGE,
        UIBTNEVENT_ACCEPTFRIEND,
        UIBTNEVENT_DELETEFRIEND,
        UIBTNEVENT_REFRESHPVP,
        UIBTNEVENT_CREATEPVP,
        UIBTNEVENT_JOINPVP,
        UIBTNEVENT_RECONNECT,
        UIBTNEVENT_RANKCHALLENGE,     // [레벨 챌린지] 전직 챌린지 시작
        UIBTNEVENT_RANKREWARD,        // [레벨 챌린지] 전직 챌린지 보상
        UIBTNEVENT_RANKLEAVE,         // [레벨 챌린지] 전직 챌린지 포기
        UIBTNEVENT_NEEDBADGE,         // [레벨 챌린지] 특정 입장조건에 미달
        UIBTNEVENT_END,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        FINISH,
    };
}

namespace GAME
{
    /// <summary>
    /// Buff kinds start at 1; zero is not a defined kind.
    /// </summary>
    public enum eBuffKind
    {
        BUFFKIND_BAG = 1,
        BUFFKIND_TICKET,
        BUFFKIND_SKILL,
        BUFFKIND_SOULMON,
        BUFFKIND_SOULUSER,
        BUFFKIND_AGE,
    }

    /// <summary>
    /// 기술 효과 종류
    /// </summary>
    public enum eSkillFunc
    {
        SKILLFUNC_BULLET = 1,
        SKILLFUNC_BUFF,
        SKILLFUNC_TENSION,
        SKILLFUNC_STAGE,
        SKILLFUNC_COLLECT,
    }

    /// <summary>
    /// MAX_BUFFID_NUM is 16 with IDs starting at 1, so arrays indexed by ID need 16 slots.
    /// </summary>
    public enum eBuffID
    {
        BUFF_BAG1 = 1,
        BUFF_BAG2,
        BUFF_BAG3,
        BUFF_BAG4,
        BUFF_BAG5,
        BUFF_TICKET,
        BUFF_SOULMON,
        BUFF_SOULFRIEND,
        BUFF_SKILL1,
        BUFF_SKILL2,
        BUFF_SKILL3,
        BUFF_SKILL4,
        BUFF_SKILL5,
        BUFF_PLAYAGE,
        BUFF_VIP,

        MAX_BUFFID_NUM,
    }

    /// <summary>
    /// Five bag slots, 0 to 4; BUFF_BAG1 to BUFF_BAG5 use 1 to 5 for the same bags.
    /// </summary>
    public enum eInvenBagSlot
    {
        INVEN_BAG1 = 0,
        INVEN_BAG2,
        INVEN_BAG3,
        INVEN_BAG4,
        INVEN_BAG5,

        MAX_INVEN_BAG,
    }

    public enum eItemType
    {
        ITEMTYPE_NONE = 0,
        ITEMTYPE_POTION,
        ITEMTYPE_STONE,
        ITEMTYPE_TICKET,
        ITEMTYPE_BAG,       // 가방
        ITEMTYPE_SCROLL,
        ITEMTYPE_WEAPON,
        ITEMTYPE_MATERIAL,
        ITEMTYPE_ETC,
    }

    public enum eItemFunction
    {
        ITEMFUNC_NONE = 0,
        ITEMFUNC_INCHP,
        ITEMFUNC_INCMP,
        ITEMFUNC_BUFF,
        ITEMFUNC_SOULCRAFT,
        ITEMFUNC_SOULSTONE,
        ITEMFUNC_EQUIP,
        ITEMFUNC_INCMIX,
        ITEMFUNC_COMBINE,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        ITEMFUNC_RECOVERHPMP,
        ITEMFUNC_PICKCOLLECTION,
        ITEMFUNC_PICKBOXITEM,
        ITEMFUNC_ENCHANT,
    }

    /// <summary>
    /// CASH_INIT = 0 marks an unset currency; real currencies start at 1.
    /// </summary>
    public enum eCashType
    {
        CASH_INIT = 0,
        CASH_CRYSTAL = 1,
        CASH_SOULSTONE,
        CASH_GOLDCOIN,
        CASH_YELLOWKEY,
        CASH_BLUEKEY,
        CASH_REDKEY,
    }

    /// <summary>
    /// Item data slot 0 holds the unique value and slot 1 the count.
    /// </summary>
    public enum eItemDataIndex
    {
        ITEMDATA_UNIQUE = 0,
        ITEMDATA_NUM = 1,

        MAX_ITEMDATA
    }

    public enum eItemUseType
    {
        ITEMUSE_NORMAL = 0,
        ITEMUSE_POTION,
        ITEMUSE_BUFF,
        ITEMUSE_EQUIP,
        ITEMUSE_UNEQUIP,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        ITEMUSE_MY,
    }

    public enum eItemUpdateType
    {
        ITEMUPDATE_NONE = 0,
        ITEMUPDATE_BATTLEREWARD,
        ITEMUPDATE_BATTLERAND,
        ITEMUPDATE_BATTLEGIFT,
        ITEMUPDATE_BUY,
        ITEMUPDATE_SNSSHARE,
        ITEMUPDATE_WAVEUSE,
    }

    /// <summary>
    /// 캐릭터 종족 분류
    /// </summary>
    public enum eCharRaceType
    {
        RACE_HUMAN = 0,     // 인간
        RACE_ELF,           // 엘프
        RACE_DRAGON,        // 드래곤
        RACE_VIKING,        // 바이킹
        RACE_WIZARD,        // 마법사
        MAX_USERCHARRACE_NUM,

        /// <summary>
        /// Aliases the count so non-user races follow user races with no gap.
        /// </summary>
        RACE_MONSTER = MAX_USERCHARRACE_NUM,
        RACE_GHOST,
        RACE_NPC,
        RACE_OBJECT,

        MAX_CHARRACE_NUM,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        DEVIL,
        AGEL,
        ANIMAL,
        GOD,
        DOKKAEBI,
    }

    public enum eCharActionType
    {
        BATTLE = 0,
        MERCHANT,
        MAX_ENUM,
    }

    /// <summary>
    /// None is -1 so that index 0 is the first real animation; END_ANITYPE at 20 equals the count
    /// of clips.
    /// </summary>
    public enum eCharAniType
    {
        None = -1,

        Stay1 = 0,
        Stay2,
        Run1,
        BStay1,
        BRun1,
        Dash1,
        Attack1,
        Attack2,
        Attack3,
        Attack4,
        Attack5,
        Skill1,
        Skill2,
        Skill3,
        Buff1,
        Defense1,
        Damage1,
        Damage2,
        Tired1,
        Die1,

        /// <summary>
        /// The explicit 20 must match the count of the members above.
        /// </summary>
        END_ANITYPE = 20,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        kDOWN,
        kMAX_HIT,
        kSKILL4,
        kSKILL5,
        kSKILL6,
        kSKILL7,
        kC_GET1,
        kC_GET2,
        kC_WIN1,
        kC_WIN2,
    }

    public enum eCharEquipType
    {
        EQUIP_WEAPON = 0,

        MAX_EQUIPTYPE,
    }

    /// <summary>
    /// Explicit values mark group starts and equal the implicit positions; a member added inside a
    /// group breaks the next pin.
    /// </summary>
    public enum eEffectType
    {
        EFFECT_NONE = -1,
        EFFECT_GENERATE1 = 0,       // 캐릭터 소환 이펙트
        EFFECT_GENERATE2,           // 캐릭터 소환 이펙트
        EFFECT_CRYSTALSOUL,         // 소울 윈도우 유저 변신
        EFFECT_COLLECT,             // 채집 모드시 마나 등장(NPC)

        EFFECT_TARGETING = 4,       // 타겟팅 (빨간원)
        EFFECT_SLASH,               // 공격이펙트
        EFFECT_HIT,                 // 일반피격
        EFFECT_FIREHIT,             // 파이어볼 피격
        EFFECT_LIGHTHIT,            // 라이트닝 피격
        EFFECT_POISONHIT,           // 퀵포이즌 피격
        EFFECT_EVILHIT,             // 절망의손
        EFFECT_MAGICHIT,            // 힐링(트레져레인) 피격
        EFFECT_BLOODHIT,            // 혈기가압
        EFFECT_BLACKHIT,            // 나이트메어
        EFFECT_PURPLEHIT,           // 인퍼넬
        EFFECT_STAGEHIT,            // 투기장 점수

        EFFECT_SIMPLESMOKE = 16,    // 캐릭터 빠질때 생기는 가벼운 연기
        EFFECT_WHITESMOKE,          // 캐릭 사망시 이펙트1
        EFFECT_BLACKSMOKE,          // 캐릭 사망시 이펙트2
        EFFECT_DROPGOLD,            // 금화 드롭
        EFFECT_DROPMANA,            // 마나 드롭
        EFFECT_LEVELUP,             // 캐릭터 레벨업
        EFFECT_MOVEMARK,            // 캐릭터 이동시 생기는 연기 (원모양)
        EFFECT_FAKESHADOW,          // 대시기 사용중 잔상
        
        EFFECT_CHARGRADE1,          // 약한 보라빛아이템
        EFFECT_CHARGRADE2,          // 약한 주황빛아이템
        EFFECT_CHARGRADE3,          // 약한 파란빛아이템
        EFFECT_CHARGRADE4,          // 약한 녹색아이템
        EFFECT_CHARGRADE5,          // 낮은 보라빛아이템
        EFFECT_CHARGRADE6,          // 낮은 주황빛아이템
        EFFECT_CHARGRADE7,          // 낮은 파란빛아이템
        EFFECT_CHARGRADE8,          // 낮은 녹색아이템
        EFFECT_CHARGRADE9,          // 무기 강화 효과

        /// <summary>
        /// 33 follows EFFECT_CHARGRADE9 at 32.
        /// </summary>
        EFFECT_BOSSFX = 33,         // 보스 전투시 오브젝트

        EFFECT_RISINGATTACK = 34,   // 공격력 상승
        EFFECT_RISINGDEFENSE,       // 방어력 상승
        EFFECT_DASHMELEE,           // 돌진 처리 이펙트
        EFFECT_HEALAREA,            // 회복 장판
        EFFECT_TRAPAREA,            // 함정 장판
        EFFECT_HEALINGSTAGE,        // 지형에 따라 체력회복 영역
        EFFECT_ENHANCEEFFECT,       // 특정 스텟 상승 이펙트
        EFFECT_SCREENCRAFT,         // 화면 광역 공격시 이펙트

        /// <summary>
        /// Bullet effects run from 42 to 65, and EFFECT_BUFF_SLEEP picks up at 66.
        /// </summary>
        EFFECT_BULLET_ARROW11 = 42, // 애로우킥(폭파)
        EFFECT_BULLET_ARROW12,      // 파이어 보우(폭파)
        EFFECT_BULLET_ARROW13,      // 콜 브리즈(폭파)
        EFFECT_BULLET_ARROW21,      // 퀵 스트롱 (자원회수)
        EFFECT_BULLET_ARROW22,      // 썬더 애로우(폭파)
        EFFECT_BULLET_ARROW23,      // 어썰트 버블(이동형 폭발)
        EFFECT_BULLET_ARROW31,      // 퀵 포이즌(중독)
        EFFECT_BULLET_ARROW32,      // 스플릿 익스플로젼(폭파)
        EFFECT_BULLET_ARROW33,      // 슬로우 컨버젼(이동형 폭발)
        EFFECT_BULLET_ARROW41,      // 퀵 힐(자원회수)
        EFFECT_BULLET_ARROW42,      // 트레져 에로우(회수)
        EFFECT_BULLET_ARROW43,      // 에스컬레이션(지연형 폭발)
        EFFECT_BULLET_MAGIC11,      // 마나드레인(컨트롤)
        EFFECT_BULLET_MAGIC12,      // 파이어 볼(폭파)
        EFFECT_BULLET_MAGIC21,      // 루즈 매니악(확률)
        EFFECT_BULLET_MAGIC22,      // 라이트닝 볼(폭파)
        EFFECT_BULLET_MAGIC31,      // 데스 오더(확률)
        EFFECT_BULLET_MAGIC32,      // 서프라이즈 볼(지연)
        EFFECT_BULLET_MAGIC41,      // 리커버리 오더(지연)
        EFFECT_BULLET_MAGIC42,      // 리프레시 볼(지연)
        EFFECT_BULLET_MAGIC51,      // 허밍버드(이동)
        EFFECT_BULLET_MAGIC52,      // 다크 볼(폭파)
        EFFECT_BULLET_MAGIC61,      // 위자드 스파크(중첩 생성)
        EFFECT_BULLET_MAGIC62,      // 홀리 볼(폭파)

        EFFECT_BUFF_SLEEP = 66,     // 슬립
        EFFECT_BUFF_POISON,         // 중독
        EFFECT_BUFF_DARK,           // 다크니스
        EFFECT_BUFF_FREEZE,         // 프리즈
        EFFECT_BUFF_FEAR,           // 피어
        EFFECT_BUFF_WEAKEN,
        EFFECT_BUFF_FAINT,
        EFFECT_BUFF_CURE,           // 큐어
        EFFECT_BUFF_RECOVER,        // 리커버리
        EFFECT_BUFF_PROTECT,        // 프로텍션
        EFFECT_BUFF_STONEBODY,      // 스톤바디
        EFFECT_BUFF_OVERMIND,       // 오버마인드
        EFFECT_BUFF_INVISIBLE,      // 인비저블
        EFFECT_BUFF_REFLECT,        // 리플렉트
        EFFECT_BUFF_HOLYSPIRIT,     // 홀리스피릿
        
        /// <summary>
        /// Values 81 to 181 are a reserved range for battle skills; MAX_EFFECT_NUM 182 is one past
        /// its end.
        /// </summary>
        EFFECT_BATTLESKILL = 81,    // 전투 스킬
        EFFECT_BATTLESKILL_END = 181,
        
        MAX_EFFECT_NUM = 182,

        // Names callers use that no member above means; appended so the values above stay unchanged.
        HIT_READY,
        CHAR_AIR,
        BUFF_STUN,
        BUFF_LIMIT_SPELL,
        BUFF_SHOCKED,
        BUFF_SLOWED,
        BUFF_CONFUSED,
        BUFF_SPORE,
        EFFECT_BUFF_05,
        EFFECT_BUFF_13,
        EFFECT_BUFF_14,
        EFFECT_BUFF_15,
        EFFECT_BUFF_16,
        PASSIVE_SKILL_GIGANTIC,
        PASSIVE_SKILL_BARRIER,
        PASSIVE_SKILL_UNDERSTANDING_2,
        PASSIVE_SKILL_TACTICS,
        PASSIVE_SKILL_SHIELD,
        PASSIVE_SKILL_SMITE,
        EFFECT_NEW,
        NPC_HALO,
        EFFECT_HEALMPEFF,
        EFFECT_CRAFT_SMITH,
    }

    public enum eWeaponType
    {
        WEAPON_NONE = 0,
        WEAPON_SWORD,
        WEAPON_BOW,
        WEAPON_BLADE,
        WEAPON_AXE,
        WEAPON_STAFF
    }

    public enum eMapRankDataIndex
    {
        RANKDATA_CHARID = 0,      
        RANKDATA_CHARNAME,
        RANKDATA_NATIONAL,
        RANKDATA_VOCATION,
        RANKDATA_BATTLEPOINT,
        RANKDATA_MONKIND1,
        RANKDATA_MONKIND2,
        RANKDATA_WEAPON,
        RANKDATA_AGE,

        MAX_RANKDATA
    }

    public enum eMapType
    {
        MAP_NORMAL,
        MAP_BATTLE,
        MAP_BOSS,
    }

    /// <summary>
    /// MAX_AREADIR_NUM is 4, one neighbor per direction.
    /// </summary>
    public enum eMapAreaDirType
    {
        AREADIR_EAST = 0,
        AREADIR_WEST,
        AREADIR_SOUTH,
        AREADIR_NORTH,

        MAX_AREADIR_NUM,
    }

    /// <summary>
    /// 난이도 타입
    /// </summary>
    public enum eStageRankType
    {
        Lord = 1,   // 영주의 회관
        General,    // 장군의 성
        Commander,  // 통솔자의 궁전
        Knights,    // 기사단의 본부
    }

    /// <summary>
    /// 도전 상태 타입
    /// </summary>
    public enum eStageRankMode
    {
        CHALLENGE = 0,  // 도전
        COOLTIME,       // 쿨타임
        LEAVE,          // 포기
        REWARD,         // 보상
    }

    /// <summary>
    /// PVP 동기화 메시지 타입
    /// </summary>
    public enum ePVPSyncPos
    {
        PVPSYNC_MOVE = 0,
        PVPSYNC_POS,
        PVPSYNC_STOP,
        PVPSYNC_DASH,
        PVPSYNC_PUSH,
    }
}
