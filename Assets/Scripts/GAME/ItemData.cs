/*
 * Holds one item as a unique number and a count; a unique of zero or a count of zero or less means
 * no valid item.
 */
using UnityEngine;

namespace GAME
{
    //! 아이템 하나를 나타냅니다.
    public class ItemData
    {
        //! Unique상수입니다. (예: 무기-철검-캠벨)
        public int nItemUnique;
        //! 개수입니다.
        public int nItemNum;

        //! 생성자입니다.
        public ItemData()
        {
            // New instances start with both fields at zero, so IsValidItem returns false until
            // data is set.
            Init();
        }

        //! 초기화합니다.
        public void Init()
        {
            nItemUnique = 0;
            nItemNum = 0;
        }

        //! 데이터를 설정합니다.
        public void SetItemData( ItemData pkinfo)
        {
            // Copies both fields from pkinfo, which must not be null.
            nItemUnique = pkinfo.nItemUnique;
            nItemNum = pkinfo.nItemNum;
        }

        //! 유효한 아이템인지 확인
        public bool IsValidItem()
        {
            // For example, unique 5 with count 0 is invalid.
            if( nItemUnique == 0 || nItemNum <= 0 )
            {
                return false;
            }

            return true;
        }
    }
}
