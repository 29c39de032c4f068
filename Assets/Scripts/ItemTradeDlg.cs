/*
 * Runs an item-trading dialog that shows one of four panels: a category picker, a trade listing,
 * the player's own listings, or a sell-registration form. Tab and button handlers send trade
 * request packets and call SetNextStatus, which turns on the loading indicator and starts a
 * countdown. When the countdown ends, Update calls SetChangeStatus, which switches the visible
 * panel and starts a scale-up pop animation. Listing data arrives as separator-delimited strings
 * through the public SetTradeList, AddTradeList, SetMyTradeList and remove methods, which parse it
 * into GkTradeInfo records and clone hidden template rows under the templates' parents. Further
 * listing pages are requested by the smallest trade ID in the last batch, and the sell form checks
 * the count and unit price against the selected inventory item before it sends an insert request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using GAME;
using PrivaRa;

public class ItemTradeDlg : UIBaseDialog
{
    public Button							pkCategoryTab;
    public Button							pkMyTradeTab;
    public Button							pkMoreList;
    public GameObject						pkCategoryArea;
    public GameObject						pkTradeArea;
    public GameObject						pkMyListArea;
    public GameObject						pkRegistArea;

    public GameObject						pkSelectedItem;
    public GameObject						pkWaitSelect;

    public RectTransform					pkTradeListRect;
    public RectTransform					pkTradeItemRect;
    /// <summary>
    /// Template row for the trade listing; Start hides it and AddTradeList clones it once per
    /// trade, so the template never appears as a row itself.
    /// </summary>
    public UITradeListData					pkTradeListData;
    /// <summary>
    /// Template for the player's own listings; unlike the other templates, MakeMyTradeList reuses
    /// it as the first of its four rows.
    /// </summary>
    public UITradeMyData					pkTradeMyData;
    /// <summary>
    /// Template inventory slot, cloned once per inventory item each time the register panel opens.
    /// </summary>
    public UITradeItemSlot					pkTradeItemSlot;
    public Image							pkSelectItemIcon;
    public Text								pkSelectItemName;
    public Text								pkSelectSellTitle;
    public Text								pkSelectMaxLimit;
    public InputField						pkSelectItemNum;
    public InputField						pkSelectItemUnitPrice;
    public Text								pkSelectItemSellPrice;
    public Button							pkSelectItemRegist;

    /// <summary>
    /// Trades currently shown in the listing, kept across pages so CheckHaveTrade can skip IDs
    /// already loaded.
    /// </summary>
    private List<GkTradeInfo>				m_kTradeList;
    private List<GkTradeInfo>				m_kMyTradeList;
    /// <summary>
    /// Cloned listing rows, in creation order; ClearTradeListData destroys them either all at once
    /// or one at a time by trade ID.
    /// </summary>
    private List<UITradeListData>			m_kClearTradeList;
    /// <summary>
    /// Fixed pool of four own-listing rows, built once and refilled on every refresh.
    /// </summary>
    private List<UITradeMyData>				m_kTradeMyDataList;

    /// <summary>
    /// Filled by the inventory through a ref argument each time the register panel opens.
    /// </summary>
    private List<GkItemSlotData>  			kItemSlotList;
    /// <summary>
    /// Cloned inventory slot objects, destroyed before the slots are rebuilt.
    /// </summary>
    private List<GameObject>				m_kClearItemSlot;

    /// <summary>
    /// Smallest trade ID in the most recent AddTradeList batch, sent as tid to fetch the next page;
    /// it becomes 0 when a batch adds no new rows.
    /// </summary>
    private long							m_nMinTradeID;

    /// <summary>
    /// Category key (item type plus weapon type) of the current listing; a request for a different
    /// key clears the listing.
    /// </summary>
    private int								m_nTradeItemType;
    private int								m_nTradeWeaponType;

    /// <summary>
    /// Data of the item picked in the register form: its unique ID, the count owned, and the
    /// unit-price cap.
    /// </summary>
    private int								m_nSelectItemUnique;
    private int								m_nSelectItemMaxNum;
    private int								m_nSelectItemMaxPrice;

    private enum eTradeStatus
    {
        INIT = 0,
        CATEGORY,
        TRADELIST,
        MYTRADE,
        REGIST
    }

    /// <summary>
    /// Defaults to INIT (0), so the ApplyTradeStatus call in Start hides every area.
    /// </summary>
    private eTradeStatus					eCurrentStatus;
    private eTradeStatus					eNextStatus = eTradeStatus.CATEGORY;
    private bool							bChangeStatus = false;
    /// <summary>
    /// Countdown in seconds before a pending status change is applied; each SetNextStatus
    /// overwrites it.
    /// </summary>
    private float							fChangeWaitTime = 2f;
    /// <summary>
    /// When set, Update grows pkTargetArea's scale toward 1 every frame.
    /// </summary>
    private bool							bAniPopupArea = false;
    private GameObject						pkTargetArea = null;

    /// <summary>
    /// Captured from the two tab images in Start, so the category tab's starting look becomes
    /// "selected" and the my-trade tab's becomes "unselected".
    /// </summary>
    private Color							kTabEnableColor;
    private Color							kTabDisableColor;

    /// <summary>
    /// Number of rows in the trade listing across all loaded pages; it sets the content height and
    /// whether the More button is usable.
    /// </summary>
    private int                             nTradeListCount = 0;
    private int                             nTradeItemCount = 0;

    /// <summary>
    /// Row height and padding of the listing content; for example, 9 rows give 111 × 9 + 10 = 1009.
    /// </summary>
    private float                           fTradeIncHeight = 111;
    private float                           fTradeAddHeight = 10;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_ITEMTRADE_DLG);
        TSingleton<GkUIManager>.Instance.RegistGlobalUI(this.gameObject);

        pkCategoryTab.onClick.AddListener(OnClickCategoryTab);
        pkMyTradeTab.onClick.AddListener(OnClickMyTradeTab);
        pkMoreList.onClick.AddListener(OnClickMoreList);
        // Both input fields share one handler, because the total depends on both values.
        pkSelectItemNum.onValueChanged.AddListener(OnChangeSelectItemPrice);
        pkSelectItemUnitPrice.onValueChanged.AddListener(OnChangeSelectItemPrice);
        pkSelectItemRegist.onClick.AddListener(OnClickSelectItemRegist);

        // The templates are hidden so they do not show as empty entries; each clone is activated
        // explicitly.
        pkTradeListData.gameObject.SetActive(false);
        pkTradeMyData.gameObject.SetActive(false);
        pkTradeItemSlot.gameObject.SetActive(false);

        m_kTradeList = new List<GkTradeInfo>();
        m_kMyTradeList = new List<GkTradeInfo>();
        m_kClearTradeList = new List<UITradeListData>();
        m_kTradeMyDataList = new List<UITradeMyData>();

        kItemSlotList = new List<GkItemSlotData>();
        m_kClearItemSlot = new List<GameObject>();

        m_kTradeList.Clear();
        m_kMyTradeList.Clear();

        m_nMinTradeID = 0;
        m_nTradeItemType = 0;
        m_nTradeWeaponType = 0;

        m_nSelectItemUnique = 0;
        m_nSelectItemMaxNum = 0;
        m_nSelectItemMaxPrice = 0;

        Image btnImage = pkCategoryTab.GetComponent<Image>();
        if (btnImage != null)
        {
            kTabEnableColor = btnImage.color;
        }
        btnImage = pkMyTradeTab.GetComponent<Image>();
        if (btnImage != null)
        {
            kTabDisableColor = btnImage.color;
        }

        // Three title lines that sit beside the count, unit-price and total-price values of the
        // sell form.
        string szOutString = string.Format("{0}\r\n{1}\r\n{2}", TSingleton<GkTextManager>.Instance.GetTextFromSystem("sellnum"), TSingleton<GkTextManager>.Instance.GetTextFromSystem("unitprice"), TSingleton<GkTextManager>.Instance.GetTextFromSystem("totalprice"));
        pkSelectSellTitle.text = szOutString;

        nTradeListCount = 0;
        nTradeItemCount = 0;

        // eCurrentStatus is still INIT here, so this hides all areas before the dialog itself is
        // hidden.
        ApplyTradeStatus();
        AddCloseButton();
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (bChangeStatus)
        {
            // The countdown runs only while a change is pending; SetChangeStatus clears the flag.
            fChangeWaitTime -= Time.deltaTime;
            if (fChangeWaitTime < 0)
            {
                SetChangeStatus();
            }
        }

        if (bAniPopupArea)
        {
            if (pkTargetArea == null)
            {
                bAniPopupArea = false; 
            }
            else
            {
                float fScale = pkTargetArea.transform.localScale.x;
                // Lerp toward 1 with t = deltaTime × 10 moves about a sixth of the remaining gap
                // per frame at 60 fps, for example 0.1 → 0.25 → 0.375. The scale snaps to exactly
                // 1 once it passes 0.99, because an exponential approach would never reach it.
                fScale = Mathf.Lerp(fScale, 1, Time.deltaTime * 10);
                if (fScale > 0.99f)
                {
                    fScale = 1;
                    bAniPopupArea = false;
                }
                pkTargetArea.transform.localScale = Vector3.one * fScale;
            }
        }
    }

    /// <summary>
    /// A second call before the countdown ends replaces both the target status and the wait, so
    /// only the last request is applied.
    /// </summary>
    private void SetNextStatus(eTradeStatus nextstatus, float waiting)
    {
        eNextStatus = nextstatus;
        TSingleton<GkUIManager>.Instance.ShowLoadingData(true);

        bChangeStatus = true;
        fChangeWaitTime = waiting;
    }

    /// <summary>
    /// Re-selecting the current status does not rebuild or animate the panel, but it still hides
    /// the loading indicator.
    /// </summary>
    private void SetChangeStatus()
    {
        if (eCurrentStatus != eNextStatus)
        {
            eCurrentStatus = eNextStatus;
            ApplyTradeStatus();
            if (bAniPopupArea)
            {
                // ApplyTradeStatus has just set the pop target, so shrinking it to 0.1 here starts
                // the grow animation that Update runs.
                if (pkTargetArea != null)
                    pkTargetArea.transform.localScale = Vector3.one * 0.1f;
            }
        }

        TSingleton<GkUIManager>.Instance.ShowLoadingData(false);
        bChangeStatus = false;
        // This value is not used before the next SetNextStatus writes its own wait.
        fChangeWaitTime = 1f;
    }

    private void ApplyTradeStatus()
    {
        // Each state activates at most one area, and the More-list button is active only for the
        // trade listing.
        switch (eCurrentStatus)
        {
            case eTradeStatus.INIT:
                pkMoreList.gameObject.SetActive(false);
                pkCategoryArea.gameObject.SetActive(false);
                pkTradeArea.gameObject.SetActive(false);
                pkMyListArea.gameObject.SetActive(false);
                pkRegistArea.gameObject.SetActive(false);
                bAniPopupArea = false;
                pkTargetArea = null;
                break;
            case eTradeStatus.CATEGORY:
                pkMoreList.gameObject.SetActive(false);
                pkCategoryArea.gameObject.SetActive(true);
                pkTradeArea.gameObject.SetActive(false);
                pkMyListArea.gameObject.SetActive(false);
                pkRegistArea.gameObject.SetActive(false);
                bAniPopupArea = true;
                pkTargetArea = pkCategoryArea;
                break;
            case eTradeStatus.TRADELIST:
                pkMoreList.gameObject.SetActive(true);
                pkCategoryArea.gameObject.SetActive(false);
                pkTradeArea.gameObject.SetActive(true);
                pkMyListArea.gameObject.SetActive(false);
                pkRegistArea.gameObject.SetActive(false);
                bAniPopupArea = true;
                pkTargetArea = pkTradeArea;
                break;
            case eTradeStatus.MYTRADE:
                pkMoreList.gameObject.SetActive(false);
                pkCategoryArea.gameObject.SetActive(false);
                pkTradeArea.gameObject.SetActive(false);
                pkMyListArea.gameObject.SetActive(true);
                pkRegistArea.gameObject.SetActive(false);
                bAniPopupArea = true;
                pkTargetArea = pkMyListArea;
                break;
            case eTradeStatus.REGIST:
                pkMoreList.gameObject.SetActive(false);
                pkCategoryArea.gameObject.SetActive(false);
                pkTradeArea.gameObject.SetActive(false);
                pkMyListArea.gameObject.SetActive(false);
                pkRegistArea.gameObject.SetActive(true);
                // Entering the register panel always resets the form to its "choose an item" state
                // and rebuilds the inventory slots.
                pkSelectedItem.gameObject.SetActive(false);
                pkWaitSelect.gameObject.SetActive(true);
                bAniPopupArea = true;
                pkTargetArea = pkRegistArea;

                SetRegistItemSlot();
                break;
        }
    }

    private void OnClickCategoryTab()
    {
        // Switching to the category panel sends no request; it only waits briefly before changing
        // panels.
        SetNextStatus(eTradeStatus.CATEGORY, 0.3f);

        Image btnImage = pkCategoryTab.GetComponent<Image>();
        if (btnImage != null)
        {
            btnImage.color = kTabEnableColor;
        }
        btnImage = pkMyTradeTab.GetComponent<Image>();
        if (btnImage != null)
        {
            btnImage.color = kTabDisableColor;
        }
    }

    private void OnClickMyTradeTab()
    {
        // The panel change is scheduled before the my-list request is sent, and the 3-second wait
        // keeps the loading indicator up during that time.
        SetNextStatus(eTradeStatus.MYTRADE, 3f);

        Image btnImage = pkCategoryTab.GetComponent<Image>();
        if (btnImage != null)
        {
            btnImage.color = kTabDisableColor;
        }
        btnImage = pkMyTradeTab.GetComponent<Image>();
        if (btnImage != null)
        {
            btnImage.color = kTabEnableColor;
        }

        SOCKET_ITEMTRADE_MYLIST_REQ kReq = new SOCKET_ITEMTRADE_MYLIST_REQ();
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMTRADE_MYLIST_REQ, kReq);
    }

    private void OnClickMoreList()
    {
        // Fewer than nine rows loaded in total (not per page) means the button sends nothing.
        if (nTradeListCount < 9)
            return;

        SOCKET_ITEMTRADE_LIST_REQ kReq = new SOCKET_ITEMTRADE_LIST_REQ();
        // The request carries the current category and the last batch's smallest ID, so the next
        // page is asked for relative to what is already shown.
        kReq.tid = m_nMinTradeID;
        kReq.itemtype = m_nTradeItemType;
        kReq.weapontype = m_nTradeWeaponType;

        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMTRADE_LIST_REQ, kReq);
    }

    /// <summary>
    /// A tid of 0 destroys every row and then clears the list. A positive tid destroys and removes
    /// only the first row whose ID matches, and a negative tid does nothing.
    /// </summary>
    private void ClearTradeListData(long tid)
    {
        if (m_kClearTradeList == null || m_kClearTradeList.Count == 0)
            return;

        for (int i = 0; i < m_kClearTradeList.Count; i++)
        {
            if (tid == 0)
            {
                // The list is cleared after the loop, not inside it, so the indexes stay valid
                // while every row is destroyed.
                DestroyImmediate(m_kClearTradeList[i].gameObject);
            }
            else if (tid > 0)
            {
                if (m_kClearTradeList[i].GetTradeID() == tid)
                {
                    DestroyImmediate(m_kClearTradeList[i].gameObject);
                    m_kClearTradeList.RemoveAt(i);
                    break;
                }
            }
        }

        if (tid == 0)
            m_kClearTradeList.Clear();
    }

    public void ShowTradeInfo()
    {
        // If the status is already CATEGORY from an earlier opening, the panel is not re-applied,
        // and only the loading indicator is toggled.
        SetNextStatus(eTradeStatus.CATEGORY, 0.2f);
        SetShow(true);
    }

    private bool IsSameTradeList(int itemtype, int weapontype)
    {
        if (m_nTradeItemType == itemtype && m_nTradeWeaponType == weapontype)
            return true;
        return false;
    }

    public void SetTradeList(int itemtype, int weapontype, string tradelist)
    {
        // A different category starts a new listing, while the same category appends, which is how
        // More-list pages accumulate. Because both keys start at 0, a first listing for type 0/0
        // counts as the same list and only appends.
        if (!IsSameTradeList(itemtype,weapontype))
        {
            m_kTradeList.Clear();
            m_nTradeItemType = itemtype;
            m_nTradeWeaponType = weapontype;
            ClearTradeListData(0);
            nTradeListCount = 0;
        }

        AddTradeList(tradelist);

        // For example, 8 rows leave the button disabled and 9 rows enable it, matching the check
        // in OnClickMoreList.
        if (nTradeListCount < 9)
        {
            pkMoreList.interactable = false;
        }
        else
        {
            pkMoreList.interactable = true;
        }
    }

    /// <summary>
    /// A linear scan over every loaded trade, run once for each incoming record.
    /// </summary>
    private bool CheckHaveTrade(long tid)
    {
        foreach(GkTradeInfo kInfo in m_kTradeList)
        {
            if (kInfo.nTradeID == tid)
                return true;
        }
        return false;
    }

    public void AddTradeList(string tradelist)
    {
        if (tradelist == null || tradelist.Length <= 0)
            return;
        // Records are split by ServerInfoSeperator, then fields by ServerDataSeperator in the
        // order trade ID, item unique, count, price and close date. RemoveEmptyEntries drops empty
        // fields, which shifts later fields into earlier positions.
        string[] pkRequest = tradelist.Split(CharDefine.ServerInfoSeperator, System.StringSplitOptions.RemoveEmptyEntries);
        if (pkRequest.Length == 0)
            return;
        long nMinID = 0;
        long nTradeID = 0;
        GkTradeInfo pTradeInfo = null;
        UITradeListData pTradeData = null;
        for (int i=0; i<pkRequest.Length; i++)
        {
            string[] pkData = pkRequest[i].Split(CharDefine.ServerDataSeperator, System.StringSplitOptions.RemoveEmptyEntries);
            // Records with fewer than five fields are skipped; a non-numeric field makes Parse
            // throw, and that stops the rest of the batch.
            if (pkData.Length < 5)
                continue;
            nTradeID = long.Parse(pkData[0]);
            // Trades already in the list are skipped, so a repeated page adds no duplicate rows.
            if (CheckHaveTrade(nTradeID))
            {
                continue;
            }
            pTradeInfo = new GkTradeInfo();
            pTradeInfo.nTradeID = nTradeID;
            pTradeInfo.nItemUnique = int.Parse(pkData[1]);
            pTradeInfo.nItemNum = int.Parse(pkData[2]);
            pTradeInfo.nPrice = int.Parse(pkData[3]);
            pTradeInfo.nCloseDate = int.Parse(pkData[4]);
            m_kTradeList.Add(pTradeInfo);

            pTradeData = Instantiate(pkTradeListData, pkTradeListData.transform.parent);
            pTradeData.SetTradeData(pTradeInfo);
            pTradeData.gameObject.SetActive(true);
            m_kClearTradeList.Add(pTradeData);

            nTradeListCount++;

            // nMinID starts at 0 and takes the first ID, then any smaller one; for example, IDs
            // 120, 115, 130 leave 115.
            if (nMinID == 0 || nMinID > pTradeInfo.nTradeID)
                nMinID = pTradeInfo.nTradeID;
        }

        // The content height is only updated when rows exist, so an empty first batch leaves the
        // previous height.
        if (nTradeListCount > 0)
        {
            pkTradeListRect.sizeDelta = new Vector2(0, fTradeIncHeight * nTradeListCount + fTradeAddHeight);
        }
        m_nMinTradeID = nMinID;
    }

    /// <summary>
    /// The count drops only when a record matches, but the row cleanup and height update run either
    /// way. A tid of 0 passed here would destroy every listing row.
    /// </summary>
    public void RemoveTradeInfo(long tid)
    {
        for (int i = 0; i < m_kTradeList.Count; i++)
        {
            if (m_kTradeList[i].nTradeID == tid)
            {
                m_kTradeList.RemoveAt(i);
                nTradeListCount--;
                break;
            }
        }
        ClearTradeListData(tid);
        pkTradeListRect.sizeDelta = new Vector2(0, fTradeIncHeight * nTradeListCount + fTradeAddHeight);
    }

    private void SaveMyListData(string tradelist)
    {
        if (tradelist == null || tradelist.Length <= 0)
            return;
        // Same format as the trade listing, but with six fields: the fifth is the buy price and
        // the sixth the close date.
        string[] pkRequest = tradelist.Split(CharDefine.ServerInfoSeperator, System.StringSplitOptions.RemoveEmptyEntries);
        if (pkRequest.Length == 0)
            return;
        GkTradeInfo pTradeInfo = null;
        for (int i = 0; i < pkRequest.Length; i++)
        {
            string[] pkData = pkRequest[i].Split(CharDefine.ServerDataSeperator, System.StringSplitOptions.RemoveEmptyEntries);
            if (pkData.Length < 6)
                continue;
            // No duplicate check is done here; SetMyTradeList clears the list before each call, so
            // every batch replaces the previous one.
            pTradeInfo = new GkTradeInfo();
            pTradeInfo.nTradeID = long.Parse(pkData[0]);
            pTradeInfo.nItemUnique = int.Parse(pkData[1]);
            pTradeInfo.nItemNum = int.Parse(pkData[2]);
            pTradeInfo.nPrice = int.Parse(pkData[3]);
            pTradeInfo.nBuyPrice = int.Parse(pkData[4]);
            pTradeInfo.nCloseDate = int.Parse(pkData[5]);
            m_kMyTradeList.Add(pTradeInfo);
        }
    }

    private void MakeMyTradeList()
    {
        UITradeMyData pTradeData = null;
        // The four-row pool is built only on the first call (the template plus three clones);
        // later calls break out at once because the count is already 4.
        for(int i=0; i< 4; i++)
        {
            if (m_kTradeMyDataList.Count == 4)
                break;
            if (m_kTradeMyDataList.Count == 0)
            {
                pTradeData = pkTradeMyData;
            }
            else
            {
                pTradeData = Instantiate(pkTradeMyData, pkTradeMyData.transform.parent);
            }
            m_kTradeMyDataList.Add(pTradeData);
            pTradeData.gameObject.SetActive(true);
        }

        // Rows are filled in list order, and any remaining rows are shown as empty; for example, 2
        // listings fill rows 0 and 1 and empty rows 2 and 3.
        for (int i = 0; i < m_kMyTradeList.Count; i++)
        {
            m_kTradeMyDataList[i].SetTradeData(m_kMyTradeList[i]);
        }

        if (m_kMyTradeList.Count < 4)
        {
            for (int i = m_kMyTradeList.Count; i < 4; i++)
            {
                m_kTradeMyDataList[i].SetEmptyTrade();
            }
        }
    }

    public void SetMyTradeList(string tradelist)
    {
        m_kMyTradeList.Clear();
        SaveMyListData(tradelist);
        MakeMyTradeList();
    }

    /// <summary>
    /// The first matching listing is removed, and the four rows are redrawn even when nothing
    /// matched.
    /// </summary>
    public void RemoveMyTradeInfo(long tid)
    {
        for (int i = 0; i < m_kMyTradeList.Count; i++)
        {
            if (m_kMyTradeList[i].nTradeID == tid)
            {
                m_kMyTradeList.RemoveAt(i);
                break;
            }
        }
        MakeMyTradeList();
    }

    private void ClearItemSlotData()
    {
        if (m_kClearItemSlot == null || m_kClearItemSlot.Count == 0)
            return;

        for (int i = 0; i < m_kClearItemSlot.Count; i++)
        {
            DestroyImmediate(m_kClearItemSlot[i]);
        }
        m_kClearItemSlot.Clear();
    }

    /// <summary>
    /// Old clones are destroyed first, so opening the panel again does not duplicate slots, and the
    /// count restarts at 0.
    /// </summary>
    private void SetRegistItemSlot()
    {
        ClearItemSlotData();

        nTradeItemCount = 0;
        GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
        if (pkInventory == null)
            return;
        if (pkTradeItemSlot == null)
            return;

        if (pkInventory.GetInvenItemList(ref kItemSlotList))
        {
            UITradeItemSlot pSlot = null;
            for (int i = 0; i < kItemSlotList.Count; i++)
            {
                pSlot = Instantiate(pkTradeItemSlot, pkTradeItemSlot.transform.parent);
                pSlot.SetItemSlotData(kItemSlotList[i]);
                pSlot.gameObject.SetActive(true);
                m_kClearItemSlot.Add(pSlot.gameObject);

                nTradeItemCount++;
            }
        }

        if (nTradeItemCount > 0)
        {
            // Slots sit eight to a row, so this is a ceiling division: 17 items give (16 / 8) + 1
            // = 3 rows and a height of 89 × 3 + 16 = 283. With no items the height is left as it
            // was.
            int nRowCount = (nTradeItemCount - 1) / 8 + 1;
            pkTradeItemRect.sizeDelta = new Vector2(0, 89 * nRowCount + 16);
        }
    }

    public void OnClickItemCategory(string cdata)
    {
        if (cdata == null || cdata.Length <= 0)
            return;

        // cdata holds the item type and the weapon type, separated by RewardSeperator; fewer than
        // two parts sends nothing.
        string[] pkRequest = cdata.Split(CharDefine.RewardSeperator, System.StringSplitOptions.RemoveEmptyEntries);
        if (pkRequest.Length < 2)
            return;

        SOCKET_ITEMTRADE_LIST_REQ kReq = new SOCKET_ITEMTRADE_LIST_REQ();
        // A tid of 0 asks for the first page of the chosen category.
        kReq.tid = 0;
        kReq.itemtype = int.Parse(pkRequest[0]);
        kReq.weapontype = int.Parse(pkRequest[1]);

        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMTRADE_LIST_REQ, kReq);

        SetNextStatus(eTradeStatus.TRADELIST, 4f);
    }

    public void OnClickItemRegist()
    {
        SetNextStatus(eTradeStatus.REGIST, 1f);
    }

    public void OnClickSelectItem(GkItemSlotData pkSlotData)
    {
        if (pkSlotData == null)
            return;

        pkSelectItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSlotData.pkItemInfo.GetIconName());
        pkSelectItemName.text = string.Format("{0} Lv{1}", TSingleton<GkTextManager>.Instance.GetTextFromItem(pkSlotData.pkItemInfo.GetItemName()), pkSlotData.pkItemInfo.GetItemLevel());

        // A non-positive buy price is replaced by a cap of 100,000,000, which then limits the unit
        // price in OnClickSelectItemRegist.
        int buyPrice = pkSlotData.pkItemInfo.GetBuyPrice();
        if (buyPrice <= 0)
            buyPrice = 100000000;
        // Shows the owned count and the highest allowed unit price, with thousands separators.
        pkSelectMaxLimit.text = string.Format("/ {0:n0}\r\n/ Max. {1:n0}", pkSlotData.kItemData.nItemNum, buyPrice);

        // Setting these texts raises each field's onValueChanged, and the total is then written
        // directly as 0 so the form starts consistent.
        pkSelectItemNum.text = "1";
        pkSelectItemUnitPrice.text = "0";
        pkSelectItemSellPrice.text = "0";

        pkSelectedItem.gameObject.SetActive(true);
        pkWaitSelect.gameObject.SetActive(false);

        m_nSelectItemUnique = pkSlotData.kItemData.nItemUnique;
        m_nSelectItemMaxNum = pkSlotData.kItemData.nItemNum;
        m_nSelectItemMaxPrice = buyPrice;
    }

    /// <summary>
    /// The value argument is ignored; both fields are read again, so either field changing
    /// recalculates the total, and an empty field counts as 0. For example, 3 × 1500 shows "4,500".
    /// </summary>
    private void OnChangeSelectItemPrice(string value)
    {
        int nItemNum = 0;
        if (pkSelectItemNum.text.Length > 0)
        {
            nItemNum = int.Parse(pkSelectItemNum.text);
        }
        int unitprice = 0;
        if (pkSelectItemUnitPrice.text.Length > 0)
        {
            unitprice = int.Parse(pkSelectItemUnitPrice.text);
        }
        pkSelectItemSellPrice.text = string.Format("{0:n0}", nItemNum * unitprice);
    }

    private void OnClickSelectItemRegist()
    {
        // With no item selected, the unique ID is still 0 from Start, and registration goes ahead
        // only if the item manager returns info for it.
        GkItemInfo pkInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(m_nSelectItemUnique);
        if (pkInfo == null)
            return;
        int nItemNum = 0;
        if (pkSelectItemNum.text.Length > 0)
        {
            nItemNum = int.Parse(pkSelectItemNum.text);
        }
        int unitprice = 0;
        if (pkSelectItemUnitPrice.text.Length > 0)
        {
            unitprice = int.Parse(pkSelectItemUnitPrice.text);
        }

        // Empty fields parse as 0 and are rejected here, as are negative values.
        if (nItemNum <= 0 || unitprice <= 0)
        {
            string szMessage = "Please check the number of item and Unit price.";
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(szMessage);
            return;
        }
        // Computed in long so that nItemNum times unitprice cannot wrap before the 2,000,000,000 total
        // limit is checked.
        long totalPrice = (long)nItemNum * unitprice;
        
        // For example, 10 items at 250,000,000 each give 2,500,000,000, which is rejected here
        // even when both values are within their own limits.
        if (nItemNum > m_nSelectItemMaxNum || unitprice > m_nSelectItemMaxPrice || totalPrice >= 2000000000)
        {
            string szMessage = "Number of sales or Unit price has been over the maximum value. (Limit total 2,000 M)";
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(szMessage);
            return;
        }

        SOCKET_ITEMTRADE_INSERT_REQ kReq = new SOCKET_ITEMTRADE_INSERT_REQ();
        kReq.itemtype = pkInfo.GetItemType();
        kReq.weapontype = pkInfo.GetWeaponType();
        kReq.itemunique = m_nSelectItemUnique;
        kReq.itemnum = nItemNum;
        // The request carries the total price, not the unit price; the check above keeps it below
        // 2,000,000,000, so the int product fits.
        kReq.sellprice = nItemNum * unitprice;

        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_ITEMTRADE_INSERT_REQ, kReq);
        // Unlike OnClickMyTradeTab, this neither recolours the tabs nor requests the my-list.
        SetNextStatus(eTradeStatus.MYTRADE, 3f);
    }
}
