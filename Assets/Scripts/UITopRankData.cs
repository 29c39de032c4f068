/*
 * Fills a fixed set of top-ranking rows indexed by rank. Init hides every rank and flag image and
 * sets each name to the no-rank text, then each SetTopRankData call shows one ranker.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;

public class UITopRankData : MonoBehaviour
{
	public Image[] pkRank;
	public Image[] pkNational;
	public Text[] pkCharName;

	public UITopRankData()
	{
	}

	public void Init()
	{
		for(int i = 0; i < pkRank.Length; ++i) {
			pkRank[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < pkNational.Length; ++i) {
			pkNational[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < pkCharName.Length; ++i) {
			pkCharName[i].text = TSingleton<GkTextManager>.Instance.GetTextFromUI("norank");
		}
	}

	public void SetTopRankData(GkTopRankerData rankdata)
	{
		if (rankdata == null) {
			return;
		}

		// Rank is 1-based, so rank 1 fills slot 0; ranks outside 1 to pkRank.Length are ignored.
		int nRank = rankdata.nRank - 1;
		if(nRank < 0 || nRank >= pkRank.Length) {
			return;
		}

		pkNational[nRank].sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(rankdata.szCountry);
		pkCharName[nRank].text = rankdata.szCharName;
		
		pkRank[nRank].gameObject.SetActive(true);
		pkNational[nRank].gameObject.SetActive(true);
		
		gameObject.SetActive(true);
	}
}
