/*
 * Pops up a short item-acquired notice with icons and "+count" labels held in the parallel
 * pkItemIcon and pkItemNum arrays. SetItemInfo starts a new notice with one item, or hands the
 * item to GkUIManager's buffer when a notice is already showing. AddItemInfo, AddCrystalInfo and
 * AddKeyInfo fill further slots, and ShowItemGet shows the dialog for 2.5 seconds with a normal or
 * special sound. Update hides and clears the notice once the time is up.
 */
using UnityEngine;
using UnityEngine.UI;

using GAME;
using static SPPacket.PID;
using SPPacket;
using PrivaRa;

public class ItemGetDlg : UIBaseDialog
{
    public Image[]      pkItemIcon;
    public Text[]       pkItemNum;

    /// <summary>
    /// Time.time deadline set by ShowItemGet; Update hides the popup once it passes.
    /// </summary>
    private float       fPlayTimer;
    /// <summary>
    /// Next slot to fill; it wraps to 0 after the last, so with four icons a fifth entry overwrites
    /// slot 0.
    /// </summary>
    private int         nAddItem;
    /// <summary>
    /// Selects the special pickup sound; set by the price checks and cleared after it plays.
    /// </summary>
    private bool        bSpecialItem = false;

	void Start () {

        SetDialog(eUIDialogID.UID_ITEMGET_DLG);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        ClearItem();

        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        // Holds on every frame after the deadline, so ClearItem and SetShow(false) repeat until
        // ShowItemGet sets a new deadline.
        if (Time.time - fPlayTimer > 0.0f)
        {
            // 팝업을 꺼준다.
            ClearItem();
            SetShow(false);
        }
    }

    public void SetItemInfo(int itemunique, int itemnum)
    {
        // A zero unique or zero count is ignored.
        if (itemunique == 0 || itemnum == 0)
        {
            return;
        }

        // 1. 이미 아이템을 보여주고 있는 중이면 버퍼에 넣었다가 순서대로 보여준다.
        if (IsShow() == true)
        {
            TSingleton<GkUIManager>.Instance.AddItemGetBuffer(itemunique, itemnum);
            return;
        }

        ClearItem();

        GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
        if (pkItemInfo == null)
            return;

        if (pkItemIcon[0] != null)
        {
            pkItemIcon[0].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkItemInfo.GetIconName());
            pkItemIcon[0].gameObject.SetActive(true);
        }

        if (pkItemNum[0] != null)
        {
            pkItemNum[0].text = string.Format("+{0}", itemnum);
        }

        // A price of 0 or above 4900 marks the pickup as special; AddItemInfo uses 3000 instead.
        if (pkItemInfo.GetBuyPrice() == 0 || pkItemInfo.GetBuyPrice() > 4900)
        {
            bSpecialItem = true;
        }

        ShowItemGet();
    }

    public void ClearItem()
    {
        for (int i = 0; i < pkItemIcon.Length; ++i)
        {
            if (pkItemIcon[i] != null)
            {
                pkItemIcon[i].gameObject.SetActive(false);
            }
        }

        nAddItem = 0;
        bSpecialItem = false;
    }

    public void AddItemInfo(int itemunique, int itemnum)
    {
        GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
        if (pkItemInfo == null)
            return;

        if (pkItemIcon[nAddItem] != null)
        {
            pkItemIcon[nAddItem].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkItemInfo.GetIconName());
            pkItemIcon[nAddItem].gameObject.SetActive(true);
        }

        if (pkItemNum[nAddItem] != null)
        {
            pkItemNum[nAddItem].text = string.Format("+{0}", itemnum);
        }

        ++nAddItem;
        if (nAddItem >= pkItemIcon.Length)
        {
            nAddItem = 0;
        }

        if (pkItemInfo.GetBuyPrice() == 0 || pkItemInfo.GetBuyPrice() > 3000)
        {
            bSpecialItem = true;
        }
    }

    public void AddCrystalInfo(int crystal)
    {
        // 현재 크리스탈은 별도의 아이템이 디자인되어 있지 않으므로 화폐를 표시한다.
        if (pkItemIcon[nAddItem] != null)
        {
            pkItemIcon[nAddItem].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Crystal");
            pkItemIcon[nAddItem].gameObject.SetActive(true);
        }

        if (pkItemNum[nAddItem] != null)
        {
            pkItemNum[nAddItem].text = string.Format("+{0}", crystal);
        }

        ++nAddItem;
        if (nAddItem >= pkItemIcon.Length)
        {
            nAddItem = 0;
        }
    }

    public void AddKeyInfo(int keyindex, int keynum)
    {
        // The icon name is "Key" followed by the index; index 2 uses Key2.
        string sIconName = string.Format("Key{0}", keyindex);
        if (pkItemIcon[nAddItem] != null)
        {
            pkItemIcon[nAddItem].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(sIconName);
            pkItemIcon[nAddItem].gameObject.SetActive(true);
        }

        if (pkItemNum[nAddItem] != null)
        {
            pkItemNum[nAddItem].text = string.Format("+{0}", keynum);
        }

        ++nAddItem;
        if (nAddItem >= pkItemIcon.Length)
        {
            nAddItem = 0;
        }
    }

    public void ShowItemGet()
    {
        // 2.5초간 보여줄것.
        fPlayTimer = Time.time + 2.5f;

        SetShow(true);
        if (bSpecialItem == false)
        {
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_GETITEM");
        }
        else
        {
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_SPECIALITEM");
            // Cleared after the special sound so the next popup defaults to the normal one.
            bSpecialItem = false;
        }
    }
}
