/*
 * Keeps an inventory as item counts per item unique. SetItemData applies one "unique,count" string
 * at a time, adding, updating or dropping an entry in a dictionary and in a parallel list that
 * holds the same objects. SortInvenData marks the inventory as fully received and rebuilds that
 * list in unique order. SetCurrentWeight must be called after changes for GetCurrentWeight to
 * reflect them. Slot views are built fresh from the dictionary and joined with item metadata from
 * GkItemManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GAME;

public class GkInventory
{
	/// <summary>
	/// Separator for the item strings that GetParseItemData splits.
	/// </summary>
	protected static string[] ItemDataSeperator = new string[] { "," };

	/// <summary>
	/// Held items keyed by item unique; lookups and slot lists read from here.
	/// </summary>
	Dictionary<int, ItemData>		m_kItemList;
	/// <summary>
	/// Holds the same ItemData objects as the dictionary. It is in unique order only after
	/// SortInvenData, because SetItemData appends new items at the end.
	/// </summary>
	List<ItemData>					m_kItemSortList;
	bool							m_bReceivedAll;
	int								m_nInvenWeight;

	/// <summary>
	/// Scratch object reused by every GetParseItemData call, so each parse overwrites the result of
	/// the previous one.
	/// </summary>
	ItemData						kTempItemData;

	public GkInventory()
	{
		m_kItemList				= new Dictionary<int, ItemData>();
		m_kItemSortList			= new List<ItemData>();
		kTempItemData			= new ItemData();
	}

	virtual public void Init()
	{
		m_kItemList.Clear();
		m_kItemSortList.Clear();
		m_bReceivedAll = false;
		m_nInvenWeight = 0;
		kTempItemData.Init();
	}

	/// <summary>
	/// Orders ascending by item unique; SortInvenData sorts with it.
	/// </summary>
	int CompareItemUnique(ItemData a, ItemData b)
	{
		return a.nItemUnique.CompareTo(b.nItemUnique);
	}

	int CompareSlotItemUnique(GkItemSlotData a, GkItemSlotData b)
	{
		return a.kItemData.nItemUnique.CompareTo(b.kItemData.nItemUnique);
	}

	/// <summary>
	/// Treats the parsed count as the item's new absolute count and returns the change. Example:
	/// holding 3 of item 7, input "7,5" returns 2; input "7,0" returns -3 and removes item 7. A new
	/// item with count 0 or less is ignored and returns 0, as does null or empty input.
	/// </summary>
	public int SetItemData(string iteminfo, bool dlgupdate)
	{
		ItemData kItemData		= GetParseItemData(iteminfo);
		if (kItemData == null)
			return 0;

		int changenum			= 0;
		if (!m_kItemList.ContainsKey(kItemData.nItemUnique))
		{
			if (kItemData.nItemNum <= 0)
				return 0;

			// A separate ItemData is stored because kItemData is the shared scratch object that
			// the next parse overwrites.
			ItemData temp		= new ItemData();
			temp.SetItemData(kItemData);
			m_kItemList.Add(kItemData.nItemUnique, temp);
			m_kItemSortList.Add(temp);

			changenum			= kItemData.nItemNum;
		}
		else
		{
			ItemData temp;			
			if (!m_kItemList.TryGetValue(kItemData.nItemUnique, out temp))
				return 0;

			changenum			= kItemData.nItemNum - temp.nItemNum;

			if (kItemData.nItemNum <= 0)
			{
				// Removed from both collections so the sort list never keeps an entry the
				// dictionary no longer has; a new item joins both above, so the weight and the
				// slot count include it.
				m_kItemSortList.Remove(temp);
				m_kItemList.Remove(kItemData.nItemUnique);
			}
			else
			{
				temp.SetItemData(kItemData);
			}			
		}

		// Refreshes the inventory dialog. In a battle scene it also refreshes this unique's slot
		// in the battle item dialog, if that dialog is showing and the user character treats the
		// item as a battle-use item. Weight is not recomputed here.
		if (dlgupdate == true)
		{
			InventoryDlg dlg	= TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_INVENTORY_DLG) as InventoryDlg;
			if (dlg != null)
			{
				dlg.ReportItemChanged();
			}

			if (GkScene.IsBattleScene() == true)
			{
				GkCharUser user		= TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
				if (user != null)
				{
					if (user.IsBattleUseItem(kItemData.nItemUnique) == true)
					{
						BattleItemUseDlg itemdlg	= TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg;
						if (itemdlg != null && itemdlg.IsShow() == true)
						{
							itemdlg.UpdateItemSlot(kItemData.nItemUnique);
						}
					}
				}
			}
		}

		return changenum;
	}

	public ItemData GetParseItemData(string iteminfo)
	{
		if (iteminfo == null || iteminfo.Length <= 0)
			return null;

		// Fields past the second are ignored, and int.Parse throws FormatException on a
		// non-numeric field. Example: "12,4" gives unique 12 and count 4.
		string[] arrArgument	= iteminfo.Split(ItemDataSeperator, StringSplitOptions.None);
		if (arrArgument.Length < 2)
			return null;

		kTempItemData.Init();

		kTempItemData.nItemUnique	= int.Parse(arrArgument[0]);
		kTempItemData.nItemNum		= int.Parse(arrArgument[1]);
		return kTempItemData;
	}

	public bool IsReceivedAll()
	{
		return m_bReceivedAll;
	}

	public void SortInvenData()
	{
		// Marks the inventory as fully received and rebuilds the list from the dictionary, sorted
		// by unique.
		m_bReceivedAll = true;

		m_kItemSortList.Clear();

		foreach (ItemData data in m_kItemList.Values)
		{
			m_kItemSortList.Add(data);
		}
		m_kItemSortList.Sort(CompareItemUnique);
	}

	virtual public void Update()
	{
	}

	/// <summary>
	/// Fills the caller's list with new slot objects, one per held item, sorted by unique; always
	/// returns true.
	/// </summary>
	public bool GetInvenItemList(ref List<GkItemSlotData> itemlist)
	{
		itemlist.Clear();

		foreach(ItemData data in m_kItemList.Values)
		{
			GkItemSlotData slotdata		= new GkItemSlotData();
			slotdata.kItemData.SetItemData(data);
			slotdata.pkItemInfo			= TSingleton<GkItemManager>.Instance.GetItemInfo(data.nItemUnique);

			itemlist.Add(slotdata);
		}

		itemlist.Sort(CompareSlotItemUnique);
		return true;
	}

	public List<ItemData> GetInvenItemSortList()
	{
		return m_kItemSortList;
	}

	/// <summary>
	/// Looks up the static item row only; it does not check that the item is held.
	/// </summary>
	public ITEM_INFO GetInvenItemInfo(int itemunique)
	{
		return TSingleton<GkItemManager>.Instance.GetItemDataInfo(itemunique);
	}

	/// <summary>
	/// Returns the stored instance, so changing it changes the inventory; returns null when the
	/// item is not held.
	/// </summary>
	public ItemData GetInvenItemData(int itemunique)
	{
		if (m_kItemList.ContainsKey(itemunique) == false)
			return null;

		return m_kItemList[itemunique];
	}

	/// <summary>
	/// Items with no GkItemInfo are left out because their type cannot be checked.
	/// </summary>
	public List<GkItemSlotData> GetInvenItemListByItemType(eItemType itemtype)
	{
		List<GkItemSlotData> invenlist	= new List<GkItemSlotData>();
		foreach (ItemData data in m_kItemList.Values)
		{
			GkItemInfo iteminfo			= TSingleton<GkItemManager>.Instance.GetItemInfo(data.nItemUnique);
			if (iteminfo == null)
				continue;

			if (itemtype != (eItemType)iteminfo.GetItemType())
				continue;

			GkItemSlotData temp			= new GkItemSlotData();
			temp.kItemData.SetItemData(data);
			temp.pkItemInfo				= iteminfo;
			invenlist.Add(temp);
		}

		invenlist.Sort(CompareSlotItemUnique);
		return invenlist;
	}

	/// <summary>
	/// Sums weight times count over the sort list, which holds every item of the inventory. Items
	/// with no GkItemInfo add nothing. For example, 4 items of weight 3
	/// plus 2 of weight 10 give 32.
	/// </summary>
	public void SetCurrentWeight()
	{
		m_nInvenWeight = 0;

		for (int i = 0; i < m_kItemSortList.Count; i++)
		{
			GkItemInfo iteminfo		= TSingleton<GkItemManager>.Instance.GetItemInfo(m_kItemSortList[i].nItemUnique);
			if (iteminfo == null)
				continue;

			m_nInvenWeight			+= (iteminfo.GetWeight() * m_kItemSortList[i].nItemNum);
		}
	}

	/// <summary>
	/// Value from the last SetCurrentWeight call; SetItemData does not update it.
	/// </summary>
	public int GetCurrentWeight()
	{
		return m_nInvenWeight;
	}

	/// <summary>
	/// Counts distinct held items, not total quantity.
	/// </summary>
	public int GetCurrentSlot()
	{
		return m_kItemSortList.Count;
	}

	/// <summary>
	/// Capacity is the character's added slots plus 20. For example, 5 added slots give 25, so 25
	/// held items return false and 24 return true. With no character the result is false.
	/// </summary>
	public bool IsHaveEmptyInvenSlot()
	{
		GkCharUser kMyChar			= TSingleton<GkCharManager>.Instance.GetMyChar();
		if (kMyChar == null)
			return false;

		int invenslotnum			= kMyChar.GetInvenAddSlot() + 20;

		if (invenslotnum <= GetCurrentSlot())
			return false;

		return true;
	}
};
