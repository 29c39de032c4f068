/*
 * Runs an item shop dialog that lists buyable ITEM_INFO entries for the selected tab, filtered for
 * the current character and sorted by price. ShowItemList reuses one template row for the first
 * item and clones it for each further item. Tab clicks go through SetItemList, which recolors the
 * tabs and rebuilds the list. Picking an item opens a buy panel in which the slider, the text
 * field and the +/- buttons all pass through SetBuyItemNum, which keeps the quantity within what
 * the gold allows. The gold and a half-price flag for characters at level 20 or below are captured
 * when the list is built, and every price calculation reuses them until the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using SPSound;
using GAME;

public class ItemShopDlg : UIBaseDialog
{
    public Button		        pkWeaponShop;
    public Button               pkPotionTab;                //! 포션 아이템 보기
    public Button               pkSoulStoneTab;             //! 소울석 아이템 보기
    public Button               pkTicketTab;                //! 티켓 아이템 보기
    public Button               pkBagTab;                   //! 가방 아이템 보기
    public Button               pkScrollTab;                //! 스크롤 아이템 보기
    public Button               pkMaterialTab;              //! 재료 아이템 보기
    public ScrollRect           pkItemListRect;
    /// <summary>
    /// Content of pkItemListRect, taken in Start; ShowItemList resizes its height to fit the listed
    /// rows.
    /// </summary>
    private RectTransform       pkItemContentRect = null;
    public UIItemBuyData        pkItemBuyData;
    public GameObject           pkBlockImage = null;        //! 구매 패널 클릭 방해 주는 BLOCK 이미지
    //-- 아이템 구매
    public GameObject           pkBuyItemPanel = null;      //! 아이템 구매하기 (시작 비활성화)
    public Image                pkBuyItemIcon = null;       //! 구매 아이템 아이콘
    public Text                 pkBuyItemName = null;       //! 구매 아이템 이름
    public Text                 pkBuyItemPrice = null;      //! 구매 아이템 가격
    public Text                 pkBuyPriceDC = null;        //! 구매 가격 할인시 가격 50% 할인 표시
    public Slider               pkBuySlider = null;         //! 구매 슬라이더
    public Button				pkBuyMinusButton = null;    //! 수량(-) 버튼
    public Button				pkBuyPlusButton = null;     //! 수량(+) 버튼
    public InputField			pkBuyItemNum = null;        //! 수량
    public Button				pkBuyItemButton = null;     //! 아이템 구매 버튼
    public Button				pkBuyCloseButton = null;     //! 구매 창 닫기 버튼
    /// <summary>
    /// The tab whose items are listed. It starts on potions, and SetTabChangeColor also reads it to
    /// pick which tab image to tint.
    /// </summary>
    private eItemType           eCurrentItemType = eItemType.ITEMTYPE_POTION;
    /// <summary>
    /// The item chosen in the buy panel; every quantity handler returns early while it is null.
    /// </summary>
    private ITEM_INFO           pkBuyItemInfo = null;
    /// <summary>
    /// Height added to the list content for each pair of listed items; fAddItemHeight below is
    /// added once on top.
    /// </summary>
    private float               fIncItemHeight = 102.0f;
    private float               fAddItemHeight = 16.0f;
    /// <summary>
    /// Rows cloned from pkItemBuyData in ShowItemList. ClearItemData destroys them, while the
    /// template itself is kept for reuse.
    /// </summary>
    private List<GameObject>    kClearItemList = null;
    /// <summary>
    /// Tab tints read in Start from the potion tab image (selected) and the soul stone tab image
    /// (unselected).
    /// </summary>
    private Color               kTabEnableColor;
    private Color               kTabDisableColor;
    /// <summary>
    /// Gold read when the list is built. It limits buy quantities, and ClearItemData resets it to
    /// 0.
    /// </summary>
    private int                 nGoldCoin = 0;              //! 유저 코인
    /// <summary>
    /// Set while a quantity change is being applied, so OnChangeBuySlider and OnChangeBuyItemNum
    /// ignore the calls caused by SetBuyItemNum writing the slider and text; SetBuyItemNum clears
    /// it.
    /// </summary>
    private bool                bBuyItemUpdate = false;
    /// <summary>
    /// True when the character level is 20 or below; each price calculation then halves BUYPRICE
    /// with integer division.
    /// </summary>
    private bool                bBuyPriceDC = false;        //! 저렙구매가격 할인 표시

	void Start () 
    {
        base.SetDialog(eUIDialogID.UID_ITEMSHOP_DLG);

        GkUIManager.Instance.RegistGlobalUI(this.gameObject);

        // Hides the buy panel and its click blocker before the dialog is first shown.
        OnClickBuyCloseAction();

        //-- Tab Button Event --
        if (pkWeaponShop != null) { pkWeaponShop.onClick.AddListener(OnClickWeaponShop); }
        if (pkPotionTab != null) { pkPotionTab.onClick.AddListener(OnClickPotionTab); }
        if (pkSoulStoneTab != null) { pkSoulStoneTab.onClick.AddListener(OnClickSoulStoneTab); }
        if (pkTicketTab != null) { pkTicketTab.onClick.AddListener(OnClickTicketTab); }
        if (pkBagTab != null) { pkBagTab.onClick.AddListener(OnClickBagTab); }
        if (pkScrollTab != null) { pkScrollTab.onClick.AddListener(OnClickScrollTab); }
        if (pkMaterialTab != null) { pkMaterialTab.onClick.AddListener(OnClickMaterialTab); }
        //-- Item List Scroll Rect Content --
        if (pkItemListRect != null) { pkItemContentRect = pkItemListRect.content; }

        if (pkBuyMinusButton != null) { pkBuyMinusButton.onClick.AddListener(OnClickBuyMinusAction); }
        if (pkBuyPlusButton != null) { pkBuyPlusButton.onClick.AddListener(OnClickBuyPlusAction); }
        if (pkBuyItemButton != null) { pkBuyItemButton.onClick.AddListener(OnClickBuyItemAction); }
        if (pkBuyCloseButton != null) { pkBuyCloseButton.onClick.AddListener(OnClickBuyCloseAction); }

        if (pkWeaponShop != null)
        {
            pkWeaponShop.gameObject.SetActive(false);
        }

        eCurrentItemType = eItemType.ITEMTYPE_POTION;
        pkBuyItemInfo = null;
        kClearItemList = new List<GameObject>();

        // The potion tab starts selected, so its color becomes the enabled tint and the soul stone
        // tab's color the disabled tint; both buttons must be assigned.
        Image kEnableTabImage = pkPotionTab.GetComponent<Image>();
        if (kEnableTabImage != null)
        {
            kTabEnableColor = kEnableTabImage.color;
        }
        Image kDisableTabImage = pkSoulStoneTab.GetComponent<Image>();
        if (kDisableTabImage != null)
        {
            kTabDisableColor = kDisableTabImage.color;
        }

        AddCloseButton();

        // The dialog starts hidden; ShowItemList opens it.
        SetShow(false);
    }

    /// <summary>
    /// Destroys only the cloned rows. The template row is never in kClearItemList, so it survives
    /// for the next ShowItemList.
    /// </summary>
    void ClearItemData()
    {
        if (kClearItemList == null || kClearItemList.Count == 0)
            return;

        for (int i = 0; i < kClearItemList.Count; i++)
        {
            GameObject kItemData = (GameObject)kClearItemList[i];
            GameObject.DestroyImmediate(kItemData, false);
        }
        kClearItemList.Clear();

        nGoldCoin = 0;
    }

    public void ShowItemList()
    {
        // Clears the previous clones first, so switching tabs does not stack rows.
        ClearItemData();

        GkCharUser kUser = GkCharManager.Instance.GetMyChar();
        if (kUser != null)
        {
            nGoldCoin = kUser.GetGoldcoin();
            // Gold and the discount flag are captured here, and the buy panel uses these copies
            // rather than rereading the character.
            bBuyPriceDC = (kUser.GetCharLevel() <= 20);
        }

        List<ITEM_INFO> kItemList = GkGameDataManager.Instance.GetListAllData<ITEM_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_ITEM_INFO);
        if (kItemList == null || kItemList.Count <= 0)		        //! 데이터가 없을 경우
        {
            // With no item data, the template is hidden and the dialog is not shown.
            pkItemBuyData.gameObject.SetActive(false);
            return;
        }

        // Sorts ascending by BUYPRICE; List.Sort is not stable, so items with equal prices may
        // appear in any order.
        kItemList.Sort(CompareItemPrice);

        int nAddItemCount = 0;
        int nItemType = (int)eCurrentItemType;
        // An item is listed only when BUYPRICE is positive, IsATB(16L) is false, ITEMTYPE equals
        // the current tab, MINLEVEL does not exceed the character level and CheckEnableVocation
        // accepts its converted NEEDVOCATION.
        for (int i = 0; i < kItemList.Count; i++)
        {
            ITEM_INFO kItemInfo = (ITEM_INFO)kItemList[i];
            if (kItemInfo.BUYPRICE <= 0)
                continue;

            if (kItemInfo.IsATB(16L) == true)
                continue;

            if (kItemInfo.ITEMTYPE != nItemType)
                continue;

            if (kItemInfo.MINLEVEL > kUser.GetCharLevel())
                continue;

            eCharBaseVocation baseVocation = CharDefine.ConvertBaseVocation(kItemInfo.NEEDVOCATION);
            if (kUser.CheckEnableVocation(baseVocation) == false)
                continue;

            UIItemBuyData kItemData;

            // The first match fills the template row itself; later matches are clones under the
            // same parent, tracked for ClearItemData.
            if (nAddItemCount == 0)
            {
                kItemData = pkItemBuyData;
            }
            else
            {
                kItemData = (UIItemBuyData)GameObject.Instantiate(pkItemBuyData, pkItemBuyData.transform.parent);
                kClearItemList.Add(kItemData.gameObject);
            }

            kItemData.SetItemBuyData(kItemInfo, true, bBuyPriceDC);
            kItemData.gameObject.SetActive(true);

            nAddItemCount++;
        }

        if (nAddItemCount > 0)
        {
            if (pkItemContentRect != null)
            {
                // (n + 1) / 2 rounds up to whole rows of two items; for 5 items that is 3 rows,
                // giving 3 * 102 + 16 = 322.
                pkItemContentRect.sizeDelta = new Vector2(0, fIncItemHeight * ((nAddItemCount + 1) / 2) + fAddItemHeight);
            }
        }
        else
        {
            // If no item matches this tab, the template is hidden rather than left showing old
            // data.
            pkItemBuyData.gameObject.SetActive(false);
        }

        // Scrolls the list back to the top.
        pkItemListRect.verticalNormalizedPosition = 1;

        // Plays the store sound and mutes BGM; onClickCloseDialog undoes both.
        GkSoundManager.Instance.MakeSound(SPSound.eAudioType.UI, "UI_STORE");
        GkSoundManager.Instance.SetVolumeByAudioType(eAudioType.BGM, 0.0f);

        SetShow(true);
    }

    /// <summary>
    /// Tints the tab of eCurrentItemType with the enabled or disabled color, so callers must set
    /// eCurrentItemType to the tab they mean first.
    /// </summary>
    void SetTabChangeColor(bool bEnable)
    {
        Image pkChangeTabImage = null;
        switch (eCurrentItemType)				        //! 선택한 탭의 아이템 보여주기
        {
            case eItemType.ITEMTYPE_POTION:
                pkChangeTabImage = pkPotionTab.GetComponent<Image>();
                break;
            case eItemType.ITEMTYPE_STONE:
                pkChangeTabImage = pkSoulStoneTab.GetComponent<Image>();
                break;
            case eItemType.ITEMTYPE_TICKET:
                pkChangeTabImage = pkTicketTab.GetComponent<Image>();
                break;
            case eItemType.ITEMTYPE_BAG:
                pkChangeTabImage = pkBagTab.GetComponent<Image>();
                break;
            case eItemType.ITEMTYPE_SCROLL:
                pkChangeTabImage = pkScrollTab.GetComponent<Image>();
                break;
            case eItemType.ITEMTYPE_MATERIAL:
                pkChangeTabImage = pkMaterialTab.GetComponent<Image>();
                break;
        }

        if (bEnable == true)
        {
            pkChangeTabImage.color = kTabEnableColor;
        }
        else
        {
            pkChangeTabImage.color = kTabDisableColor;
        }
    }

    void SetItemList(eItemType itemtype)
    {
        // Clicking the current tab does nothing, so the list is not rebuilt.
        if (eCurrentItemType == itemtype)
            return;

        // Order matters: the old tab is dimmed before eCurrentItemType changes, and the new tab is
        // lit after.
        SetTabChangeColor(false);

        eCurrentItemType = itemtype;

        SetTabChangeColor(true);

        ShowItemList();
    }

    int CompareItemUnique(ITEM_INFO a, ITEM_INFO b)
    {
        return a.ITEMUNIQUE.CompareTo(b.ITEMUNIQUE);
    }

    int CompareItemPrice(ITEM_INFO a, ITEM_INFO b)
    {
        return a.BUYPRICE.CompareTo(b.BUYPRICE);
    }

    //!------------------!//
    //! Tab Select Start !//
    //!------------------!//
    void OnClickWeaponShop()
    {
        // Hides this shop and hands over to the weapon shop dialog, which builds its own list.
        SetShow(false);

        WeaponShopDlg pkWeaponShopDlg;
        pkWeaponShopDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_WEAPONSHOP_DLG) as WeaponShopDlg;
        if (pkWeaponShopDlg != null)
        {
            pkWeaponShopDlg.ShowItemList();
        }
    }

    void OnClickPotionTab()
    {
        SetItemList(eItemType.ITEMTYPE_POTION);
    }

    void OnClickSoulStoneTab()
    {
        SetItemList(eItemType.ITEMTYPE_STONE);
    }

    void OnClickTicketTab()
    {
        SetItemList(eItemType.ITEMTYPE_TICKET);
    }

    void OnClickBagTab()
    {
        SetItemList(eItemType.ITEMTYPE_BAG);
    }

    void OnClickScrollTab()
    {
        SetItemList(eItemType.ITEMTYPE_SCROLL);
    }

    void OnClickMaterialTab()
    {
        SetItemList(eItemType.ITEMTYPE_MATERIAL);
    }


    //!-------------------------!//
    //! Item Buy Process Start  !//
    //!-------------------------!//
    public void OnClickBuySelection(ITEM_INFO iteminfo)
    {
        // Stored before the null check, so a null selection also drops the previous one while
        // leaving the panel as it was.
        pkBuyItemInfo = iteminfo;
        if (pkBuyItemInfo == null)
            return;

        int nBuyPrice = iteminfo.BUYPRICE;
        if (bBuyPriceDC == true)
        {
            nBuyPrice /= 2;

            pkBuyPriceDC.gameObject.SetActive(true);
        }
        else
        {
            pkBuyPriceDC.gameObject.SetActive(false);
        }

        // The buyable count is gold divided by the possibly halved price, at least 1. With 1000
        // gold and a price of 300 halved to 150, it is 6, so the slider starts at 1/6 for a
        // quantity of 1.
        float fCanBuyNum = Math.Max(1, nGoldCoin / nBuyPrice);				//! 구매 가능한 갯수
        pkBuyItemIcon.sprite = GkUIManager.Instance.GetSpriteIcon(pkBuyItemInfo.ICONNAME);
        pkBuyItemName.text = string.Format("{0} Lv.{1}", GkTextManager.Instance.GetTextFromItem(iteminfo.ITEMNAME), iteminfo.ITEMLEVEL);
        pkBuyItemPrice.text = string.Format("{0:n0}", nBuyPrice);
        pkBuySlider.value = 1.0f / fCanBuyNum;
        pkBuyItemNum.text = "1";

        if (pkBlockImage != null)
        {
            pkBlockImage.SetActive(true);
        }
        if (pkBuyItemPanel != null)
        {
            pkBuyItemPanel.SetActive(true);
        }
    }

    //! 슬라이더 조작
    public void OnChangeBuySlider()
    {
        if (pkBuyItemInfo == null)
            return;

        // Ignores slider events raised while SetBuyItemNum is writing the slider.
        if (bBuyItemUpdate == true)
            return;

        bBuyItemUpdate = true;

        int nBuyPrice = pkBuyItemInfo.BUYPRICE;
        if (bBuyPriceDC == true)
        {
            nBuyPrice /= 2;
        }

        float fMaxBuyNum = Math.Max(1, (int)nGoldCoin / nBuyPrice);
        int nBuyNum = 1;

        if (pkBuySlider != null)
        {
            // The quantity is the slider's share of the maximum, rounded down; with a maximum of 6
            // and the slider at 0.5 it is 3. SetBuyItemNum then clamps it and rewrites the text
            // and price.
            nBuyNum = Mathf.FloorToInt(fMaxBuyNum * pkBuySlider.value);
        }

        SetBuyItemNum(nBuyNum);
    }

    //! 입력창 조작
    public void OnChangeBuyItemNum()
    {
        // Ignores text changes raised while SetBuyItemNum is writing the field.
        if (bBuyItemUpdate == true)
        {
            return;
        }

        bBuyItemUpdate = true;

        int nBuyNum = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            // Text that is not a number or that overflows counts as 0. The input field's
            // content type is expected to keep the text numeric.
            int.TryParse(pkBuyItemNum.text, out nBuyNum);
        }

        SetBuyItemNum(nBuyNum);
    }

    //! - 버튼 클릭
    void OnClickBuyMinusAction()
    {
        // The flag is set before SetBuyItemNum so that its slider and text writes do not call back
        // into the change handlers; SetBuyItemNum clears it at the end.
        bBuyItemUpdate = true;

        int nBuyNum = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            int.TryParse(pkBuyItemNum.text, out nBuyNum);
        }

        // A result below 0 is clamped back to 0 by SetBuyItemNum.
        SetBuyItemNum(nBuyNum - 1);
    }

    //! + 버튼 클릭
    void OnClickBuyPlusAction()
    {
        bBuyItemUpdate = true;

        int nBuyNum = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            int.TryParse(pkBuyItemNum.text, out nBuyNum);
        }

        // A result above the buyable maximum is clamped back to it by SetBuyItemNum.
        SetBuyItemNum(nBuyNum + 1);
    }

    void SetBuyItemNum(int itemnum)
    {
        if (pkBuyItemInfo == null)
            return;

        int nBuyPrice = pkBuyItemInfo.BUYPRICE;
        if (bBuyPriceDC == true)
        {
            nBuyPrice /= 2;
        }

        // The maximum is at least 1 even when gold is below one price, so a single unaffordable
        // item can be chosen; the gold check in OnClickBuyItemAction rejects it.
        int nMaxBuyNum = Math.Max(1, (int)nGoldCoin / nBuyPrice);
        // Clamps the quantity to the range 0 to the maximum; with a maximum of 6, inputs of -1 and
        // 9 become 0 and 6.
        itemnum = Math.Min(nMaxBuyNum, Math.Max(0, itemnum));

        if (pkBuyItemNum != null)
        {
            pkBuyItemNum.text = itemnum.ToString();
        }
        if (pkBuyItemPrice != null)
        {
            pkBuyItemPrice.text = string.Format("{0:n0}", (itemnum * nBuyPrice));
        }
        if (pkBuySlider != null)
        {
            // The slider position follows the clamped quantity, so 3 of 6 gives 0.5.
            pkBuySlider.value = (float)itemnum / (float)nMaxBuyNum;
        }

        bBuyItemUpdate = false;
    }

    //! 구매 버튼 클릭
    void OnClickBuyItemAction()
    {
        if (pkBuyItemInfo == null)
            return;

        int nBuyNum = 0;
        if (pkBuyItemNum != null && pkBuyItemNum.text.Length > 0)
        {
            nBuyNum = int.Parse(pkBuyItemNum.text);
            // Zero or less ends the buy without sending a request.
            if (nBuyNum <= 0)
                return;

            // Uses the same maximum as SetBuyItemNum; a larger typed value is lowered to it and
            // written back to the field.
            int nMaxBuyNum = Math.Max(1, nGoldCoin / (bBuyPriceDC == true ? pkBuyItemInfo.BUYPRICE / 2 : pkBuyItemInfo.BUYPRICE));
            if (nBuyNum > nMaxBuyNum)
            {
                nBuyNum = nMaxBuyNum;
            }

            pkBuyItemNum.text = nBuyNum.ToString();
        }

        if (nBuyNum <= 0)
            return;

        int nBuyPrice = pkBuyItemInfo.BUYPRICE;
        if (bBuyPriceDC == true)
        {
            nBuyPrice /= 2;
        }

        int nTotalBuyPrice = nBuyNum * nBuyPrice;
        // Only reached when the maximum was forced to 1, for example 100 gold for a price of 150:
        // a notice and an error sound are shown, and the panel stays open.
        if (nTotalBuyPrice > nGoldCoin)
        {
            string notice = GkTextManager.Instance.GetTextFromUI("goldalert");
            GkUIManager.Instance.SetGeneralNotice(notice);
            GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_ERROR");
            return;
        }

        if (pkBuyItemPrice != null)
        {
            pkBuyItemPrice.text = string.Format("{0:n0}", nTotalBuyPrice);
        }

        // Sends the purchase with the item unique and count, then closes the panel; the gold
        // stored here stays unchanged until the list is rebuilt.
        GkItemManager.Instance.BuyItem(pkBuyItemInfo.ITEMUNIQUE, nBuyNum);

        OnClickBuyCloseAction();
    }

    void OnClickBuyCloseAction()
    {
        if (pkBuyItemPanel != null)
            pkBuyItemPanel.SetActive(false);
        if (pkBlockImage != null)
            pkBlockImage.SetActive(false);
    }
	
    protected override void onClickCloseDialog()
    {
        // Stops the store sound and restores BGM volume to 1 before the base close runs.
        GkSoundManager.Instance.StopSound(eAudioType.UI, "UI_STORE");
        GkSoundManager.Instance.SetVolumeByAudioType(eAudioType.BGM, 1.0f);

        base.onClickCloseDialog();
    }
}
