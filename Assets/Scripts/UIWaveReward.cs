/*
 * Fills a wave's reward panel with the round label and reward slots. Rewards go in a fixed order:
 * item 1, item 2, gold, crystal, then experience, and each is skipped when zero. nAddCount points
 * at the next free slot, and leftover slots are hidden.
 */
using UnityEngine;
using PrivaRa;
using UnityEngine.UI;

public class UIWaveReward : MonoBehaviour
{
	public Text		pkRoundInfo;
	public Image[]	pkRewardIcon;
	public Text[]	pkRewardNum;

	private int nAddCount;

	public void SetWaveRewardData(BATTLE_WAVEINFO waveinfo)
	{	
		// Reset so that repeated calls refill from slot 0. Example: item 1 set, item 2 zero, gold
		// 100, crystal 0 and exp 50 fill slots 0 to 2 and hide the rest.
		nAddCount = 0;
		pkRoundInfo.text = string.Format ("Round {0}", waveinfo.WAVEROUND);		
		AddRewardItem(waveinfo.REWARDITEM1, waveinfo.REWARDNUM1);
		AddRewardItem(waveinfo.REWARDITEM2, waveinfo.REWARDNUM2);

		AddRewardGold(waveinfo.GOLDCOIN);
		AddRewardCrystal(waveinfo.CRYSTAL);
		AddRewardExp(waveinfo.EXP);

		if (nAddCount < pkRewardIcon.Length) {
			// pkRewardNum must be at least as long as pkRewardIcon, since both are indexed here.
			// The Add methods need one slot per non-zero reward, up to five.
			for (int i = nAddCount; i < pkRewardIcon.Length; ++i) {
				pkRewardIcon [i].gameObject.SetActive (false);
				pkRewardNum [i].gameObject.SetActive (false);
			}		
		}
	}

	private void AddRewardItem(int itemunique, int itemnum)
	{		
		// An item needs both a non-zero ID and a non-zero count.
		if (itemunique == 0 || itemnum == 0)
			return;

		pkRewardIcon [nAddCount].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon (itemunique);
		pkRewardNum [nAddCount].text = string.Format ("+{0}", itemnum);
		pkRewardIcon[nAddCount].gameObject.SetActive(true);
		pkRewardNum [nAddCount].gameObject.SetActive (true);
		nAddCount++;	
	}
	
	private void AddRewardGold(int goldcoin)
	{
		if (goldcoin == 0)
			return;

		pkRewardIcon [nAddCount].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("GoldCoins");
		pkRewardNum [nAddCount].text = string.Format ("{0}", goldcoin);
		pkRewardIcon[nAddCount].gameObject.SetActive(true);
		pkRewardNum [nAddCount].gameObject.SetActive (true);
		nAddCount++;	
	}

	private void AddRewardCrystal(int crystal)
	{
		if (crystal == 0)
			return;

		pkRewardIcon [nAddCount].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("Crystal");
		pkRewardNum [nAddCount].text = string.Format ("{0}", crystal);
		pkRewardIcon[nAddCount].gameObject.SetActive(true);
		pkRewardNum [nAddCount].gameObject.SetActive (true);
		nAddCount++;	
	}

	private void AddRewardExp(int exp)
	{
		if (exp == 0)
			return;

		pkRewardIcon [nAddCount].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("wings");
		pkRewardNum [nAddCount].text = string.Format ("Exp\r\n{0}", exp);
		pkRewardIcon[nAddCount].gameObject.SetActive(true);
		pkRewardNum [nAddCount].gameObject.SetActive (true);
		nAddCount++;	
	}
}
