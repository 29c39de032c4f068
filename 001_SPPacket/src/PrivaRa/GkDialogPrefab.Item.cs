using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaRa
{
	/// <summary>
	/// Prefab shapes of the item dialogs.
	/// </summary>
	public static partial class GkDialogPrefab
	{
		/// <summary>
		/// Five bag slots (GAME.eInvenBagSlot), each a UIBagSlot; the item slot template is a
		/// UIItemSlot, so every cloned slot is one.
		/// </summary>
		static void ShapeInventoryDlg(InventoryDlg pkDialog)
		{
			List<Image> kBagSlots = new List<Image>(pkDialog.pkBagSlot);
			for (int i = kBagSlots.Count; i < (int)GAME.eInvenBagSlot.MAX_INVEN_BAG; i++)
			{
				GameObject goSlot = new GameObject("pkBagSlot[" + i + "]");
				goSlot.transform.SetParent(pkDialog.transform, false);
				kBagSlots.Add(goSlot.AddComponent<Image>());
			}
			pkDialog.pkBagSlot = kBagSlots.ToArray();
			foreach (Image pkSlot in pkDialog.pkBagSlot)
				AddScript<UIBagSlot>(pkSlot);

			AddScript<UIItemSlot>(pkDialog.pkItemSlot0);
		}

		/// <summary>
		/// The tooltip's panels: the item panel, the buff and battle-power panels beside it, and the
		/// sell and exchange panels; the dialog finds each through the parent of its first widget.
		/// </summary>
		static void ShapeItemInfoDlg(ItemInfoDlg pkDialog)
		{
			MakePanel(pkDialog, "SelectInfo", true, "pkSelectItemName", "pkSelectItemSlot", "pkSelectItemType", "pkSelectMinLevel",
				"pkSelectVocation", "pkSelectWeight", "pkSelectSellPrice", "pkSelectExplain", "pkSelectSellButton", "pkSelectUseButton");
			MakePanel(pkDialog, "BuffInfo", true, "pkBuffAddInven", "pkBuffSaveWeight", "pkBuffHPRate", "pkBuffMPRate", "pkBuffExpRate",
				"pkBuffGoldRate", "pkBuffAPRate", "pkBuffDefRate", "pkBuffSPRate", "pkBuffMDefRate");
			MakePanel(pkDialog, "BattlePowerInfo", true, "pkBattleAP", "pkBattleDef", "pkBattleSP", "pkBattleMDef", "pkBattleCriRate",
				"pkBattleMaxCri", "pkBattleAddHP", "pkBattleAddMP");
			MakePanel(pkDialog, "SellInfo", true, "pkSellItemSlot", "pkSellItemName", "pkSellItemPrice", "pkSellSlider", "pkSellMinusButton",
				"pkSellPlusButton", "pkSellItemNum", "pkSellItemButton", "pkSellCloseButton");
			MakePanel(pkDialog, "ExchangeInfo", true, "pkChangeFromItemSlot", "pkChangeToItemSlot", "pkChangeFromNum", "pkChangeNeedNum",
				"pkChangeSlider", "pkChangeMinusButton", "pkChangePlusButton", "pkChangeItemNum", "pkChangeItemButton", "pkChangeCloseButton");
		}
	}
}
