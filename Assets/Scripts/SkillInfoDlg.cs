/*
 * Runs the skill information dialog. It lists owned and learnable skills in two scroll views,
 * shows the auto-skill steps and the battle-use potion slots, stores the auto HP/MP potion
 * thresholds and slots in PlayerPrefs, and opens a panel for raising a skill's grade. Start wires
 * every button and toggle, sizes the nSkillID and nBattleItem arrays and restores the potion
 * settings, so it must run before SetSkillInfo or any edit call. Auto-skill and battle-item edits
 * change those arrays, copy them as joined strings into the local character and redraw the icons.
 * The server gets the joined strings only when the dialog closes. Learning and enhancing send
 * request packets and do not change skill data here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

using GAME;
using SPPacket;

//-------------------------------------------------------------------------------------------------------
//-------------------------------------------------------------------------------------------------------

public class SkillInfoDlg : UIBaseDialog
{
	/// <summary>
	/// One icon per auto-skill step; its length fixes the size of nSkillID and the range
	/// OnClickSkillStep accepts.
	/// </summary>
	public Image[]		pkSkillStep;
	/// <summary>
	/// Remove buttons matched to pkSkillStep by index; each one is shown only while its step holds
	/// a known skill.
	/// </summary>
	public Button[]		pkRemoveSkill;
	/// <summary>
	/// Selection frame that OnClickSkillStep moves over the chosen step icon.
	/// </summary>
	public GameObject	pkSkillSelection;

	public Button		pkOwnSkillTab;
	public Button		pkLearnSkillTab;

	/// <summary>
	/// The two scroll views are shown one at a time, depending on which tab is chosen.
	/// </summary>
	public ScrollRect		pkOwnSkillRect;
	private RectTransform	pkOwnContentRect;
	/// <summary>
	/// Template slot for owned skills: SetOwnSkillInfo fills it with the first entry and clones it
	/// for the others.
	/// </summary>
	public	UISkillOwnInfo	pkOwnSkillSlot;

	public ScrollRect			pkLearnSkillRect;
	private RectTransform		pkLearnContentRect;
	/// <summary>
	/// Template slot for learnable skills, reused and cloned in the same way as pkOwnSkillSlot.
	/// </summary>
	public	UISkillLearnInfo	pkLearnSkillSlot;

	/// <summary>
	/// Start and SetAutoPotion read indexes 0 to 2, so this array needs at least three toggles;
	/// index 0, 1 and 2 stand for LOWER_30, LOWER_50 and LOWER_70.
	/// </summary>
	public Toggle[]	pkHPStatus;
	public Button	pkHPSlotLeft;
	public Button	pkHPSlotRight;
	public Text		pkHPSlotNum;
	/// <summary>
	/// Same three-toggle layout as pkHPStatus, used for the MP threshold.
	/// </summary>
	public Toggle[]	pkMPStatus;
	public Button	pkMPSlotLeft;
	public Button	pkMPSlotRight;
	public Text		pkMPSlotNum;

	/// <summary>
	/// Battle-use item icons; the array length sizes nBattleItem, and entries 0 to 4 also position
	/// the HP/MP auto markers for slot numbers 1 to 5.
	/// </summary>
	public Image[]			pkBattleUseItem;
	/// <summary>
	/// Content of the horizontal potion list; its width grows with the number of slots shown.
	/// </summary>
	public RectTransform	pkItemContentRect;
	public UIBattleUseItemSlot	pkBattleItemSlot;

	/// <summary>
	/// Marker moved onto the battle item icon that the automatic HP potion uses.
	/// </summary>
	public Image			pkHPAutoSlot;
	public Image			pkMPAutoSlot;

	/// <summary>
	/// Shown behind the enhance panel while it is open and hidden with it.
	/// </summary>
	public Image		pkBlockImage;
	public Image		pkEnhancePanel;
	public Text			pkEnhanceSkillName;
	public Image		pkEnhanceSkillIcon;
	public Text			pkEnhanceUpgradeFrom;
	public Text			pkEnhanceUpgradeTo;
	public Text			pkEnhanceDamage;
	public Text			pkEnhanceNeedMP;
	public Text			pkCrystalNeedNum;
	public Text			pkCrystalHaveNum;
	public Text			pkEnhanceVocation;
	public Button		pkEnhanceSkill;
	public Button		pkCancelEnhance;


	//-------------------------------------------------------------------------------------------------------

	private bool bChooseOwnSkill		= true;
	/// <summary>
	/// Height per skill row; a list of n rows gets content height 126 * n + 5, so 3 rows give 383.
	/// </summary>
	private float fIncSkillHeight		= 126;
	private float fAddSkillHeight		= 5;
	/// <summary>
	/// Width per potion slot; n slots give content width 95 * n + 5, so 4 slots give 385.
	/// </summary>
	private float fIncItemWidth			= 95;
	private float fAddItemWidth			= 5;

	/// <summary>
	/// Skill ID per auto-skill step, where 0 means empty; it is joined into szAutoskill when
	/// shortcuts are sent.
	/// </summary>
	private int[] nSkillID			= null;
	/// <summary>
	/// Item unique per battle-use slot, where 0 or less means empty; SetBattleUseItem fills the
	/// first empty entry.
	/// </summary>
	private int[] nBattleItem		= null;
	/// <summary>
	/// Step that the next SetAddAutoSkill call writes into; it moves forward one step after each
	/// write.
	/// </summary>
	private int nSelectedAutoIndex	= 0;
	/// <summary>
	/// False until SetSkillInfo has built the lists once; ResetData clears it to force a full
	/// rebuild.
	/// </summary>
	private bool bSetData			= false;
	/// <summary>
	/// Skill whose enhance panel is open; 0 means the panel is closed and OnClickEnhanceSkill
	/// ignores clicks.
	/// </summary>
	private int nEnhanceSkillID		= 0;
	/// <summary>
	/// Last joined battle-item and auto-skill strings, rebuilt each time SendPacketBattleShortCut
	/// runs.
	/// </summary>
	private string szItemuse		= string.Empty;
	private string szAutoskill		= string.Empty;

	/// <summary>
	/// IDs of owned skills gathered by SetOwnSkillInfo; SetLearnSkillInfo uses them to hide skills
	/// already learned.
	/// </summary>
	private List<int>			 kUserSkillIDList	= null;
	/// <summary>
	/// Cloned slot objects from both skill lists, destroyed together by ClearSkillData; the two
	/// templates are never added.
	/// </summary>
	private List<GameObject>	 kClearSkillList	= null;
	/// <summary>
	/// Cloned potion slots, destroyed by ClearItemData before the potion list is rebuilt.
	/// </summary>
	private List<GameObject>	 kClearItemList		= null;
	/// <summary>
	/// Taken from the two tab images in their starting state: the own-skill tab's color counts as
	/// active and the learn tab's as inactive.
	/// </summary>
	private Color kTabEnableColor;
	private Color kTabDisableColor;

	//-------------------------------------------------------------------------------------------------------
	//-------------------------------------------------------------------------------------------------------

	void Start()
	{
		SetDialog( eUIDialogID.UID_SKILLINFO_DLG );
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		// Copies i into index so each lambda keeps its own step number instead of the loop's final
		// value.
		for(int i = 0; i < pkRemoveSkill.Length; ++i)
		{
			int index = i;
			pkRemoveSkill[i].onClick.AddListener(() => OnClickRemoveAutoSkill(index));
			pkRemoveSkill[i].gameObject.SetActive(false);
		}

		if(pkOwnSkillTab != null)
			pkOwnSkillTab.onClick.AddListener(() => OnClickOwnSkillTab());
		if(pkLearnSkillTab != null)
			pkLearnSkillTab.onClick.AddListener(() => OnClickLearnSkillTab());

		if(pkOwnSkillRect != null)
		{
			pkOwnContentRect	= pkOwnSkillRect.content;
		}
		if(pkLearnSkillRect != null)
		{
			pkLearnContentRect	= pkLearnSkillRect.content;
		}

		if(pkHPStatus[0] != null)
			pkHPStatus[0].onValueChanged.AddListener(OnClickHPStatus1);
		if(pkHPStatus[1] != null)
			pkHPStatus[1].onValueChanged.AddListener(OnClickHPStatus2);
		if(pkHPStatus[2] != null)
			pkHPStatus[2].onValueChanged.AddListener(OnClickHPStatus3);

		if(pkHPSlotLeft != null)
			pkHPSlotLeft.onClick.AddListener(() => SetAutoHPSlotLeft());
		if(pkHPSlotRight != null)
			pkHPSlotRight.onClick.AddListener(() => SetAutoHPSlotRight());

		if(pkMPStatus[0] != null)
			pkMPStatus[0].onValueChanged.AddListener(OnClickMPStatus1);
		if(pkMPStatus[1] != null)
			pkMPStatus[1].onValueChanged.AddListener(OnClickMPStatus2);
		if(pkMPStatus[2] != null)
			pkMPStatus[2].onValueChanged.AddListener(OnClickMPStatus3);

		if(pkMPSlotLeft != null)
			pkMPSlotLeft.onClick.AddListener(() => SetAutoMPSlotLeft());
		if(pkMPSlotRight != null)
			pkMPSlotRight.onClick.AddListener(() => SetAutoMPSlotRight());

		if(pkBlockImage != null)
			pkBlockImage.gameObject.SetActive(false);
		if(pkEnhancePanel != null)
			pkEnhancePanel.gameObject.SetActive(false);

		if(pkEnhanceSkill != null)
			pkEnhanceSkill.onClick.AddListener(() => OnClickEnhanceSkill());
		if(pkCancelEnhance != null)
			pkCancelEnhance.onClick.AddListener(() => OnClickCancelEnhance());
	
		// Arrays follow the length of the Inspector arrays; the shortcut strings therefore always
		// carry one value per step icon and per item icon.
		nSkillID			= new int[pkSkillStep.Length];
		nBattleItem			= new int[pkBattleUseItem.Length];
		nSelectedAutoIndex	= 0;
		bChooseOwnSkill		= true;
		bSetData			= false;
		nEnhanceSkillID		= 0;

		kUserSkillIDList	= new List<int>();
		kClearSkillList		= new List<GameObject>();
		kClearItemList		= new List<GameObject>();
		
		// Reads the starting tab colors before ShowSkillList first recolors them, so both colors
		// are known before any swap.
		Image ownlistImage = pkOwnSkillTab.GetComponent<Image>();
		if(ownlistImage != null)
			kTabEnableColor	= ownlistImage.color;
		Image enablelistImage = pkLearnSkillTab.GetComponent<Image>();
		if(enablelistImage != null)
			kTabDisableColor = enablelistImage.color;

		// Runs after the toggle listeners are added, so a toggle that changes state here also
		// writes its threshold back to PlayerPrefs.
		SetAutoPotion();
		AddCloseButton();
		// The dialog starts hidden; SetSkillInfo fills it and shows it.
		SetShow( false );
	}

	/// <summary>
	/// Entry point for opening the dialog. The potion list is rebuilt on every call, while the
	/// shortcuts and skill lists are built only on the first call after Start or ResetData; later
	/// calls just refresh the learn buttons.
	/// </summary>
	public void SetSkillInfo( )
	{
		SetBattleItemList();

		//최초에만 데이터 세팅
		if(!bSetData)
		{
			SetBattleShortCut();
			ResetSkillList();
			// Puts the selection frame back on the step remembered from the last session of the
			// dialog, which is 0 at first.
			OnClickSkillStep(nSelectedAutoIndex);
			bSetData = true;

		}
		else //업글 후라면 배우기 버튼만 갱신
			CheckLearnSkillEnable();

		SetShow( true );

		TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Info3");
		TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Info2");
		TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Info1");
	}

	/// <summary>
	/// Order matters: SetOwnSkillInfo fills kUserSkillIDList, which SetLearnSkillInfo then uses to
	/// skip owned skills, and ShowSkillList picks which of the two lists is visible.
	/// </summary>
	public void ResetSkillList( )
	{
		ClearSkillData();
		SetOwnSkillInfo();
		SetLearnSkillInfo();
		ShowSkillList();
	}

	public void ResetData( )
	{
		bSetData = false;
	}

	private void ClearSkillData( )
	{
		// DestroyImmediate removes the clones at once, so rows added right after this are not
		// mixed with rows still waiting to be destroyed.
		if(kClearSkillList == null || kClearSkillList.Count == 0)
			return;

		for(int nCount = 0; nCount < kClearSkillList.Count; ++nCount)
			GameObject.DestroyImmediate(kClearSkillList[nCount]);

		kClearSkillList.Clear();
	}

	private void ClearItemData( )
	{
		if(kClearItemList == null || kClearItemList.Count == 0)
			return;

		for(int nCount = 0; nCount < kClearItemList.Count; ++nCount)
			GameObject.DestroyImmediate(kClearItemList[nCount]);

		kClearItemList.Clear();
	}

	/// <summary>
	/// Copies the character's stored auto-skill and battle-item lists into nSkillID and nBattleItem
	/// and draws their icons. Entries with no skill or item data get the empty icon and a 0 value;
	/// when the character has no lists, nothing changes.
	/// </summary>
	public void SetBattleShortCut( )
	{
		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		List<int> kAutoSkill = kMyChar.GetBattleAutoSkillList();
		if(kAutoSkill != null && kAutoSkill.Count > 0)
		{
			for(int i = 0; i < kAutoSkill.Count; ++i)
			{
				nSkillID[i] = 0;

				if(i > pkSkillStep.Length)
					break;

				if(pkSkillStep[i] == null)
					continue;

				// The skill table is keyed by the ID as a string.
				SKILL_INFO kSkillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(kAutoSkill[i].ToString());
				if(kSkillInfo == null)
				{
					pkSkillStep[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyIcon");
					pkRemoveSkill[i].gameObject.SetActive(false);
				}
				else
				{
					pkSkillStep[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(kSkillInfo.ICONNAME);
					pkRemoveSkill[i].gameObject.SetActive(true);
					nSkillID[i] = kSkillInfo.SKILLID;
				}
			}
		}

		List<int> kBattleUseItem = kMyChar.GetBattleUseItemList();
		if(kBattleUseItem != null && kBattleUseItem.Count > 0)
		{
			for(int i = 0; i < kBattleUseItem.Count; ++i)
			{
				nBattleItem[i] = 0;

				if(i > pkBattleUseItem.Length)
					break;

				if(pkBattleUseItem[i] == null)
					continue;

				int nItemUnique							= kBattleUseItem[i];
				GAME.ItemData kInvenItem				= TSingleton<GkItemManager>.Instance.GetInvenItemData(nItemUnique);
				GkItemInfo kItemInfo					= TSingleton<GkItemManager>.Instance.GetItemInfo(nItemUnique);
				// An item shows only if the item info exists and it is also still in the
				// inventory; otherwise the slot is drawn empty and stays 0.
				if(kItemInfo == null || kInvenItem == null)
				{
					pkBattleUseItem[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptyIcon");
				}
				else
				{
					pkBattleUseItem[i].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(kItemInfo.GetIconName());
					nBattleItem[i] = kItemInfo.GetItemUnique();
				}
			}
		}
	}

	private void ShowSkillList( )
	{
		if(bChooseOwnSkill)
		{
			pkOwnSkillRect.gameObject.SetActive(true);
			pkLearnSkillRect.gameObject.SetActive(false);
			Image ownlistImage = pkOwnSkillTab.GetComponent<Image>();
			if(ownlistImage != null)
				ownlistImage.color = kTabEnableColor;
			Image enablelistImage = pkLearnSkillTab.GetComponent<Image>();
			if(enablelistImage != null)
				enablelistImage.color = kTabDisableColor;
		}
		else
		{
			pkOwnSkillRect.gameObject.SetActive(false);
			pkLearnSkillRect.gameObject.SetActive(true);
			Image ownlistImage = pkOwnSkillTab.GetComponent<Image>();
			if(ownlistImage != null)
				ownlistImage.color = kTabDisableColor;
			Image enablelistImage = pkLearnSkillTab.GetComponent<Image>();
			if(enablelistImage != null)
				enablelistImage.color = kTabEnableColor;
		}
	}

	/// <summary>
	/// Rebuilds the owned list sorted by skill ID. The first skill goes in the template slot, each
	/// later one in a clone under the same parent, and the content height is set from the row
	/// count.
	/// </summary>
	private void SetOwnSkillInfo( )
	{
		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		List<GkCharSkillInfo> kUserSkillInfoList = kMyChar.GetSkillListInfo();
		if(kUserSkillInfoList == null || kUserSkillInfoList.Count <= 0)
		{
			// With no skills the template is hidden, so no stale row stays on screen.
			pkOwnSkillSlot.gameObject.SetActive(false);
			return;
		}

		kUserSkillInfoList.Sort(CompareUserSkillKey);
		kUserSkillIDList.Clear();
		int nCount							= 0;
		UISkillOwnInfo kOwnSlotInfo			= null;
		for(int i = 0; i < kUserSkillInfoList.Count; ++i)
		{
			if(nCount == 0)
			{
				kOwnSlotInfo = pkOwnSkillSlot;
			}
			else
			{
				kOwnSlotInfo = (UISkillOwnInfo)GameObject.Instantiate(pkOwnSkillSlot, pkOwnSkillSlot.transform.parent );
				kClearSkillList.Add(kOwnSlotInfo.gameObject);
			}

			kOwnSlotInfo.SetSkillInfo(kUserSkillInfoList[i]);
			kOwnSlotInfo.gameObject.SetActive(true);
			kUserSkillIDList.Add(kUserSkillInfoList[i].m_nSkillID);

			nCount++;
		}

		if(nCount > 0)
		{
			if(pkOwnContentRect != null)
				pkOwnContentRect.sizeDelta = new Vector2(0, fIncSkillHeight * nCount + fAddSkillHeight);
		}
		else
		{
			pkOwnSkillSlot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the learnable list from the whole skill table, sorted by NeedItemSort. A skill is
	/// kept only if it passes the attribute, race, vocation and not-yet-owned filters; the kept
	/// skills fill the template and clones in the same way as the owned list.
	/// </summary>
	private void SetLearnSkillInfo( )
	{
		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		List<SKILL_INFO> kSkillList = TSingleton<GkGameDataManager>.Instance.GetListAllData<SKILL_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_SKILL_INFO);
		if(kSkillList == null || kSkillList.Count <= 0)
		{
			pkLearnSkillSlot.gameObject.SetActive(false);
			return;
		}

		kSkillList.Sort(CompareSkillLearnItem);
		int nCount = 0;
		UISkillLearnInfo kLearnSlotInfo = null;
		for(int i = 0; i < kSkillList.Count; ++i)
		{
			//지속형 스킬(착용류)은 보여주지 않는다.
			if(kSkillList[i].IsATB(32))
				continue;

			if(!kMyChar.IsSameRace(kSkillList[i].NEEDRACE))
				continue;

			// The vocation string is turned into the base vocation enum before the character
			// checks it.
			eCharBaseVocation eNeedVoc = CharDefine.ConvertBaseVocation(kSkillList[i].NEEDVOCATION);
			if(!kMyChar.CheckEnableVocation(eNeedVoc))
				continue;

			//이미 배운 스킬은 제외
			if(kUserSkillIDList.Contains(kSkillList[i].SKILLID))
				continue;

			if(nCount == 0)
			{
				kLearnSlotInfo = pkLearnSkillSlot;
			}
			else
			{
				kLearnSlotInfo = (UISkillLearnInfo)GameObject.Instantiate(pkLearnSkillSlot, pkLearnSkillSlot.transform.parent );
				kClearSkillList.Add(kLearnSlotInfo.gameObject);
			}

			kLearnSlotInfo.SetSkillInfo(kSkillList[i]);
			kLearnSlotInfo.gameObject.SetActive(true);

			nCount++;
		}

		if(nCount > 0)
		{
			if(pkLearnContentRect != null)
				pkLearnContentRect.sizeDelta = new Vector2(0, fIncSkillHeight * nCount + fAddSkillHeight);
		}
		else
		{
			// When every skill is filtered out, the template is hidden so the list shows empty.
			pkLearnSkillSlot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only used after an upgrade, and only while the learn tab is showing; it asks each active
	/// learn slot to redraw its button instead of rebuilding the list.
	/// </summary>
	private void CheckLearnSkillEnable( )
	{
		if(bChooseOwnSkill)
			return;

		if(pkLearnContentRect == null)
			return;

		UISkillLearnInfo[] kChildSlotList = pkLearnContentRect.GetComponentsInChildren<UISkillLearnInfo>();
		if(kChildSlotList == null || kChildSlotList.Length == 0)
			return;

		foreach(UISkillLearnInfo kSlot in kChildSlotList)
			kSlot.RefreshLearnButton(null);
	}

	/// <summary>
	/// Rebuilds the potion strip from the inventory's potion items. Items above the character's
	/// level, or needing a vocation the character has not mastered, are skipped, with VOC_None
	/// meaning any vocation; each slot is highlighted when the item is already a battle-use item.
	/// </summary>
	private void SetBattleItemList( )
	{
		ClearItemData();

		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
		if(pkInventory == null)
			return;

		List<GkItemSlotData> kItemList = pkInventory.GetInvenItemListByItemType(eItemType.ITEMTYPE_POTION);
		if(kItemList == null)
			return;

		int nCount = 0;
		UIBattleUseItemSlot kSlotInfo = null;
		for(int i = 0; i < kItemList.Count; ++i)
		{
			if(kItemList[i].pkItemInfo == null)
				continue;

			int nItemMinLevel = kItemList[i].pkItemInfo.GetMinLevel();
			if(kMyChar.GetCharLevel() < nItemMinLevel)
				continue;

			eCharBaseVocation eItemNeedVoc = CharDefine.ConvertBaseVocation(kItemList[i].pkItemInfo.GetNeedVocation());
			if(eItemNeedVoc != eCharBaseVocation.VOC_None && !kMyChar.IsMasterVocation(eItemNeedVoc))
				continue;

			if(nCount == 0)
			{
				kSlotInfo = pkBattleItemSlot;
			}
			else
			{
				kSlotInfo = (UIBattleUseItemSlot)GameObject.Instantiate(pkBattleItemSlot, pkBattleItemSlot.transform.parent );
				kClearItemList.Add(kSlotInfo.gameObject);
			}

			bool bSelect = kMyChar.IsBattleUseItem(kItemList[i].kItemData.nItemUnique);
			kSlotInfo.SetItemSlotData(kItemList[i], bSelect);
			kSlotInfo.gameObject.SetActive(true);

			nCount++;
		}

		if(nCount > 0)
		{
			if(pkItemContentRect != null)
				pkItemContentRect.sizeDelta = new Vector2(fIncItemWidth * nCount + fAddItemWidth, 0);
		}
		else
		{
			pkBattleItemSlot.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Only redraws the highlight on the potion slots that exist now, with no rebuild, after the
	/// battle-use set has changed.
	/// </summary>
	public void UpdateUseItemSlot ( )
	{
		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		UIBattleUseItemSlot[] kChildSlotList = pkItemContentRect.gameObject.GetComponentsInChildren<UIBattleUseItemSlot>();
		for(int i = 0; i < kChildSlotList.Length; ++i)
		{
			kChildSlotList[i].SetSelectOn(kMyChar.IsBattleUseItem(kChildSlotList[i].GetItemUnique()));
		}
	}

	private int CompareUserSkillKey( GkCharSkillInfo a, GkCharSkillInfo b )
	{
		return a.m_nSkillID.CompareTo(b.m_nSkillID);
	}

	private int CompareSkillInfoKey( SKILL_INFO a, SKILL_INFO b )
	{
		return a.SKILLID.CompareTo(b.SKILLID);
	}

	/// <summary>
	/// Orders learnable skills by the value each one's NeedItemSort returns.
	/// </summary>
	private int CompareSkillLearnItem( SKILL_INFO a, SKILL_INFO b)
	{
		return a.NeedItemSort().CompareTo(b.NeedItemSort());
	}

	//-------------------------------------------------------------------------------------------------------

	///---------------------------------------------
	public void OnClickSkillStep(int index)
	{
		if(index < 0 || index >= pkSkillStep.Length)
			return;

		if(pkSkillStep[index] == null)
			return;

		RectTransform kSelectedPos = pkSkillSelection.GetComponent<RectTransform>();
		if(kSelectedPos != null)
		{
			Vector2 kPos = pkSkillStep[index].rectTransform.anchoredPosition;
			kPos.x -= 5;
			kPos.y += 5;
			kSelectedPos.anchoredPosition = kPos;
			kSelectedPos.gameObject.SetActive(true);
		}

		nSelectedAutoIndex = index;
	}

	private void OnClickOwnSkillTab()
	{
		bChooseOwnSkill = true;
		ShowSkillList();
	}

	private void OnClickLearnSkillTab()
	{
		bChooseOwnSkill = false;
		ShowSkillList();
	}

	/// <summary>
	/// Selects the step, then writes skill 0 into it, which empties the step and moves the
	/// selection on to the next one.
	/// </summary>
	private void OnClickRemoveAutoSkill(int index)
	{
		OnClickSkillStep(index);
		SetAddAutoSkill(0);
	}

	/// <summary>
	/// Puts a skill into the selected auto step, or empties it when skillid is 0. A positive ID
	/// already in any step only shows the "addmagic" notice. The shortcut is synced only when the
	/// value really changes, and the selection then wraps forward; with four steps, step 3 is
	/// followed by step 0.
	/// </summary>
	public void SetAddAutoSkill(int skillid)
	{
		if(skillid > 0)
		{
			for(int i = 0; i < nSkillID.Length; ++i)
			{
				if(nSkillID[i] == skillid)
				{
					string notice = TSingleton<GkTextManager>.Instance.GetTextFromUI("addmagic");
					TSingleton<GkUIManager>.Instance.SetGeneralNotice(notice);
					return;
				}
			}
				
		}

		if(nSelectedAutoIndex < 0 || nSelectedAutoIndex >= nSkillID.Length)
			return;

		if(nSkillID[nSelectedAutoIndex] != skillid)
		{
			nSkillID[nSelectedAutoIndex] = skillid;
			SendPacketBattleShortCut(false);
		}

		//next
		int next = nSelectedAutoIndex + 1;
		if(next >= nSkillID.Length)
			next = 0;

		OnClickSkillStep(next);
	}

	/// <summary>
	/// Fills and opens the enhance panel for an owned skill below max grade. It shows the current
	/// and next grade, the effect change, the MP cost change, the crystal cost against crystals
	/// held, and the vocation needed; the enhance button is enabled only when there are enough
	/// crystals and the grade limit allows it.
	/// </summary>
	public void SetEnhanceSkill(int skillid)
	{
		if(pkEnhancePanel == null)
			return;

		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		GkCharSkillInfo kSkillInfo = kMyChar.GetSkillInfo(skillid);
		if(kSkillInfo == null)
			return;

		if(kSkillInfo.IsMaxGrade())
			return;

		SKILL_INFO kSkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(kSkillInfo.m_nSkillID.ToString());
		if(kSkillData == null)
			return;

		//강화에 필요한 정보들을 구한다.
		//현재 강화 하려는 스킬이 강화 가능한 계급을 넘는지 체크
		if(kSkillInfo.m_nGrade > kMyChar.GetVocGrade() + 4)	//현재 계급이 1이면 전직을 했고 최대 5까지 찍을 수 있다.
		{
			//계급이 부족합니다. 알림
			string notice = TSingleton<GkTextManager>.Instance.GetTextFromUI("notenoughgrade");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(notice);
			return;
		}

		//스킬 이름
		if(pkEnhanceSkillName != null)
			pkEnhanceSkillName.text = kSkillData.SKILLNAME;

		//스킬 아이콘
		Sprite enhanceIcon = TSingleton<GkUIManager>.Instance.GetSpriteIcon(kSkillData.ICONNAME);
		if(enhanceIcon != null && pkEnhanceSkillIcon != null)
			pkEnhanceSkillIcon.sprite = enhanceIcon;

		//강화 단계
		if(pkEnhanceUpgradeFrom != null)
			pkEnhanceUpgradeFrom.text = kSkillInfo.m_nGrade.ToString();
		if(pkEnhanceUpgradeTo != null)
			pkEnhanceUpgradeTo.text = (kSkillInfo.m_nGrade + 1).ToString();

		//강화 효과
		if(pkEnhanceDamage != null)
		{
			// Skills with attribute 1 show a parameter or a duration, chosen by DAMAGETYPE; any
			// type not listed leaves the text empty. Cases 14 and 16 print the float duration with
			// one decimal.
			if(kSkillData.IsATB(1)) //상태류
			{
				string szValue					= string.Empty;	
				int nBasicValue					= kSkillData.DAMAGEPARAM;
				int nUpgradeValue				= kSkillData.DAMAGEPARAM;
				nBasicValue						+= kSkillInfo.GetInreaseParam(kSkillData, 0);
				nUpgradeValue					+= kSkillInfo.GetInreaseParam(kSkillData, 1);
				float fBasicValue				= kSkillData.DAMAGETIME;
				float fUpgradeValue				= kSkillData.DAMAGETIME;
				fBasicValue						+= kSkillInfo.GetInreaseTime(kSkillData);
				fUpgradeValue					+= kSkillInfo.GetInreaseTime(kSkillData);

		
				switch(kSkillData.DAMAGETYPE)
				{
					case 10:			//HP증가
						szValue = string.Format("HP. {0}(+{1})",nUpgradeValue, nUpgradeValue - nBasicValue);
						break;
					case 11:			//HP퍼센트 증가
						szValue = string.Format("HP. {0}(+{1})", nUpgradeValue, nUpgradeValue - nBasicValue);
						break;
					case 12:			//마법 저항 감소
						szValue = string.Format("Dmg. -{0}%(-{1}%)",nUpgradeValue, nUpgradeValue - nBasicValue);
							break;
					case 13:			//마법저항 퍼센트 감소
						szValue = string.Format("Dmg. -{0}%(-{1}%)",nUpgradeValue, nUpgradeValue - nBasicValue);
						break;
					case 14:			//마법저항 시간 감소
						szValue = string.Format("Time. {0:n1}(+{1:n1})s", fUpgradeValue, fUpgradeValue - fBasicValue);
						break;
					case 15:			//마법 저항 증가
						szValue = string.Format("Dmg. +{0}%(+{1}%)",nUpgradeValue, nUpgradeValue - nBasicValue);
						break;
					case 16:			//마법저항 시간 증가
						szValue = string.Format("Time. {0:n1}(+{1:n1})s", fUpgradeValue, fUpgradeValue - fBasicValue);
						break;
					case 18:			//물리 데미지 증가
						szValue = string.Format("Attack +{0}%(+{1}%)",nUpgradeValue, nUpgradeValue - nBasicValue);
						break;
				}

				pkEnhanceDamage.text = szValue;
				pkEnhanceDamage.color = Color.green;
				
			}
			else	//공격류
			{
				// Damage is NUMPARAM1 plus the grade and level percentages of it, using integer
				// division. Example: base 200, grade rate 10, level rate 5 gives 230 now; a
				// next-grade rate of 20 gives 250, shown as "Dmg. 250(+20)".
				int nBasicDamage = kSkillData.NUMPARAM1;
				int nUpgradeDamage = kSkillData.NUMPARAM1;

				nBasicDamage += (kSkillData.NUMPARAM1 * kSkillInfo.GetGradeIncRate()) / 100;
				nBasicDamage += (kSkillData.NUMPARAM1 * kSkillInfo.GetLevelIncRate()) / 100;
				nUpgradeDamage += (kSkillData.NUMPARAM1 * kSkillInfo.GetGradeIncRateByParam(kSkillInfo.m_nGrade + 1)) / 100;
				nUpgradeDamage += (kSkillData.NUMPARAM1 * kSkillInfo.GetLevelIncRate()) / 100;
				
				pkEnhanceDamage.text = string.Format("Dmg. {0}(+{1})", nUpgradeDamage, nUpgradeDamage - nBasicDamage);
				pkEnhanceDamage.color = Color.red;
			}
		}

		//MP소모
		if(pkEnhanceNeedMP != null)
		{
			// MP cost for the current and the next grade, built on NEEDMP; the second argument 0
			// or 1 picks the grade step.
			int nBasicMP = kSkillData.NEEDMP + kSkillInfo.NeedMPByGrade(kSkillData.NEEDMP, 0);
			int nUpgradeMP = kSkillData.NEEDMP + kSkillInfo.NeedMPByGrade(kSkillData.NEEDMP, 1);
			pkEnhanceNeedMP.text = string.Format("{0}(+{1})", nUpgradeMP, nUpgradeMP - nBasicMP);
		}

		//크리스탈
		int nMyCrystalNum = kMyChar.GetCrystal();
		// Crystal cost scaled by DIFFICULTY in percent, using integer division: 250 * 120 / 100 =
		// 300, and 30 * 33 / 100 = 9.
		int nUpgradeCrystalNum = (kSkillInfo.UpgradeCrystalNum() * kSkillData.DIFFICULTY) / 100;
		bool bEnable = (nMyCrystalNum >= nUpgradeCrystalNum) ? true : false;

		if(pkCrystalNeedNum != null)
		{
			pkCrystalNeedNum.text = nUpgradeCrystalNum.ToString();
			if(bEnable)
				pkCrystalNeedNum.color = Color.yellow;
			else
				pkCrystalNeedNum.color = Color.red;
		}
		if(pkCrystalHaveNum != null)
			pkCrystalHaveNum.text = string.Format("/ {0}", nMyCrystalNum);

		//직새 필요값 표시
		string szNeedVoc = string.Empty;
		// Grades 0 to 3 need no vocation. From grade 4, the needed vocation is the "Master" base
		// vocation moved forward by grade minus 4, so grade 5 shows the next enum member; the name
		// is shown without its "VOC_" prefix.
		if(kSkillInfo.m_nGrade < 4)
		{
			szNeedVoc = "All";
		}
		else
		{
			eCharBaseVocation BaseOrMaster = CharDefine.ConvertBaseVocation("Master");
			int nNextVoc = kSkillInfo.m_nGrade - 4 + (int)BaseOrMaster;
			szNeedVoc = ((eCharBaseVocation)nNextVoc).ToString().Replace("VOC_", string.Empty);
		}

		pkEnhanceVocation.text = szNeedVoc;

		// Repeats the grade limit from above, which already returned early, so in practice this
		// branch shows green.
		if(kSkillInfo.m_nGrade > kMyChar.GetVocGrade() + 4)
		{
			pkEnhanceVocation.color = Color.red;
			bEnable = false;
		}
		else
		{
			pkEnhanceVocation.color = Color.green;
		}

		if(pkEnhanceSkill != null)
			pkEnhanceSkill.interactable = bEnable;

		// Remembered so the enhance button works on this skill; OnClickCancelEnhance resets it to
		// 0.
		nEnhanceSkillID = skillid;
		pkEnhancePanel.gameObject.SetActive(true);
		if(pkBlockImage != null)
			pkBlockImage.gameObject.SetActive(true);
	}

	/// <summary>
	/// Checks everything again at click time, because the character may have changed since the
	/// panel opened. It then sends the enhance request, plays a scaled effect and sound over the
	/// panel and closes the panel without waiting for a reply.
	/// </summary>
	private void OnClickEnhanceSkill( )
	{
		if(nEnhanceSkillID <= 0)
			return;

		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		GkCharSkillInfo kSkillInfo = kMyChar.GetSkillInfo(nEnhanceSkillID);
		if(kSkillInfo == null)
			return;

		if(kSkillInfo.IsMaxGrade())
			return;

		SKILL_INFO kSkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(nEnhanceSkillID.ToString());
		if(kSkillData == null)
			return;

		if(kSkillInfo.m_nGrade > kMyChar.GetVocGrade() + 4)
			return;

		// The race and vocation checks run only when the value string is longer than two
		// characters; shorter values skip them.
		if(kSkillData.NEEDRACE.Length > 2)
		{
			if(!kMyChar.IsSameRace(kSkillData.NEEDRACE))
				return;
		}

		if(kSkillData.NEEDVOCATION.Length > 2)
		{
			eCharBaseVocation eNeedVoc = CharDefine.ConvertBaseVocation(kSkillData.NEEDVOCATION);
			if(!kMyChar.CheckEnableVocation(eNeedVoc))
				return;
		}

		//서버에 강화 요청
		SOCKET_SKILL_ENHANCE_REQ kPacket = new SOCKET_SKILL_ENHANCE_REQ();
		kPacket.skillid = nEnhanceSkillID;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_SKILL_ENHANCE_REQ, kPacket);

		//강화 이펙트
		Vector3 kEffectPos		= pkEnhancePanel.transform.position;
		// The effect takes the panel's screen position, with its z set 100 less than the dialog
		// parent's z.
		kEffectPos.z			= this.transform.parent.position.z - 100;
		GkEffectBase	kEffect	= TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_ENHANCEEFFECT, kEffectPos);
		if(kEffect != null)
		{
			kEffect.SetLifeTime(3);
			GameObject kEffectObj = kEffect.GetEffectObject();
			if(kEffectObj != null)
			{
				kEffectObj.transform.localScale *= 40;
				ObvaTec.SPUtil._SetParticleLayer(LayerMask.NameToLayer("Particle"), kEffectObj.transform);
			}
		}

		//강화 사운드
		TSingleton <GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ENHANCE");

		//창을 닫는다.
		OnClickCancelEnhance();
	}

	private void OnClickCancelEnhance( )
	{
		nEnhanceSkillID = 0;
		pkEnhancePanel.gameObject.SetActive(false);
		if(pkBlockImage != null)
			pkBlockImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Closing runs in three steps: the enhance panel is closed, the current shortcuts are sent to
	/// the server (the only call here with bSend true), and then the base dialog closes.
	/// </summary>
	override protected void onClickCloseDialog()
	{
		OnClickCancelEnhance();
		SendPacketBattleShortCut(true);  
		base.onClickCloseDialog();
	}

	//학습창 스킬배우기 요청 함수
	public void SetLearnSkill(int skillid)
	{
		GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
		if(kMyChar == null)
			return;

		SKILL_INFO kSkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
		if(kSkillData == null)
			return;

		//전직에 다한 직업만 배울 수 있다.
		if(!kMyChar.IsSameRace(kSkillData.NEEDRACE))
			return;

		eCharBaseVocation eNeedVoc = CharDefine.ConvertBaseVocation(kSkillData.NEEDVOCATION);
		if(!kMyChar.CheckEnableVocation(eNeedVoc))
			return;

		//필요 아이템이 있는지 검사
		GAME.ItemData kInvenItem = TSingleton<GkItemManager>.Instance.GetInvenItemData(kSkillData.LEARNITEMUNIQUE);
		if(kInvenItem == null || kInvenItem.nItemNum < kSkillData.LEARNITEMNUM)
		{
			//아이템이 없습니다. 알림.
			string notice = TSingleton<GkTextManager>.Instance.GetTextFromUI("notitem");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(notice);
			return;
		}

		//서버에 배우기 요청
		SOCKET_SKILL_LEARN_REQ kPacket = new SOCKET_SKILL_LEARN_REQ();
		kPacket.skillid = skillid;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_SKILL_LEARN_REQ, kPacket);
	}

	///---------------------------------------------
	///자동 물약 설정	
	private void SetAutoPotion()
	{
		///HP
		int hpStatus = PlayerPrefs.GetInt("AutoHPStatus", eBattleAutoPotion.LOWER_30);
		int nLowerID = 0;
		if(hpStatus == eBattleAutoPotion.LOWER_50)
			nLowerID = 1;
		else if(hpStatus == eBattleAutoPotion.LOWER_70)
			nLowerID = 2;
		pkHPStatus[nLowerID].isOn = true;

		// Slot numbers run from 1 to 5, with defaults HP 1 and MP 2, so the two start on different
		// slots.
		int nHPAutoSlot = PlayerPrefs.GetInt("AutoHPSlot", 1);
		SaveAutoHPSlot(nHPAutoSlot);

		///MP
		int mpStatus = PlayerPrefs.GetInt("AutoMPStatus", eBattleAutoPotion.LOWER_30);
		int nLowerMP = 0;
		if(mpStatus == eBattleAutoPotion.LOWER_50)
			nLowerMP = 1;
		else if(mpStatus == eBattleAutoPotion.LOWER_70)
			nLowerMP = 2;
		pkMPStatus[nLowerMP].isOn = true;

		int nMPAutoSlot = PlayerPrefs.GetInt("AutoMPSlot", 2);
		SaveAutoMPSlot(nMPAutoSlot);
	}

	///HP
	private void OnClickHPStatus1( bool bChecked )
	{
		// Only the toggle turning on writes the value; the one switched off in the same group is
		// ignored.
		if(bChecked)
			SetAutoHPStatus(0);
	}

	private void OnClickHPStatus2( bool bChecked )
	{
		if(bChecked)
			SetAutoHPStatus(1);
	}

	private void OnClickHPStatus3( bool bChecked )
	{
		if(bChecked)
			SetAutoHPStatus(2);
	}

	///MP
	private void OnClickMPStatus1( bool bChecked )
	{
		if(bChecked)
			SetAutoMPStatus(0);
	}

	private void OnClickMPStatus2( bool bChecked )
	{
		if(bChecked)
			SetAutoMPStatus(1);
	}

	private void OnClickMPStatus3( bool bChecked )
	{
		if(bChecked)
			SetAutoMPStatus(2);
	}

	/// <summary>
	/// Turns toggle index 1 or 2 into LOWER_50 or LOWER_70; any other index stores LOWER_30.
	/// </summary>
	private void SetAutoHPStatus(int index)
	{
		int value = 0;
		if(index == 1)
			value = eBattleAutoPotion.LOWER_50;
		else if (index == 2)
			value = eBattleAutoPotion.LOWER_70;
		else
			value = eBattleAutoPotion.LOWER_30;

		PlayerPrefs.SetInt("AutoHPStatus", value);
	}

	/// <summary>
	/// Moves the HP slot left, skipping the slot the MP potion uses. Example: HP 3, MP 2 goes to
	/// slot 1; HP 2, MP 1 finds no free slot and nothing changes.
	/// </summary>
	private void SetAutoHPSlotLeft()
	{
		int nSlot = PlayerPrefs.GetInt("AutoHPSlot", 1);
		int nLeft = nSlot - 1;
		if(nLeft <= 0)		//왼쪽 슬롯(인덱스1)이 한계
			return;

		int nMPItemSlotIndex = PlayerPrefs.GetInt("AutoMPSlot", 2);
		int nSlotNum = 0;
		for(int i = nLeft; i > 0; --i)
		{
			if(i == nMPItemSlotIndex)
				continue;

			nSlotNum = i;
			break;
		}

		if(nSlotNum > 0)
			SaveAutoHPSlot(nSlotNum);
	}

	/// <summary>
	/// Moves the HP slot right up to slot 5, skipping the MP slot; HP 4 with MP 5 has no free slot
	/// and stays at 4.
	/// </summary>
	private void SetAutoHPSlotRight()
	{
		int nSlot = PlayerPrefs.GetInt("AutoHPSlot", 1);
		int nRight = nSlot + 1;

		if(nRight > 5)		//오른쪽 슬롯(인덱스5)이 한계
			return;

		int nMPItemSlotIndex = PlayerPrefs.GetInt("AutoMPSlot", 2);
		int nSlotNum = 0;
		for(int i = nRight; i <= 5; ++i)
		{
			if(i == nMPItemSlotIndex)
				continue;

			nSlotNum = i;
			break;
		}

		if(nSlotNum > 0)
			SaveAutoHPSlot(nSlotNum);
	}

	private void SetAutoMPStatus(int index)
	{
		int value = 0;
		if(index == 1)
			value = eBattleAutoPotion.LOWER_50;
		else if (index == 2)
			value = eBattleAutoPotion.LOWER_70;
		else
			value = eBattleAutoPotion.LOWER_30;

		PlayerPrefs.SetInt("AutoMPStatus", value);
	}

	/// <summary>
	/// MP version of the left move; it skips the slot the HP potion uses.
	/// </summary>
	private void SetAutoMPSlotLeft()
	{
		int nSlot = PlayerPrefs.GetInt("AutoMPSlot", 2);
		int nLeft = nSlot - 1;
		if(nLeft <= 0)		//왼쪽 슬롯(인덱스1)이 한계
			return;

		int nHPItemSlotIndex = PlayerPrefs.GetInt("AutoHPSlot", 1);
		int nSlotNum = 0;
		for(int i = nLeft; i > 0; --i)
		{
			if(i == nHPItemSlotIndex)
				continue;

			nSlotNum = i;
			break;
		}

		if(nSlotNum > 0)
			SaveAutoMPSlot(nSlotNum);
	}

	/// <summary>
	/// MP version of the right move, limited to slot 5 and skipping the HP slot.
	/// </summary>
	private void SetAutoMPSlotRight()
	{
		int nSlot = PlayerPrefs.GetInt("AutoMPSlot", 2);
		int nRight = nSlot + 1;

		if(nRight > 5)		//오른쪽 슬롯(인덱스5)이 한계
			return;


		int nHPItemSlotIndex = PlayerPrefs.GetInt("AutoHPSlot", 1);
		int nSlotNum = 0;
		for(int i = nRight; i <= 5; ++i)
		{
			if(i == nHPItemSlotIndex)
				continue;

			nSlotNum = i;
			break;
		}

		if(nSlotNum > 0)
			SaveAutoMPSlot(nSlotNum);
	}

	/// <summary>
	/// Slot 0 means no slot was found and is ignored. Otherwise the number is saved and the marker
	/// moves onto pkBattleUseItem[slotnum - 1], so slot 1 lines up with icon 0.
	/// </summary>
	private void SaveAutoHPSlot(int slotnum)
	{
		if(slotnum == 0)
			return;

		PlayerPrefs.SetInt("AutoHPSlot", slotnum);
		pkHPSlotNum.text = slotnum.ToString();
		pkHPAutoSlot.rectTransform.anchoredPosition = pkBattleUseItem[slotnum - 1].rectTransform.anchoredPosition;
	}

	private void SaveAutoMPSlot(int slotnum)
	{
		if(slotnum == 0)
			return;

		PlayerPrefs.SetInt("AutoMPSlot", slotnum);
		pkMPSlotNum.text = slotnum.ToString();
		pkMPAutoSlot.rectTransform.anchoredPosition = pkBattleUseItem[slotnum - 1].rectTransform.anchoredPosition;
	}

	/// <summary>
	/// Removing clears every entry equal to itemunique; adding fills only the first empty entry. It
	/// returns false when the item was not present, or when no entry was free, and in that case
	/// nothing is synced.
	/// </summary>
	public bool SetBattleUseItem(int itemunique, bool bAdd)
	{
		bool bSuccess = false;
		if(!bAdd)
		{
			for(int i = 0; i < nBattleItem.Length; ++i)
			{
				if(nBattleItem[i] == itemunique)
				{
					nBattleItem[i] = 0;
					bSuccess = true;
				}
			}
		}
		else
		{
			for(int i = 0; i < nBattleItem.Length; ++i)
			{
				if(nBattleItem[i] <= 0)
				{
					nBattleItem[i] = itemunique;
					bSuccess = true;
					break;
				}
			}
		}

		if(bSuccess)
			SendPacketBattleShortCut(false);

		return bSuccess;
	}

	/// <summary>
	/// Joins each array with the first ServerDataSeperator character, so steps 101, 0 and 205
	/// become "101", separator, "0", separator, "205". With bSend the strings go to the server;
	/// without it they are written into the local character and the icons are redrawn from it.
	/// </summary>
	private void SendPacketBattleShortCut(bool bSend)
	{
		szItemuse = string.Empty;
		for(int i = 0; i < nBattleItem.Length; ++i)
		{
			if(i > 0)
				szItemuse += CharDefine.ServerDataSeperator[0];
			szItemuse += nBattleItem[i].ToString();
		}

		szAutoskill = string.Empty;
		for(int i= 0; i < nSkillID.Length; ++i)
		{
			if(i > 0)
				szAutoskill += CharDefine.ServerDataSeperator[0];
			szAutoskill += nSkillID[i].ToString();
		}

		if(bSend)
		{
			SOCKET_BATTLESHORTCUT_SET_REQ kPacket = new SOCKET_BATTLESHORTCUT_SET_REQ();
			kPacket.itemuse = szItemuse;
			kPacket.autoskill = szAutoskill;
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_BATTLESHORTCUT_SET_REQ, kPacket);
		}
		else
		{
			GkCharUser kMyChar = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
			if(kMyChar != null)
			{
				kMyChar.SetBattleShortCut(szItemuse, szAutoskill);
			}
			
			SetBattleShortCut();
		}
	}

	/// <summary>
	/// Sends the skill ID to the help dialog when one is registered; otherwise nothing happens.
	/// </summary>
	public void ShowSkillExplain(int skillid)
	{
		HelpDlg kHelpDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_HELP_DLG) as HelpDlg;
		if(kHelpDlg != null)
		{
			kHelpDlg.SetSkillHelp(skillid);
		}
	}
}
