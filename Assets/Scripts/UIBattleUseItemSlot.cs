/*
 * Shows one usable battle item with its icon, count and level, and lets the player toggle it in or
 * out of the battle-use selection held by the skill info dialog. Each toggle change goes through
 * OnClickSelected, which asks that dialog to accept it. When the dialog refuses, the toggle is
 * flipped back. bFailReturn then swallows the callback raised by that flip, so the rejected change
 * does not reach the dialog a second time.
 */
using GAME;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleUseItemSlot : MonoBehaviour
{
    public Image pkItemIcon;
    public Text pkItemLevel;
    public Text pkItemNum;
    public Toggle pkItemSelect;

    private int nItemUnique;

    /// <summary>
    /// Set after a rejected change so that exactly the next toggle callback, the one raised by
    /// restoring isOn, is ignored.
    /// </summary>
    private bool bFailReturn = false;

    void Start()
    {
        if (pkItemSelect != null)
        {
            pkItemSelect.onValueChanged.AddListener(OnClickSelected);
        }
    }

    public int GetItemUnique()
    {
        return nItemUnique;
    }

    public void SetItemSlotData(GkItemSlotData datainfo, bool bUseItem)
    {
        // A unique number of 0 or below makes OnClickSelected ignore every toggle change for this
        // slot.
        nItemUnique = datainfo.kItemData.nItemUnique;

        pkItemIcon.sprite = PrivaRa.GkUIManager.Instance.GetSpriteIcon(datainfo.pkItemInfo.GetIconName());
        pkItemNum.text = datainfo.kItemData.nItemNum.ToString();

        string levelinfo = string.Empty;
        // The level text stays empty for items whose level is 0 or below.
        if (datainfo.pkItemInfo.GetItemLevel() > 0)
        {
            levelinfo = string.Format("Lv{0}", datainfo.pkItemInfo.GetItemLevel());
        }
        pkItemLevel.text = levelinfo;

        SetSelectOn(bUseItem);
    }

    public void SetSelectOn(bool bUseItem)
    {
        // When the listener from Start is attached and the value actually changes, setting isOn
        // raises onValueChanged, so OnClickSelected runs here too.
        pkItemSelect.isOn = bUseItem;
    }

    public void OnClickSelected(bool bChecked)
    {
        if (nItemUnique <= 0)
            return;

        if (bFailReturn)
        {
            bFailReturn = false;
            return;
        }

        SkillInfoDlg dlg = PrivaRa.GkUIManager.Instance.GetDialog(PrivaRa.eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
        if (dlg != null)
        {
            bool bSuccess = dlg.SetBattleUseItem(nItemUnique, bChecked);
            if (bSuccess == false)
            {
                bFailReturn = true;

                //OnValueChanged 콜백에서 true or false 를 알아서 호출해주니, 다시 값을 입력해줌
                pkItemSelect.isOn = !bChecked;

                // Only a failed selection shows the notice; a failed deselection just restores the
                // toggle silently.
                if (bChecked)
                {
                    string text = string.Format(GkTextManager.Instance.GetTextFromUI("maxslot"), 5);
                    PrivaRa.GkUIManager.Instance.SetGeneralNotice(text);
                }
            }
        }
    }
}
