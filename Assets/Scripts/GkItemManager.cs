/*
 * Keeps the item catalogue, the inventory and the item requests sent to the server, and applies
 * potion effects to character 1 locally. Initialize fills the type-name table, resets the
 * inventory and clears the battle-use buffers. SetItemInfoData then loads item definitions into
 * m_kItemList, which the lookups, CheckInventory, UseItem and ItemUse all read. During battle,
 * BattleUseItem updates inventory counts and stats at once and records use in five fixed slots.
 * SendBattleUseItem later reports those slots in one packet and clears them. Inventory calls go
 * through to the GkInventory instance created in the constructor.
 */
using System;
using System.Collections.Generic;
using GAME;
using SPPacket;
using BradaRen;
using PrivaRa;
using UnityEngine;

/// <summary>
///  아이템 관리 클래스
/// </summary>
public class GkItemManager : TSingleton<GkItemManager>
{
	//[] member variable
	private Dictionary<eItemType, string> m_kItemTypeNameList;
	/// <summary>
	/// Item definitions keyed by ITEMUNIQUE. It is filled only by SetItemInfoData and cleared by
	/// Initialize.
	/// </summary>
	private Dictionary<int, GkItemInfo> m_kItemList;
	private GkInventory m_kInventory;

    /// <summary>
    /// Battle-use buffers. nUseItemUnique and nUseItemNum are parallel five-slot arrays: slot i
    /// holds an item unique and the total amount of it used. A unique of 0 marks a free slot.
    /// bReadyUseItem turns true once any slot is written and is reset after sending.
    /// </summary>
    private bool bReadyUseItem;
    private int[] nUseItemUnique;
    private int[] nUseItemNum;
	//[] member method
	private GkItemManager()
	{
		m_kItemTypeNameList = new Dictionary<eItemType, string>();
		m_kItemList = new Dictionary<int, GkItemInfo>();
		m_kInventory = new GkInventory();
        nUseItemUnique = new int[5];
        nUseItemNum = new int[5];
	}
	
	/// <summary>
	/// Clears only m_kItemList. The item definitions must be loaded again with SetItemInfoData
	/// afterwards. Dictionary.Add throws on a key that is already present, so the type-name table
	/// can only be filled once.
	/// </summary>
	public bool Initialize()
	{
		if (m_kItemList != null)
			m_kItemList.Clear();

		m_kInventory.Init();
		
		// 아이템 종류관련		
		m_kItemTypeNameList.Add(eItemType.ITEMTYPE_POTION, "Potion");
		m_kItemTypeNameList.Add(eItemType.ITEMTYPE_STONE, "Stone");
		m_kItemTypeNameList.Add(eItemType.ITEMTYPE_TICKET, "Ticket");
		m_kItemTypeNameList.Add(eItemType.ITEMTYPE_BAG, "Bag");
		m_kItemTypeNameList.Add(eItemType.ITEMTYPE_SCROLL, "Scroll");
        m_kItemTypeNameList.Add(eItemType.ITEMTYPE_WEAPON, "Weapon");
        m_kItemTypeNameList.Add(eItemType.ITEMTYPE_MATERIAL, "Material");

        InitBattleUseItem();
		
		return true;
	}
	/// <summary>
	/// Resets all five battle-use slots to unique 0 and count 0. SendBattleUseItem then skips
	/// sending until BattleUseItem writes a slot again.
	/// </summary>
	private void InitBattleUseItem()
	{
        for (int i = 0; i < 5; i++)
        {
            nUseItemUnique[i] = 0;
            nUseItemNum[i] = 0;
        }
        bReadyUseItem = false;
	}
	public void Update()
	{
	}
	public string GetItemTypeName(int itemtype)
	{
		return GetItemTypeName((eItemType)itemtype);
	}
	public string GetItemTypeName(eItemType itemtype)
	{
		if (m_kItemTypeNameList.ContainsKey(itemtype) == false) {
			return string.Empty;
		}
			
		return m_kItemTypeNameList[itemtype];
	}
	/// <summary>
	/// Builds one GkItemInfo for each ITEM_INFO record held by the game data manager. Any later
	/// lookup by item unique depends on this having run.
	/// </summary>
	public void SetItemInfoData()
	{
		if (m_kItemList == null)
			return;
			
		Dictionary<string, GkBaseData> dicData = TSingleton<GkGameDataManager>.Instance.GetAllData(GkBaseData.eGameDataType.eGDT_ITEM_INFO);
		if(dicData != null)
		{
			foreach(GkBaseData data in dicData.Values)
			{
				ITEM_INFO itemdata = data as ITEM_INFO;
                // The loop stops at the first value that is not an ITEM_INFO. Entries after it are
                // not loaded.
                if (itemdata == null)
                {
                    break;
                }
				GkItemInfo item_info = new GkItemInfo();
				item_info.SetItemInfo(itemdata);
				// Dictionary.Add throws if two records share an ITEMUNIQUE, or if this method runs
				// again without Initialize clearing the list first.
				m_kItemList.Add(itemdata.ITEMUNIQUE, item_info);
			}
		}
	}
	/// <summary>
	/// An unknown unique gives type 0, not an exception.
	/// </summary>
	public int GetItemType(int itemunique)
	{
		if (m_kItemList.ContainsKey(itemunique) == false) {
			return 0;
		}
		
		return m_kItemList[itemunique].GetItemType();
	}
	public GkItemInfo GetItemInfo(int itemunique)
	{
		if (m_kItemList.ContainsKey(itemunique) == false) {
			return null;
		}
		
		return m_kItemList[itemunique];
	}
	public ITEM_INFO GetItemDataInfo(int itemunique)
	{
		GkItemInfo itemfInfo = GetItemInfo(itemunique);
		if (itemfInfo == null) {
			return null;
		}
		return itemfInfo.GetItemData();
	}
	public string GetItemName(int itemunique)
	{
		GkItemInfo itemInfo = GetItemInfo(itemunique);
		if (itemInfo == null) {
			return string.Empty;
		}
		// The stored name is a text key. It is turned into display text by the text manager. An
		// unknown item gives an empty string.
		return TSingleton<GkTextManager>.Instance.GetTextFromItem(itemInfo.GetItemName());
	}
    /// <summary>
    /// Applies an item's effect on this client only, and sends no packet. The item's function id
    /// and its NUMPARAM1, NUMPARAM2 and STRPARAM are passed to ProcessItemFunction. In battle,
    /// stats are recalculated afterwards.
    /// </summary>
    public void ItemUse(int itemunique, int itemnum)
    {
        GkItemInfo iteminfo = GetItemInfo(itemunique);
        if (iteminfo == null)
        {
            return;
        }
        ITEM_INFO itemdata = iteminfo.GetItemData();

        int itemfunc = iteminfo.GetItemFunc();
        int numparam1 = itemdata.NUMPARAM1;
        int numparam2 = itemdata.NUMPARAM2;
        string strparam = itemdata.STRPARAM;

        ProcessItemFunction(itemnum, itemfunc, numparam1, numparam2, strparam);

        if (GkScene.IsBattleScene())
        {
            TSingleton<GkBattleManager>.Instance.ProcessCalcStat(true);
        }
    }
    /// <summary>
    /// Restores HP and/or MP on character 1 according to itemfunc. Function ids other than the
    /// three potion cases do nothing. szParam3 is not read by any case. In battle, the HP-changing
    /// cases also push a display count to the battle manager.
    /// </summary>
    public void ProcessItemFunction(int itemnum, int itemfunc, int nParam1, int nParam2, string szParam3)
    {
        GkCharUser userchar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (userchar == null)
        {
            return;
        }

        switch (itemfunc)
        {
            case (int)eItemFunc.POTION_HP:
                {
                    // Flat amount plus a percent of max, multiplied by the count. Integer division
                    // truncates the percent part. Example: nParam1 50, nParam2 10, max HP 1000,
                    // itemnum 2 gives (50 + 10000/100) * 2 = 300.
                    int nGapValue = (nParam1 + ((userchar.GetMaxHP() * nParam2) / 100)) * itemnum;
                    userchar.SetChangeHP(userchar.GetHP() + nGapValue);
                    if (GkScene.IsBattleScene())
                    {
                        TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(1, nGapValue);
                    }
                    // play sound
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_POTION");
                }
                break;
            case (int)eItemFunc.POTION_MP:
                {
                    int nGapValue = (nParam1 + ((userchar.GetMaxMP() * nParam2) / 100)) * itemnum;
                    userchar.SetChangeMP(userchar.GetMP() + nGapValue);
                    if (GkScene.IsBattleScene())
                    {
                        TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(1, nGapValue);
                    }
                    // play sound
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_POTION");
                }
                break;
            case (int)eItemFunc.POTION_HPMP:
                {
                    // This case uses flat amounts only: nParam1 for HP and nParam2 for MP, each
                    // times itemnum, with no percent of max.
                    int nGapValue = nParam1 * itemnum;
                    userchar.SetChangeHP(userchar.GetHP() + nGapValue);

                    int nGapValue2 = nParam2 * itemnum;
                    userchar.SetChangeMP(userchar.GetMP() + nGapValue2);

                    if (GkScene.IsBattleScene())
                    {
                        GkBattleChar battlechar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
                        if (battlechar != null)
                        {
                            battlechar.SetDamageType(eBattleDamageKind.DMKIND_POS_UP, eBattleDamageType.SPEEDDRAIN_POTION, 1.0f, 0);
                        }
                        // Only the HP amount is pushed here. The MP amount (nGapValue2) is not
                        // shown as a count.
                        TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(1, nGapValue);
                    }

                    // play sound
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_POTION");
                }
                break;
        }
    }
	public GkInventory GetInventory()
	{
		return m_kInventory;
	}
	/// <summary>
	/// Hands a server item string to the inventory and returns its result. Null, empty, or any
	/// string containing "undefined" returns 0 without touching the inventory.
	/// </summary>
	public int SetInventoryData(string iteminfo, bool dlgupdate)
	{
        if (iteminfo == null || iteminfo.Length <= 0)
        {
            return 0;
        }

        if (iteminfo.Contains("undefined"))
        {
            return 0;
        }

        return m_kInventory.SetItemData(iteminfo, dlgupdate);
	}
	public ItemData GetParseItemData(string iteminfo)
	{
		return m_kInventory.GetParseItemData(iteminfo);
	}
	public bool IsSetInvenDataAll()
	{
		return m_kInventory.IsReceivedAll();
	}
	public void SetInvenSort()
	{
		m_kInventory.SortInvenData();
	}
	public ItemData GetInvenItemData(int itemunique)
	{
		return m_kInventory.GetInvenItemData(itemunique);
	}
	public void CalcInvenWeight()
	{
		m_kInventory.SetCurrentWeight();
	}
	public int GetInvenCurrentWeight()
	{
		return m_kInventory.GetCurrentWeight();
	}
    public int GetInvenCurrentSlot()
    {
        return m_kInventory.GetCurrentSlot();
    }
	/// <summary>
	/// Level gates for bag slots: slot 1 is always open, slots 2, 3 and 4 need level 10, 50 and
	/// 100, and slot 5 needs a nonzero vocation grade. Any other slot value returns true. These
	/// thresholds must stay in step with the texts in GetBagSlotInfo.
	/// </summary>
	public bool IsBagSlotAvailable(eInvenBagSlot slotindex)
	{
		GkCharUser character = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (character == null) {
			return false;
		}
		
		switch (slotindex) {
		case eInvenBagSlot.INVEN_BAG1:
			break;
		case eInvenBagSlot.INVEN_BAG2:
            if (character.GetCharLevel() < 10)
				return false;
			break;
		case eInvenBagSlot.INVEN_BAG3:
            if (character.GetCharLevel() < 50)
				return false;
			break;
		case eInvenBagSlot.INVEN_BAG4:
            if (character.GetCharLevel() < 100)
				return false;
			break;
		case eInvenBagSlot.INVEN_BAG5:
            if (character.GetVocGrade() == 0)
				return false;
			break;
		}
		return true;
	}
	/// <summary>
	/// Label text for a locked or empty bag slot. Only slot 1 goes through the text manager. The
	/// others are built here with the same numbers that IsBagSlotAvailable checks. Any other slot
	/// value gives an empty string.
	/// </summary>
	public string GetBagSlotInfo(eInvenBagSlot slotindex)
	{
		string slotinfo = string.Empty;
		switch (slotindex) {
		case eInvenBagSlot.INVEN_BAG1:
			slotinfo = TSingleton<GkTextManager>.Instance.GetTextFromUI("empty");
			break;
		case eInvenBagSlot.INVEN_BAG2:
            slotinfo = string.Format("Need\r\nLv.{0}", 10);
			break;
		case eInvenBagSlot.INVEN_BAG3:
            slotinfo = string.Format("Need\r\nLv.{0}", 50);
			break;
		case eInvenBagSlot.INVEN_BAG4:
            slotinfo = string.Format("Need\r\nLv.{0}", 100);
			break;
		case eInvenBagSlot.INVEN_BAG5:
            slotinfo = string.Format("Need\r\nMaster");
			break;
		}
		return slotinfo;
	}
    /// <summary>
    /// Returns true if adding itemnum of the item fits both the weight limit and the slot limit.
    /// Otherwise it shows a notice and returns false. An item without a definition adds no weight.
    /// </summary>
    private bool CheckInventory(int itemunique, int itemnum)
    {
        GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (monster == null)
        {
            return false;
        }
        int maxweight = monster.GetMaxWeight();
        int curweight = GetInvenCurrentWeight();

        GkItemInfo itemInfo = GetItemInfo(itemunique);
        if (itemInfo != null)
        {
            // Example: max weight 100, current 90, three items of weight 4 give 90 + 12 = 102.
            // That is more than 100, so the overweight notice is shown.
            curweight += (itemnum * itemInfo.GetWeight());
        }

        if (curweight > maxweight)
        {
            // check inventory weight
            string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("overweight");
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
            return false;
        }

        ItemData item = GetInvenItemData(itemunique);
        // A slot is needed only when the item is not already in the inventory. An item already
        // held can stack without a free slot.
        if (item == null && m_kInventory.IsHaveEmptyInvenSlot() == false)
        {
            // 보유하고 있는 아이템이 가방에 없는데 가방의 칸수가 더이상 없다
            string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("fullweight");
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Asks the server to add or update an item. It sends nothing if character 1 is missing or
    /// CheckInventory fails. The inventory changes only when the server replies.
    /// </summary>
    public void GiveItem(int itemunique, int itemnum, eItemUpdateType updatetype, int param)
    {
        GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (monster == null)
        {
            return;
        }

        if (!CheckInventory(itemunique, itemnum))
        {
            return;
        }
        
        SPPacket.SOCKET_ITEMINFO_UPDATE_REQ SendData = new SPPacket.SOCKET_ITEMINFO_UPDATE_REQ();
        SendData.charunique = monster.GetCharUnique();
        SendData.updatetype = (int)updatetype;
        SendData.itemunique = itemunique;
        SendData.itemnum = itemnum;
        SendData.param = param;

        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_ITEMINFO_UPDATE_REQ, SendData);
    }
    /// <summary>
    /// Entry point from a UI slot. Null slot, slot data or item data does nothing. Otherwise it
    /// forwards as an ITEMUSE_MY use.
    /// </summary>
    public void UseItem(UIItemSlot slotinfo, int usenum)
    {
        if (slotinfo == null)
        {
            return;
        }
        GkItemSlotData data = slotinfo.GetItemSlotData();
        if (data == null)
        {
            return;
        }
        if (data.kItemData == null)
        {
            return;
        }
        UseItem(data.kItemData.nItemUnique, usenum, eItemUseType.ITEMUSE_MY);
    }
	/// <summary>
	/// Only the buff path checks locally before sending. Equip, unequip and the default use
	/// path send the request as is.
	/// </summary>
	public void UseItem(int itemunique, int itemnum, eItemUseType usetype)
	{
		GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (monster == null)
			return;
		// Buff use sends nothing directly. It validates and then calls SetBuffItem. Only ticket
		// and bag types go on. Any other type returns silently.
		if (usetype == eItemUseType.ITEMUSE_BUFF) {
			GkItemInfo itemInfo = GetItemInfo(itemunique);
			if (itemInfo == null) {
				return;
			}
			switch (itemInfo.GetItemType()) {
			case (int)eItemType.ITEMTYPE_TICKET:
				{
					GkCharBuffInfo buffInfo = monster.GetBuffInfoByID((int)eBuffID.BUFF_TICKET);
					// A ticket buff that is still running is not overwritten silently. A message
					// box asks first, and SetBuffItem runs only from UseTicketItem if the player
					// confirms.
					if(buffInfo != null && buffInfo.m_nItemUnique > 0 && buffInfo.IsExpiredTime() == false)
					{
						//message box 출력.
						string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("ticketuse");
						// The item unique travels as a string through the message box, and
						// UseTicketItem parses it back.
						TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(strmsg, UseTicketItem, itemunique.ToString());
						return;
					}
				}
				break;
			case (int)eItemType.ITEMTYPE_BAG:
				{
					// A bag whose NumParam1 buff is already active on the character is refused.
					GkCharBuffInfo buffinfo_same = monster.GetBuffInfo(itemInfo.GetNumParam1());
	                if (buffinfo_same != null)
		            {
			            // 같은 버프의 아이템을 사용할 수 없습니다.
				        string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("bagslotalert1");
					    TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
			            return;
				    }
		            // bag item check
                    int nBagCount = monster.GetCountBuffInfoByKind(eBuffKind.BUFFKIND_BAG);
			        // At most five bag-kind buffs can be active at once. The sixth is refused with
			        // an error sound.
			        if (nBagCount >= 5)
				    {
					    // 버프 갯수 초과
						string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("bagslotalert2");
					    TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
	                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ERROR");
		                return;
			        }
                }
				break;
			default:
				// item type이 없다.
				return;
			}
			SetBuffItem(itemunique);
		} else if(usetype == eItemUseType.ITEMUSE_EQUIP) {
			// send packet equip
			SOCKET_ITEMINFO_EQUIP_REQ SendData = new SOCKET_ITEMINFO_EQUIP_REQ();
            SendData.charunique = monster.GetCharUnique();
            SendData.itemunique = itemunique;
			
			TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMINFO_EQUIP_REQ, SendData );
		} else if(usetype == eItemUseType.ITEMUSE_UNEQUIP) {
			// send packet unequip
			SPPacket.SOCKET_ITEMINFO_UNEQUIP_REQ SendData = new SPPacket.SOCKET_ITEMINFO_UNEQUIP_REQ();
			SendData.charunique = monster.GetCharUnique();
			
			TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMINFO_UNEQUIP_REQ, SendData );
			
		} else {
			// send packet of reqesting item use
			SOCKET_ITEMINFO_USE_REQ SendData = new SOCKET_ITEMINFO_USE_REQ();
			SendData.charunique = monster.GetCharUnique();
			SendData.usetype = (int)usetype;
			SendData.itemunique = itemunique;
			SendData.itemnum = itemnum;
	
			TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMINFO_USE_REQ, SendData );
		}
	}
    //battle only
    public void BattleUseItem(UIItemSlot slotinfo, int usenum)
    {
        // Queues an item use during battle instead of sending it. The inventory count drops
        // locally, the battle dialog refreshes, and ItemUse applies the effect at once. The
        // matching server request is sent later by SendBattleUseItem.
        if (slotinfo == null)
        {
            return;
        }
        GkItemSlotData data = slotinfo.GetItemSlotData();
        if (data == null)
        {
            return;
        }
        if (data.kItemData == null)
        {
            return;
        }

        int emptyindex = -1;
        int sameindex = -1;
        int unique = data.kItemData.nItemUnique;
        // Records the first free slot and stops at the first slot already holding this unique.
        // Example: slots {7, 0, 9, 0, 0} and unique 9 give emptyindex 1 and sameindex 2. The
        // amount is added to slot 2.
        for (int i = 0; i < 5; ++i)
        {
            if (emptyindex < 0 && nUseItemUnique[i] == 0)
            {
                emptyindex = i;
            }
            if (sameindex < 0 && nUseItemUnique[i] == unique)
            {
                sameindex = i;
                break;
            }
        }
        // An existing slot for the same unique is preferred, so repeated use accumulates in one
        // slot. Otherwise the first free slot is taken.
        if (sameindex >= 0)
        {
            nUseItemUnique[sameindex] = unique;
            nUseItemNum[sameindex] += usenum;
            bReadyUseItem = true;
        }
        else if (emptyindex >= 0)
        {
            nUseItemUnique[emptyindex] = unique;
            nUseItemNum[emptyindex] = usenum;
            bReadyUseItem = true;
        }

        // If all five slots hold other uniques, nothing is recorded. The inventory is not changed
        // and no effect is applied.
        if (emptyindex >= 0 || sameindex >= 0)
        {
            // The count is clamped at 0, and the effect is applied only when the item is in the
            // inventory.
            ItemData inventoryitem = GetInvenItemData(unique);
            if (inventoryitem != null)
            {
                // 나갈때 한번에 날림
                inventoryitem.nItemNum = Math.Max(0, inventoryitem.nItemNum - usenum);

                BattleItemUseDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg;
                if (dlg != null && dlg.IsShow          ())
                {
                    dlg.UpdateItemSlot(unique);
                }

                // 사용했을때 다른 아이템들도 갱신시켜주자.
                ItemUse(unique, usenum);
            }
        }
    }

    /// <summary>
    /// Sends all five slots in one remove request, including empty ones as 0/0, then clears them.
    /// It does nothing when no battle use was recorded since the last send.
    /// </summary>
    public void SendBattleUseItem()
    {
        if (!bReadyUseItem)
        {
            return;
        }
        SPPacket.SOCKET_ITEMINFO_REMOVE_REQ SendData = new SPPacket.SOCKET_ITEMINFO_REMOVE_REQ();
        SendData.usetype = 1;
        SendData.item1 = nUseItemUnique[0];
        SendData.num1 = nUseItemNum[0];
        SendData.item2 = nUseItemUnique[1];
        SendData.num2 = nUseItemNum[1];
        SendData.item3 = nUseItemUnique[2];
        SendData.num3 = nUseItemNum[2];
        SendData.item4 = nUseItemUnique[3];
        SendData.num4 = nUseItemNum[3];
        SendData.item5 = nUseItemUnique[4];
        SendData.num5 = nUseItemNum[4];
        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_ITEMINFO_REMOVE_REQ, SendData);

        InitBattleUseItem();
    }
	/// <summary>
	/// Sends the buy request with no local weight or slot check.
	/// </summary>
	public void BuyItem(int itemunique, int itemnum)
	{
		SPPacket.SOCKET_ITEMINFO_BUY_REQ SendData = new SPPacket.SOCKET_ITEMINFO_BUY_REQ();
		SendData.itemunique = itemunique;
		SendData.itemnum = itemnum;
		
		TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMINFO_BUY_REQ, SendData );
	}
	public void SellItem(int itemunique, int itemnum)
	{
		GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (monster == null)
			return;
        SPPacket.SOCKET_ITEMINFO_SELL_REQ SendData = new SPPacket.SOCKET_ITEMINFO_SELL_REQ();
        SendData.itemunique = itemunique;
        SendData.itemnum = itemnum;

        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMINFO_SELL_REQ, SendData);
	}
	
	/// <summary>
	/// Callback for the ticket confirmation box. The box is closed for every button. Only OK goes
	/// on to request the buff.
	/// </summary>
	private void UseTicketItem(object sender, eUIButtonEvent eEvent, string param)
	{
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);
		if(eEvent != eUIButtonEvent.UIBTNEVENT_OK)
			return;
		
		// param is the string made from the item unique when the box was opened.
		SetBuffItem(int.Parse(param));
	}
	/// <summary>
	/// Requests a buff from an item. Nothing is sent if character 1 is missing, though its data is
	/// not put into the packet.
	/// </summary>
	public void SetBuffItem(int itemunique)
	{
		GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (monster == null)
			return;
		SPPacket.SOCKET_ITEMINFO_BUFFSET_REQ SendData = new SPPacket.SOCKET_ITEMINFO_BUFFSET_REQ();
        SendData.itemunique = itemunique;
		
		TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMINFO_BUFFSET_REQ, SendData );
	}
	/// <summary>
	/// Requests removal of a buff by buff id, not by item unique.
	/// </summary>
	public void DelBuffItem(int buffid)
	{
		GkCharUser monster = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
		if (monster == null)
			return;
		SOCKET_ITEMBUFF_REMOVE_REQ SendData = new SOCKET_ITEMBUFF_REMOVE_REQ();
        SendData.buffid = buffid;
		
		TSingleton<GameProtocol>.Instance.SendPacket( PID.eSOCKET_PacketID.SOCKET_ITEMBUFF_REMOVE_REQ, SendData );
	}
    /// <summary>
    /// Sends an exchange request for the item with the target count. There is no local check.
    /// </summary>
    public void ExchangeItem(int itemunique, int toitemnum)
    {
        SOCKET_ITEMINFO_EXCHANGE_REQ SendData = new SOCKET_ITEMINFO_EXCHANGE_REQ();
        SendData.itemunique = itemunique;
        SendData.tonum = toitemnum;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMINFO_EXCHANGE_REQ, SendData);
    }
}
