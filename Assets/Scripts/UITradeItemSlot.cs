/*
 * Displays one tradeable item slot and keeps its data so that a click can hand the same slot to
 * the item trade dialog.
 */
using GAME;
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;

public class UITradeItemSlot : MonoBehaviour
{
	public Image pkItemIcon;
	public Text pkItemLevel;
	public Text pkItemNum;

	GkItemSlotData pkSlotData;

	public UITradeItemSlot()
	{
	}

	public void SetItemSlotData(GkItemSlotData datainfo)
	{
		// The stored slot is what OnClickSelected passes on, so each call replaces what a later
		// click selects.
		pkSlotData = datainfo;
		pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSlotData.pkItemInfo.GetIconName());
		pkItemNum.text = pkSlotData.kItemData.nItemNum.ToString();

		// Items with attribute 4 get a grade overlay and no level text; other items show "Lv" plus
		// the level, or empty text when the level is zero or less.
		if (pkSlotData.pkItemInfo.IsItemATB(4)) {
			TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkItemIcon.gameObject, pkSlotData.pkItemInfo.GetItemLevel());
			pkItemLevel.gameObject.SetActive(false);

		}
		else {
			string szLevelText = string.Empty;
			if (pkSlotData.pkItemInfo.GetItemLevel() > 0) {
				szLevelText = string.Format("Lv{0}", pkSlotData.pkItemInfo.GetItemLevel());
			}
			pkItemLevel.text = szLevelText;
			pkItemLevel.gameObject.SetActive(true);
		}

		pkItemIcon.gameObject.SetActive(true);
		pkItemNum.gameObject.SetActive(true);
	}

	public void OnClickSelected()
	{
		// Nothing happens if the trade dialog cannot be found.
		ItemTradeDlg tradeitemdlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
		if (tradeitemdlg != null) {
			tradeitemdlg.OnClickSelectItem(pkSlotData);
		}
	}
}
