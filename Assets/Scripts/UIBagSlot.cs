/*
 * Shows one bag slot: item icon, level, slot info text and a remove icon. SetItemSlotData looks
 * the item up in game data and falls back to SetEmptySlotData when no entry exists. Both paths
 * store the slot index and refresh the info text. The stored slot data drives the tooltip click,
 * which does nothing for an empty slot. The change click passes the shifted slot number to the
 * item manager's DelBuffItem.
 */
using GAME;
using UnityEngine;
using UnityEngine.UI;

public class UIBagSlot : MonoBehaviour
{
    public Image pkItemIcon;
    public Text pkSlotInfo;
    public Image pkRemoveIcon;
    public Text pkItemLevel;

    /// <summary>
    /// Null while the slot is empty, which is what makes OnClickShowBagInfo skip the tooltip.
    /// </summary>
    private GkBagSlotData pkSlotData;
    private int nSlotIndex;

    public UIBagSlot()
    {
        pkSlotData = null;
    }

    public void SetItemSlotData(int slotindex, GkBagSlotData datainfo)
    {
        // The item unique number is used as a string key; if no entry is found, the slot is drawn
        // as empty instead.
        ITEM_INFO iteminfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(datainfo.nItemUnique.ToString());
        if (iteminfo == null)
        {
            SetEmptySlotData(slotindex);
            return;
        }

        pkSlotData = datainfo;
        nSlotIndex = slotindex;

        pkItemIcon.sprite = PrivaRa.GkUIManager.Instance.GetSpriteIcon(iteminfo.ICONNAME);
        pkItemIcon.gameObject.SetActive(true);
        pkSlotInfo.text = GkItemManager.Instance.GetBagSlotInfo((eInvenBagSlot)slotindex);

        if(pkSlotData.nItemUnique > 0)
            ShowRemoveIcon(true);
        else
            ShowRemoveIcon(false);

        pkItemLevel.text = string.Format("Lv{0}", iteminfo.ITEMLEVEL);
        pkItemLevel.gameObject.SetActive(true);

        // The info text shows only when the slot is not available, so a usable slot shows just its
        // item.
        bool bAvailable = GkItemManager.Instance.IsBagSlotAvailable((eInvenBagSlot)slotindex);
        pkSlotInfo.gameObject.SetActive(!bAvailable);
    }

    public void SetEmptySlotData(int slotindex)
    {
        pkSlotData = null;
        nSlotIndex = slotindex;
        pkItemIcon.gameObject.SetActive(false);
        pkSlotInfo.text = GkItemManager.Instance.GetBagSlotInfo((eInvenBagSlot)slotindex);

        ShowRemoveIcon(false);
        pkItemLevel.gameObject.SetActive(false);

        bool bAvailable = GkItemManager.Instance.IsBagSlotAvailable((eInvenBagSlot)slotindex);
        pkSlotInfo.gameObject.SetActive(!bAvailable);
    }

    public GkBagSlotData GetBagSlotData()
    {
        return pkSlotData;
    }

    private void ShowRemoveIcon(bool bShow)
    {
        // Even a request to show the icon is turned off when the slot holds no item, i.e. its
        // unique number is 0 or below.
        if (bShow == true && pkSlotData.nItemUnique <= 0)
            bShow = false;

        if (pkRemoveIcon != null)
        {
            pkRemoveIcon.gameObject.SetActive(bShow);
        }
    }

    public void OnClickShowBagInfo()
    {
        if (pkSlotData == null)
            return;

        Vector2 pos = Vector2.zero;
        pos.x = pkItemIcon.transform.position.x;
        pos.y = pkItemIcon.transform.position.y;
        TSingleton<PrivaRa.GkUIManager>.Instance.ShowItemTooltip(pkSlotData.nItemUnique, pos, PrivaRa.eUIDialogID.UID_INVENTORY_DLG);
    }

    public void OnClickBagItemChange()
    {
        int setEquip = 1 + nSlotIndex; //0번 인덱스는 exp이니까 +1 해줌
        TSingleton<GkItemManager>.Instance.DelBuffItem(setEquip);
    }
}
