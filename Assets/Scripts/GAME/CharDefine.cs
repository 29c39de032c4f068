namespace GAME
{
    /// <summary>
    /// Static rule values shared by client logic; the START_ ranges below chain by offset, so
    /// changing one base shifts every group after it.
    /// </summary>
    public static class CharDefine
    {
        public const int ACCOUNT_LEN = 128;                                         //계정문자열 길이
        public const int PASSWORD_LEN = 40;                                         //패쓰워드 문자열 길이
        public const int CHAR_NAME_LEN = 12;                                        //캐릭터 이름 최대 길이

        public const int MAX_CHAR_NUM = 200;                                        //한클라이언트에 최대 캐릭터 숫자

        public const int MAX_MAKECHAR_FRAME_COUNT = 2;                              //한번에 캐릭터 생성하는 횟수(프레임마다)
        public const int MAX_MAKECHAR_NUM_PER_FRAME = 1;                            //한프레임에 생성하는 캐릭터 개수

        public const int START_NPCOBJ_CHARID = 1001;                                //NPC 그룹 시작번호
        public const int START_NPCOBJ_CHARUNIQUE = 100001;                          //NPC 그룹 시작번호

        /// <summary>
        /// Each group gets 1000 ids and 10000 unique values past the previous group, e.g. monsters
        /// start at id 2001 and unique 110001.
        /// </summary>
        public const int START_MONSTER_CHARID = START_NPCOBJ_CHARID + 1000;         //몬스터 그룹 시작번호
        public const int START_MONSTER_CHARUNIQUE = START_NPCOBJ_CHARUNIQUE + 10000; //몬스터 그룹 시작 고유값

        public const int START_SOULMON_CHARID = START_MONSTER_CHARID + 1000;        //정령 몬스터 그룹 시작번호
        public const int START_SOULMON_CHARUNIQUE = START_MONSTER_CHARUNIQUE + 10000;//정령 몬스터 그룹 고유번호

        public const int START_FRIEND_CHARID = START_SOULMON_CHARID + 1000;         //친구 그룹 시작번호
        public const int START_FRIEND_CHARUNIQUE = START_SOULMON_CHARUNIQUE + 10000;//친구 그룹 고유번호

        /// <summary>
        /// Wave ids start at 5001 and uniques at 140001; a group holding more than its 1000 ids or
        /// 10000 uniques would overlap the next range.
        /// </summary>
        public const int START_WAVE_CHARID = START_FRIEND_CHARID + 1000;            //원격전 그룹 시작번호
        public const int START_WAVE_CHARUNIQUE = START_FRIEND_CHARUNIQUE + 10000;   //원격전 그룹 고유번호

        public const int MAX_BATTLEROOM_CHAR_NUM = 30;                              //배틀룸에 최대 캐릭터 숫자
        public const int MAX_BATTLE_CHAR_NUM = 400;                                 //전투에 최대 캐릭터 숫자
        public const int MAX_BATTLE_HITEFFECT_NUM = 20;                             //한 캐릭이 최대 표시할수 있는 타격이펙트
        public const int MAX_BATTLE_FOLLOW_NUM = 3;                                 //한 캐릭터에 표시되는 날라가는 이펙트

        public const float ZERO_BLEND = 0.0f;
        public const float DEFAULT_BLEND = 0.4f;
        public const float ANIMATION_SPEED = 1.0f;
        public const int MAX_USER_LEVEL = 127;                                      //최대 레벨
        public const int NEWBIE_STOP_LEVEL = 10;                                    //초보자 보호해제레벨

        public const int DISCOUNT_LEVEL = 20;                                       //부가가치세 및 컬쳐랜드 수수료 부가레벨

        public const int HP_PER_PHY = 50;                                           //체력당 HP
        public const int MP_PER_INT = 25;                                           //지력당 MP
        public const int BASE_CRITICAL = 180;                                       //치명타 기준값(%)

        public const int MAX_VOCATION_GRADE = 9;                                    //전직 단계
        public const int VOCATION_MASTER = 0xffffff;                                //마스터 라인 값

        public const int MAX_SKILL_GRADE = 9;                                       //스킬 그레이드
        public const int MAX_SKILL_LEVEL = 100;                                       //스킬 최대 레벨
        public const int SKILL_ENHANCE_FREE = 4;                                    //무상 무기 강화 횟수
        public const int MAX_STAGESKILL_COUNT = 3;                                  //무장 최대 세팅수

        public const int MAX_AUTOSKILL_NUM = 7;                                     //무장 최대 세팅수
        public const int MAX_BATTLEUSEITEM_NUM = 5;                                 //전투중 사용제한이 소모성 아이템 숫자
        public const int MAX_SKILL_COLLECTJOIN_NUM = 5;                             //컬렉션 스킬 체인지 최대 숫자

        public const int MAX_NATIONALITY_NUM = 199;                                 //최대 국가코드 숫자
        public const int MAX_NATIONALCHANGE_NUM = 3;                                //직업군별 최대 이직 횟수

        public const int MAX_BATTLEVS_REWARD_NUM = 3;                               //대전 보상 세팅 숫자

        public const int MAX_FRIEND_NUM = 50;                                       //최대 우정 숫자
        public const int MIN_FRIENDSOUL_LEVEL = 21;                                 //우정 정령 Min Level

        public const int MAX_POST_ITEM_NUM = 3;                                     //한 우편에 첨부할수 있는 아이템 최대 개수

        public const int FIGHT_MIN_LEVEL = 10;                                      //투기장 최소 입장 제한
        public const int FIGHT_DAILY_NUM = 20;                                      //일일 투기장 입장 횟수
        public const int FIGHT_VOCGRADE_LIMIT = 2;                                  //투기장 입장제한 직업그레이드

        public const int PVP_WAITTIME_MS = 600000;                                  //대전 입장대기 제한시간
        public const int PVP_BATTLETIME_MS = 300000;                                //대전 전투시간
        public const int PVP_EXPRATE_PERLEVEL = 200;                                //1단계당 증가 경험치

        /// <summary>
        /// Character attribute bits for a long mask; they reuse bit positions with the skill flags
        /// below, so the two masks must never be combined.
        /// </summary>
        public const long ATB_USER = (1L << 0);
        public const long ATB_MONSTER = (1L << 1);
        public const long ATB_NPC = (1L << 2);
        public const long ATB_OBJECT = (1L << 3);
        public const long ATB_BOSS = (1L << 4);
        public const long ATB_NOMOVE = (1L << 5);
        public const long ATB_CANPICK = (1L << 6);
        public const long ATB_MELEE = (1L << 7);
        public const long ATB_RANGE = (1L << 8);
        public const long ATB_REVIVE = (1L << 9);
        public const long ATB_NOATTACK = (1L << 10);
        public const long ATB_UIHIDE = (1L << 11);
        public const long ATB_RAIDMON = (1L << 12);
        public const long ATB_BOXMON = (1L << 13);
        public const long ATB_BUNSIN = (1L << 14);                 // a clone of another character
        public const long ATB_MOUNT = (1L << 15);                  // rides a fixed mount

        /// <summary>
        /// Skill attribute bits, a separate mask from the character bits above even where positions
        /// match.
        /// </summary>
        public const long ATB_SKILL_BUFF = (1L << 0);
        public const long ATB_SKILL_BULLET = (1L << 1);
        public const long ATB_SKILL_BREATH = (1L << 2);
        public const long ATB_SKILL_TENSION = (1L << 3);
        public const long ATB_SKILL_STAGE = (1L << 4);
        public const long ATB_SKILL_MONSTER = (1L << 5);
        public const long ATB_SKILL_YPOSKEEP = (1L << 6);
        public const long ATB_SKILL_HEADPOS = (1L << 7);
        public const long ATB_SKILL_SPECIAL = (1L << 8);
        public const long ATB_SKILL_COLLECT = (1L << 9);
        public const long ATB_SKILL_SPLIT = (1L << 10);
        public const long ATB_SKILL_SELFCOL = (1L << 11);
        public const long ATB_SKILL_GROUND = (1L << 12);
        public const long ATB_SKILL_MULTI = (1L << 13);

        /// <summary>
        /// Matches the upper-cased name against enum names with "RACE_" removed, so data tables may
        /// use any case; an unknown name gives RACE_OBJECT and a null name throws.
        /// </summary>
        public static eCharRaceType ConvertCharRace(string charrace)
        {
            // Relies on the race enum being contiguous from RACE_HUMAN up to MAX_RACE_NUM, since
            // the loop steps by one.
            for (eCharRaceType i = eCharRaceType.RACE_HUMAN; i < eCharRaceType.MAX_CHARRACE_NUM; ++i)
            {
                string tempace = i.ToString().Replace("RACE_", string.Empty);
                if (charrace.ToUpper().Equals(tempace))
                    return i;
            }

            return eCharRaceType.RACE_OBJECT;
        }

        /// <summary>
        /// Unlike the race lookup this comparison is case-sensitive, so table text must match the
        /// enum spelling after "VOC_" exactly; no match gives VOC_None.
        /// </summary>
        public static eCharBaseVocation ConvertBaseVocation(string vocation)
        {
            for (eCharBaseVocation i = eCharBaseVocation.VOC_Swordman; i < eCharBaseVocation.MAX_BASEVOC_NUM; ++i)
            {
                string tempvoc = i.ToString().Replace("VOC_", string.Empty);
                if (vocation.Equals(tempvoc))
                    return i;
            }

            return eCharBaseVocation.VOC_None;
        }

        /// <summary>
        /// Names shorter than 3 characters are treated as no effect before any enum scan; a null
        /// name throws.
        /// </summary>
        public static eEffectType ConvertEffectType(string effect)
        {
            if (effect.Length < 3) return eEffectType.EFFECT_NONE;

            // Scans from EFFECT_GENERATE1 up to MAX_EFFECT_NUM, so enum values placed before
            // EFFECT_GENERATE1 can never be returned here.
            for (eEffectType i = eEffectType.EFFECT_GENERATE1; i < eEffectType.MAX_EFFECT_NUM; ++i)
            {
                string temps = i.ToString().Replace("EFFECT_", string.Empty);
                if (effect.Equals(temps))
                    return i;
            }
            return eEffectType.EFFECT_NONE;
        }

        /// <summary>
        /// Only the inclusive range EFFECT_SLASH to EFFECT_ENEMYCHAR counts as a hit effect; any
        /// other valid effect name gives EFFECT_NONE.
        /// </summary>
        public static eEffectType ConvertHitEffectType(string effect)
        {
            if (effect.Length < 3) return eEffectType.EFFECT_NONE;

            for (eEffectType i = eEffectType.EFFECT_SLASH; i <= eEffectType.EFFECT_STAGEHIT; ++i)
            {
                string temps = i.ToString().Replace("EFFECT_", string.Empty);
                if (effect.Equals(temps))
                    return i;
            }
            return eEffectType.EFFECT_NONE;
        }

        public const int MAX_CHAT_LENGTH = 70;                   //최대 채팅 문자열 길이

        /// <summary>
        /// Unity layer indices; they must match the project's layer settings.
        /// </summary>
        public const int Layer_User = 8;
        public const int Layer_Monster = 9;
        public const int Layer_NPC = 10;
        public const int Layer_Paticle = 11;
        public const int Layer_Map = 12;
        public const int Layer_AllyChar = 13;
        public const int Layer_EnemyChar = 14;

        /// <summary>
        /// Arrays suited to string.Split with a string array; these fields are not readonly, so any
        /// code can reassign them.
        /// </summary>
        public static string[] ServerInfoSeperator = { "|" };
        public static string[] ServerDataSeperator = { "," };

        public static string[] RewardSeperator = { "+" };
        /// <summary>
        /// Multi-character postal separators let single "|", "+" or "," appear inside postal fields
        /// without splitting them.
        /// </summary>
        public static string[] PostalInfoSeperator = { "|+|" };
        public static string[] PostalDataSeperator = { "|,|" };
    }
}
