/*
 * Tracks the rewards of the current battle and shows them in a dialog, along with a "crazy mode"
 * gauge and short-lived bonus reward skills. Start hides the panels, wires the buttons and
 * allocates the slot arrays, then InitRewardInfo reads the current map and user. During battle,
 * SetKillCount and SetSkillExp collect experience, a monster list and skill experience, and fill
 * the gauge; SendPacketRewardInfo packs these into a save request and resets them. Update blinks
 * labels, drains the gauge once crazy mode is used, and expires reward-skill slots once per
 * second. Start must run before the other methods, since it creates the arrays they index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using SPPacket;
using PrivaRa;
using ObvaTec;
using GAME;
using SPSound;

//-----------------------------------------------------------------------------
// BattleRewardDlg
//
//-----------------------------------------------------------------------------
public class BattleRewardDlg : UIBaseDialog	
{
	// Info
	public Text pkMapName;
	/// <summary>
	/// Shown only when the map has one of the checked attributes; Update then alternates its color
	/// between red and green.
	/// </summary>
	public Image pkMapATBBG;

	// Reward
	public GameObject pkStageClear;
	public GameObject pkBossClear;
	/// <summary>
	/// Parallel to pkItemNum: the boss-clear slot nAddItem indexes both arrays.
	/// </summary>
	public Image[] pkItemIcon;
	public Text[] pkItemNum;
	public Button pkGoVillage;
	public Button pkCloseClear;

	// CrazyMode
	public Button pkShowRP;
	/// <summary>
	/// The gauge is this bar's sizeDelta.x, from 0 up to fCrazyMaxLength.
	/// </summary>
	public Image pkCrazyBar;
	public Outline pkCrazyIcon;
	public Button pkCrazyMode;
	public Text pkCrazyText;

	// RewardSkill
	public Image[] pkRewardSkill;
	/// <summary>
	/// Parallel to pkRewardSkill and shows each slot's remaining seconds.
	/// </summary>
	public Text[] pkWaitTimer;
	/// <summary>
	/// Re-parented onto whichever reward skill slot was filled most recently.
	/// </summary>
	public Image pkRewardNotice;

	// ScreenShot
	public Image pkScreenShot;

	private Animator pkBattleRewardAnimator;

	/// <summary>
	/// Countdowns in seconds; a map info timer of 0 or less means the attribute label does not
	/// blink.
	/// </summary>
	private float fUpdateMapInfoTimer;
	private float fUpdateCrazyTextTimer;
	private float fUpdateCrazyBarTimer;
	private bool bMapATBColorChange = false;
	/// <summary>
	/// bUnderCrazyMode means the gauge is full and the button is clickable; bUseCrazyMode means it
	/// was clicked and the bar is draining.
	/// </summary>
	private bool bUnderCrazyMode = false;
	private bool bUseCrazyMode = false;
	private bool bCrazyModeColorChange = false;
	private bool bCrazyBarColorChange = false;
	/// <summary>
	/// Set while the text reads "Click Now !!", so the next red phase restores "Crazy Mode".
	/// </summary>
	private bool bCrazyTextChange = false;

	private GkBattleChar pkMyChar = null; // No Release
	/// <summary>
	/// Sum of kill experience since the last send; SendPacketRewardInfo does nothing while it is 0.
	/// </summary>
	private long nExpReward = 0;
	/// <summary>
	/// Entries of the form "seed,kind,grade", separated by "|".
	/// </summary>
	private string szMonsterList = string.Empty;
	/// <summary>
	/// Seven parallel slots with nSkillExp; an id of 0 marks an empty slot.
	/// </summary>
	private int[] nSkillID;
	private int[] nSkillExp;
	private int nMapIndex = 0;
	/// <summary>
	/// Next free icon slot in the boss-clear reward display.
	/// </summary>
	private int nAddItem = 0;
	private Color kCrazyBarColor;
	private float fCrazyMaxLength = 460f;
	/// <summary>
	/// Gauge added per kill, recomputed from the character level in InitRewardInfo.
	/// </summary>
	private float fCrazyIncrease = 40f;
	/// <summary>
	/// Reward skills drawn during the current crazy mode, capped at 3 by OnClickUseCrazyMode and
	/// reset in EndCrazyMode.
	/// </summary>
	private int nBonusSkillCount = 0;
	private List<int> kRewardSkillList = null; // No Release
	private float fSkillUpdateTimer;
	/// <summary>
	/// Per slot: the skill id, with 0 meaning empty, and an absolute Time.time expiry in
	/// fRewardWaitTimer.
	/// </summary>
	private int[] nRewardSkillID;
	private float[] fRewardWaitTimer;
	/// <summary>
	/// Slot that pkRewardNotice is attached to, or -1 when none.
	/// </summary>
	private int nRewardNoticeIndex = -1;
	

	//-------------------------------------------------------------------------
	// Overrides
	//-------------------------------------------------------------------------	
	void Start ()
	{
		SetDialog(eUIDialogID.UID_BATTLEREWARD_DLG);

		SetChangeOrder(false); // BackButton, Scene Order
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		if (pkMapATBBG != null)
		{
			pkMapATBBG.gameObject.SetActive(false);
		}
		
		if (pkStageClear != null)
		{
			pkStageClear.SetActive(false);
		}
		
		if (pkBossClear != null)
		{
			pkBossClear.SetActive(false);
		}
		
		for (int i = 0; i < pkItemIcon.Length; ++i )
		{
			if (pkItemIcon[i] != null)
				pkItemIcon[i].gameObject.SetActive(false);
		}

		if (pkGoVillage != null)
		{
			pkGoVillage.onClick.AddListener(OnClickGoVillage);
		}
		if (pkCloseClear != null)
		{
			pkCloseClear.onClick.AddListener(OnClickCloseClear);
		}

		if (pkShowRP != null)
		{
			pkShowRP.onClick.AddListener(OnClickShowRP);
			// The road point toggle is visible only in the editor.
			pkShowRP.gameObject.SetActive(GkPlatform.IsEditor);
		}

		if (pkCrazyBar != null)
		{
			// Keeps the authored bar color so crossfades can restore it; the bar starts white and
			// the outline blue until the gauge fills.
			kCrazyBarColor = pkCrazyBar.color;
			pkCrazyBar.color = Color.white;
			pkCrazyIcon.effectColor = Color.blue;
		}
		if (pkCrazyMode != null)
		{
			pkCrazyMode.onClick.AddListener(OnClickUseCrazyMode);
			// Stays disabled until IncreaseCrazyMode sees a full gauge.
			pkCrazyMode.interactable = false;
		}
		for (int i = 0; i < pkRewardSkill.Length; ++i)
		{
			if (pkRewardSkill[i] != null)
			{
				pkRewardSkill[i].gameObject.SetActive(false);
			}
		}

		if (pkRewardNotice != null)
		{
			// Alpha starts at 0 so the later CrossFadeAlpha to 1 fades the notice in.
			pkRewardNotice.canvasRenderer.SetAlpha(0.0f);
			pkRewardNotice.gameObject.SetActive(false);
		}

		if (GkPlatform.IsIPhone && pkScreenShot != null)
		{
			pkScreenShot.gameObject.SetActive(false);
		}

		pkBattleRewardAnimator = gameObject.GetComponent<Animator>();

		// Seven entries match the fixed loop bound of 7 in InitRewardPacketInfo, SetSkillExp and
		// SendPacketRewardInfo.
		nSkillID = new int[7];
		nSkillExp = new int[7];
		nAddItem = 0;
		nBonusSkillCount = 0;
		fSkillUpdateTimer = 1.0f;
		// Sized from pkRewardSkill so that each index lines up with an icon and with pkWaitTimer.
		nRewardSkillID = new int[pkRewardSkill.Length];
		fRewardWaitTimer = new float[pkRewardSkill.Length];
		nRewardNoticeIndex = -1;

		// Must follow the allocations above, because it clears nSkillID and the reward slot
		// arrays.
		InitRewardInfo();
		SetShowAni(false);
		SetShow(false);
	}

	protected override void Update()
	{
		base.Update();
		// Once started, the timer restarts at 2 seconds on every flip, so the label keeps blinking
		// until InitRewardInfo sets it to 0.
		if (fUpdateMapInfoTimer > 0)
		{
			fUpdateMapInfoTimer -= Time.deltaTime;
			if (fUpdateMapInfoTimer <= 0)
			{
				if (!bMapATBColorChange)
				{
					pkMapATBBG.CrossFadeColor(Color.red, 2.0f, false, false);
				}
				else
				{
					pkMapATBBG.CrossFadeColor(Color.green, 2.0f, false, false);
				}
				bMapATBColorChange = !bMapATBColorChange;
				fUpdateMapInfoTimer = 2.0f;
			}
		}

		// While the gauge is full, the text alternates red and yellow every 0.5 seconds; before
		// use, the yellow phase also swaps in "Click Now !!".
		if (bUnderCrazyMode)
		{
			fUpdateCrazyTextTimer -= Time.deltaTime;
			if (fUpdateCrazyTextTimer <= 0)
			{
				if (!bCrazyModeColorChange)
				{
					pkCrazyText.CrossFadeColor(Color.red, 0.5f, false, false);
					if (bCrazyTextChange)
					{
						pkCrazyText.text = "Crazy Mode";
						bCrazyTextChange = false;
					}
				}
				else
				{
					pkCrazyText.CrossFadeColor(Color.yellow, 0.5f, false, false);
					if (!bUseCrazyMode)
					{
						pkCrazyText.text = "Click Now !!";
						bCrazyTextChange = true;
					}
				}
				bCrazyModeColorChange = !bCrazyModeColorChange;
				fUpdateCrazyTextTimer = 0.5f;
			}
			// After the click, the bar blinks red and white and shrinks.
			if (bUseCrazyMode)
			{
				fUpdateCrazyBarTimer -= Time.deltaTime;
				if (fUpdateCrazyBarTimer <= 0)
				{
					if (!bCrazyBarColorChange)
					{
						pkCrazyBar.CrossFadeColor(Color.red, 0.5f, false, false);
					}
					else
					{
						pkCrazyBar.CrossFadeColor(Color.white, 0.5f, false, false);
					}
					bCrazyBarColorChange = !bCrazyBarColorChange;
					fUpdateCrazyBarTimer = 0.5f;
				}
				if (pkMyChar != null && pkMyChar.IsBattleStarted())
				{
					Vector2 v = pkCrazyBar.rectTransform.sizeDelta;
					// Shrinks 40 units per second toward 0, so a full 460 bar lasts 11.5 seconds,
					// counted only while the battle is started.
					float length = Mathf.MoveTowards(v.x, 0f, Time.deltaTime*40f);
					// Snaps tiny widths to 0 and ends crazy mode.
					if (length < 0.2f)
					{
						length = 0f;
						EndCrazyMode();
					}
					v.x = length;
					pkCrazyBar.rectTransform.sizeDelta = v;
				}
			}
		}

		// Reward slots are checked once per second, not every frame.
		fSkillUpdateTimer -= Time.deltaTime;
		if (fSkillUpdateTimer <= 0)
		{
			for (int i=0; i < fRewardWaitTimer.Length; ++i)
			{
				// Skips empty slots and slots whose timer was cleared.
				if (nRewardSkillID[i] == 0 || fRewardWaitTimer[i] <= 0)
				{
					continue;
				}
				if (Time.time > fRewardWaitTimer[i])
				{
					ClearRewardSkill(i);
				}
				else
				{
					// "{0:n0}" rounds the remaining time, so 29.6 seconds shows "30".
					pkWaitTimer[i].text = string.Format("{0:n0}", (fRewardWaitTimer[i] - Time.time));
					if (nRewardNoticeIndex == i)
					{
						// The notice fades out once more than 3 of the 30 seconds have passed,
						// then detaches from the slot index.
						if (fRewardWaitTimer[i] - Time.time < 27.0f)
						{
							if (pkRewardNotice != null && pkRewardNotice.gameObject.activeInHierarchy)
							{
								pkRewardNotice.CrossFadeAlpha(0.0f, 1.0f, true);
								nRewardNoticeIndex = -1;
							}
						}
					}
				}
			}
			fSkillUpdateTimer = 1.0f;
		}
	}


	//-------------------------------------------------------------------------
	// Methods
	//-------------------------------------------------------------------------
	public void SetMyChar(GkBattleChar battlechar)
	{
		pkMyChar = battlechar;
	}

	public void InitRewardPacketInfo()
	{
		nExpReward = 0;
		szMonsterList = string.Empty;
		for (int i = 0; i < 7; ++i )
		{
			nSkillID[i] = 0;
			nSkillExp[i] = 0;
		}
	}

	/// <summary>
	/// Rebuilds the per-map state: map name and index, attribute label, gauge step, the list of
	/// reward skill candidates, and empty reward slots.
	/// </summary>
	public void InitRewardInfo()
	{
		GkMapBase pkMapBase = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (pkMapBase != null && pkMapName != null)
		{
			pkMapName.text = pkMapBase.GetMapName();
			// nMapIndex is sent later as the packet's mapid.
			nMapIndex = pkMapBase.GetMapIndex();
		}
		InitRewardPacketInfo(); // reset

		//
		GkMapBase pkCurMap = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (pkCurMap != null)
		{
			string atbtext = string.Empty;
			if (pkCurMap.IsMapATB(256L))
			{
				atbtext = "HIDDEN";
			}
			// Checked second, so this label wins when both attributes are set.
			if (pkCurMap.IsMapATB(512L))
			{
				atbtext = "SECRET";
			}
			if (atbtext.Length > 0)
			{
				Text txt = pkMapATBBG.GetComponentInChildren<Text>();
				if (txt != null)
				{
					txt.text = atbtext;
				}
				pkMapATBBG.gameObject.SetActive(true);
				// The first color flip happens after 2 seconds.
				fUpdateMapInfoTimer = 2.0f; // SetColor
			}
			else
			{
				pkMapATBBG.gameObject.SetActive(false);
				fUpdateMapInfoTimer = 0.0f;
			}
		}

		//
		GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (pkUser == null)
		{
			return;
		}

		// Init CrazyMode
		fCrazyIncrease = 20 + (pkUser.GetCharLevel()/10);
		// An increment of 0 only syncs the bar width to the gauge stored in the battle manager.
		IncreaseCrazyMode(0);

		// RewardSkill
		if (kRewardSkillList == null)
		{
			kRewardSkillList = new List<int>();
		}
		kRewardSkillList.Clear();
		List<SKILL_INFO> plist = TSingleton<GkGameDataManager>.Instance.GetListAllData<SKILL_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_SKILL_INFO);
		if (plist != null && plist.Count > 0)
		{
			// Level 50 with vocation grade 2 gives 100 + 10 + 20 = 130; the result never exceeds
			// 140.
			int iMaxDifficulty = Math.Min(140, 100 + pkUser.GetCharLevel()/5 + pkUser.GetVocGrade()*10);
			for (int i = 0; i < plist.Count; i++)
			{
				// Skills matching attribute mask 288 are never offered.
				if (plist[i].IsATB(288L))
				{
					continue;
				}
				if (plist[i].DIFFICULTY > iMaxDifficulty)
				{
					continue;
				}
				if (!pkUser.IsSameRace(plist[i].NEEDRACE)) // Race Check
				{
					continue;
				}
				eCharBaseVocation vocation = CharDefine.ConvertBaseVocation(plist[i].NEEDVOCATION);
				if (!pkUser.CheckEnableVocation(vocation)) // Voc-Group Check
				{
					continue;
				}
                // The candidates drawn from at random by SetRewardSkill.
                kRewardSkillList.Add(plist[i].SKILLID);
			}
		}
		
		//
		for (int i = 0; i < pkRewardSkill.Length; ++i)
		{
			nRewardSkillID[i] = 0;
			fRewardWaitTimer[i] = 0;
		}
	}

	/// <summary>
	/// Called per defeated monster; a null argument is ignored.
	/// </summary>
	public void SetKillCount(GkBattlePower pkBattlePower)
	{
		if (pkBattlePower == null)
		{ 
			return;
		}
		nExpReward += pkBattlePower.GetExpReward();
		// Has no effect while the gauge is already full.
		IncreaseCrazyMode(fCrazyIncrease);
		if (szMonsterList.Length > 0)
		{
			szMonsterList += "|";
		}
		// Battle seed 1000, difficulty 2, stat sum 300, level 10 and exp 50 give 1362, and the
		// entry "1362,kind,grade".
		int iSeed = TSingleton<GkBattleManager>.Instance.GetBattleSeed() + GkBattleManager.Difficulty;
		iSeed += pkBattlePower.GetStatSum() + pkBattlePower.GetCharLevel() + pkBattlePower.GetOriginExp();
		szMonsterList += string.Format("{0},{1},{2}", iSeed, pkBattlePower.GetCharKind(), pkBattlePower.GetRandomGrade());
		
		// ExpMode
		RewardNoticeDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
		if (dlg != null)
		{
			dlg.SetNoticeExp(pkBattlePower.GetExpReward());
			dlg.SetNoticeGold(pkBattlePower.GetGoldReward());
		}
	}

	/// <summary>
	/// Adds to the slot already holding the id, otherwise claims the first empty slot; when all
	/// seven slots hold other ids, the experience is dropped.
	/// </summary>
	public void SetSkillExp(int skillid, int addexp)
	{
		bool binit = false;
		for (int i = 0; i < 7; ++i)
		{
			if (nSkillID[i] == skillid)
			{
				nSkillExp[i] += addexp;
				binit = true;
				break;
			}
		}
		if (!binit)
		{
			for (int i = 0; i < 7; ++i)
			{
				if (nSkillID[i] == 0)
				{
					nSkillID[i] = skillid;
					nSkillExp[i] += addexp;
					break;
				}
			}
		}
	}

	void PlayAnimation(string aniname)
	{
		if (pkBattleRewardAnimator != null)
		{
			pkBattleRewardAnimator.Play(aniname);
		}
	}

	/// <summary>
	/// Returns early when no experience was earned, leaving the skill slots untouched.
	/// </summary>
	public void SendPacketRewardInfo()
	{
		// Packet Info
		if (nExpReward <= 0)
		{ 
			return;
		}
		GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (pkUser == null)
		{
			return;
		}
		GkBattleChar pkMyBattle = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
		if (pkMyBattle == null)
		{
			return;
		}

		int playerlevel = pkUser.GetCharLevel();
		long friendid = 0;
		int finfo = 0;
		long exp = nExpReward;
		// The friend fee applies only on maps without attribute 16384.
		if (!TSingleton<GkMapManager>.Instance.IsCurrentMapATB(16384L))
		{
			GkCharFriendInfo pkFriend = TSingleton<GkCharManager>.Instance.GetUseFriendInfo();
			if (pkFriend != null)
			{
				// FriendInfo
				friendid = pkFriend.m_nFriendID;
				finfo = pkFriend.m_nTotalLevel;
				int fexpfee = pkFriend.GetExpFee(pkUser.GetCharLevel() + (pkUser.GetVocGrade() * 127));
				// For 1000 exp: 5% off gives 950, then a 10% fee removes 95, leaving 855; the fee
				// removes at least 1.
				exp -= exp/20;
				exp -= Math.Max(1L, exp*fexpfee/100);
			}
		}
		// The packet level is raised by one when the gained exp will level the user up.
		if (pkUser.IsLevelUpExp(exp))
		{
			playerlevel++;
		}

		// skill
		string skillinfo = string.Empty;
		for (int i = 0; i < 7; ++i)
		{
			// Only skills the user owns are sent and cleared; other slots keep their values.
			GkCharSkillInfo pkChaSkill = pkUser.GetSkillInfo(nSkillID[i]);
			if (pkChaSkill != null)
			{
				if (skillinfo.Length > 0)
				{
					skillinfo += "|";
				}
				// Entries are "id,exp", plus ",cooltime" when the battle skill exists, separated
				// by "|".
				skillinfo += (nSkillID[i].ToString() + "," + nSkillExp[i]);
				GkBattleCharSkill pkBatSkill = pkMyBattle.GetBattleSkill(nSkillID[i]);
				if (pkBatSkill != null)
				{
					skillinfo += ("," + pkBatSkill.GetRemainCoolTime());
				}
				nSkillID[i] = 0;
				nSkillExp[i] = 0;
			}
		}
		
		// Area Index
		int iAreaIndex = 0;
		GkMapAreaInfo pkArea = TSingleton<GkMapManager>.Instance.GetCurrentMapAreaInfo();
		if (pkArea != null)
		{
			iAreaIndex = pkArea.GetAreaIndex(); 
		}

		// Packet
		SOCKET_BATTLEREWARD_SAVE_REQ kPacket = new SOCKET_BATTLEREWARD_SAVE_REQ();
		kPacket.area = iAreaIndex;
		kPacket.level = playerlevel;
		kPacket.mapid = nMapIndex;
		kPacket.hp = pkUser.GetHP();
		kPacket.mp = pkUser.GetMP();
		kPacket.fid = friendid;
		kPacket.finfo = finfo;
		kPacket.abc = szMonsterList;
		kPacket.skillinfo = skillinfo;

		TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEREWARD_SAVE_REQ, kPacket);

		// reset
		InitRewardPacketInfo();

		// Item
		TSingleton<GkItemManager>.Instance.SendBattleUseItem();

		// Boss
		TSingleton<GkMapManager>.Instance.AddBossBattleCoolTime();
	}

	/// <summary>
	/// Shows the stage clear panel, then ends crazy mode and zeroes the bar width while keeping its
	/// height.
	/// </summary>
	public void ShowStageClear()
	{
		if (pkStageClear != null)
		{
			pkStageClear.SetActive(true);
			PlayAnimation("BattleReward_StageClear");
			TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Mission4");
		}
		
		EndCrazyMode();
		pkCrazyBar.rectTransform.sizeDelta = Vector2.up * pkCrazyBar.rectTransform.sizeDelta.y;
	}

	public void ShowBossClear()
	{
		GkMapGroupInfo pkMapGroup = TSingleton<GkMapManager>.Instance.GetCurrentMapGroupInfo();
		if (pkMapGroup == null)
		{
			return;
		}
		if (pkBossClear != null)
		{
			// SET ICON
			nAddItem = 0;
			for (int i = 0; i < pkItemIcon.Length; ++i)
			{
				if (pkItemIcon[i] != null)
					pkItemIcon[i].gameObject.SetActive(false);
			}
			SetAddItem(pkMapGroup.nRewardItem1, pkMapGroup.nRewardNum1);
			SetAddItem(pkMapGroup.nRewardItem2, pkMapGroup.nRewardNum2);
			SetAddKey(pkMapGroup.nRewardKeyIndex, pkMapGroup.nRewardkeyNum);
			pkBossClear.SetActive(true);
		}
	}

	void SetAddItem(int itemunique, int itemnum)
	{
		if (itemunique <= 0 || itemnum <= 0)
		{
			return;
		}
		if (nAddItem >= pkItemIcon.Length)
		{
			return;
		}
		if (pkItemIcon[nAddItem] == null)
		{
			return;
		}
		if (pkItemNum[nAddItem] == null)
		{
			return;
		}

		GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
		if (pkItemInfo == null)
		{
			return;
		}
		pkItemIcon[nAddItem].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkItemInfo.GetIconName());
		pkItemNum[nAddItem].text = string.Format("+{0}", itemnum);
		pkItemIcon[nAddItem].gameObject.SetActive(true);
		// Items priced above 999 get the icon effect.
		if (pkItemInfo.GetBuyPrice() > 999)
		{
			SetIconFx(pkItemIcon[nAddItem].transform, true);
		}
		else
		{
			SetIconFx(pkItemIcon[nAddItem].transform, false);
		}
		nAddItem += 1;
	}
	private void SetAddKey(int keyindex, int keynum)
	{
		// Key
		if (keyindex <= 0 || keynum <= 0)
		{
			return;
		}
		if (nAddItem >= pkItemIcon.Length)
		{
			return;
		}
		if (pkItemIcon[nAddItem] == null)
		{
			return;
		}
		if (pkItemNum[nAddItem] == null)
		{
			return;
		}

		string spriteicon = string.Format("Key{0}", keyindex);
		pkItemIcon[nAddItem].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(spriteicon);
		pkItemNum[nAddItem].text = string.Format("+{0}", keynum);
		pkItemIcon[nAddItem].gameObject.SetActive(true);
		// Keys with an index above 1 get the icon effect.
		if (keyindex > 1)
		{
			SetIconFx(pkItemIcon[nAddItem].transform, true);
		}
		else
		{
			SetIconFx(pkItemIcon[nAddItem].transform, false);
		}
		nAddItem += 1;
	}
	private void SetIconFx(Transform parent, bool bShow)
	{
		Transform fxtrans = SPUtil.GetChild(parent, "IconFX1");
		if (fxtrans != null)
		{
			fxtrans.gameObject.SetActive(bShow);
		}
	}

	/// <summary>
	/// Ignored while the gauge is full. The width becomes min(460, stored gauge + inc) and is
	/// written back as an int; for example, 440 + 25 caps at 460 and turns the mode on.
	/// </summary>
	void IncreaseCrazyMode(float inc)
	{
		if (bUnderCrazyMode)
		{
			return;
		}
			
		Vector2 v = pkCrazyBar.rectTransform.sizeDelta;
		float length = Mathf.Min(fCrazyMaxLength, TSingleton<GkBattleManager>.Instance.GetCrazyModeGage() + inc);
		v.x = length;
		pkCrazyBar.rectTransform.sizeDelta = v;
		TSingleton<GkBattleManager>.Instance.SetCrazyModeGage((int)v.x);

		pkCrazyBar.CrossFadeColor(kCrazyBarColor, 0.5f, false, false);

		if (v.x >= fCrazyMaxLength)
		{
			bUnderCrazyMode = true;
			pkCrazyMode.interactable = true;
			pkCrazyIcon.effectColor = Color.red;
		}
	}

	void EndCrazyMode()
	{
		bUnderCrazyMode = false;
		bUseCrazyMode = false;
		
		// Zeroed timers make the next blink start immediately when the gauge fills again.
		fUpdateCrazyTextTimer = 0;
		fUpdateCrazyBarTimer = 0;
			
		pkCrazyMode.interactable = false;
		pkCrazyBar.CrossFadeColor(kCrazyBarColor, 0.5f, false, false);
		pkCrazyText.CrossFadeColor(Color.white, 0.5f, false, false);
		pkCrazyIcon.effectColor = Color.blue;

		GkBattleChar pkUser = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
		if (pkUser != null)
		{
			pkUser.SetCrazyMode(false);
		}
		
		nBonusSkillCount = 0;
	}

	/// <summary>
	/// Fills the first inactive slot with one random candidate, for 30 seconds; nothing happens in
	/// VS or PVP modes, or when every slot is active.
	/// </summary>
	void SetRewardSkill()
	{
		if (GkBattleManager.IsBattleVSMode() || GkBattleManager.IsUserPVPMode())
		{
			return;
		}
		if (kRewardSkillList == null || kRewardSkillList.Count == 0)
		{
			return;
		}
		int skillindex = UnityEngine.Random.Range(0, kRewardSkillList.Count);
		for (int i=0; i < pkRewardSkill.Length; ++i)
		{
			if (pkRewardSkill[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			SKILL_INFO pkSkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(kRewardSkillList[skillindex].ToString());
			if (pkSkillData == null)
			{
				continue;
			}
			nRewardSkillID[i] = pkSkillData.SKILLID;
			fRewardWaitTimer[i] = Time.time + 30.0f;
			pkWaitTimer[i].text = string.Format("{0:n0}", (fRewardWaitTimer[i] - Time.time));
			pkRewardSkill[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteSkillIcon(pkSkillData.SKILLID);
			pkRewardSkill[i].gameObject.SetActive(true);
			// Alpha
			pkRewardSkill[i].canvasRenderer.SetAlpha(0.1f);
			pkRewardSkill[i].CrossFadeAlpha(1.0f, 1.0f, true);
			// Notice
			if (pkRewardNotice != null)
			{
				// Moves the notice under this slot at its origin.
				pkRewardNotice.transform.SetParent(pkRewardSkill[i].transform, false);
				pkRewardNotice.transform.localPosition = Vector3.zero;
				pkRewardNotice.gameObject.SetActive(true);
				pkRewardNotice.CrossFadeAlpha(1.0f, 1.0f, true);
				nRewardNoticeIndex = i;
			}
			// Sound
			TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_ITEMPUSH");
			// GeneralNotice
			string skillname = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("rewardskill"), pkSkillData.SKILLNAME);
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(skillname);
			break;
		}
	}

	/// <summary>
	/// Empties one slot; the notice is not detached here.
	/// </summary>
	void ClearRewardSkill(int index)
	{
		if (index < 0 || index >= nRewardSkillID.Length)
		{
			return;
		}
		pkRewardSkill[index].gameObject.SetActive(false);
		nRewardSkillID[index] = 0;
		fRewardWaitTimer[index] = 0;
	}

	//-------------------------------------------------------------------------
	// UIListeners
	//-------------------------------------------------------------------------
	void OnClickUseCrazyMode()
	{
		// Each click, up to three per crazy mode, draws a reward skill, even after the mode is
		// already in use.
		if (nBonusSkillCount < 3)
		{
			SetRewardSkill();
			nBonusSkillCount++;
		}
		if (bUseCrazyMode)
		{
			return;
		}
		bUseCrazyMode = true;

		GkBattleChar pkUser = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
		if (pkUser != null)
		{
			pkUser.SetCrazyMode(true);
		}
		// The stored gauge is reset while the bar itself drains visually in Update.
		TSingleton<GkBattleManager>.Instance.SetCrazyModeGage(0);
	}

	void OnClickGoVillage()
	{
		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
		SetShow(false);
	}

	void OnClickCloseClear()
	{
		if(pkBossClear != null)
		{
			pkBossClear.SetActive(false);
		}
	}
	
	void OnClickShowRP()
	{
		GkMapBase pkMapBase = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (pkMapBase != null)
		{
			pkMapBase.ShowToggleRoadPoint();
		}
	}

	/// <summary>
	/// Hands a live slot's skill to the battle manager, then frees the slot.
	/// </summary>
	public void OnClickUseRewardSkill(int index)
	{
		if (index < 0 || index >= nRewardSkillID.Length)
		{
			return;
		}
		if (nRewardSkillID[index] == 0 || fRewardWaitTimer[index] <= 0)
		{
			return;
		}
		TSingleton<GkBattleManager>.Instance.SetUserRewardSkill(nRewardSkillID[index]);
		ClearRewardSkill(index);
	}
}
