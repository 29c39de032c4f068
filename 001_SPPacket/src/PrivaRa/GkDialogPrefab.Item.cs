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
			pkDialog.pkBagSlot = SetCount(pkDialog, pkDialog.pkBagSlot, "pkBagSlot", (int)GAME.eInvenBagSlot.MAX_INVEN_BAG);
			foreach (Image pkSlot in pkDialog.pkBagSlot)
				AddScript<UIBagSlot>(pkSlot);

			AddScript<UIItemSlot>(pkDialog.pkItemSlot0);
		}

		/// <summary>
		/// Four material slots for crafting (ITEM_CRAFTINFO's four items) and four for enchanting:
		/// the weapon itself, the two enchant items and the crystals.
		/// </summary>
		static void ShapeWeaponCraftDlg(WeaponCraftDlg pkDialog)
		{
			pkDialog.pkCraftNeedItem = SetCount(pkDialog, pkDialog.pkCraftNeedItem, "pkCraftNeedItem", 4);
			pkDialog.pkCraftNeedNum = SetCount(pkDialog, pkDialog.pkCraftNeedNum, "pkCraftNeedNum", 4);
			pkDialog.pkEnchantNeedItem = SetCount(pkDialog, pkDialog.pkEnchantNeedItem, "pkEnchantNeedItem", 4);
			pkDialog.pkEnchantNeedNum = SetCount(pkDialog, pkDialog.pkEnchantNeedNum, "pkEnchantNeedNum", 4);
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
