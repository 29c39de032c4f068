/*
 * Base type for one game data record. Each subclass fills its fields from a parsed row in SetData
 * and stores a type tag and a string key through the protected setters. The base class holds that
 * tag and key and returns them from its getters. Both text getters return an empty string unless a
 * subclass overrides them.
 */
namespace BradaRen
{
    public abstract class GkBaseData
    {
        public enum eGameDataType
        {
            eGDT_MIN = 0,
            eGDT_CHAR_RACEINFO,
            eGDT_CHAR_VOCATIONINFO,
            eGDT_CHAR_KINDINFO,
            eGDT_CHAR_NPCINFO,
            eGDT_CHAR_MONSTERINFO,
            eGDT_CHAR_BUFFINFO,
            eGDT_CHAR_EXPINFO,
            eGDT_CHAR_POSINFO,
            eGDT_SKILL_INFO,
            eGDT_MAP_INFO,
            eGDT_MAP_AREAINFO,
            eGDT_ITEM_INFO,
            eGDT_ITEM_DROPINFO,
            eGDT_ITEM_CRAFTINFO,
            eGDT_NATIONAL_INFO,
            eGDT_DAILYBONUS_INFO,
            eGDT_CASHSHOP_INFO,
            eGDT_SOUND_INFO,
            eGDT_BATTLE_WAVEINFO,
            eGDT_TEXT_INFO,
            eGDT_MAX,
        };

        private eGameDataType m_eGameDataType;
        private string szDataKey;

        public abstract void SetData(GkDataPaser row);

        public GkBaseData()
        {
            m_eGameDataType = eGameDataType.eGDT_MIN;
            szDataKey = string.Empty;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves szDataKey null until a subclass
        /// calls SetDataKey.
        /// </summary>
        public GkBaseData(eGameDataType eType)
        {
            m_eGameDataType = eType;
        }
        protected void SetTypeIndex(eGameDataType eType)
        {
            m_eGameDataType = eType;
        }
        public eGameDataType GetTypeIndex()
        {
            return m_eGameDataType;
        }

        protected void SetDataKey(string datakey)
        {
            szDataKey = datakey;
        }
        public string GetDataKey()
        {
            return szDataKey;
        }

        public virtual string GetTextData()
        {
            return string.Empty;
        }
        /// <summary>
        /// At this level the lang argument is ignored and the result is empty, as in the overload
        /// above.
        /// </summary>
        public virtual string GetTextData(int lang)
        {
            return string.Empty;
        }
    }
}
