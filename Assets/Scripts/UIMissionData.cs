/*
 * Shows one daily-mission row. SetMissionInfo lays out rewards in a fixed order (item, key,
 * crystal, gold) in as many slots as pkItemIcon has, hides the rest, then calls SetMissionData.
 * SetMissionData reads progress from GameClient's daily info to size the bar and pick a claimed,
 * claimable or in-progress look. The claim button sends a daily-bonus request for nMissionNum.
 */
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using PrivaRa;
using GAME;

public class UIMissionData : MonoBehaviour
{
	public Text			pkMissionName;
	public Image		pkActiveIcon;
	public Text			pkMissionExplain;
	public Image		pkStatusBar;
	public Text			pkMissionCount;
	public Image[]		pkItemIcon;
	public Text[]		pkItemNum;
	public Button		pkGetReward;

	private bool		bGetAlready = false;
	private int			nMissionNum = 0;
	private int			nMaxCount = 0;
	/// <summary>
	/// Bar width in rect units at full progress; SetMissionData scales it by the completion ratio.
	/// </summary>
	private float		fMaxBarWidth = 336f;

	private void Start()
	{
		if (pkGetReward != null)
		{
			pkGetReward.onClick.AddListener(OnClickGetReward);
		}
	}

	public void SetMissionInfo(DAILYBONUS_INFO bonusinfo, int addgold)
	{
		if (bonusinfo == null)
		{
			return;
		}
		// nMissionNum is later cast to eDailyMission for progress lookups and sent as bonusparam
		// when claiming.
		nMissionNum = bonusinfo.BONUSPARAM;
		nMaxCount = bonusinfo.NEEDCOUNT;
		pkMissionName.text = TSingleton<GkTextManager>.Instance.GetTextFromUI(bonusinfo.BONUSNAME);
		string explain = TSingleton<GkTextManager>.Instance.GetTextFromUI(bonusinfo.EXPLAINKEY);
		pkMissionExplain.text = string.Format(explain, bonusinfo.NEEDCOUNT);
		int itemindex = 0;
		if (itemindex < pkItemIcon.Length && bonusinfo.ITEMUNIQUE > 0 && bonusinfo.ITEMNUM > 0)
		{
			pkItemIcon[itemindex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(bonusinfo.ITEMUNIQUE);
			pkItemNum[itemindex].text = bonusinfo.ITEMNUM.ToString();
			itemindex++;
		}
		if (itemindex < pkItemIcon.Length && bonusinfo.KEYINDEX > 0 && bonusinfo.KEYNUM > 0)
		{
			string icon = "Key" + bonusinfo.KEYINDEX.ToString();
			pkItemIcon[itemindex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(icon);
			pkItemNum[itemindex].text = bonusinfo.KEYNUM.ToString();
			itemindex++;
		}
		if (itemindex < pkItemIcon.Length && bonusinfo.CRYSTAL > 0)
		{
			pkItemIcon[itemindex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Crystal");
			pkItemNum[itemindex].text = bonusinfo.CRYSTAL.ToString();
			itemindex++;
		}
		if (itemindex < pkItemIcon.Length && bonusinfo.GOLDCOIN > 0)
		{
			// The integer arithmetic truncates: GOLDCOIN 100, addgold 20 and a rate of 150 give
			// 120 * 150 / 100 = 180.
			int rewardgold = (bonusinfo.GOLDCOIN + addgold) * TSingleton<GameClient>.Instance.GetOPModeDailyGoldRate() / 100;
			pkItemIcon[itemindex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Goldcoins");
			pkItemNum[itemindex].text = rewardgold.ToString();
			itemindex++;
		}
		// pkItemNum must be at least as long as pkItemIcon, since both are indexed with the same
		// i.
		for (int i = 0;i < pkItemIcon.Length;i++)
		{
			if (i < itemindex)
			{
				pkItemIcon[i].gameObject.SetActive(true);
				pkItemNum[i].gameObject.SetActive(true);
			}
			else
			{
				pkItemIcon[i].gameObject.SetActive(false);
				pkItemNum[i].gameObject.SetActive(false);
			}
		}
		SetMissionData();
	}

	/// <summary>
	/// Can be called again without SetMissionInfo to refresh progress. Without daily info it
	/// returns and leaves the previous display unchanged.
	/// </summary>
	public void SetMissionData()
	{
		DailyBonusInfo dailyinfo = TSingleton<GameClient>.Instance.GetDailyInfo();
		if (dailyinfo == null)
		{
			return;
		}
		bGetAlready = dailyinfo.IsGetMissionReward((eDailyMission)nMissionNum);
		int missiondata = dailyinfo.GetMissionData((eDailyMission)nMissionNum);
		// The ratio is capped at 1, so overshoot still fills the bar exactly: 3 of 5 gives 0.6 *
		// 336 = 201.6 wide.
		float intensity = Mathf.Min(1f, (float)missiondata / (float)nMaxCount);
		pkStatusBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, intensity * fMaxBarWidth);
		pkMissionCount.text = string.Format("{0} / {1}", missiondata, nMaxCount);
		Color titlecolor = Color.white;
		// Claimed hides the button; reaching the count with no claim yet enables it; otherwise it
		// is visible but disabled.
		if (bGetAlready)
		{
			pkActiveIcon.color = Color.red;
			pkMissionExplain.color = Color.white;
			pkGetReward.gameObject.SetActive(false);
			Text buttontext = pkGetReward.GetComponentInChildren<Text>();
			if (buttontext != null)
			{
				buttontext.color = Color.gray;
			}
			titlecolor = Color.gray;
		}
		else if (missiondata >= nMaxCount)
		{
			pkActiveIcon.color = Color.red;
			pkMissionExplain.color = Color.white;
			pkGetReward.interactable = true;
			pkGetReward.gameObject.SetActive(true);
			Text buttontext = pkGetReward.GetComponentInChildren<Text>();
			if (buttontext != null)
			{
				buttontext.color = Color.white;
			}
			titlecolor = Color.yellow;
		}
		else
		{
			pkActiveIcon.color = Color.blue;
			pkMissionExplain.color = Color.gray;
			pkGetReward.interactable = false;
			pkGetReward.gameObject.SetActive(true);
			Text buttontext = pkGetReward.GetComponentInChildren<Text>();
			if (buttontext != null)
			{
				buttontext.color = Color.gray;
			}
		}
	}

	private void OnClickGetReward()
	{
		SOCKET_DAILYBONUS_REQ req = new SOCKET_DAILYBONUS_REQ();
		req.charunique = TSingleton<GameClient>.Instance.CharUnique;
		req.bonustype = 4;
		req.bonusparam = nMissionNum;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_DAILYBONUS_REQ, req);
		// The button stays disabled after the request; only the claimable branch of SetMissionData
		// sets it back to interactable.
		pkGetReward.interactable = false;
	}
}
