/*
 * Fills a zone banner with the first- and second-place players for one map group, taken from a
 * shared top-ranker list. The zone title comes from the map's localized name, found by looking up
 * the map with the group number as a string key. Entries for other groups are skipped; ranks 1 and
 * 2 fill their slots, and a missing rank shows a placeholder icon and the "norank" text.
 */
using PrivaRa;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 신규랭킹 정보
/// </summary>
public class UINewRankerData : MonoBehaviour
{
    public Text pkZoneTitle;    // 존 이름
    public Image pkRank1Icon;   // 1등 아이콘
    public Image pkRank1Country;// 1등 국가
    public Text pkRank1Name;    // 1등 캐릭명
    public Image pkRank2Icon;   // 2등 아이콘
    public Image pkRank2Country;// 2등 국가
    public Text pkRank2Name;    // 2등 캐릭명
    public GameObject pkIconFX1;// 1등 아이콘 효과
    public GameObject pkIconFX2;// 2등 아이콘 효과

    public void SetTopRankData(int mapgroupnum, List<GkTopRankerData> pkRankList)
    {
        if (pkRankList == null)
            return;

	    // The group number doubles as the map-info key, so "12" looks up the map record for group
	    // 12.
	    MAP_INFO pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(mapgroupnum.ToString());
        if (pkMapInfo == null)
            return;

        string szFormat = TSingleton<GkTextManager>.Instance.GetTextFromUI("stagerank");
        pkZoneTitle.text = string.Format(szFormat, TSingleton<GkTextManager>.Instance.GetTextFromMap(pkMapInfo.MAPNAME));
        bool bRank1 = false;
        bool bRank2 = false;

        foreach (GkTopRankerData pkData in pkRankList)
        {
            // The list may hold every group's rankers, so only entries for this group count.
            if (pkData.nMapGroupNum != mapgroupnum)
                continue;

            // Ranks other than 1 and 2 are ignored; if two entries share a rank, the later one
            // overwrites the earlier.
            if (pkData.nRank == 1)
            {
                pkRank1Icon.gameObject.SetActive(true);
                pkRank1Country.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkData.szCountry);
                pkRank1Name.text = pkData.szCharName;
                bRank1 = true;
            }
            else if (pkData.nRank == 2)
            {
                pkRank2Icon.gameObject.SetActive(true);
                pkRank2Country.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkData.szCountry);
                pkRank2Name.text = pkData.szCharName;
                bRank2 = true;
            }
        }

        // A missing first place hides its icon and effect and shows the "Monster" sprite in the
        // flag slot; when a ranker is found, the effect object is left as it was.
        if(!bRank1)
        {
			pkRank1Icon.gameObject.SetActive(false);
            pkRank1Country.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Monster");
            pkRank1Name.text = TSingleton<GkTextManager>.Instance.GetTextFromUI("norank");
            pkIconFX1.SetActive(false);
        }

        if (!bRank2)
        {
            pkRank2Icon.gameObject.SetActive(false);
            pkRank2Country.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Monster");
            pkRank2Name.text = TSingleton<GkTextManager>.Instance.GetTextFromUI("norank");
            pkIconFX2.SetActive(false);
        }
    }
}
