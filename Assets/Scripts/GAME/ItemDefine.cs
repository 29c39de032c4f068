namespace GAME
{
    public static class ItemDefine
    {
        public const int INVEN_SLOT_NUM = 20;                                   //인벤토리 슬롯수
        public const int CRYSTALTOGOLD_EXCHANGE_RATE = 900;                     //크리스탈, 겜골드 환율
        public const int YELLOWKEY_PRICE = 500;                                 //황금열쇠 가격 
        public const int BLUEKEY_PRICE = 4000;                                  //보물열쇠 가격 
        public const int REDKEY_PRICE = 30000;                                  //유물열쇠 가격

        public const int KEYCHAIN_BUYNUM = 10;                                  //열쇠 10개 묶음

        /// <summary>
        /// Drop rates are in hundredths of a percent, so a rate of 2500 means 25.00%.
        /// </summary>
        public const int BASE_DROP_RATE = 10000;                                //아이템 드롭비율 기초값(100.00%)
        public const int MAX_WEAPON_LEVEL = 5;                                  //무기 최대레벨

        public const int MAX_TRADE_NUM = 4;                                     //거래시 올릴수 있는 최대 개수

        /// <summary>
        /// Item attribute bits for a long mask, separate from the character and skill masks.
        /// </summary>
        public const long ATB_NOUSE = (1L << 0);                                //장착안됨
        public const long ATB_MATERIAL = (1L << 1);                             //강화재료

        public const long ATB_EQUIP = (1L << 2);                                //장착 가능
        public const long ATB_MAKESOUL = (1L << 3);                             //정령생성 가능
        public const long ATB_NOBUY = (1L << 4);                                //NPC 판매불가
        public const long ATB_NOCRAFT = (1L << 5);                              //제작시 제거
        public const long ATB_COMBINE = (1L << 6);                              //합성 불가
        public const long ATB_VIPBUFF = (1L << 7);                              //vip 버프

        /// <summary>
        /// Grows by 40 per level, e.g. level 5 gives 100 + 5 * 40 = 300.
        /// </summary>
        public static int MAX_CRIDMG_RATE(int lv)                               //치명타 추가대미지 제한
        {
            return 100 + lv * 40;
        }

        /// <summary>
        /// Key types 1 to 3 map to names; any other value gives an empty string, so callers should
        /// check for it.
        /// </summary>
        public static string KEY_NAME(int keytype)                              //열쇠 별칭
        {
            switch (keytype)
            {
                case 1: return "Yellow Key";
                case 2: return "Blue Key";
                case 3: return "Red Key";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// One drop table row; nDropRate uses the BASE_DROP_RATE scale where 10000 is 100%.
    /// </summary>
    public class ItemDropInfo
    {
        public int nDropIndex;                                                       //아이템 드롭 번호
        public int nDropRate;                                                        //드롭비율(100% = 10000)
        public int nItemUnique;                                                      //아이템고유값
        public int nItemNum;                                                         //아이템 숫자

        public ItemDropInfo(int index, int rate, int unique, int num)
        {
            nDropIndex = index; nDropRate = rate;
            nItemUnique = unique; nItemNum = num;
        }
    }
}
