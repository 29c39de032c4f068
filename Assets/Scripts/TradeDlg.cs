/*
 * Two row widgets for an item trade list. UITradeListData shows another seller's listing and lets
 * the user buy it. UITradeMyData shows one of the user's own slots as empty, open, expired or
 * sold. SetTradeData fills a row and keeps the GkTradeInfo, and later clicks read that stored
 * record. A click opens a message box with a callback, and on OK the callback closes the box and
 * sends a buy or take request carrying only the trade ID.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;
using GAME;
using SPPacket;
using static SPPacket.PID;

/*
-----------------------------------------------------------------------------
UITradeListData
-----------------------------------------------------------------------------
*/
public class UITradeListData : MonoBehaviour
{
    public Image? pkItemIcon;
    public Text? pkItemName;
    public Text? pkTradePrice;
    public Text? pkCloseDate;
    public Button? pkBuyItem;

    /// <summary>
    /// Null until SetTradeData runs; GetTradeID reports 0 in that case, and the click handlers
    /// assume it is set.
    /// </summary>
    private GkTradeInfo? pkTradeInfo;

	/*
	-----------------------------------------------------------------------------
	MonoBehaviour CallBack Function
	-----------------------------------------------------------------------------
	*/
    // Use this for initialization
    void Start()
    {
        // The button field is dereferenced without a check, so it has to be assigned before Start
        // runs.
        pkBuyItem!.onClick.AddListener(OnClickBuyItem);
    }

	/*
	-----------------------------------------------------------------------------
	Public UpdateFunctions
	-----------------------------------------------------------------------------
	*/
	public long GetTradeID()
	{
		if (pkTradeInfo == null)
			return 0;

		return pkTradeInfo.nTradeID;
	}

	public void SetTradeData(GkTradeInfo datainfo)
	{
		// The record is stored before the item lookup, so even if the lookup fails below, a buy
		// click still targets this trade while the labels keep their old text.
		this.pkTradeInfo = datainfo;

		GkItemInfo? a = TSingleton<GkItemManager>.Instance.GetItemInfo(pkTradeInfo.nItemUnique);
		if (a == null) return;

		this.pkItemIcon!.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(a.GetIconName());

		// Item level 3 and count 5 produce "<name> Lv3 ( x 5 )".
		this.pkItemName!.text = string.Format("{0} Lv{1} ( x {2} )",
			TSingleton<GkTextManager>.Instance.GetTextFromItem(a.GetItemName()),
			a.GetItemLevel(),
			pkTradeInfo.nItemNum);

		// "n0" groups thousands with no decimals under the current culture, so 1234567 shows as
		// "1,234,567".
		this.pkTradePrice!.text = string.Format("{0:n0}", pkTradeInfo.nPrice);

		// Remaining seconds until close are formatted as-is; this row does not check for an
		// expired listing.
		double remain = SPUtil.GetRemainSeconds(pkTradeInfo.nCloseDate);
		this.pkCloseDate!.text = string.Format("{0}: {1}",
			TSingleton<GkTextManager>.Instance.GetTextFromSystem("closetime"),
			SPUtil.GetTimeStringForDate(remain));
	}

	public void OnClickItemSelect()
	{
		// Only the icon's world x and y are kept, and the tooltip is anchored there.
		Vector2 pos = Vector2.zero;
		pos.x = pkItemIcon!.transform.position.x;
		pos.y = pkItemIcon!.transform.position.y;

		// Throws if clicked before SetTradeData has stored a record.
		TSingleton<GkUIManager>.Instance.ShowItemTooltip(pkTradeInfo!.nItemUnique, pos, eUIDialogID.UID_ITEMTRADE_DLG);
	}

	/*
	-----------------------------------------------------------------------------
	Private UpdateFunctions
	-----------------------------------------------------------------------------
	*/
	private void OnClickBuyItem()
	{
		// Stays 0 when no local character exists, so any positive price fails the check below.
		int mygold = 0;
		GkCharUser? pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (pkMyChar != null)
			mygold = pkMyChar.GetGoldcoin();

		// With 900 gold and a price of 1000, the user gets a notice and an error sound and no
		// dialog opens; gold equal to the price passes.
		if (mygold < pkTradeInfo!.nPrice)
		{
			string sNotice = TSingleton<GkTextManager>.Instance.GetTextFromUI("goldalert");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(sNotice);

			TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ERROR");
			return;
		}

		// The localized template receives the price as {0} and the displayed item label as {1}, so
		// SetTradeData must have filled pkItemName first.
		string sMessage = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("tradebuy"),
			pkTradeInfo.nPrice,
			pkItemName!.text);

		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(sMessage, new ButtonActionEvent(CallBackBuyItem), string.Empty);
	}

	private void CallBackBuyItem(object? sender, eUIButtonEvent eEvent, string param)
	{
		// The box closes on every button event, but only OK sends the request.
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		switch (eEvent)
		{
			case eUIButtonEvent.UIBTNEVENT_OK:
				{
					SOCKET_ITEMTRADE_BUY_REQ kNetPacket = new SOCKET_ITEMTRADE_BUY_REQ();
					kNetPacket.tid = pkTradeInfo!.nTradeID;

					TSingleton<GameProtocol>.Instance.SendPacket(eSOCKET_PacketID.SOCKET_ITEMTRADE_BUY_REQ, kNetPacket);
				}
				break;
			default:
				break;
		}
	}
}



/*
-----------------------------------------------------------------------------
UITradeMyData
-----------------------------------------------------------------------------
*/
public class UITradeMyData : MonoBehaviour
{
	public Image? pkItemIcon;
    public Text? pkItemName;
    public Text? pkTradePrice;
    public Text? pkCloseDate;

    /// <summary>
    /// Cancel and take share one handler; SetTradeData shows only one of them, depending on whether
    /// the listing sold.
    /// </summary>
    public Button? pkCancelTrade;
	public Button? pkTakeTrade;
	public Button? pkRegistTrade;

	private GkTradeInfo? pkTradeInfo;

	/*
	-----------------------------------------------------------------------------
	MonoBehaviour CallBack Function
	-----------------------------------------------------------------------------
	*/
	// Use this for initialization
	void Start()
	{
        // Both buttons route here, and OnClickConfirmTrade decides between cancel and take by
        // nBuyPrice.
        pkCancelTrade!.onClick.AddListener(OnClickConfirmTrade);
        pkTakeTrade!.onClick.AddListener(OnClickConfirmTrade);
        pkRegistTrade!.onClick.AddListener(OnClickRegistTrade);
	}

	/*
	-----------------------------------------------------------------------------
	Public UpdateFunctions
	-----------------------------------------------------------------------------
	*/
	public void SetTradeData(GkTradeInfo datainfo)
	{
		this.pkTradeInfo = datainfo;

		// A missing item returns before any visibility change, so the widgets keep whatever state
		// they had.
		GkItemInfo? a = TSingleton<GkItemManager>.Instance.GetItemInfo(pkTradeInfo.nItemUnique);
		if (a == null) return;

		this.pkItemIcon!.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(a.GetIconName());

		this.pkItemName!.text = string.Format("{0} Lv{1} ( x {2} )",
			TSingleton<GkTextManager>.Instance.GetTextFromItem(a.GetItemName()),
			a.GetItemLevel(),
			pkTradeInfo.nItemNum);

		this.pkTradePrice!.text = string.Format("{0}: {1:n0}",
			TSingleton<GkTextManager>.Instance.GetTextFromSystem("sellprice"),
			pkTradeInfo.nPrice);

		// A positive buy price marks the listing as sold: a green "sold" label, the take button
		// shown and cancel hidden.
		if (pkTradeInfo.nBuyPrice > 0)
		{
			this.pkCloseDate!.color = Color.green;
			this.pkCloseDate!.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("sold");

			this.pkCancelTrade!.gameObject.SetActive(false);
			this.pkTakeTrade!.gameObject.SetActive(true);
		}
		else
		{
			double remain = SPUtil.GetRemainSeconds(pkTradeInfo.nCloseDate);
			// An unsold listing past its close time shows "finished" in gray; in both unsold cases
			// cancel stays available.
			if (remain <= 0)
			{
				this.pkCloseDate!.color = Color.gray;
				this.pkCloseDate!.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("finished");
			}
			else
			{
				this.pkCloseDate!.text = string.Format("{0}: {1}",
				TSingleton<GkTextManager>.Instance.GetTextFromSystem("closetime"),
				SPUtil.GetTimeStringForDate(remain));
			}

			this.pkCancelTrade!.gameObject.SetActive(true);
			this.pkTakeTrade!.gameObject.SetActive(false);
		}

		// This undoes SetEmptyTrade: the display widgets come back and the register button goes
		// away.
		this.pkItemIcon!.gameObject.SetActive(true);
		this.pkItemName!.gameObject.SetActive(true);
		this.pkTradePrice!.gameObject.SetActive(true);
		this.pkCloseDate!.gameObject.SetActive(true);

		this.pkRegistTrade!.gameObject.SetActive(false);

	}

	/// <summary>
	/// Shows only the register button; pkTradeInfo keeps its previous record, but the buttons that
	/// use it are hidden.
	/// </summary>
	public void SetEmptyTrade()
	{
		this.pkItemIcon!.gameObject.SetActive(false);
		this.pkItemName!.gameObject.SetActive(false);
		this.pkTradePrice!.gameObject.SetActive(false);
		this.pkCloseDate!.gameObject.SetActive(false);
		this.pkCancelTrade!.gameObject.SetActive(false);
		this.pkTakeTrade!.gameObject.SetActive(false);

		this.pkRegistTrade!.gameObject.SetActive(true);
	}

	private void OnClickConfirmTrade()
	{
		if (pkTradeInfo == null)
			return;

		// An unsold slot asks to cancel; a sold one asks to take and fills the template with the
		// buy price.
		if (pkTradeInfo.nBuyPrice <= 0)
		{
			string sMessage = TSingleton<GkTextManager>.Instance.GetTextFromUI("tradecancel");
			TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(sMessage, new ButtonActionEvent(CallBackConfirmTrade), string.Empty);
		}
		else
		{
			string sMessage = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("tradetake"), pkTradeInfo!.nBuyPrice);
			TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(sMessage, new ButtonActionEvent(CallBackConfirmTrade), string.Empty);
		}
	}

	/// <summary>
	/// Cancel and take both end in the same take request carrying the trade ID.
	/// </summary>
	private void CallBackConfirmTrade(object? sender, eUIButtonEvent eEvent, string param)
	{
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		switch (eEvent)
		{
			case eUIButtonEvent.UIBTNEVENT_OK:
				{
					SOCKET_ITEMTRADE_TAKE_REQ kNetPacket = new SOCKET_ITEMTRADE_TAKE_REQ();
					kNetPacket.tid = pkTradeInfo!.nTradeID;

					TSingleton<GameProtocol>.Instance.SendPacket(eSOCKET_PacketID.SOCKET_ITEMTRADE_TAKE_REQ, kNetPacket);
				}
				break;
			default:
				break;
		}
	}

	private void OnClickRegistTrade()
	{
		// Registration is delegated to the open trade dialog, and nothing happens if that dialog
		// is not found.
		ItemTradeDlg? pkItemTrade = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
		if (pkItemTrade != null)
			pkItemTrade!.OnClickItemRegist();
	}
}
