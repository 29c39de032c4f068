/*
 * Row-level UI components that list dialogs fill in: cash shop packages, cash purchase history,
 * friends, item and weapon shop entries, weapon craft entries and inventory slots. Each class is a
 * MonoBehaviour that a dialog first fills through its Set... method. That method caches the data
 * it was given, and the row's click handlers act on the cached data later. A handler shows a
 * tooltip through GkUIManager, sends a packet through GameProtocol, or looks up its owning dialog
 * by eUIDialogID and hands control to it. Game state is read from TSingleton managers, not passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTec;
using PID = SPPacket.PID;
using GkUIManager = PrivaRa.GkUIManager;
using eUIDialogID = PrivaRa.eUIDialogID;
using eUIButtonEvent = PrivaRa.eUIButtonEvent;

/// <summary>
/// One cash package row. SetCashBuyData caches the package in pkCashInfo for OnClickPay and records
/// the bonus item shown in each icon slot for OnClickItemSelect.
/// </summary>
public class UICashBuyData : MonoBehaviour
{
    public Image pkCashIcon;
    public Text pkCashName;
    /// <summary>
    /// pkBonusItemIcon and pkBonusItemName are parallel arrays indexed by the same slot counter.
    /// pkBonusItemName must be at least as long as pkBonusItemIcon.
    /// </summary>
    public Image[] pkBonusItemIcon;
    public Text[] pkBonusItemName;
    public Text pkPayPrice;
    public Button pkPayButton;

    private CASHSHOP_INFO pkCashInfo = null;
    /// <summary>
    /// Holds the item unique shown in each bonus icon slot, by the same index as pkBonusItemIcon.
    /// An entry is written only when a slot is filled, so 0 means no item has been placed there.
    /// </summary>
    private int[] nBonusItemUnique = new int[3];

    void Start()
    {
        if (pkPayButton != null)
        {
            // The listener is added only when a button is assigned, so a row prefab without a pay
            // button still starts.
            pkPayButton.onClick.AddListener(() => { this.OnClickPay(); });
        }
    }

    /// <summary>
    /// Base cash is CASHPRICE times basenum, and anything in CASHNUM above that is bonus. For
    /// example, CASHPRICE 5, basenum 100 and CASHNUM 600 give base 500 and bonus 100, and the name
    /// ends in "(500+100)". A non-empty price string is shown verbatim; otherwise CASHPRICE is
    /// formatted as dollars. price must not be null because its Length is read.
    /// </summary>
    public void SetCashBuyData(CASHSHOP_INFO cashinfo, int basenum, string cashname, string price)
    {
        if (cashinfo == null) return;
        GkCharUser myusr = TSingleton<GkCharManager>.Instance.GetMyChar();
        // Returns before pkCashInfo is set, so without a character the row keeps whatever package
        // it held before.
        if (myusr == null) { return; }

        pkCashInfo = cashinfo;
        int basecash = cashinfo.CASHPRICE * basenum;
        int bonuscash = cashinfo.CASHNUM - basecash;
        pkCashIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(cashinfo.CASHICON);
        string cashnameex = string.Format("<b>{0}\r\nX {1}</b>", cashname, cashinfo.CASHNUM);
        if (bonuscash > 0)
        {
            cashnameex += string.Format("\r\n({0:n0}<color=yellow>+{1:n0}</color>)", basecash, bonuscash);
        }
        pkCashName.text = cashnameex;
        // The level gate applies only when the cash-open-all mode is off. A character below
        // NEEDLEVEL sees "Need Lv.N" instead of a price, and the pay button is disabled.
        if (TSingleton<GameClient>.Instance.GetOPModeCashOpenAll() == false)
        {
            if (myusr.GetCharLevel() < cashinfo.NEEDLEVEL)
            {
                pkPayPrice.text = string.Format("Need Lv.{0}", cashinfo.NEEDLEVEL);
                pkPayButton.interactable = false;
            }
            else
            {
                if (price.Length > 0) { pkPayPrice.text = price; }
                else { pkPayPrice.text = string.Format("$ {0:n2}", cashinfo.CASHPRICE); }
                pkPayButton.interactable = true;
            }
        }
        else
        {
            if (price.Length > 0) { pkPayPrice.text = price; }
            else { pkPayPrice.text = string.Format("$ {0:n2}", cashinfo.CASHPRICE); }
            pkPayButton.interactable = true;
        }

        // nEnableCount packs the shown bonuses into the leading slots. Entries with a zero item, a
        // zero count or an unknown item are skipped without leaving gaps. For example, BONUSITEM
        // {0, 7, 9} with non-zero counts fills slots 0 and 1. BONUSNUM must be at least as long as
        // BONUSITEM.
        int nEnableCount = 0;
        for (int i = 0; i < cashinfo.BONUSITEM.Length; ++i)
        {
            if (cashinfo.BONUSITEM[i] == 0 || cashinfo.BONUSNUM[i] == 0) { continue; }
            GkItemInfo item = TSingleton<GkItemManager>.Instance.GetItemInfo(cashinfo.BONUSITEM[i]);
            if (item == null) { continue; }
            pkBonusItemIcon[nEnableCount].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(cashinfo.BONUSITEM[i]);
            pkBonusItemIcon[nEnableCount].gameObject.SetActive(true);
            pkBonusItemName[nEnableCount].gameObject.SetActive(true);
            pkBonusItemName[nEnableCount].text = string.Format("{0} Lv{1} (X{2})", TSingleton<GkTextManager>.Instance.GetTextFromItem(item.GetItemName()), item.GetItemLevel(), cashinfo.BONUSNUM[i]);
            nBonusItemUnique[nEnableCount] = cashinfo.BONUSITEM[i];
            ++nEnableCount;
            // Stops once every icon slot is filled, so extra bonus entries are not shown.
            if (nEnableCount >= pkBonusItemIcon.Length) { break; }
        }
        // Slots past the last filled one are hidden, so bonuses from a previously shown package
        // disappear.
        if (nEnableCount < pkBonusItemIcon.Length)
        {
            for (int i = nEnableCount; i < pkBonusItemIcon.Length; ++i)
            {
                pkBonusItemIcon[i].gameObject.SetActive(false);
                pkBonusItemName[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// iconindex selects a bonus slot. The tooltip is anchored at that icon's world position and
    /// attributed to the cash shop dialog.
    /// </summary>
    public void OnClickItemSelect(int iconindex)
    {
        if (iconindex < 0 || iconindex >= pkBonusItemIcon.Length) { return; }
        if (nBonusItemUnique[iconindex] == 0) { return; }
        Vector2 pos = Vector2.zero;
        pos.x = pkBonusItemIcon[iconindex].transform.position.x;
        pos.y = pkBonusItemIcon[iconindex].transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(nBonusItemUnique[iconindex], pos, eUIDialogID.UID_CASHSHOP_DLG);
    }

    /// <summary>
    /// Unless cash-open-all is on, this requires the cash shop to be open, or it shows the
    /// "cashclose" notice. It also requires the character to exist and meet NEEDLEVEL. It then only
    /// sends SOCKET_CASH_CHECK_REQ with the package's CASHINDEX and changes no UI itself.
    /// </summary>
    public void OnClickPay()
    {
        if (pkCashInfo == null) { return; }
        if (TSingleton<GameClient>.Instance.GetOPModeCashOpenAll() == false)
        {
            if (TSingleton<GameClient>.Instance.GetOPModeCashShop() == false)
            {
                string strClose = TSingleton<GkTextManager>.Instance.GetTextFromUI("cashclose");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(strClose);
                return;
            }
            GkCharUser myusr = TSingleton<GkCharManager>.Instance.GetMyChar();
            if (myusr == null) { return; }
            // The level check runs here again and silently, regardless of the pay button's
            // interactable state.
            if (myusr.GetCharLevel() < pkCashInfo.NEEDLEVEL) { return; }
        }
        SPPacket.SOCKET_CASH_CHECK_REQ pkPacket = new SPPacket.SOCKET_CASH_CHECK_REQ();
        pkPacket.cashid = pkCashInfo.CASHINDEX;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CASH_CHECK_REQ, pkPacket);
    }
}

/// <summary>
/// One line of the cash purchase history, coloured by the caller.
/// </summary>
public class UICashHistoryData : MonoBehaviour
{
    public Text pkPurchaseInfo;

    /// <summary>
    /// Splits the amount into base and bonus the same way as UICashBuyData. A zero bonus drops the
    /// "(+n)" part. For example, base 500 and bonus 100 read "date - name X 500 (+100) at store".
    /// paydate is converted to double for SPUtil.GetDateTimeString.
    /// </summary>
    public void SetCashHistoryData(CASHSHOP_INFO cashinfo, long paydate, int basenum, string cashname, string storename, Color textcolor)
    {
        if (cashinfo == null) { return; }
        int basecash = cashinfo.CASHPRICE * basenum;
        int bonuscash = cashinfo.CASHNUM - basecash;
        string strInfo = string.Empty;
        if (bonuscash == 0)
        {
            strInfo = string.Format("{0} - {1} X {2:n0} at {3}",
                SPUtil.GetDateTimeString((double)paydate), cashname, basecash, storename);
        }
        else
        {
            strInfo = string.Format("{0} - {1} X {2:n0} (+{3:n0}) at {4}",
                SPUtil.GetDateTimeString((double)paydate), cashname, basecash, bonuscash, storename);
        }
        pkPurchaseInfo.text = strInfo;
        pkPurchaseInfo.color = textcolor;
    }
}

/// <summary>
/// One friend row. SetFriendData caches the friend and the friend's vocation grade and level, which
/// IsUsableFriendLevel compares against the player's fight level.
/// </summary>
public class UIFriendData : MonoBehaviour
{
    public Image pkFriendBG;
    public Image pkCharNational;
    public Image pkCharRace;
    public Image pkCharVocation;
    public Image pkWeapon;
    public Text pkCharName;
    public Toggle pkUseBattle;
    public Text pkNeedLevel;
    public Button pkExpReward;
    public Button pkDelFriend;

    private GkCharFriendInfo pkFriendInfo;
    /// <summary>
    /// nFriendGrade is the GRADE of the friend's vocation, and nFriendLevel is the friend's
    /// character level. Both are set only in SetFriendData.
    /// </summary>
    private int nFriendGrade;
    private int nFriendLevel;

    void Start()
    {
        // These listeners are added without null checks, so all three controls must be assigned on
        // the prefab.
        pkUseBattle.onValueChanged.AddListener((b) => { this.OnClickUseFriend(b); });
        pkExpReward.onClick.AddListener(() => { this.OnClickExpReward(); });
        pkDelFriend.onClick.AddListener(() => { this.OnClickDeleteFriend(); });
    }

    /// <summary>
    /// usefid is the friend ID currently selected for battle, and the toggle is turned on only for
    /// the matching row.
    /// </summary>
    public void SetFriendData(GkCharFriendInfo pkData, long usefid)
    {
        if (pkData == null) { return; }
        GkCharUser myusr = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (myusr == null) { return; }
        // The friend is cached before the vocation lookup, so an early return below still leaves
        // this friend in place for the click handlers.
        pkFriendInfo = pkData;

        CHAR_VOCATIONINFO vocInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(pkFriendInfo.m_kMakeInfo.CharVocation);
        if (vocInfo == null) { return; }
        nFriendGrade = vocInfo.GRADE;
        nFriendLevel = pkFriendInfo.m_kMakeInfo.CharLevel;

        pkCharNational.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(pkFriendInfo.m_kMakeInfo.CharCountry);
        pkCharRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkFriendInfo.m_kMakeInfo.CharRace);
        pkCharVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkFriendInfo.m_kMakeInfo.CharVocation);
        // A weapon ID above 0 gets its item icon, plus a grade overlay when the item is a weapon.
        // Otherwise the "emptyweapon" placeholder is shown.
        if(pkFriendInfo.m_nWeapon > 0) 
        {
            pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(pkFriendInfo.m_nWeapon);
            GkItemInfo item = TSingleton<GkItemManager>.Instance.GetItemInfo(pkFriendInfo.m_nWeapon);
            if (item != null)
            {
                if (item.IsItemATB(ITEMATB.WEAPON) == true)
                {
                    TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkWeapon.gameObject, item.GetItemLevel());
                }
            }
        }
        else { pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("emptyweapon"); }
        // The fee uses the player's combined level, character level plus vocation grade times 127;
        // level 50 at grade 2 passes 304. The displayed percentage adds 20 to the returned fee.
        int feeval = pkFriendInfo.GetExpFee(myusr.GetCharLevel() + myusr.GetVocGrade() * 127);
        string strFriend = string.Format("{0} Lv.{1} [Fee:{2}%]\r\n<color=#7098DAFF>Contribution :</color> <color=yellow>{3}</color>", pkFriendInfo.m_kMakeInfo.CharName, pkFriendInfo.m_kMakeInfo.CharLevel, (feeval + 20), pkFriendInfo.m_nTotalExp);
        pkCharName.text = strFriend;
        if (pkFriendInfo.m_nFriendID == usefid) { pkUseBattle.isOn = true; }
        else { pkUseBattle.isOn = false; }
        // Battle use needs both the friend and the player at level 21 or above.
        bool bLevelOkay = ((pkFriendInfo.m_kMakeInfo.CharLevel >= 21) && (myusr.GetCharLevel() >= 21)) ? true : false;
        bool bFightPowerOkay = IsUsableFriendLevel(myusr.GetFightLevelBase());
        pkUseBattle.interactable = !((bLevelOkay == false) || (bFightPowerOkay == false));
        // A level failure takes precedence, showing the white "Need Lv.21" label. Otherwise a
        // fight-power failure shows a red "Too High".
        if (bLevelOkay == false)
        {
            pkNeedLevel.text = string.Format("Need\r\nLv.{0}", 21);
            pkNeedLevel.color = Color.white;
            pkNeedLevel.gameObject.SetActive(true);
        }
        else if (bFightPowerOkay == false)
        {
            pkNeedLevel.text = "Too\r\nHigh";
            pkNeedLevel.color = Color.red;
            pkNeedLevel.gameObject.SetActive(true);
        }
        else { pkNeedLevel.gameObject.SetActive(false); }
        // The reward button is enabled with a black label only while m_nExpReward is above 0.
        // Otherwise it is disabled and greyed.
        if (pkFriendInfo.m_nExpReward > 0)
        {
            pkExpReward.interactable = true;
            Text pkRewardButtonLabel = pkExpReward.GetComponentInChildren<Text>();
            if (pkRewardButtonLabel != null) { pkRewardButtonLabel.color = Color.black; }
        }
        else
        {
            pkExpReward.interactable = false;
            Text pkRewardButtonLabel = pkExpReward.GetComponentInChildren<Text>();
            if (pkRewardButtonLabel != null) { pkRewardButtonLabel.color = Color.gray; }
        }
        RefreshBattleUse();
    }

    /// <summary>
    /// Returns this friend's ID when the toggle is on and the friend is still usable, and 0 in
    /// every other case. If the player's fight level no longer qualifies while the toggle is on, it
    /// turns the toggle off, tells the friend dialog and clears the manager's use-friend ID to 0.
    /// Setting Toggle.isOn raises onValueChanged, so OnClickUseFriend also runs.
    /// </summary>
    public long RefreshBattleUse()
    {
        if (pkFriendInfo == null) { return 0; }
        // Friends below level 21 return before pkFriendBG is touched.
        if (pkFriendInfo.m_kMakeInfo.CharLevel < 21) { return 0; }
        GkCharUser myusr = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (myusr == null) { return 0; }
        if (IsUsableFriendLevel(myusr.GetFightLevelBase()) == false) 
        {
            if (pkUseBattle.isOn == true)
            {
                pkUseBattle.isOn = false;
                FriendInfoDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FRIENDINFO_DLG) as FriendInfoDlg;
                if (pkDlg != null) { pkDlg.SetChangeUseFriend(); }
                TSingleton<GkCharManager>.Instance.SetUseFriendID(0);
            }
            return 0;
        }
        // The background highlights the row whose toggle is on.
        pkFriendBG.gameObject.SetActive(pkUseBattle.isOn);
        if (pkUseBattle.isOn == true) { return pkFriendInfo.m_nFriendID; }
        return 0;
    }

    public void OnClickItemSelect()
    {
        if (pkFriendInfo == null) { return; }
        Vector2 pos = Vector2.zero;
        pos.x = pkWeapon.transform.position.x;
        pos.y = pkWeapon.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(pkFriendInfo.m_nWeapon, pos, eUIDialogID.UID_FRIENDINFO_DLG);
    }

    /// <summary>
    /// The friend's value is grade times 100 plus level rounded down to tens. It is usable when the
    /// player's fight level plus 120 is strictly greater. For example, grade 2 and level 57 give
    /// 250, so fight level 131 qualifies and 130 does not.
    /// </summary>
    private bool IsUsableFriendLevel(int myFightLevel)
    {
        int friendLevel = nFriendGrade * 100 + (nFriendLevel / 10) * 10;
        return (myFightLevel + 120) > friendLevel;
    }

    /// <summary>
    /// Runs on every toggle change, whether on or off and whether by the user or by code. After the
    /// level-21 and fight-power checks it leaves the actual switch to the friend dialog's
    /// SetChangeUseFriend.
    /// </summary>
    private void OnClickUseFriend(bool bChecked)
    {
        if (pkFriendInfo == null) { return; }
        GkCharUser myusr = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (myusr == null) { return; }
        if ((myusr.GetCharLevel() < 21) || (pkFriendInfo.m_kMakeInfo.CharLevel < 21))
        {
            // The "availlevel" text is a format string whose {0} is filled with 21.
            string strLevel = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("availlevel"), 21);
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strLevel);
            return;
        }
        if (IsUsableFriendLevel(myusr.GetFightLevelBase()) == false)
        {
            string strFightPower = TSingleton<GkTextManager>.Instance.GetTextFromUI("toohigh");
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strFightPower);
            return;
        }
        FriendInfoDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FRIENDINFO_DLG) as FriendInfoDlg;
        if (pkDlg != null) { pkDlg.SetChangeUseFriend(); }
    }

    /// <summary>
    /// Sends a reward request for this friend's ID, which must be positive. The button is disabled
    /// at once, so repeated clicks send nothing until SetFriendData enables it again.
    /// </summary>
    private void OnClickExpReward()
    {
        if (pkFriendInfo == null) { return; }
        if (pkFriendInfo.m_nFriendID <= 0) { return; }
        SPPacket.SOCKET_FRIEND_REWARD_REQ pkPacket = new SPPacket.SOCKET_FRIEND_REWARD_REQ();
        pkPacket.fid = pkFriendInfo.m_nFriendID;
        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_FRIEND_REWARD_REQ, pkPacket);
        pkExpReward.interactable = false;
    }

    /// <summary>
    /// Deletion is not done here. It opens a confirmation box with the "delfriend" text formatted
    /// with the friend's name, and passes the friend ID as a string with UIBTNEVENT_DELETEFRIEND
    /// for the box's handler.
    /// </summary>
    private void OnClickDeleteFriend()
    {
        if (pkFriendInfo == null) { return; }
        string strNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("delfriend"), 
            pkFriendInfo.m_kMakeInfo.CharName);
        TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(strNotice, pkFriendInfo.m_nFriendID.ToString(), eUIButtonEvent.UIBTNEVENT_DELETEFRIEND);
    }
}

/// <summary>
/// One entry in the item or weapon shop. The cached ITEM_INFO decides which dialog receives the
/// tooltip and buy clicks.
/// </summary>
public class UIItemBuyData : MonoBehaviour
{
    public Image pkItemIcon;
    public Text pkItemName;
    public Text pkPriceGold;
    public Button pkBuyItem;
    public Image pkRemovePrice;

    ITEM_INFO pkItemInfo;

    public UIItemBuyData()
    {
        pkItemInfo = null;
    }

    /// <summary>
    /// enable decides whether the buy button is visible, but only for weapons, through
    /// ChangeNameColor. pricedc shows half the price above the full price, with the pkRemovePrice
    /// overlay and a smaller font. Integer division makes 1,001 show as 500 over 1,001.
    /// </summary>
    public void SetItemBuyData(ITEM_INFO iteminfo, bool enable, bool pricedc)
    {
        if (iteminfo == null) { return; }
        pkItemInfo = iteminfo;
        pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.ICONNAME);
        pkItemName.text = string.Format("{0} Lv.{1}", TSingleton<GkTextManager>.Instance.GetTextFromItem(iteminfo.ITEMNAME), iteminfo.ITEMLEVEL);
        if (pricedc == false)
        {
            pkPriceGold.text = string.Format("{0:n0}", iteminfo.BUYPRICE);
            pkPriceGold.fontSize = 22;
            pkRemovePrice.gameObject.SetActive(false);
        }
        else
        {
            pkPriceGold.text = string.Format("{0:n0}\r\n{1:n0}", (iteminfo.BUYPRICE / 2), iteminfo.BUYPRICE);
            pkPriceGold.fontSize = 18;
            pkRemovePrice.gameObject.SetActive(true);
        }
        if (pkItemInfo.IsATB(ITEMATB.WEAPON) == true)
        {
            TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkItemIcon.gameObject, pkItemInfo.ITEMLEVEL);
        }
        ChangeNameColor(enable);
    }

    /// <summary>
    /// Only weapons are affected. The name colour follows ITEMLEVEL matched against the GRADE
    /// values, and any other level stays white. Non-weapon items change neither colour nor buy
    /// button visibility.
    /// </summary>
    public void ChangeNameColor(bool enable)
    {
        if( pkItemInfo == null ) { return; }
        if (pkItemInfo.IsATB(ITEMATB.WEAPON) == true)
        {
            Color itemColor = Color.white;
            switch (pkItemInfo.ITEMLEVEL)
            {
                case (int)GRADE.GRADE_BLUE:
                    itemColor = SPUtil.GetColorFromName("brown");
                    break;
                case (int)GRADE.GRADE_RED:
                    itemColor = Color.green;
                    break;
                case (int)GRADE.GRADE_SILVER:
                    itemColor = Color.yellow;
                    break;
                case (int)GRADE.GRADE_GOLD:
                    itemColor = Color.white;
                    break;
                case (int)GRADE.GRADE_PLATINUM:
                    itemColor = Color.blue;
                    break;
            }
            pkItemName.color = itemColor;
            pkBuyItem.gameObject.SetActive(enable);
        }
    }
    
    /// <summary>
    /// Relies on SetItemBuyData having cached pkItemInfo. Weapon items open the tooltip under the
    /// weapon shop dialog, and all other items under the item shop dialog.
    /// </summary>
    public void OnClickItemSelect()
    {
        eUIDialogID dlgId = eUIDialogID.UID_ITEMSHOP_DLG;
        if (pkItemInfo.ITEMTYPE == (int)ITEMTYPE.WEAPON)
        {
            dlgId = eUIDialogID.UID_WEAPONSHOP_DLG;
        }
        Vector2 pos = Vector2.zero;
        pos.x = pkItemIcon.transform.position.x;
        pos.y = pkItemIcon.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(pkItemInfo.ITEMUNIQUE, pos, dlgId);
    }

    /// <summary>
    /// Hands the cached item to the shop dialog matching its type. Nothing happens if that dialog
    /// is not found as the expected class.
    /// </summary>
    public void OnClickBuySelect()
    {
        if (pkItemInfo.ITEMTYPE == (int)ITEMTYPE.WEAPON)
        {
            WeaponShopDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_WEAPONSHOP_DLG) as WeaponShopDlg;
            if (pkDlg == null) { return; }
            pkDlg.OnClickBuySelection(pkItemInfo);
        }
        else
        {
            ItemShopDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMSHOP_DLG) as ItemShopDlg;
            if (pkDlg == null) { return; }
            pkDlg.OnClickBuySelection(pkItemInfo);
        }
    }
}

/// <summary>
/// One entry in the weapon craft list. The dialog receives the row itself and reads the item back
/// through GetItemUnique.
/// </summary>
public class UIItemCraftData : MonoBehaviour
{
    public Image pkItemIcon;
    public Text pkItemName;
    private int nItemUnique = 0;

    public UIItemCraftData()
    {
        nItemUnique = 0;
    }

    /// <summary>
    /// The unique is stored before the lookup, so GetItemUnique returns it even when the item info
    /// is missing and the icon is left unset. Only the part of ITEMNAME before the first space is
    /// used as the text key.
    /// </summary>
    public void SetItemCraftData(ITEM_INFO iteminfo)
    {
        nItemUnique = iteminfo.ITEMUNIQUE;
        GkItemInfo item = TSingleton<GkItemManager>.Instance.GetItemInfo(nItemUnique);
        if(item == null){ return; }
        pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.ICONNAME);
        if (item.IsItemATB(ITEMATB.WEAPON) == true)
        {
            TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkItemIcon.gameObject, item.GetItemLevel());
        }
        string[] tokens = iteminfo.ITEMNAME.Split(' ');
        pkItemName.text = TSingleton<GkTextManager>.Instance.GetTextFromItem(tokens[0]);
    }

    public int GetItemUnique() { return nItemUnique; }

    public void OnClickSelected()
    {
        WeaponCraftDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_WEAPONCRAFT_DLG) as WeaponCraftDlg;
        if (pkDlg == null) { return; }
        pkDlg.OnClickItemSelection(this);
    }
}

/// <summary>
/// One inventory-style slot with three modes. Live slot data is clickable, a plain item display is
/// not, and an empty slot is not clickable either.
/// </summary>
public class UIItemSlot : MonoBehaviour
{
    public Image pkItemIcon;
    public Text pkItemLevel;
    public Text pkItemNum;

    private GkItemSlotData pkSlotData;
    /// <summary>
    /// Gates OnClickSelected. It is true only after SetItemSlotData or SetEnableClick(true).
    /// </summary>
    private bool bEnableClick;

    public UIItemSlot()
    {
    }

    /// <summary>
    /// datainfo and its pkItemInfo must be non-null. Weapons get a grade overlay and no level text.
    /// Other items show "LvN" when the level is above 0, or an empty but active label otherwise.
    /// </summary>
    public void SetItemSlotData(GkItemSlotData datainfo)
    {
        pkSlotData = datainfo;
        pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkSlotData.pkItemInfo.GetIconName());
        pkItemNum.text = pkSlotData.kItemData.nItemNum.ToString();
        if (pkSlotData.pkItemInfo.IsItemATB(ITEMATB.WEAPON) == true)
        {
            TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkItemIcon.gameObject, pkSlotData.pkItemInfo.GetItemLevel());
            pkItemLevel.gameObject.SetActive(false);
        }
        else
        {
            string strLevel = string.Empty;
            if (pkSlotData.pkItemInfo.GetItemLevel() > 0)
            {
                strLevel = string.Format("Lv{0}", pkSlotData.pkItemInfo.GetItemLevel());
            }
            pkItemLevel.text = strLevel;
            pkItemLevel.gameObject.SetActive(true);
        }
        pkItemIcon.gameObject.SetActive(true);
        pkItemNum.gameObject.SetActive(true);
        bEnableClick = true;
    }

    /// <summary>
    /// A null item shows the "soulstone" icon and hides count and level, leaving the icon's active
    /// state as it was. Neither branch touches pkSlotData, and clicks are disabled.
    /// </summary>
    public void SetItemInfoData(GkItemInfo iteminfo)
    {
        if (iteminfo == null) 
        {
            pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("soulstone");
            pkItemNum.gameObject.SetActive(false);
            pkItemLevel.gameObject.SetActive(false);
        }
        else
        {
            pkItemIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(iteminfo.GetIconName());
            pkItemIcon.gameObject.SetActive(true);
            pkItemNum.gameObject.SetActive(false);
            if (iteminfo.IsItemATB(ITEMATB.WEAPON) == true)
            {
                TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkItemIcon.gameObject, iteminfo.GetItemLevel());
                pkItemLevel.gameObject.SetActive(false);
            }
            else
            {
                string strLevel = string.Empty;
                if (iteminfo.GetItemLevel() > 0)
                {
                    strLevel = string.Format("Lv{0}", iteminfo.GetItemLevel());
                }
                pkItemLevel.text = strLevel;
                pkItemLevel.gameObject.SetActive(true);
            }
        }
        bEnableClick = false;
    }

    /// <summary>
    /// Clearing pkSlotData makes GetItemSlotData return null and GetItemUnique and GetItemFunc
    /// return 0.
    /// </summary>
    public void SetEmptySlotData()
    {
        pkSlotData = null;
        pkItemIcon.gameObject.SetActive(false);
        pkItemNum.gameObject.SetActive(false);
        pkItemLevel.gameObject.SetActive(false);
        bEnableClick = false;
    }

    public GkItemSlotData GetItemSlotData() 
    {
        return pkSlotData;
    }

    public int GetItemUnique()
    { 
        if(pkSlotData == null) { return 0; } 
        return pkSlotData.kItemData.nItemUnique;
    }

    public int GetItemFunc()
    {
        if (pkSlotData == null || pkSlotData.pkItemInfo == null) { return 0; } 
        return pkSlotData.pkItemInfo.GetItemFunc();
    }

    public void SetEnableClick(bool canclick) { bEnableClick = canclick; }

    /// <summary>
    /// Fades over one second of scaled time and changes only RGB, since useAlpha is false.
    /// </summary>
    public void SetIconColor(Color iconcolor) { pkItemIcon.CrossFadeColor(iconcolor, 1.0f, false, false); }

    /// <summary>
    /// Passes the whole slot data to the tooltip, not just the unique, under the inventory dialog.
    /// </summary>
    public void OnClickSelected()
    {
        if (bEnableClick == false) { return; }
        Vector2 pos = Vector2.zero;
        pos.x = pkItemIcon.transform.position.x;
        pos.y = pkItemIcon.transform.position.y;
        TSingleton<GkUIManager>.Instance.ShowItemTooltip(pkSlotData, pos, eUIDialogID.UID_INVENTORY_DLG);
    }
}
