/*
 * Shows the character's inventory: five bag slots filled from the character's bag buffs, a
 * scrolling grid of item slots cloned from the hidden template pkItemSlot0, weight and slot usage,
 * and soulstone and gold counters polled every 3 seconds. SetInvenData rebuilds the grid only when
 * bSetInvenData is false. ReportItemChanged clears that flag, then rebuilds at once if the window
 * is shown or only recalculates weight if it is not. UpdateItemSlot patches one slot in place
 * after an item count changes and may set bRefreshInven, which makes the next Update run a full
 * rebuild. MakeEmptySlot pads the grid to 20 slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GAME;
using static SPPacket.PID;
using SPPacket;
using PrivaRa;


public class InventoryDlg : UIBaseDialog
{
    public Text     pkSoulStone;
    public Text     pkGoldCoin;

    public Text     pkUsedWeight;
    public Text     pkSlotCount;

    public Image[]  pkBagSlot;
    public RectTransform pkContentRect;
    public Image    pkItemSlot0;

	/// <summary>
	/// kBagSlotList and kItemSlotList hold the data last fetched from the character and inventory;
	/// kCreatedSlotList holds every tracked grid clone so a rebuild can destroy them.
	/// </summary>
	private List<GkBagSlotData>     kBagSlotList;
    private List<GkItemSlotData>    kItemSlotList;
    /// <summary>
    /// False means the grid is stale and the next SetInvenData rebuilds it.
    /// </summary>
    private bool                    bSetInvenData = false;
    private List<UIItemSlot>        kCreatedSlotList;
    /// <summary>
    /// The selected slot; UpdateItemSlot acts only while this is set, and destroys it when its item
    /// runs out.
    /// </summary>
    private UIItemSlot              pkCurrentItemSlot = null;

    private int                     nSlotCount = 0;
    /// <summary>
    /// Count of grid slots created, items plus padding; it sets the content height at five slots
    /// per row.
    /// </summary>
    private int                     nAddCount = 0;

    /// <summary>
    /// Set to defer a full rebuild to the next Update.
    /// </summary>
    private bool                    bRefreshInven = false;

    // 재화 업데이트 체크 타이머 (재화 변경이 필요할 때마다 체크하는 것은 비효율적이고 버그의 원인이 되므로 깔끔히 주기적으로 체크한다.)
    private int                     nSoulStone = 0;
    private int                     nGoldCoin = 0;
    /// <summary>
    /// Starts at 1 s so the counters first fill a second after load; UpdateCashNum rearms it to 3 s
    /// after each poll.
    /// </summary>
    private float                   fCashUpdateTimer = 1.0f;

	void Start () {

        SetDialog(eUIDialogID.UID_INVENTORY_DLG);

        TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

        if (kBagSlotList == null)
        {
            kBagSlotList = new List<GkBagSlotData>();
        }

        if (kItemSlotList == null)
        {
            kItemSlotList = new List<GkItemSlotData>();
        }

        bSetInvenData = false;
        if (kCreatedSlotList == null)
        {
            kCreatedSlotList = new List<UIItemSlot>();
        }

        // The template stays hidden; each clone is activated when it is created.
        if (pkItemSlot0 != null)
        {
            pkItemSlot0.gameObject.SetActive(false);
        }

        ClearSelectItem();

        AddCloseButton();
        SetNeedBackground(true);
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        if (bRefreshInven == true)
        {
            ReportItemChanged();
            bRefreshInven = false;
        }

        // Uses a strict < 0 test; UpdateCashNum rearms the timer each time it fires.
        if (fCashUpdateTimer > 0.0f)
        {
            fCashUpdateTimer -= Time.deltaTime;
            if (fCashUpdateTimer < 0.0f)
            {
                UpdateCashNum();
            }
        }
    }

    // 소울 스톤과 지갑 돈을 체크한다. (3초에 1번만)
    private void UpdateCashNum()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkMyChar != null)
        {
            // Text is written only when a value differs from the cached one, so a balance equal to
            // the initial 0 leaves the label untouched.
            if (pkMyChar.GetSoulstone() != nSoulStone)
            {
                nSoulStone = pkMyChar.GetSoulstone();
                pkSoulStone.text = string.Format("{0:n0}", nSoulStone);
            }

            if (pkMyChar.GetGoldcoin() != nGoldCoin)
            {
                nGoldCoin = pkMyChar.GetGoldcoin();
                pkGoldCoin.text = string.Format("{0:n0}", nGoldCoin);
            }
        }

        fCashUpdateTimer = 3.0f;
    }

    // 선택되었던 아이템 정보를 지운다.
    private void ClearSelectItem()
    {
        if (pkCurrentItemSlot != null)
        {
            pkCurrentItemSlot = null;
        }
    }

    private void UpdateBagItem()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkMyChar == null)
            return;

        // Entries are consumed in list order, and UI slot idx takes the next entry only if its
        // nBuffID is idx + 1. For example, IDs 2 and 4 fill slots 1 and 3 and leave slots 0, 2 and
        // 4 empty; an entry whose ID is below the slot already reached is never placed.
        if (pkMyChar.GetBuffInfoItemList(ref kBagSlotList, GAME.eBuffKind.BUFFKIND_BAG) == true)
        {
            int nSlotIndex = 0;
            UIBagSlot pkSlot = null;

            // At most five bag slots, also capped by the array length; null entries and entries
            // without UIBagSlot are skipped.
            for (int idx = 0; idx < 5; ++idx)
            {
                if (idx >= pkBagSlot.Length)
                    break;

                if (pkBagSlot[idx] == null)
                {
                    continue;
                }

                pkSlot = pkBagSlot[idx].GetComponent<UIBagSlot>();
                if (pkSlot == null)
                {
                    continue;
                }

                if (nSlotIndex < kBagSlotList.Count && kBagSlotList[nSlotIndex].nBuffID == idx + 1)
                {
                    pkSlot.SetItemSlotData(idx, kBagSlotList[nSlotIndex]);
                    ++nSlotIndex;
                }
                else
                {
                    pkSlot.SetEmptySlotData(idx);
                }
            }
        } 
        else
        {
            // 슬롯 아이템이 하나도 없을 경우, 슬롯을 전부 비워 놓는다.
            UIBagSlot pkSlot = null;

            for (int idx = 0; idx < 5; ++idx)
            {
                if (idx >= pkBagSlot.Length)
                    break;

                if (pkBagSlot[idx] == null)
                {
                    continue;
                }

                pkSlot = pkBagSlot[idx].GetComponent<UIBagSlot>();
                if (pkSlot == null)
                {
                    continue;
                }

                pkSlot.SetEmptySlotData(idx);
            }
        }
    }

    private void UpdateInvenItem()
    {
        GkInventory pkCharInven = TSingleton<GkItemManager>.Instance.GetInventory();
        if (pkCharInven == null)
        {
            return;
        }

        if (pkItemSlot0 == null)
        {
            return;
        }

        // Clones the template once per item under the same parent; clones lacking UIItemSlot are
        // neither tracked nor counted.
        if (pkCharInven.GetInvenItemList(ref kItemSlotList) == true)
        {
            Image pkItemImage = null;
            UIItemSlot pkItemSlot = null;

            nAddCount = 0;

            for (int idx = 0; idx < kItemSlotList.Count; ++idx)
            {
                pkItemImage = Instantiate(pkItemSlot0, pkItemSlot0.transform.parent);
                pkItemImage.gameObject.SetActive(true);
                pkItemSlot = pkItemImage.GetComponent<UIItemSlot>();
                if (pkItemSlot == null)
                {
                    continue;
                }

                pkItemSlot.SetItemSlotData(kItemSlotList[idx]);
                pkItemSlot.SetEnableClick(true);
                kCreatedSlotList.Add(pkItemSlot);

                ++nAddCount;
            }
        }

        MakeEmptySlot();
        // Five slots per row, each 90 units high, plus 10; for example, 23 slots give (22 / 5) + 1
        // = 5 rows and a height of 460.
        if (nAddCount > 0)
        {
            // 일단 5개 짜리 였기 때문에 여기서는 5로 나눈 값을 로우 값으로 정한다
            int nSlotRow = (nAddCount - 1) / 5 + 1;
            pkContentRect.sizeDelta = new Vector2(0, (90 * nSlotRow) + 10);
        }

        UpdateCashNum();
    }

    private void MakeEmptySlot()
    {
        // Pads the tracked slots up to 20 with empty ones and counts them in nAddCount so the
        // content height covers them; 7 items get 13 empties, giving 20 slots, 4 rows and a height
        // of 370.
        int nCreatedCount = kCreatedSlotList.Count;

        if (nCreatedCount < 20)
        {
            Image pkItemImage = null;
            UIItemSlot pkItemSlot = null;

            int nEmptyCount = 20 - nCreatedCount;
            for (int idx = 0; idx < nEmptyCount; ++idx)
            {
                pkItemImage = Instantiate(pkItemSlot0, pkItemSlot0.transform.parent);
                pkItemImage.gameObject.SetActive(true);
                pkItemSlot = pkItemImage.GetComponent<UIItemSlot>();
                if (pkItemSlot == null)
                {
                    continue;
                }

                pkItemSlot.SetEmptySlotData();
                kCreatedSlotList.Add(pkItemSlot);

                ++nAddCount;
            }
        }
    }

    public void SetInvenData()
    {
        SetSlotAndWeightInfo();
        ClearSelectItem();

        // Existing clones are destroyed and the list cleared before repopulating; otherwise each
        // rebuild would stack new clones on the old ones.
        if (bSetInvenData == false)
        {
            if (kCreatedSlotList.Count > 0)
            {
                foreach (UIItemSlot kSlot in kCreatedSlotList)
                {
                    GameObject.DestroyImmediate(kSlot.gameObject, false);
                }

                kCreatedSlotList.Clear();
            }

            UpdateBagItem();
            UpdateInvenItem();
        }

        SetShow(true);
        bSetInvenData = true;
    }

    public void ReportItemChanged()
    {
        // Marks the grid stale; a hidden window rebuilds on its next SetInvenData.
        bSetInvenData = false;

        if (IsShow() == true)
        {
            SetInvenData();
        }
        else
        {
            // 닫혀 있을 때에는 무게 계산만 해 놓는다. (이래야 상점 처리 등을 할 때 무게 초과 여부를 물어볼 수 있다.)
            TSingleton<GkItemManager>.Instance.CalcInvenWeight();
        }
    }

    // 인벤 슬롯과 무게 정보를 표시한다.
    private void SetSlotAndWeightInfo()
    {
        GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (pkMyChar != null)
        {
            // Weight is recalculated before it is read so the label shows current values.
            TSingleton<GkItemManager>.Instance.CalcInvenWeight();

            int nMaxWeight = pkMyChar.GetMaxWeight();
            int nCurrentWeight = TSingleton<GkItemManager>.Instance.GetInvenCurrentWeight();
            int nCurrentSlot = TSingleton<GkItemManager>.Instance.GetInvenCurrentSlot();
            nSlotCount = pkMyChar.GetInvenAddSlot() + 20;                   // 기본 인벤 슬롯은 20이다.
            pkUsedWeight.text = string.Format("{0} / {1}", nCurrentWeight, nMaxWeight);
            pkSlotCount.text = string.Format("{0:n0} / {1:n0}", nCurrentSlot, nSlotCount);
        }
    }

    private int GetSlotDataIndex(int itemunique)
    {
        // Linear search for the first cached entry with this unique; returns -1 if there is none.
        for (int i = 0; i < kItemSlotList.Count; ++i)
        {
            if (kItemSlotList[i].kItemData.nItemUnique == itemunique)
            {
                return i;
            }
        }

        return -1;
    }

    public void UpdateItemSlot(int itemunique)
    {
        if (pkCurrentItemSlot == null)
        {
            return;
        }

        GkInventory kInven = TSingleton<GkItemManager>.Instance.GetInventory();
        if (kInven == null)
            return;

        // An item missing from the cached list means the grid is out of date, so a full rebuild is
        // deferred to Update.
        int nFindSlotIndex = GetSlotDataIndex(itemunique);
        if (nFindSlotIndex < 0)
        {
            bRefreshInven = true;
            return;
        }

        ItemData pkItemData = kInven.GetInvenItemData(itemunique);
        // The selected slot is taken to be the one holding this item: it is removed from tracking
        // and destroyed, and nAddCount drops by one before the deferred rebuild.
        if (pkItemData == null || pkItemData.nItemNum <= 0)
        {
            // 팔아서 없어졌으므로 슬롯 삭제
            kCreatedSlotList.Remove(pkCurrentItemSlot);
            GameObject.DestroyImmediate(pkCurrentItemSlot.gameObject, false);
            ClearSelectItem();
            --nAddCount;
            bRefreshInven = true;       // 인덱스가 꼬이므로 리프레시 바람.
        } 
        else
        {
            // 팔아봤자 개수 감소
            kItemSlotList[nFindSlotIndex].kItemData = pkItemData;
            // Every grid slot showing this unique gets the refreshed data, not only the selected
            // one.
            for (int idx = 0; idx < kCreatedSlotList.Count; ++idx)
            {
                if (kCreatedSlotList[idx].GetItemUnique() == itemunique)
                {
                    kCreatedSlotList[idx].SetItemSlotData(kItemSlotList[nFindSlotIndex]);
                }
            }
        }

        // Refreshes the labels, re-pads to 20 and resizes the content the same way UpdateInvenItem
        // does.
        SetSlotAndWeightInfo();
        MakeEmptySlot();
        if (nAddCount > 0)
        {
            // 일단 5개 짜리 였기 때문에 여기서는 5로 나눈 값을 로우 값으로 정한다
            int nSlotRow = (nAddCount - 1) / 5 + 1;
            pkContentRect.sizeDelta = new Vector2(0, (90 * nSlotRow) + 10);
        }

        UpdateCashNum();
    }

    protected override void onClickCloseDialog()
    {
        base.onClickCloseDialog();
    }
}
