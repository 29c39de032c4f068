/*
 * Runs a smithing dialog in two modes: crafting a new weapon chosen from the item table, or
 * enchanting an owned weapon into the item named by its NumParam2. Start wires the buttons and
 * hides the dialog, and ShowCraftInfo opens it. A mode button sets bCraftMode and fills a grid of
 * UIItemCraftData cells. OnClickItemSelection records the chosen item. OnClickSelectItem then
 * fills the craft or enchant panel and checks materials. A start button sets bStartSmith and calls
 * StartSmith, Update fills the progress bar, and the revealed confirm button sends the craft or
 * enchant request to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GAME;
using SPUtil = ObvaTec.SPUtil;
using SPPacket;

/// <summary>
/// Both modes share one selection grid, one forge view and one confirm button; bCraftMode decides
/// which selected item, list builder, panel and request each shared step uses.
/// </summary>
public class WeaponCraftDlg : PrivaRa.UIBaseDialog
{
    /// <summary>
    /// These are the four panels InitSetting hides: craft details, enchant details, the item
    /// selection grid and the forge progress view.
    /// </summary>
    public GameObject pkCraftArea;
    public GameObject pkEnchantArea;
    public GameObject pkSelectionArea;
    public GameObject pkSmithArea;

    public Image pkCraftItemIcon;
    public Text pkCraftItemName;
    public Text pkCraftItemDesc;
    /// <summary>
    /// These are parallel arrays: icon i shows recipe entry CRAFTITEM[i] and text i shows its count
    /// CRAFTNUM[i]. SetCraftItem loops over the icon array's length, so the count array must be at
    /// least as long.
    /// </summary>
    public Image[] pkCraftNeedItem;
    public Text[] pkCraftNeedNum;
    public Button pkStartCraft;
    public Button pkSelectCraft;
    
    public Image pkEnchantItemIcon;
    public Text pkEnchantItemName;
    public Text pkEnchantNextLevel;
    public TextMeshProUGUI pkEnchantItemDesc;
    /// <summary>
    /// SetEnchantItem uses a fixed slot layout: 0 is the weapon itself, 1 and 2 are ENCHANTITEM1
    /// and ENCHANTITEM2, and 3 is crystal. Both arrays therefore need at least four elements.
    /// </summary>
    public Image[] pkEnchantNeedItem;
    public Text[] pkEnchantNeedNum;
    public Button pkStartEnchant;
    public Button pkSelectEnchant;

    public Image pkSelectIcon;
    public Button pkSelectItem;

    public RectTransform pSelectContentRect;
    /// <summary>
    /// This is the template cell of the selection grid. Each list reuses it as the first entry and
    /// clones it beside itself for the rest, so it is never destroyed by ClearItemData.
    /// </summary>
    public UIItemCraftData pkItemCraftData;
    public Text pkEmptyWeapon;

    public Image pkTargetItem;
    public Image pkTargetBorder;
    /// <summary>
    /// Its horizontal size is the forge progress itself; StartSmith sets it to 0 and Update grows
    /// it to 800.
    /// </summary>
    public Image pkProgressBar;
    public Button pkConfirmItem;

    /// <summary>
    /// Holds the grid cells cloned from the template. ClearItemData destroys them before each
    /// rebuild, so the grid shows only the current list.
    /// </summary>
    private List<GameObject> kClearItemList;
    
    private GkItemInfo pkSelectedCraftItem;
    private GkItemInfo pkSelectedEnchantItem;
    /// <summary>
    /// This is the item an enchant turns the selected weapon into. SetEnchantItem sets it from the
    /// weapon's NumParam2, and it stays null when that item is unknown.
    /// </summary>
    private GkItemInfo pkNextItemInfo;
    /// <summary>
    /// Stays true while the forge bar fills. Most handlers return early while it is set, and a
    /// request is sent only after Update clears it.
    /// </summary>
    private bool bStartSmith;
    private bool bCraftMode = true;

    private float fProgressValue;
    /// <summary>
    /// These are the row height and extra padding of the selection grid. The list builders place
    /// four cells per row when sizing the content rect.
    /// </summary>
    private float fIncItemHeight = 140.0f;
    private float fAddItemHeight = 20.0f;

    /// <summary>
    /// The forge particle effect started by StartSmith; Update deletes it once the bar is full.
    /// </summary>
    private GkEffectBase pkSmithEffect;
    
    /// <summary>
    /// Hooks up each assigned button, resets selections, lays out the opening panels and then hides
    /// the dialog until ShowCraftInfo is called.
    /// </summary>
    void Start()
    {
        this.SetDialog(PrivaRa.eUIDialogID.UID_WEAPONCRAFT_DLG);
        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(this.gameObject);

        if (pkStartCraft != null)
        {
            pkStartCraft.onClick.AddListener(OnClickStartCraft);
        }

        if (pkSelectCraft != null)
        {
            pkSelectCraft.onClick.AddListener(OnClickSelectCraft);
        }

        if (pkStartEnchant != null)
        {
            pkStartEnchant.onClick.AddListener(OnClickStartEnchant);
        }

        if (pkSelectEnchant != null)
        {
            pkSelectEnchant.onClick.AddListener(OnClickSelectEnchant);
        }

        if (pkSelectItem != null)
        {
            pkSelectItem.onClick.AddListener(OnClickSelectItem);
        }

        if (pkConfirmItem != null)
        {
            pkConfirmItem.onClick.AddListener(OnClickConfirmItem);
        }

        // The list has to exist before any list build, because ClearItemData and the builders both
        // use it.
        kClearItemList = new List<GameObject>();
        
        pkSelectedCraftItem = null;
        pkSelectedEnchantItem = null;
        pkNextItemInfo = null;
        pkSmithEffect = null;

        InitSetting();
        AddCloseButton();
        SetShow(false);
    }

    /// <summary>
    /// While a forge is running, grows the progress bar each frame and finishes the forge when it
    /// reaches 800.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (bStartSmith)
        {
            // The bar's current width is read back as the progress, so the rect itself carries the
            // value from frame to frame.
            fProgressValue = pkProgressBar.rectTransform.rect.width;
            // Moves 60 units per second toward 800. A full fill from 0 takes about 800 / 60 ≈ 13.3
            // seconds.
            fProgressValue = Mathf.MoveTowards(fProgressValue, 800.0f, Time.deltaTime * 60.0f);

            // Passing 799 ends the run: the value snaps to 800, bStartSmith is cleared and the
            // result icon and confirm button appear. Clearing the flag is what lets
            // OnClickConfirmItem send the request.
            if (fProgressValue > 799.0f)
            {
                fProgressValue = 800.0f;
                bStartSmith = false;

                pkTargetItem.gameObject.SetActive(true);
                pkTargetBorder.gameObject.SetActive(true);
                pkConfirmItem.gameObject.SetActive(true);

                if (pkSmithEffect != null)
                {
                    TSingleton<GkEffectManager>.Instance.DeleteEffect(pkSmithEffect);
                    pkSmithEffect = null;
                }

                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_SPECIALITEM");
            }

            pkProgressBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fProgressValue);
        }
    }

    /// <summary>
    /// Returns to the opening layout: all four panels and the selection marker are hidden and both
    /// mode buttons are shown. Selected items and bCraftMode are left unchanged.
    /// </summary>
    private void InitSetting()
    {
        if (pkCraftArea != null)
        {
            pkCraftArea.gameObject.SetActive(false);
        }

        if (pkEnchantArea != null)
        {
            pkEnchantArea.gameObject.SetActive(false);
        }

        if (pkSelectionArea != null)
        {
            pkSelectionArea.SetActive(false);
        }

        if (pkSmithArea != null)
        {
            pkSmithArea.SetActive(false);
        }

        if (pkSelectIcon != null)
        {
            pkSelectIcon.gameObject.SetActive(false);
        }

        if (pkSelectCraft != null)
        {
            pkSelectCraft.gameObject.SetActive(true);
        }

        if (pkSelectEnchant != null)
        {
            pkSelectEnchant.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes every cloned grid cell; the template cell is never in the list.
    /// </summary>
    private void ClearItemData()
    {
        if (kClearItemList == null || kClearItemList.Count == 0) {
            return;
        }

        for (int i = 0; i < kClearItemList.Count; ++i)
        {
            // DestroyImmediate removes the clones at once, so a rebuild in the same frame starts
            // from the template alone.
            DestroyImmediate(kClearItemList[i], false);
        }

        kClearItemList.Clear();
    }

    /// <summary>
    /// Public entry that opens the dialog in its opening layout with the smithing sound.
    /// </summary>
    public void ShowCraftInfo()
    {
        InitSetting();
        SetShow(true);
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_SMITH");
    }

    /// <summary>
    /// Rebuilds the grid from every ITEM_INFO row the character could forge and equip.
    /// </summary>
    private void SetCraftList()
    {
        ClearItemData();

        GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkUser == null)
        {
            // With no character, the template is hidden but the empty-weapon label keeps its
            // previous state.
            pkItemCraftData.gameObject.SetActive(false);
            return;
        }

        List<ITEM_INFO> pkListInfo = TSingleton<GkGameDataManager>.Instance.
            GetListAllData<ITEM_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_ITEM_INFO);
        if (pkListInfo == null || pkListInfo.Count <= 0)
        {
            pkItemCraftData.gameObject.SetActive(false);
            return;
        }

        int nCount = 0;
        UIItemCraftData pkNewObject;
        // A row is kept only if it is a weapon, lacks NOT_SALE, has MINLEVEL at or below the
        // character level, and passes both the vocation check and the NUMPARAM1 equip check.
        for (int i = 0; i < pkListInfo.Count; ++i)
        {
            if (pkListInfo[i].ITEMTYPE != (int)GAME.eItemType.ITEMTYPE_WEAPON)
            {
                continue;
            }

            if (pkListInfo[i].IsATB((long)GAME.GkItem.eItemATB.NOT_SALE) == true)
            {
                continue;
            }

            if (pkUser.GetCharLevel() < pkListInfo[i].MINLEVEL)
            {
                continue;
            }

            eCharBaseVocation eVocation = CharDefine.ConvertBaseVocation(pkListInfo[i].NEEDVOCATION);
            if (pkUser.CheckEnableVocation(eVocation) == false)
            {
                continue;
            }

            if (pkUser.IsPossibleEquip(pkListInfo[i].NUMPARAM1) == false)
            {
                continue;
            }

            // The first kept row goes into the template itself; later rows get clones under the
            // same parent, recorded for clearing.
            if (nCount == 0)
            {
                pkNewObject = pkItemCraftData;
            }
            else
            {
                pkNewObject = Instantiate(pkItemCraftData, pkItemCraftData.transform.parent);
                kClearItemList.Add(pkNewObject.gameObject);
            }

            pkNewObject.SetItemCraftData(pkListInfo[i]);
            pkNewObject.gameObject.SetActive(true);
            ++nCount;
        }
        
        if (nCount > 0)
        {
            if (pSelectContentRect != null)
            {
                // The row count uses integer division with four cells per row. For example, 9
                // items give (9 - 1) / 4 + 1 = 3 rows, so the height is 140 * 3 + 20 = 440.
                pSelectContentRect.sizeDelta = new Vector2(0, fIncItemHeight * ((nCount - 1) / 4 + 1) + fAddItemHeight);
            }
            pkEmptyWeapon.gameObject.SetActive(false);
        }
        else
        {
            pkItemCraftData.gameObject.SetActive(false);
            pkEmptyWeapon.gameObject.SetActive(true);
        }

        // Material icons fade to black until SetCraftItem shows a chosen recipe.
        for (int i = 0; i < pkCraftNeedItem.Length; ++i)
        {
            if (pkCraftNeedItem[i] != null)
            {
                pkCraftNeedItem[i].CrossFadeColor(Color.black, 0.5f, false, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from the weapons in the inventory that can still be enchanted and are
    /// usable by the character.
    /// </summary>
    private void SetEnchantList()
    {
        ClearItemData();
        
        GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkUser == null)
        {
            pkItemCraftData.gameObject.SetActive(false);
            return;
        }

        GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
        if (pkInventory == null)
        {
            pkItemCraftData.gameObject.SetActive(false);
            return;
        }

        List<GkItemSlotData> pkWeaponInventory = pkInventory.GetInvenItemListByItemType(eItemType.ITEMTYPE_WEAPON);
        // Only a null list returns here; an empty list falls through to the empty-weapon label.
        if (pkWeaponInventory == null)
        {
            pkItemCraftData.gameObject.SetActive(false);
            return;
        }

        int nCount = 0;
        UIItemCraftData pkNewObject;
        for (int i = 0; i < pkWeaponInventory.Count; ++i)
        {
            // NumParam2 is the id of the next item, and 0 means the weapon has no enchant step, so
            // it is left out.
            if (pkWeaponInventory[i].pkItemInfo.GetNumParam2() == 0)
            {
                continue;
            }

            if (pkUser.GetCharLevel() < pkWeaponInventory[i].pkItemInfo.GetItemLevel())
            {
                continue;
            }

            if (pkUser.CheckEnableVocation(pkWeaponInventory[i].pkItemInfo.GetConvertVocation()) == false)
            {
                continue;
            }

            if (pkUser.IsPossibleEquip(pkWeaponInventory[i].pkItemInfo.GetNumParam1()) == false)
            {
                continue;
            }

            if (nCount == 0)
            {
                pkNewObject = pkItemCraftData;
            }
            else
            {
                pkNewObject = Instantiate(pkItemCraftData, pkItemCraftData.transform.parent);
                kClearItemList.Add(pkNewObject.gameObject);
            }

            // Each cell is filled from the inventory item's table data, so it carries the same
            // kind of record as in craft mode.
            pkNewObject.SetItemCraftData(pkWeaponInventory[i].pkItemInfo.GetItemData());
            pkNewObject.gameObject.SetActive(true);
            ++nCount;
        }

        if (nCount > 0)
        {
            if (pSelectContentRect != null)
            {
                pSelectContentRect.sizeDelta = new Vector2(0, fIncItemHeight * ((nCount - 1) / 4 + 1) + fAddItemHeight);
            }
            pkEmptyWeapon.gameObject.SetActive(false);
        }
        else
        {
            pkItemCraftData.gameObject.SetActive(false);
            pkEmptyWeapon.gameObject.SetActive(true);
        }

        // Enchant material icons fade to black until SetEnchantItem shows a weapon's requirements.
        for (int i = 0; i < pkEnchantNeedItem.Length; ++i)
        {
            if (pkEnchantNeedItem[i] != null)
            {
                pkEnchantNeedItem[i].CrossFadeColor(Color.black, 0.5f, false, false);
            }
        }
    }

    /// <summary>
    /// Fills and shows the craft panel for the selected weapon and enables start only when every
    /// recipe material is held.
    /// </summary>
    private void SetCraftItem()
    {
        if (pkSelectedCraftItem == null)
        {
            return;
        }

        if(pkCraftArea == null)
        {
            return;
        }
        
        pkCraftItemIcon.sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkSelectedCraftItem.GetItemUnique());
        pkCraftItemName.text = string.Format("{0} Lv.{1}", TSingleton<GkTextManager>.Instance.GetTextFromItem(pkSelectedCraftItem.GetItemName()), pkSelectedCraftItem.GetItemLevel());
        pkCraftItemDesc.text = pkSelectedCraftItem.GetItemDescText();
        // Only NOT_TRADE weapons get the grade icon, built on the icon's object from the item
        // level.
        if (pkSelectedCraftItem.IsItemATB((long)GkItem.eItemATB.NOT_TRADE) == true)
        {
            TSingleton<PrivaRa.GkUIManager>.Instance.MakeWeaponGradeIcon(pkCraftItemIcon.gameObject, pkSelectedCraftItem.GetItemLevel());
        }

        bool bEnoughMaterial = true;
        // The recipe is looked up by the item's NumParam3 written as a string.
        ITEM_CRAFTINFO pkCraftInfo = TSingleton<GkGameDataManager>.Instance.GetItemCraftInfo(pkSelectedCraftItem.GetNumParam3().ToString());
        // Without a recipe nothing is checked, so bEnoughMaterial stays true and start stays
        // enabled.
        if (pkCraftInfo != null)
        {
            for (int i = 0; i < pkCraftNeedItem.Length; ++i)
            {
                if (pkCraftNeedItem[i] != null)
                {
                    pkCraftNeedItem[i].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkCraftInfo.CRAFTITEM[i]);
                    pkCraftNeedItem[i].CrossFadeColor(Color.white, 0.5f, false, false);
                }

                if (pkCraftNeedNum[i] != null)
                {
                    // A shortfall disables start, but the loop goes on so every count is still
                    // drawn and coloured.
                    if (SetMeterialItem(pkCraftNeedNum[i], pkCraftInfo.CRAFTITEM[i], pkCraftInfo.CRAFTNUM[i]) == false)
                    {
                        bEnoughMaterial = false;
                    }
                }
            }
        }
        pkStartCraft.interactable = bEnoughMaterial;
        pkCraftArea.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes "X&lt;need&gt;" over "(&lt;held&gt;)" into the label and returns whether the
    /// inventory holds enough. For example, need 3 with 1 held gives "X3\r\n(1)" in red and returns
    /// false. A missing inventory entry counts as 0 held.
    /// </summary>
    private bool SetMeterialItem(Text pkText, int needitem, int neednum)
    {
        if (pkText == null)
        {
            // A missing label or inventory counts as not enough, and the label is left unchanged.
            return false;
        }

        GkInventory pkInventory = TSingleton<GkItemManager>.Instance.GetInventory();
        if (pkInventory == null)
        {
            return false;
        }

        int nItemNum = 0;
        ItemData pkItemData = pkInventory.GetInvenItemData(needitem);
        if (pkItemData != null)
        {
            nItemNum = (int)pkItemData.nItemNum;
        }

        pkText.text = string.Format("X{0}\r\n({1})", neednum, nItemNum);
        // Holding exactly the needed number passes and is coloured green.
        if (neednum > nItemNum)
        {
            pkText.color = Color.red;
            return false;
        }
        else
        {
            pkText.color = Color.green;
        }

        return true;
    }

    /// <summary>
    /// Fills and shows the enchant panel for the selected weapon's next item and enables start only
    /// when all four requirements are met.
    /// </summary>
    private void SetEnchantItem()
    {
        if (pkSelectedEnchantItem == null)
        {
            return;
        }

        if(pkEnchantArea == null)
        {
            return;
        }

        int nextItemid = pkSelectedEnchantItem.GetNumParam2();
        pkNextItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(nextItemid);
        // An unknown next item returns with the panel hidden and pkNextItemInfo null, which also
        // blocks OnClickStartEnchant.
        if (pkNextItemInfo == null)
        {
            return;
        }

        pkEnchantItemIcon.sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(nextItemid);
        // The name line shows the current weapon and level; the level after enchanting goes on its
        // own line below.
        pkEnchantItemName.text = string.Format("{0} Lv.{1}", TSingleton<GkTextManager>.Instance.GetTextFromItem(pkSelectedEnchantItem.GetItemName()), pkSelectedEnchantItem.GetItemLevel());
        pkEnchantNextLevel.text = string.Format("Lv.{0}", pkNextItemInfo.GetItemLevel());
        pkEnchantItemDesc.SetText(pkSelectedEnchantItem.GetEnchantDesc(nextItemid));
        if (pkSelectedEnchantItem.IsItemATB((long)GkItem.eItemATB.NOT_TRADE) == true)
        {
            TSingleton<PrivaRa.GkUIManager>.Instance.MakeWeaponGradeIcon(pkEnchantItemIcon.gameObject, pkSelectedEnchantItem.GetItemLevel());
        }

        bool bEnoughMaterial = true;
        ITEM_CRAFTINFO pkCraftInfo = TSingleton<GkGameDataManager>.Instance.GetItemCraftInfo(pkSelectedEnchantItem.GetNumParam3().ToString());
        if (pkCraftInfo != null)
        {
            if (pkEnchantNeedItem[0] != null)
            {
                pkEnchantNeedItem[0].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkSelectedEnchantItem.GetItemUnique());
                pkEnchantNeedItem[0].CrossFadeColor(Color.white, 0.5f, false, false);
                if (pkSelectedEnchantItem.IsItemATB((long)GkItem.eItemATB.NOT_TRADE) == true)
                {
                    TSingleton<PrivaRa.GkUIManager>.Instance.MakeWeaponGradeIcon(pkEnchantNeedItem[0].gameObject, pkSelectedEnchantItem.GetItemLevel());
                }
            }
            if (pkEnchantNeedNum[0] != null)
            {
                // Slot 0 always asks for two copies of the selected weapon, and its label shows
                // the weapon level instead of a held count.
                pkEnchantNeedNum[0].text = string.Format("X{0}\r\nLv.{1}", 2, pkSelectedEnchantItem.GetItemLevel());
                long lItemNum = 0;
                GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetInvenItemData(pkSelectedEnchantItem.GetItemUnique());
                if (pkItemData != null)
                {
                    lItemNum = pkItemData.nItemNum;
                }
                // For example, holding a single copy colours it red and disables start.
                if (lItemNum < 2)
                {
                    pkEnchantNeedNum[0].color = Color.red;
                    bEnoughMaterial = false;
                }
                else
                {
                    pkEnchantNeedNum[0].color = Color.green;
                }
            }

            if (pkEnchantNeedItem[1] != null)
            {
                pkEnchantNeedItem[1].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkCraftInfo.ENCHANTITEM1);
                pkEnchantNeedItem[1].CrossFadeColor(Color.white, 0.5f, false, false);
            }

            if (pkEnchantNeedNum[1] != null)
            {
                if (SetMeterialItem(pkEnchantNeedNum[1], pkCraftInfo.ENCHANTITEM1, pkCraftInfo.ENCHANTNUM1) == false)
                {
                    bEnoughMaterial = false;
                }
            }

            if (pkEnchantNeedItem[2] != null)
            {
                pkEnchantNeedItem[2].sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkCraftInfo.ENCHANTITEM2);
                pkEnchantNeedItem[2].CrossFadeColor(Color.white, 0.5f, false, false);
            }
            if (pkEnchantNeedNum[2] != null)
            {
                if (SetMeterialItem(pkEnchantNeedNum[2], pkCraftInfo.ENCHANTITEM2, pkCraftInfo.ENCHANTNUM2) == false)
                {
                    bEnoughMaterial = false;
                }
            }
            
            // Without a character the held crystal counts as 0, so any positive NEEDCRYSTAL fails.
            int nCrystalNum = 0;
            GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetMyChar();
            if (pkUser != null)
            {
                nCrystalNum = pkUser.GetCrystal();
            }
            // Slot 3 keeps the sprite it already has; only its colour is restored.
            if (pkEnchantNeedItem[3] != null)
            {
                pkEnchantNeedItem[3].CrossFadeColor(Color.white, 0.5f, false, false);
            }
            if (pkEnchantNeedNum[3] != null)
            {
                pkEnchantNeedNum[3].text = string.Format("X{0}\r\n({1})", pkCraftInfo.NEEDCRYSTAL, nCrystalNum);
                if (nCrystalNum < pkCraftInfo.NEEDCRYSTAL)
                {
                    pkEnchantNeedNum[3].color = Color.red;
                    bEnoughMaterial = false;
                }
                else
                {
                    pkEnchantNeedNum[3].color = Color.green;
                }
            }
        }
        // Without a recipe none of the checks run, so start stays enabled.
        pkStartEnchant.interactable = bEnoughMaterial;
        pkEnchantArea.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the forge view for the current mode: hides the detail panel, shows the result preview
    /// hidden, resets the bar and confirm button, and spawns the effect.
    /// </summary>
    private void StartSmith()
    {
        if (bCraftMode == true)
        {
            if (pkCraftArea != null)
            {
                pkCraftArea.gameObject.SetActive(false);
            }

            // The mode button comes back so another item can be chosen once the forge is done.
            if (pkSelectCraft != null)
            {
                pkSelectCraft.gameObject.SetActive(true);
            }

            // Craft mode previews the selected weapon; enchant mode previews pkNextItemInfo, which
            // OnClickStartEnchant has checked is set.
            pkTargetItem.sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkSelectedCraftItem.GetItemUnique());
            if (pkSelectedCraftItem.IsItemATB((long)GkItem.eItemATB.NOT_TRADE) == true)
            {
                TSingleton<PrivaRa.GkUIManager>.Instance.MakeWeaponGradeIcon(pkTargetItem.gameObject, pkSelectedCraftItem.GetItemLevel());
            }
        }
        else
        {
            if (pkEnchantArea != null)
            {
                pkEnchantArea.gameObject.SetActive(false);
            }

            if (pkSelectEnchant != null)
            {
                pkSelectEnchant.gameObject.SetActive(true);
            }

            pkTargetItem.sprite = TSingleton<PrivaRa.GkUIManager>.Instance.GetSpriteItemIcon(pkNextItemInfo.GetItemUnique());
            if (pkNextItemInfo.IsItemATB((long)GkItem.eItemATB.NOT_TRADE) == true)
            {
                TSingleton<PrivaRa.GkUIManager>.Instance.MakeWeaponGradeIcon(pkTargetItem.gameObject, pkNextItemInfo.GetItemLevel());
            }
        }

        // The preview and its border stay hidden until Update completes the bar.
        pkTargetItem.gameObject.SetActive(false);
        pkTargetBorder.gameObject.SetActive(false);
        fProgressValue = 0.0f;
        pkProgressBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fProgressValue);
        // Confirm is re-enabled for this run. OnClickConfirmItem turns it off after one press, and
        // the mode handlers read this flag to tell a pending confirm.
        pkConfirmItem.interactable = true;
        pkConfirmItem.gameObject.SetActive(false);

        Vector3 vCreatePos = pkSmithArea.transform.position;
        // The effect keeps the forge area's screen position but sits 100 units below the z of the
        // dialog's parent.
        vCreatePos.z = this.transform.parent.position.z - 100.0f;
        pkSmithEffect = TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_CRAFT_SMITH, vCreatePos);
        if (pkSmithEffect != null)
        {
            // A lifetime of 100 outlasts the roughly 13.3 second fill, so Update's DeleteEffect is
            // what ends it.
            pkSmithEffect.SetLifeTime(100.0f);
            GameObject pkEffect = pkSmithEffect.GetEffectObject();
            if (pkEffect != null)
            {
                // The effect is scaled up 50 times and moved to the "Particle" layer with all its
                // children.
                pkEffect.transform.localScale *= 50.0f;
                SPUtil._SetParticleLayer(LayerMask.NameToLayer("Particle"), pkEffect.transform);
            }
        }

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_SMITH");

        pkSmithArea.gameObject.SetActive(true);
    }

    /// <summary>
    /// Orders two table rows by ITEMUNIQUE ascending, in the delegate shape that List.Sort accepts.
    /// </summary>
    private int CompareItemUnique(ITEM_INFO a, ITEM_INFO b)
    {
        return a.ITEMUNIQUE.CompareTo(b.ITEMUNIQUE);
    }

    public void OnClickSelectCraft()
    {
        // A forge waiting for its confirm keeps its mode.
        if (bStartSmith || (pkSmithArea.activeSelf && pkConfirmItem.interactable))
        {
            return;
        }

        // The mode is set before the list is built, because OnClickItemSelection and
        // OnClickSelectItem read it.
        bCraftMode = true;
        SetCraftList();
        if (pkSelectionArea != null)
        {
            pkSelectionArea.SetActive(true);
        }

        if (pkSelectCraft != null)
        {
            // The button stays hidden while the grid is open; OnClickSelectItem shows it again if
            // nothing was picked.
            pkSelectCraft.gameObject.SetActive(false);
        }
    }

    public void OnClickSelectEnchant()
    {
        // A forge waiting for its confirm keeps its mode.
        if (bStartSmith || (pkSmithArea.activeSelf && pkConfirmItem.interactable))
        {
            return;
        }

        bCraftMode = false;
        SetEnchantList();
        if (pkSelectionArea != null)
        {
            pkSelectionArea.SetActive(true);
        }

        if (pkSelectEnchant != null)
        {
            pkSelectEnchant.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Public handler taking the clicked grid cell. It stores the cell's item info in the slot for
    /// the current mode, leaving the other mode's pick unchanged.
    /// </summary>
    public void OnClickItemSelection(UIItemCraftData itemdata)
    {
        if (bStartSmith)
        {
            return;
        }

        if (itemdata == null)
        {
            return;
        }

        if (bCraftMode)
        {
            pkSelectedCraftItem = TSingleton<GkItemManager>.Instance.GetItemInfo(itemdata.GetItemUnique());
        }
        else
        {
            pkSelectedEnchantItem = TSingleton<GkItemManager>.Instance.GetItemInfo(itemdata.GetItemUnique());
        }
        
        if (pkSelectIcon != null)
        {
            // The marker becomes a child of the chosen cell, offset 10 right and 5 down from its
            // anchor.
            pkSelectIcon.transform.SetParent(itemdata.transform, false);
            pkSelectIcon.rectTransform.anchoredPosition = (Vector2.right * 10) + (Vector2.down * 5);
            pkSelectIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the grid. It then fills the current mode's panel if an item was picked, or restores
    /// the mode button if none was.
    /// </summary>
    private void OnClickSelectItem()
    {
        if (bStartSmith)
        {
            return;
        }

        if (bCraftMode)
        {
            if (pkSelectedCraftItem == null)
            {
                pkSelectCraft.gameObject.SetActive(true);
            }
            else
            {
                SetCraftItem();
            }
        }
        else
        {
            if (pkSelectedEnchantItem == null)
            {
                pkSelectEnchant.gameObject.SetActive(true);
            }
            else
            {
                SetEnchantItem();
            }
        }

        // The marker is moved back under the selection area before it is hidden, so it is not
        // destroyed along with a cloned cell in the next ClearItemData.
        pkSelectIcon.transform.SetParent(pkSelectionArea.transform, false);
        pkSelectIcon.gameObject.SetActive(false);

        if (pkSelectionArea != null)
        {
            pkSelectionArea.SetActive(false);
        }
    }

    /// <summary>
    /// Only starts the forge animation; the craft request waits for the confirm button.
    /// </summary>
    private void OnClickStartCraft()
    {
        if (bStartSmith)
        {
            return;
        }

        // A unique id of 0 or less is treated as no selection.
        if (pkSelectedCraftItem == null || pkSelectedCraftItem.GetItemUnique() <= 0)
        {
            return;
        }

        bCraftMode = true;
        bStartSmith = true;
        StartSmith();
    }

    /// <summary>
    /// Sends the craft request for the selected weapon after re-checking the selection and the
    /// character level. It is reached only through OnClickConfirmItem.
    /// </summary>
    private void SendToServerForCraft()
    {
        if (bStartSmith)
        {
            return;
        }

        if (pkSelectedCraftItem == null || pkSelectedCraftItem.GetItemUnique() <= 0)
        {
            return;
        }

        GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkUser == null)
        {
            return;
        }

        if (pkUser.GetCharLevel() < pkSelectedCraftItem.GetMinLevel())
        {
            return;
        }

        SPPacket.SOCKET_WEAPON_CRAFT_REQ kWeaponCraftReq = new SPPacket.SOCKET_WEAPON_CRAFT_REQ();
        kWeaponCraftReq.weapon = pkSelectedCraftItem.GetItemUnique();
        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WEAPON_CRAFT_REQ, kWeaponCraftReq);

        // The forge view closes once the request is sent.
        pkSmithArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Like OnClickStartCraft, but it also needs a valid next item, since StartSmith previews it.
    /// </summary>
    private void OnClickStartEnchant()
    {
        if (bStartSmith)
        {
            return;
        }

        if (pkSelectedEnchantItem == null || pkSelectedEnchantItem.GetItemUnique() <= 0)
        {
            return;
        }

        if(pkNextItemInfo == null || pkNextItemInfo.GetItemUnique() <= 0)
        {
            return;
        }

        bCraftMode = false;
        bStartSmith = true;
        StartSmith();
    }

    /// <summary>
    /// Sends the enchant request after re-checking the selection, the next item, the recipe, the
    /// crystal count and the level. The packet carries only the current weapon's unique id.
    /// </summary>
    private void SendToServerForEnchant()
    {
        if (bStartSmith)
        {
            return;
        }

        if (pkSelectedEnchantItem == null || pkSelectedEnchantItem.GetItemUnique() <= 0)
        {
            return;
        }

        if (pkNextItemInfo == null || pkNextItemInfo.GetItemUnique() <= 0)
        {
            return;
        }

        GkCharUser pkUser = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkUser == null)
        {
            return;
        }

        ITEM_CRAFTINFO pkCraftInfo = TSingleton<GkGameDataManager>.Instance.GetItemCraftInfo(pkSelectedEnchantItem.GetNumParam3().ToString());
        if (pkCraftInfo == null)
        {
            return;
        }

        if (pkUser.GetCrystal() < pkCraftInfo.NEEDCRYSTAL)
        {
            return;
        }
        
        if (pkUser.GetCharLevel() < pkSelectedEnchantItem.GetMinLevel())
        {
            return;
        }

        SPPacket.SOCKET_WEAPON_ENCHANT_REQ kWeaponEnchantReq = new SPPacket.SOCKET_WEAPON_ENCHANT_REQ();
        kWeaponEnchantReq.weapon = pkSelectedEnchantItem.GetItemUnique();
        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WEAPON_ENCHANT_REQ, kWeaponEnchantReq);
        
        pkSmithArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the request for the current mode once the bar is complete.
    /// </summary>
    private void OnClickConfirmItem()
    {
        if (bStartSmith)
        {
            return;
        }

        if (bCraftMode)
        {
            SendToServerForCraft();
        }
        else
        {
            SendToServerForEnchant();
        }
        // Confirm turns off after one press whether or not a request went out; the next StartSmith
        // turns it back on.
        pkConfirmItem.interactable = false;
    }
}
