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

			// The areas the dialog shows one at a time hold their widgets; the list's entries sit in its
			// scroll content.
			PutOn(pkDialog, pkDialog.pkCraftArea.transform, "pkCraftItemIcon", "pkCraftItemName", "pkCraftItemDesc", "pkCraftNeedItem",
				"pkCraftNeedNum", "pkStartCraft");
			PutOn(pkDialog, pkDialog.pkEnchantArea.transform, "pkEnchantItemIcon", "pkEnchantItemName", "pkEnchantNextLevel",
				"pkEnchantItemDesc", "pkEnchantNeedItem", "pkEnchantNeedNum", "pkStartEnchant");
			PutOn(pkDialog, pkDialog.pSelectContentRect, "pkItemCraftData");
			PutOn(pkDialog, pkDialog.pkSelectionArea.transform, "pkSelectIcon", "pkSelectItem", "pSelectContentRect", "pkEmptyWeapon");
			PutOn(pkDialog, pkDialog.pkSmithArea.transform, "pkTargetItem", "pkTargetBorder", "pkProgressBar", "pkConfirmItem");
		}

		/// <summary>
		/// The buy panel holds the quantity picker; it opens over the list.
		/// </summary>
		static void ShapeItemShopDlg(ItemShopDlg pkDialog)
		{
			PutOn(pkDialog, pkDialog.pkBuyItemPanel.transform, "pkBuyItemIcon", "pkBuyItemName", "pkBuyItemPrice", "pkBuyPriceDC",
				"pkBuySlider", "pkBuyMinusButton", "pkBuyPlusButton", "pkBuyItemNum", "pkBuyItemButton", "pkBuyCloseButton");
		}

		static void ShapeWeaponShopDlg(WeaponShopDlg pkDialog)
		{
			PutOn(pkDialog, pkDialog.pkBuyItemPanel.transform, "pkBuyItemIcon", "pkBuyItemName", "pkBuyItemPrice", "pkBuySlider",
				"pkBuyMinusButton", "pkBuyPlusButton", "pkBuyItemNum", "pkBuyItemButton", "pkBuyCloseButton");
		}

		/// <summary>
		/// The market's areas: the offers in their list, my four slots, and the register area with
		/// the bag's slots and the panel of the item picked (shown once one is picked).
		/// </summary>
		static void ShapeItemTradeDlg(ItemTradeDlg pkDialog)
		{
			PutOn(pkDialog, pkDialog.pkTradeListRect, "pkTradeListData");
			PutOn(pkDialog, pkDialog.pkTradeArea.transform, "pkTradeListRect");
			PutOn(pkDialog, pkDialog.pkMyListArea.transform, "pkTradeMyData");
			PutOn(pkDialog, pkDialog.pkTradeItemRect, "pkTradeItemSlot");
			PutOn(pkDialog, pkDialog.pkSelectedItem.transform, "pkSelectItemIcon", "pkSelectItemName", "pkSelectSellTitle", "pkSelectMaxLimit",
				"pkSelectItemNum", "pkSelectItemUnitPrice", "pkSelectItemSellPrice", "pkSelectItemRegist");
			PutOn(pkDialog, pkDialog.pkRegistArea.transform, "pkTradeItemRect", "pkSelectedItem", "pkWaitSelect");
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
