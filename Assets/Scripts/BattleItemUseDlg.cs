/*
 * Drives the in-battle quick-use item bar for character 1. Start copies that character's battle
 * item list into a parallel array of cooldown end times, loads the auto-use HP/MP thresholds and
 * 1-based slot numbers from PlayerPrefs, and fills the slots from the inventory. Item use goes
 * through OnClickItemUse, which starts a per-slot cooldown that Update counts down once per
 * second. The same tick fires the auto HP/MP items and blinks the chat notice. Slot, cooldown and
 * item arrays are all indexed by the same position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GAME;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PrivaRa;

public class BattleItemUseDlg : UIBaseDialog
{
    public UIItemSlot[] pkItemSlot;
    public UnityEngine.UI.Text[] pkCoolTime;
    public UnityEngine.UI.Image pkChatNotice;

    /// <summary>
    /// Item unique per slot position and the Time.time at which that slot's cooldown ends; both
    /// have the length of the character's battle item list, and 0 means no cooldown.
    /// </summary>
    int[] nItemUnique;
    float[] fCoolTime;

    /// <summary>
    /// Seconds left until the next once-per-second tick of Update.
    /// </summary>
    float fUpdateTimer = 1.0f;

    /// <summary>
    /// Percent thresholds and 1-based slot numbers for automatic HP and MP item use.
    /// </summary>
    int nHPAutoPercent;
    int nHPAutoSlot;
    int nMPAutoPercent;
    int nMPAutoSlot;

    Color kChatNoticeColor = Color.white;

    void Start()
    {
        SetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG);
        SetChangeOrder(false);

        GkUIManager Inst = TSingleton<GkUIManager>.Instance;
        Inst.RegistGlobalUI(gameObject);

        pkChatNotice.gameObject.SetActive(false);
       
        GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (kChar != null)
        {
            List<int> kUseBattleItemList = kChar.GetBattleUseItemList();
            if (kUseBattleItemList != null)
            {
                int count = kUseBattleItemList.Count;
                nItemUnique = new int[count];
                fCoolTime = new float[count];
                for(int i = 0; i < count; ++i)
                {
                    nItemUnique[i] = kUseBattleItemList[i];
                    fCoolTime[i] = 0.0f;
                }
            }
        }

        // Defaults are 30% with HP on slot 1 and MP on slot 2; a stored value of zero or less
        // falls back to those slots.
        nHPAutoPercent = PlayerPrefs.GetInt("AutoHPStatus", 30 );
        nHPAutoSlot = PlayerPrefs.GetInt("AutoHPSlot", 1 );
        if(nHPAutoSlot <= 0) 
            nHPAutoSlot = 1;
        nMPAutoPercent = PlayerPrefs.GetInt("AutoMPStatus", 30 );
        nMPAutoSlot = PlayerPrefs.GetInt("AutoMPSlot", 2 );
        if(nMPAutoSlot <= 0)
            nMPAutoSlot = 2;

        for (int i = 0; i < pkItemSlot.Length; i++)
        {
            if (pkItemSlot[i] == null) continue;

            // The auto slots are marked by a translucent tint on the slot background: red for HP,
            // blue for MP.
            if( i == nHPAutoSlot-1)
            {
                 Image pkAutoImage = pkItemSlot[i].GetComponent<Image>();
                if(pkAutoImage != null)
                {
                    Color kcolor = Color.red;
                    kcolor.a = 0.3f;
                    pkAutoImage.color = kcolor;
                }
            }
            if (i == nMPAutoSlot-1 )
            {
                Image pkAutoImage = pkItemSlot[i].GetComponent<Image>();
                if(pkAutoImage != null)
                {
                    Color kcolor = Color.blue;
                    kcolor.a = 0.3f;
                    pkAutoImage.color = kcolor;
                }
            }
            pkItemSlot[i].SetEmptySlotData();
        }

        for (int i = 0; i < pkCoolTime.Length; i++)
        {
            if (pkCoolTime[i] == null) continue;

            pkCoolTime[i].gameObject.SetActive(false);
        }

        // Runs after every slot has been emptied, so only items still present in the inventory get
        // filled in.
        InitItemInfo();
        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        // The early return skips the reset at the end, so the timer keeps counting below zero
        // until a tick runs.
        fUpdateTimer -= Time.deltaTime;
        if (fUpdateTimer > 0.0f)
            return;

        // GetItemUnique returns 0 for indexes outside the item list, which keeps the fCoolTime
        // access inside the array.
        for (int i = 0; i < 5; ++i )
        {
            if (GetItemUnique(i) <= 0)
                continue;

            if (fCoolTime[i] <= 0.0f)
                continue;

            // fCoolTime holds an end time, so this is the seconds remaining; under 0.1 the
            // cooldown is treated as done.
            float fTimer = fCoolTime[i] - Time.time;
            if (fTimer < 0.1f)
            {
                fCoolTime[i] = 0.0f;
                pkItemSlot[i].SetIconColor( Color.white );
                pkCoolTime[i].gameObject.SetActive(false);
            }
            else
            {
                // "{0:n0}" rounds to a whole number, so 7.6 seconds shows as 8.
                pkCoolTime[i].text = string.Format("{0:n0}", fTimer);
            }
        }

        GkBattleChar BattleChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
        if (BattleChar != null && BattleChar.IsUseAutoSkill() )
        {
            // For example, a max HP of 1000 at 30% fires the HP slot once HP falls to 300 or
            // below. A slot whose item function is 2 is skipped here, and on the MP side a
            // function of 1 is skipped.
            if( BattleChar.GetHP() <= ((BattleChar.GetMaxHP() * nHPAutoPercent ) / 100) && pkItemSlot[nHPAutoSlot-1].GetItemFunc() != 2)
            {
                OnClickItemUse(pkItemSlot[nHPAutoSlot-1]);
            }

            if(BattleChar.GetMP() <= ((BattleChar.GetMaxMP() * nMPAutoPercent) /100) && pkItemSlot[nMPAutoSlot -1].GetItemFunc() != 1)
            {
                OnClickItemUse(pkItemSlot[nMPAutoSlot -1]);
            }
           
        }

        // Alternates the target colour each tick, and the one-second crossfade matches the tick
        // period, which makes the notice pulse between white and red.
        if( pkChatNotice.gameObject.activeInHierarchy )
        {
            if(kChatNoticeColor.Equals(Color.white))
            {
                kChatNoticeColor = Color.red;
            }
            else
            {
                kChatNoticeColor = Color.white;
            }
            pkChatNotice.CrossFadeColor(kChatNoticeColor, 1.0f, false, false);
        }

        fUpdateTimer = 1.0f;
    }

    /// <summary>
    /// Returns 0 when the list is missing or the index is out of range, which callers treat as an
    /// empty slot.
    /// </summary>
    int GetItemUnique(int index)
    {
        if( nItemUnique == null || index < 0 )
            return 0;
        if (index >= nItemUnique.Length)
            return 0;

        return nItemUnique[index];
    }

    void InitItemInfo()
    {
        GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
        if( pkInventory == null)
            return;

        Vector2 ScreenSize = Vector2.zero;
 
        for (int i = 0; i < pkItemSlot.Length; i++)
        {
            int itemunique = GetItemUnique(i);
            if (itemunique <= 0) continue;

            ItemData pkItemData = pkInventory.GetInvenItemData(itemunique);
            if (pkItemData == null) continue;

            if (SetItemSlot(i, pkItemData))
            {
            }

        }
    }

    /// <summary>
    /// Rejects a null slot, an invalid unique and a stack count of zero. If the slot has no data
    /// yet, a new data object is created with its item info looked up; otherwise the item data is
    /// updated in place.
    /// </summary>
    bool SetItemSlot(int index, ItemData itemdata)
    {
        if (pkItemSlot[index] == null)
            return false;
        if(itemdata.nItemUnique <= 0 )
            return false;
        if(itemdata.nItemNum <=0 )
            return false;

        GkItemSlotData pkItemSlotData = pkItemSlot[index].GetItemSlotData();
        if( pkItemSlotData == null)
        {
            pkItemSlotData = new GkItemSlotData();
            pkItemSlotData.kItemData.SetItemData(itemdata);
            pkItemSlotData.pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemdata.nItemUnique);
            pkItemSlot[index].SetItemSlotData(pkItemSlotData);
        }
        else
        {
            pkItemSlotData.kItemData.SetItemData(itemdata);
        }
        pkItemSlot[index].SetItemSlotData(pkItemSlotData);

        return true;
    }

    bool ChangeSlotItemInfo(int index, int itemunique)
    {
        GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
        if (pkInventory == null)
            return false;

        ItemData pkItemData = pkInventory.GetInvenItemData(itemunique);
        if (pkItemData == null)
            return false;

        return SetItemSlot(index, pkItemData );
    }

    /// <summary>
    /// Refreshes only the first of the first five positions holding this item. If the inventory
    /// lookup or SetItemSlot fails, for example because the count reached zero, the slot is
    /// emptied.
    /// </summary>
    public void UpdateItemSlot(int itemunique)
    {
        for (int i = 0; i < 5; ++i)
        {
            if (GetItemUnique(i) != itemunique)
                continue;

            if (i >= pkItemSlot.Length)
                break;

            bool bSet = ChangeSlotItemInfo(i, itemunique);
            if(!bSet)
            {
                pkItemSlot[i].SetEmptySlotData();
            }

            break;
        }
    }

    void SetCoolTime(int itemunique)
    {
        for (int i = 0; i < 5; ++i)
        {
            if (GetItemUnique(i) != itemunique)
                continue;

            pkItemSlot[i].SetIconColor(Color.red);
            // Cooldown length grows with position: 10 seconds plus 5 per index, so index 2 waits
            // 20 seconds.
            fCoolTime[i] = Time.time + (i * 5) + 10.0f;
            pkCoolTime[i].text = string.Format("{0:n0}", fCoolTime[i] - Time.time);
            pkCoolTime[i].gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// A unique of 0 counts as cooling, so empty slots can never be used.
    /// </summary>
    bool IsCoolTime(int itemunique)
    {
        if (itemunique == 0 )
            return true;

        for( int i = 0; i < 5; ++i )
        {
            if( GetItemUnique(i) != itemunique )
                continue;

            if (fCoolTime[i] > 0.0f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The cooldown starts right after the BattleUseItem call, whatever that call does with the
    /// slot.
    /// </summary>
    public void OnClickItemUse(UIItemSlot slot)
    {
        if( !IsCoolTime(slot.GetItemUnique()))
        {
            TSingleton<GkItemManager>.Instance.BattleUseItem(slot, 1);

            SetCoolTime(slot.GetItemUnique());
        }
    }

    public void OnClickShowChatMain()
    {
        // Must run before the chat dialog is shown, because SetShowChatNotice only acts while that
        // dialog is hidden.
        SetShowChatNotice(false);

        ChatMainDlg pkChatMainDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHATMAIN_DLG) as ChatMainDlg;
        if (pkChatMainDlg != null && pkChatMainDlg.IsShow() == false)
        {
            pkChatMainDlg.SetShow(true);
        } 
    }

    /// <summary>
    /// The notice is changed only while the chat dialog exists and is hidden, so no notice appears
    /// while chat is already open.
    /// </summary>
    public void SetShowChatNotice(bool bShow)
    {
        ChatMainDlg pkChatMainDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHATMAIN_DLG) as ChatMainDlg;
        if (pkChatMainDlg != null && pkChatMainDlg.IsShow() == false)
        {
            pkChatNotice.gameObject.SetActive(bShow);
        }
    }
}
