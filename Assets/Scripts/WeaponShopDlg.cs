/*
 * Runs the weapon shop dialog. Five weapon tabs filter the item table into a scrolled list of buy
 * entries, and a buy panel lets the player pick a quantity before asking the item manager to buy.
 * ShowItemList rebuilds the list each time and records the player's gold, which caps every
 * quantity the panel offers. The slider, the number field and the plus/minus buttons all funnel
 * into SetBuyItemNum. The change handlers return while bBuyItemUpdate is set, so values written
 * back by SetBuyItemNum are not processed again. Opening the list plays a store sound and mutes
 * background music; closing the dialog undoes both.
 */
using GAME;
using BradaRen;
using ObvaTec;
using SPSound;
using PrivaRa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponShopDlg : UIBaseDialog
{
    public Button pkItemShop = null;                // 상점으로 이동 버튼

    public Button pkSwordTab = null;
    public Button pkBowTab = null;
    public Button pkBladeTab = null;
    public Button pkAxeTab = null;
    public Button pkStaffTab = null;

    public ScrollRect pkItemListRect = null;
    /// <summary>
    /// Content of the scroll rect, cached in Start; ShowItemList resizes its height to fit the
    /// rows.
    /// </summary>
    private RectTransform pkItemContentRect = null;

    /// <summary>
    /// The template entry is itself shown as the first entry of each list and is only ever cloned,
    /// not destroyed.
    /// </summary>
    public UIItemBuyData pkItemBuyData = null;      //아이템


    public GameObject pkBlockImage = null;

    public GameObject pkBuyItemPanel = null;
    public Image pkBuyItemIcon = null;
    public Text pkBuyItemName = null;
    public Text pkBuyItemPrice = null;
    public Slider pkBuySlider = null;
    public Button pkBuyMinusButton = null;
    public Button pkBuyPlusButton = null;
    public InputField pkBuyItemNum = null;
    public Button pkBuyItemButton = null;
    public Button pkBuyCloseButton = null;

    private eWeaponType eCurrentWeaponType = eWeaponType.WEAPON_SWORD;
    
    private ITEM_INFO pkBuyItemInfo = null;
    /// <summary>
    /// Clones made by ShowItemList, destroyed on the next rebuild; the template is never in this
    /// list.
    /// </summary>
    private List<GameObject> kClearItemList = null;
    private float fIncItemHeight = 102.0f;                //아이템당 102만큼 x
    /// <summary>
    /// Extra height added once to the content, after all rows.
    /// </summary>
    private float fAddItemHeight = 16.0f;

    /// <summary>
    /// Sampled in SetTabColor: the sword tab's image colour is taken as the selected look and the
    /// bow tab's as the unselected look.
    /// </summary>
    private Color kTabEnableColor;
    private Color kTabDisableColor;
    /// <summary>
    /// Gold read when the list is built and reset to 0 by ClearItemData; it is the spending limit
    /// for every quantity calculation.
    /// </summary>
    private int nGoldCoin = 0;
    
    /// <summary>
    /// Set while a quantity update is being applied; SetBuyItemNum clears it as its last step.
    /// </summary>
    private bool bBuyItemUpdate = false;


    private void Start()
    {
        SetDialog(eUIDialogID.UID_WEAPONSHOP_DLG);

        GkUIManager.Instance.RegistGlobalUI(gameObject);
        // Hides the buy panel and its blocker before anything else is set up.
        OnClickBuyCloseAction();

        if (pkItemShop != null)
        {
            pkItemShop.onClick.AddListener(OnClickItemShop);
        }

        if (pkSwordTab != null)
        {
            pkSwordTab.onClick.AddListener(OnClickSwordTab);
        }
        if (pkBowTab != null)
        {
            pkBowTab.onClick.AddListener(OnClickBowTab);
        }
        if (pkBladeTab != null)
        {
            pkBladeTab.onClick.AddListener(OnClickBladeTab);
        }
        if (pkAxeTab != null)
        {
            pkAxeTab.onClick.AddListener(OnClickAxeTab);
        }
        if (pkStaffTab != null)
        {
            pkStaffTab.onClick.AddListener(OnClickStaffTab);
        }
        if (pkItemListRect != null)
        {
            pkItemContentRect = pkItemListRect.content;
        }

        if (pkBuyMinusButton != null)
        {
            pkBuyMinusButton.onClick.AddListener(OnClickBuyMinusAction);
        }
        if (pkBuyPlusButton != null)
        {
            pkBuyPlusButton.onClick.AddListener(OnClickBuyPlusAction);
        }
        if (pkBuyItemButton != null)
        {
            pkBuyItemButton.onClick.AddListener(OnClickBuyItemAction);
        }
        if (pkBuyCloseButton != null)
        {
            pkBuyCloseButton.onClick.AddListener(OnClickBuyCloseAction);
        }

        if (pkItemShop != null)
            pkItemShop.gameObject.SetActive(false); // 상점이동이 불가능해짐

        // Sword is the starting tab, matching the selected colour sampled from the sword tab in
        // SetTabColor.
        eCurrentWeaponType = eWeaponType.WEAPON_SWORD;
        pkBuyItemInfo = null;
        kClearItemList = new List<GameObject>();

        SetTabColor();
        AddCloseButton();

        // The dialog starts hidden; ShowItemList is what shows it.
        SetShow(false);
    }

    private void SetTabColor()
    {
        Image pkImage = pkSwordTab.GetComponent<Image>();
        if (pkImage != null)
        {
            kTabEnableColor = pkImage.color;
        }

        pkImage = pkBowTab.GetComponent<Image>();
        if (pkImage != null)
        {
            kTabDisableColor = pkImage.color;
        }

        // Every tab label is greyed, then only the tab paired with the player's race gets the race
        // colour (e.g. a RACE_ELF character colours the bow tab). Labels change only when all five
        // are found.
        GkCharUser user = GkCharManager.Instance.GetMyChar();
        if (user != null)
        {
            Text pkText0 = pkSwordTab.GetComponentInChildren<Text>();
            Text pkText1 = pkBowTab.GetComponentInChildren<Text>();
            Text pkText2 = pkBladeTab.GetComponentInChildren<Text>();
            Text pkText3 = pkAxeTab.GetComponentInChildren<Text>();
            Text pkText4 = pkStaffTab.GetComponentInChildren<Text>();
            if (pkText0 != null && pkText1 != null && pkText2 != null && pkText3 != null && pkText4 != null)
            {
                pkText0.color = Color.gray;
                pkText1.color = Color.gray;
                pkText2.color = Color.gray;
                pkText3.color = Color.gray;
                pkText4.color = Color.gray;

                CHAR_RACEINFO racedata = user.GetCharRaceInfo();

                switch (user.GetRaceType())
                {
                    case eCharRaceType.RACE_HUMAN:
                        pkText0.color = SPUtil.GetColorFromName(racedata.RACECOLOR.ToLower());
                        break;
                    case eCharRaceType.RACE_ELF:
                        pkText1.color = SPUtil.GetColorFromName(racedata.RACECOLOR.ToLower());
                        break;
                    case eCharRaceType.RACE_DRAGON:
                        pkText2.color = SPUtil.GetColorFromName(racedata.RACECOLOR.ToLower());
                        break;
                    case eCharRaceType.RACE_VIKING:
                        pkText3.color = SPUtil.GetColorFromName(racedata.RACECOLOR.ToLower());
                        break;
                    case eCharRaceType.RACE_WIZARD:
                        pkText4.color = SPUtil.GetColorFromName(racedata.RACECOLOR.ToLower());
                        break;
                }
            }
        }

    }


    private void ClearItemData()
    {
        if (kClearItemList == null || kClearItemList.Count == 0)
            return;

        for (int i = 0; i < kClearItemList.Count; ++i)
        {
            // DestroyImmediate removes the clones at once, before ShowItemList adds new entries
            // under the same parent within the same call.
            DestroyImmediate(kClearItemList[i], false);
        }

        kClearItemList.Clear();

        nGoldCoin = 0;
    }

    private void SetWeaponType(eWeaponType selectweapon)
    {
        eCurrentWeaponType = selectweapon;
    }

    public void ShowItemList()
    {
        ClearItemData();

        GkCharUser user = GkCharManager.Instance.GetMyChar();
        if (user != null)
        {
            nGoldCoin = user.GetGoldcoin();
        }


        //아이템 정보 Table 읽기
        List<ITEM_INFO> kItemInfoList = GkGameDataManager.Instance.GetListAllData<ITEM_INFO>(GkBaseData.eGameDataType.eGDT_ITEM_INFO);
        if (kItemInfoList == null || kItemInfoList.Count <= 0)
        {
            pkItemBuyData.gameObject.SetActive(false);
            return;
        }

        // Ascending price order puts the cheapest weapons first.
        kItemInfoList.Sort(CompareItemPrice);

        int nTotalCount = 0;
        int selectweapon = (int)eCurrentWeaponType;
        // The equip flag depends only on the selected weapon type, so every entry in one list gets
        // the same value.
        bool enableEquip = user.IsPossibleEquip(selectweapon);

        // An item is listed only if it has a positive price, lacks the can't-buy attribute, is a
        // weapon whose NUMPARAM1 equals the selected weapon type, has a minimum level not above
        // the character's, and needs a vocation the character has enabled.
        for (int i = 0; i < kItemInfoList.Count; ++i)
        {
            if (kItemInfoList[i].BUYPRICE <= 0)
                continue;

            if (kItemInfoList[i].IsATB((Int64)eItemATB.IATB_CANTBUY))
                continue;

            if (kItemInfoList[i].ITEMTYPE != (int)eItemEquipType.IET_WEAPON)
                continue;

            if (kItemInfoList[i].NUMPARAM1 != selectweapon)
                continue;

            if (kItemInfoList[i].MINLEVEL > user.GetCharLevel())
                continue;

            eCharBaseVocation vocation = CharDefine.ConvertBaseVocation(kItemInfoList[i].NEEDVOCATION);
            if (user.CheckEnableVocation(vocation) == false)
                continue;


            UIItemBuyData pkItemBuy;
            // The first match reuses the template and needs no clone; later matches are cloned
            // under the same parent and tracked for removal.
            if (nTotalCount == 0)
            {
                pkItemBuy = pkItemBuyData;
            }
            else
            {
                pkItemBuy = Instantiate(pkItemBuyData, pkItemBuyData.transform.parent);
                kClearItemList.Add(pkItemBuy.gameObject);
            }
            pkItemBuy.SetItemBuyData(kItemInfoList[i], enableEquip, false);
            pkItemBuy.gameObject.SetActive(true);

            nTotalCount++;
        }

        if (nTotalCount > 0)
        {
            if (pkItemContentRect != null)
            {
                // Entries sit two per row, so the count is rounded up. For example, 5 entries give
                // (5+1)/2 = 3 rows and a content height of 102*3+16 = 322.
                int nRowCount = (nTotalCount + 1) / 2; //next line
                pkItemContentRect.sizeDelta = new Vector2(0.0f, (fIncItemHeight * nRowCount) + fAddItemHeight);
            }
        }
        else
        {
            // With no match the template is hidden; otherwise it would keep showing whatever it
            // last held.
            pkItemBuyData.gameObject.SetActive(false);
        }

        // A vertical normalized position of 1 is the top of the list.
        pkItemListRect.verticalNormalizedPosition = 1.0f;


        GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_STORE");
        // BGM stays muted while the shop is open; onClickCloseDialog sets it back to 1.
        GkSoundManager.Instance.SetVolumeByAudioType(eAudioType.BGM, 0.0f);

        SetShow(true);
    }

    private void SetTabChangeColor(bool bEnable)
    {
        Image pkImage = null;

        // Recolours the tab of the current type only. SetItemList therefore calls this before and
        // after changing the type, which moves the highlight.
        switch (eCurrentWeaponType)
        {
            case eWeaponType.WEAPON_SWORD:
                pkImage = pkSwordTab.GetComponent<Image>();
                break;
            case eWeaponType.WEAPON_BOW:
                pkImage = pkBowTab.GetComponent<Image>();
                break;
            case eWeaponType.WEAPON_BLADE:
                pkImage = pkBladeTab.GetComponent<Image>();
                break;
            case eWeaponType.WEAPON_AXE:
                pkImage = pkAxeTab.GetComponent<Image>();
                break;
            case eWeaponType.WEAPON_STAFF:
                pkImage = pkStaffTab.GetComponent<Image>();
                break;
            default:
                break;
        }

        if (bEnable)
        {
            pkImage.color = kTabEnableColor;
        }
        else
        {
            pkImage.color = kTabDisableColor;
        }
    }

    public void SetItemList(eWeaponType weapontype)
    {
        // Unhighlights the old tab, switches type, highlights the new tab, then rebuilds the list
        // for the new type.
        SetTabChangeColor(false);
        SetWeaponType(weapontype);
        SetTabChangeColor(true);
        ShowItemList();
    }

    //key 만을 이용해서 정렬한다
    private int CompareItemUnique(ITEM_INFO a, ITEM_INFO b)
    {
        return a.ITEMUNIQUE.CompareTo(b.ITEMUNIQUE);
    }

    private int CompareItemPrice(ITEM_INFO a, ITEM_INFO b)
    {
        return a.BUYPRICE.CompareTo(b.BUYPRICE);
    }

    private void OnClickItemShop()
    {
        SetShow(false);

        // 상점페이지로 이동
        ItemShopDlg pkItemShopDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_ITEMSHOP_DLG) as ItemShopDlg;
        if (pkItemShopDlg != null)
        {
            pkItemShopDlg.ShowItemList();
        }
    }

    private void OnClickSwordTab()
    {
        SetItemList(eWeaponType.WEAPON_SWORD);
    }

    private void OnClickBowTab()
    {
        SetItemList(eWeaponType.WEAPON_BOW);
    }

    private void OnClickBladeTab()
    {
        SetItemList(eWeaponType.WEAPON_BLADE);
    }

    private void OnClickAxeTab()
    {
        SetItemList(eWeaponType.WEAPON_AXE);
    }

    private void OnClickStaffTab()
    {
        SetItemList(eWeaponType.WEAPON_STAFF);
    }

    public void OnClickBuySelection(ITEM_INFO iteminfo)
    {
        pkBuyItemInfo = iteminfo;
        if (pkBuyItemInfo == null)
            return;

        // The integer quotient of gold and price gives how many the gold buys, floored at 1. With
        // 1000 gold and a price of 300 this is 3, so the slider starts at 1/3 for a quantity of 1.
        float fMaxPossible = Math.Max(1.0f, (float)(nGoldCoin / iteminfo.BUYPRICE));

        pkBuyItemIcon.sprite = GkUIManager.Instance.GetSpriteIcon(pkBuyItemInfo.ICONNAME);
        pkBuyItemName.text = string.Format("{0} Lv.{1}", GkTextManager.Instance.GetTextFromItem(iteminfo.ITEMNAME), iteminfo.ITEMLEVEL);
        pkBuyItemPrice.text = string.Format("{0:n0}", iteminfo.BUYPRICE);

        pkBuySlider.value = 1.0f / fMaxPossible;
        pkBuyItemNum.text = "1";

        // The blocker is shown together with the panel, and OnClickBuyCloseAction hides both.
        if (pkBlockImage != null)
        {
            pkBlockImage.SetActive(true);
        }
        if (pkBuyItemPanel != null)
        {
            pkBuyItemPanel.SetActive(true);
        }
    }

    public void OnChangeBuySlider()
    {
        if (pkBuyItemInfo == null)
            return;

        // Returns while SetBuyItemNum is writing the slider, so the write's own change event is
        // ignored.
        if (bBuyItemUpdate == true)
            return;

        bBuyItemUpdate = true;

        float fMaxPossible = Math.Max(1, nGoldCoin / pkBuyItemInfo.BUYPRICE);
        int nValue = 1;
        if (pkBuySlider != null)
        {
            // Scales the slider to a count and floors it: with a max of 3 and a value of 0.5 this
            // gives 1. SetBuyItemNum then clamps the result.
            nValue = Mathf.FloorToInt(fMaxPossible * pkBuySlider.value);
        }

        SetBuyItemNum(nValue);
    }

    public void OnChangeBuyItemNum()
    {
        // Returns while SetBuyItemNum is writing the field, so the written text is not parsed
        // again.
        if (bBuyItemUpdate == true)
            return;

        bBuyItemUpdate = true;

        int nValue = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            // Non-numeric text, like empty text, is treated as 0.
            int.TryParse(pkBuyItemNum.text, out nValue);
        }

        SetBuyItemNum(nValue);
    }

    private void OnClickBuyMinusAction()
    {
        // The flag is set before the field is rewritten so the change handlers ignore that write;
        // SetBuyItemNum clears it.
        bBuyItemUpdate = true;

        int nValue = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            int.TryParse(pkBuyItemNum.text, out nValue);
        }

        // Values below 0 or above the gold limit are clamped by SetBuyItemNum.
        SetBuyItemNum(nValue - 1);
    }
    
    private void OnClickBuyPlusAction()
    {
        bBuyItemUpdate = true;

        int nValue = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            int.TryParse(pkBuyItemNum.text, out nValue);
        }

        SetBuyItemNum(nValue + 1);
    }

    private void SetBuyItemNum(int itemnum)
    {
        if (pkBuyItemInfo == null)
            return;

        // The cap is gold divided by price but never below 1, so one item stays selectable without
        // enough gold; OnClickBuyItemAction's gold check then rejects it.
        int maxnum = Math.Max(1, nGoldCoin / pkBuyItemInfo.BUYPRICE);

        // Clamped into 0..maxnum: with maxnum 3, an input of 7 becomes 3 and -1 becomes 0.
        itemnum = Math.Min(maxnum, Math.Max(0, itemnum));
        if (pkBuyItemNum != null)
        {
            pkBuyItemNum.text = itemnum.ToString();
        }
        if (pkBuyItemPrice != null)
        {
            // Shows the total for the chosen quantity, not the unit price.
            pkBuyItemPrice.text = string.Format("{0:n0}", itemnum * pkBuyItemInfo.BUYPRICE);
        }
        if (pkBuySlider != null)
        {
            pkBuySlider.value = (float)itemnum / (float)maxnum;
        }

        // Cleared last, so the change events raised by the writes above are ignored.
        bBuyItemUpdate = false;
    }

    private void OnClickBuyItemAction()
    {
        if (pkBuyItemInfo == null)
            return;

        int nValue = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            nValue = int.Parse(pkBuyItemNum.text);

            if (nValue <= 0)
                return;

            // A quantity above the gold limit is lowered to it and written back to the field.
            int nMaxPossibleNum = Math.Max(1, nGoldCoin / pkBuyItemInfo.BUYPRICE);
            if (nValue > nMaxPossibleNum)
                nValue = nMaxPossibleNum;

            pkBuyItemNum.text = nValue.ToString();
        }

        // Also stops an empty field, where nValue stays 0.
        if (nValue <= 0)
            return;

        int nPrice = (nValue * pkBuyItemInfo.BUYPRICE);
        // Reached when gold is below one unit price, because the cap of at least 1 lets one item
        // through. For example, 100 gold and a price of 300 gives a quantity of 1 costing 300,
        // which shows the gold notice.
        if (nPrice > nGoldCoin)
        {
            string szMessage = GkTextManager.Instance.GetTextFromUI("goldalert");
            GkUIManager.Instance.SetGeneralNotice(szMessage);

            GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_ERROR");
            return;
        }

        if (pkBuyItemPrice != null)
        {
            pkBuyItemPrice.text = string.Format("{0:n0}", nPrice);
        }

        // The request carries the item unique number and quantity; the panel closes right after,
        // without waiting for a result.
        GkItemManager.Instance.BuyItem(pkBuyItemInfo.ITEMUNIQUE, nValue);

        OnClickBuyCloseAction();
    }

    private void OnClickBuyCloseAction()
    {
        if(pkBuyItemPanel != null)
        {
            pkBuyItemPanel.SetActive(false);
        }

        if(pkBlockImage != null)
        {
            pkBlockImage.SetActive(false);
        }
    }

    protected override void onClickCloseDialog()
    {
        // Undoes what ShowItemList set up: stops the store sound and restores BGM to full volume
        // before the base close.
        GkSoundManager.Instance.StopSound(eAudioType.UI, "UI_STORE");
        GkSoundManager.Instance.SetVolumeByAudioType(eAudioType.BGM, 1.0f);

        base.onClickCloseDialog();
    }

}
