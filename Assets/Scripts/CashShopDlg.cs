/*
 * Runs the cash shop dialog: it lists store products for the selected currency tab, converts
 * crystals to gold, buys keys with gold and pages through purchase history. Update polls each
 * frame until the attached StoreInAppPurchase reports it is initialized, because the product list
 * needs its localized prices. Purchases go to that store on device, or straight to the server as a
 * SOCKET_CASH_BUY_REQ in the editor. Exchange and key confirmations go through the shared message
 * box, whose callbacks send the packets. History replies arrive through SetHistoryList, and
 * nBaseSeq and nHistoryCount carry the paging state between requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using SPPacket;
using BradaRen;

public class CashShopDlg : UIBaseDialog
{
	// Gold & Crystal
	public Text pkGoldCoin;
	public Button pkCrystalTab;
	public Button pkSoulStoneTab;
	public ScrollRect pkCashListRect;
	private RectTransform pkCashContentRect;
    public UICashBuyData pkCashBuyData;

	public Text pkGoldRate;
	public InputField pkExchangeNum;
	public Text pkCrystalNum;
	public Button pkExchangeButton;

	// Key Buy
	public Text pkKey1Price;
	public Text pkKey2Price;
	public Text pkKey3Price;
	public Button pkKey1Buy;
	public Button pkKey2Buy;
	public Button pkKey3Buy;

	public Image pkBuyProcess;

	// History
	public GameObject pkHistoryArea;
	public ScrollRect pkHistoryListRect;
	private RectTransform pkHistoryContentRect;
	public UICashHistoryData pkCashHistoryData;
	public Text pkEmptyHistory;
	public Button pkShowHistory;
	public Button pkMoreHistory;
	public Button pkCloseHistory;

	// In App Purchase
	private StoreInAppPurchase pkAppStore;
	private GAME.eCashType eCurrentCashType;
	private List<GameObject> kClearCashList;
	private List<GameObject> kClearHistoryList;
	/// <summary>
	/// Holds each tab's original color, which Start saves before greying the tab. Slots are read as
	/// cash type minus one: 0 for crystal and 1 for soul stone.
	/// </summary>
	private Color[] kTabColor = new Color[3];
	/// <summary>
	/// Stays true until Update sees the store initialized. While it is true, SetCashList only shows
	/// the loading indicator and leaves building the list to Update.
	/// </summary>
	private bool bNeedWaitStore = true;
	/// <summary>
	/// Content height per product row. For example, 3 rows give 250 * 3 + 10 = 760.
	/// </summary>
	private float fIncScrollHeight = 250.0f;
	private float fIncHistoryHeight = 44.0f;

	/// <summary>
	/// Cached by UpdateCrystalNum. SetExchangeNum uses it as the upper bound of the exchange input.
	/// </summary>
	private int nCrystalNum;
	private int nCrystalBaseNum = 500;
	private int nSoulStoneBaseNum = 50;

	private int nSelectedKeyIndex;

	/// <summary>
	/// Smallest history sequence received so far, sent as baseseq to fetch the next page. Zero
	/// marks that the next row received is the first one.
	/// </summary>
	private long nBaseSeq;
	private bool bReceivedHistory;
	private int nHistoryCount;

	/// <summary>
	/// Saves each tab's color and then greys it, so SetTabChangeColor can restore the color later.
	/// It also hides the row templates, the progress image and the history area, and wires the
	/// buttons. Hiding the templates matters because ShowCashList and SetHistoryData reuse them as
	/// the first row.
	/// </summary>
	void Start()
	{
		SetDialog(eUIDialogID.UID_CASHSHOP_DLG);
		
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(this.gameObject);

		if(pkCrystalTab != null)
		{
			pkCrystalTab.onClick.AddListener(OnClickCrystalTab);

			Image img = pkCrystalTab.GetComponent<Image>();
			if(img != null)
			{
				kTabColor[0] = img.color;
				img.color = Color.gray;
			}
		}
		if(pkSoulStoneTab != null)
		{
			pkSoulStoneTab.onClick.AddListener(OnClickSoulStoneTab);

			Image img = pkSoulStoneTab.GetComponent<Image>();
			if(img != null)
			{
				kTabColor[1] = img.color;
				img.color = Color.gray;
			}
		}

		if(pkCashListRect != null)
		{
			pkCashContentRect = pkCashListRect.content;
		}
		if(pkCashBuyData != null)
		{
			pkCashBuyData.gameObject.SetActive(false);
		}

		if(pkExchangeButton != null)
		{
			pkExchangeButton.onClick.AddListener(OnClickCrystalExchange);
		}

		if(pkKey1Buy != null)
		{
			pkKey1Buy.onClick.AddListener(OnClickYellowKeyBuy);
		}
		if(pkKey2Buy != null)
		{
			pkKey2Buy.onClick.AddListener(OnClickBlueKeyBuy);
		}
		if(pkKey3Buy != null)
		{
			pkKey3Buy.onClick.AddListener(OnClickRedKeyBuy);
		}

		if(pkBuyProcess != null)
		{
			pkBuyProcess.gameObject.SetActive(false);
		}

		if(pkHistoryListRect != null)
		{
			pkHistoryContentRect = pkHistoryListRect.content;
		}
		if(pkHistoryArea != null)
		{
			pkHistoryArea.gameObject.SetActive(false);
		}
		if(pkEmptyHistory != null)
		{
			pkEmptyHistory.gameObject.SetActive(false);
		}
		if(pkShowHistory != null)
		{
			pkShowHistory.onClick.AddListener(OnClickShowHistory);
		}
		if(pkMoreHistory != null)
		{
			pkMoreHistory.onClick.AddListener(OnClickMoreHistory);
		}
		if(pkCloseHistory != null)
		{
			pkCloseHistory.onClick.AddListener(OnClickCloseHistory);
		}

		pkAppStore = gameObject.GetComponent<StoreInAppPurchase>();
		eCurrentCashType = GAME.eCashType.CASH_INIT;

		kClearCashList = new List<GameObject>();
		kClearHistoryList = new List<GameObject>();

		AddCloseButton();
		SetShow(false);
	}

	protected override void Update()
	{
		base.Update();

		if(bNeedWaitStore == true)
		{
			if(pkAppStore == null)
			{
				pkAppStore = gameObject.GetComponent<StoreInAppPurchase>();
			}

			// Runs its body once, when the store first reports ready. It hides the loading
			// indicator that SetCashList showed and builds the list for the tab chosen while the
			// store was still initializing.
			if(pkAppStore != null && pkAppStore.IsInitialized() == true)
			{
				bNeedWaitStore = false;

				TSingleton<GkUIManager>.Instance.ShowLoadingData(false);
				SetCashList(eCurrentCashType);
			}
		}
	}

	/// <summary>
	/// Destroys only the cloned rows. The template row is never added to kClearCashList, so it
	/// survives every rebuild.
	/// </summary>
	void ClearCashData()
	{
		if(kClearCashList == null || kClearCashList.Count == 0)
		{
			return;
		}

		for(int i = 0; i < kClearCashList.Count; i++)
		{
			DestroyImmediate(kClearCashList[i], false);
		}

		kClearCashList.Clear();
	}

	void ClearHistoryData()
	{
		if(kClearHistoryList == null || kClearHistoryList.Count == 0)
		{
			return;
		}

		for(int i = 0; i < kClearHistoryList.Count; i++)
		{
			DestroyImmediate(kClearHistoryList[i], false);
		}

		kClearHistoryList.Clear();
	}

	/// <summary>
	/// Resets the exchange input to 1 after refreshing the gold and crystal labels, so a fresh
	/// display starts from a single crystal.
	/// </summary>
	public void UpdateCrystalNum()
	{
		GkCharUser pkCharData = TSingleton<GkCharManager>.Instance.GetMyChar();
		if(pkCharData != null)
		{
			pkGoldCoin.text = string.Format("{0:n0}", pkCharData.GetGoldcoin());

			nCrystalNum = pkCharData.GetCrystal();
			pkCrystalNum.text = string.Format("/ {0:n0}", nCrystalNum);

			pkExchangeNum.text = "1";
		}
	}

	/// <summary>
	/// Leaves basenum and cashname untouched for any other type, so callers keep whatever values
	/// they passed in.
	/// </summary>
	void ReferenceCashType (int cashtype, ref int basenum, ref string cashname)
	{
		switch(cashtype)
		{
		case (int)GAME.eCashType.CASH_CRYSTAL:
			basenum = nCrystalBaseNum;
			cashname = "Crystal";
			break;
		case (int)GAME.eCashType.CASH_SOULSTONE:
			basenum = nSoulStoneBaseNum;
			cashname = "Soul Stone";
			break;
		}
	}

	/// <summary>
	/// Rebuilds the product rows from scratch each time it is shown. Earlier clones are destroyed
	/// first, then the cash shop table is sorted by CASHINDEX and filtered.
	/// </summary>
	public void ShowCashList()
	{
		ClearCashData();
		UpdateCrystalNum();

		pkKey1Price.text = 5000.ToString();
		pkKey2Price.text = 40000.ToString();
		pkKey3Price.text = 300000.ToString();

		List<CASHSHOP_INFO> pkCashList = TSingleton<GkGameDataManager>.Instance.GetListAllData<CASHSHOP_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_CASHSHOP_INFO);
		if(pkCashList == null || pkCashList.Count <= 0)
		{
			pkCashBuyData.gameObject.SetActive(false);
			return;
		}
		pkCashList.Sort(CompareIndex);

		StoreInAppPurchase pkAppStore = gameObject.GetComponent<StoreInAppPurchase>();
		int nListCount = 0;
		int nFindType = (int)eCurrentCashType;
		UICashBuyData pkNewData;
		int nBaseNum = 0;
		string sCashName = string.Empty;
		string sLocalPrice = string.Empty;
		// Skips a product whose price is zero or negative, whose type differs from the current
		// tab, or, when a store component exists, for which the store returns no localized price.
		for(int i = 0; i < pkCashList.Count; i++)
		{
			if(pkCashList[i].CASHPRICE <= 0)
			{
				continue;
			}

			if(pkCashList[i].CASHTYPE != nFindType)
			{
				continue;
			}
			
			if(pkAppStore != null)
			{
				sLocalPrice = pkAppStore.GetLocalizedPrice(pkCashList[i].CASHNAME);
				if(sLocalPrice == null || sLocalPrice.Length == 0) 
				{
					continue;
				}
			}
			else
			{
				sLocalPrice = string.Empty;
			}


			ReferenceCashType(nFindType, ref nBaseNum, ref sCashName);

			// The first matching product reuses the template itself. Each further product is a
			// clone under the same parent, recorded so ClearCashData can remove it.
			if(nListCount == 0)
			{
				pkNewData = pkCashBuyData;
			}
			else
			{
				pkNewData = Instantiate(pkCashBuyData, pkCashBuyData.transform.parent) as UICashBuyData;
				kClearCashList.Add(pkNewData.gameObject);
			}
			pkNewData.SetCashBuyData(pkCashList[i], nBaseNum, sCashName, sLocalPrice);
			pkNewData.gameObject.SetActive(true);

			nListCount++;
		}

		if(nListCount > 0)
		{
			if(pkCashContentRect != null)
			{
				pkCashContentRect.sizeDelta = new Vector2(0, (fIncScrollHeight * nListCount) + 10);
			}
		}
		else
		{
			// No product matched, so the template still holds data from an earlier build and is
			// hidden.
			pkCashBuyData.gameObject.SetActive(false);
		}

		pkCashListRect.verticalNormalizedPosition = 1.0f;

		// Closes any open history panel and re-enables its button before the dialog appears.
		OnClickCloseHistory();
		SetShow(true);
	}

	void SetTabChangeColor(bool bEnable)
	{
		Image pkTabImage = null;
		Text pkTabText = null;
		switch(eCurrentCashType)
		{
		case GAME.eCashType.CASH_CRYSTAL:
			pkTabImage = pkCrystalTab.GetComponent<Image>();
			pkTabText = pkCrystalTab.GetComponentInChildren<Text>();
			break;
		case GAME.eCashType.CASH_SOULSTONE:
			pkTabImage = pkSoulStoneTab.GetComponent<Image>();
			pkTabText = pkSoulStoneTab.GetComponentInChildren<Text>();
			break;
		default:
			return;
		}
		
		if(bEnable == true)
		{
			if(pkTabImage != null)
			{
				// Image and label both take the color saved from the tab's image in Start.
				pkTabImage.color = kTabColor[(int)eCurrentCashType-1];
			}
			if(pkTabText != null)
			{
				pkTabText.color = kTabColor[(int)eCurrentCashType-1];
			}
		}
		else
		{
			if(pkTabImage != null)
			{
				pkTabImage.color = Color.gray;
			}
			if(pkTabText != null)
			{
				pkTabText.color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Greys the previous tab and restores the new tab's color only when the type actually changes.
	/// Clicking the active tab just rebuilds the list.
	/// </summary>
	public void SetCashList(GAME.eCashType cashtype)
	{
		if(eCurrentCashType != cashtype)
		{
			SetTabChangeColor(false);
			eCurrentCashType = cashtype;
			SetTabChangeColor(true);
		}

		if(bNeedWaitStore == true)
		{
			TSingleton<GkUIManager>.Instance.ShowLoadingData(true);
			SetShow(true);
		}
		else 
		{
			ShowCashList();
		}
	}

	int CompareIndex(CASHSHOP_INFO a, CASHSHOP_INFO b)
	{
		return a.CASHINDEX.CompareTo(b.CASHINDEX);
	}
	int CompareItemPrice(CASHSHOP_INFO a, CASHSHOP_INFO b)
	{
		return a.CASHPRICE.CompareTo(b.CASHPRICE);
	}

	void OnClickCrystalTab()
	{
		SetCashList(GAME.eCashType.CASH_CRYSTAL);
	}

	void OnClickSoulStoneTab()
	{
		SetCashList(GAME.eCashType.CASH_SOULSTONE);
	}

	/// <summary>
	/// An empty or non-numeric entry parses to 0 before clamping.
	/// </summary>
	public void OnChangeExchangeNum()
	{
		int nEnterCrystalNum = 0;
		if(pkExchangeNum != null && pkExchangeNum.text.Length > 0)
		{
			int.TryParse(pkExchangeNum.text, out nEnterCrystalNum);
		}

		SetExchangeNum(nEnterCrystalNum);
	}

	/// <summary>
	/// Clamps the entry to the range from 0 to the owned crystals, with the upper bound never below
	/// 1. Each crystal is worth 900 gold. For example, with 20 crystals an entry of 35 becomes 20
	/// and shows 18,000, and an entry of -4 becomes 0. With 0 crystals an entry of 5 becomes 1.
	/// </summary>
	void SetExchangeNum(int crystalnum)
	{
		int max = Math.Max(1, nCrystalNum);
		crystalnum = Math.Min(max, Math.Max(0, crystalnum));

		if(pkExchangeNum != null)
		{
			pkExchangeNum.text = crystalnum.ToString();
		}
		
		if(pkGoldRate != null)
		{
			pkGoldRate.text = string.Format("{0:n0}", crystalnum * 900);
		}
	}

	/// <summary>
	/// Only asks for confirmation when the entry is positive. The confirmation text receives the
	/// crystal count and its gold value, crystals times 900.
	/// </summary>
	void OnClickCrystalExchange()
	{
		int nEnterCrystalNum = 0;
		if(pkExchangeNum != null && pkExchangeNum.text.Length > 0)
		{
			int.TryParse(pkExchangeNum.text, out nEnterCrystalNum);
		}

		if(nEnterCrystalNum > 0)
		{
			MessageBoxDlg pkMsgDlg = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
			if(pkMsgDlg != null)
			{
				string sMessage = TSingleton<GkTextManager>.Instance.GetTextFromUI("changegold");
				string sNotice = string.Format(sMessage, nEnterCrystalNum, nEnterCrystalNum*900);

				pkMsgDlg.SetMessage(sNotice, eUIButtonEvent.UIBTNEVENT_OK, eUIButtonEvent.UIBTNEVENT_CLOSE, SendPacketCrystalExchange, string.Empty);
			}
		}
		else
		{
			string sCrystalAlert = TSingleton<GkTextManager>.Instance.GetTextFromUI("crystalalert");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(sCrystalAlert);
			TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ERROR");
		}
	}

	/// <summary>
	/// Reads the input again at confirmation time and writes 0 back to it. cashtype 1 is the code
	/// this dialog sends for a crystal-to-gold exchange.
	/// </summary>
	void SendPacketCrystalExchange(object sender, eUIButtonEvent eEvent, string param)
	{
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		if(eEvent != eUIButtonEvent.UIBTNEVENT_OK)
		{
			return;
		}

		int nEnterCrystalNum = 0;
		if(pkExchangeNum != null && pkExchangeNum.text.Length > 0)
		{
			int.TryParse(pkExchangeNum.text, out nEnterCrystalNum);
			pkExchangeNum.text = "0";
		}
		
		if(nEnterCrystalNum <= 0)
		{
			return;
		}

		SOCKET_CASH_EXCHANGE_REQ packet = new SOCKET_CASH_EXCHANGE_REQ();
		packet.cashtype = 1;
		packet.cashnum = nEnterCrystalNum;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CASH_EXCHANGE_REQ, packet);
	}

	void OnClickYellowKeyBuy()
	{
		nSelectedKeyIndex = 1;
		RequestKeyBuy();
	}

	void OnClickBlueKeyBuy()
	{
		nSelectedKeyIndex = 2;
		RequestKeyBuy();
	}

	void OnClickRedKeyBuy()
	{
		nSelectedKeyIndex = 3;
		RequestKeyBuy();
	}

	/// <summary>
	/// Checks the key price against the character's gold before asking for confirmation. For
	/// example, picking the blue key with 30,000 gold fails against 40,000 and plays the error
	/// sound.
	/// </summary>
	void RequestKeyBuy()
	{
		GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if(pkMyChar == null)
		{
			return;
		}

		int nKeyPrice = 0;
		switch(nSelectedKeyIndex)
		{
		case 1:
			nKeyPrice = 5000;
			break;
		case 2:
			nKeyPrice = 40000;
			break;
		case 3:
			nKeyPrice = 300000;
			break;
		default:
			return;
		}

		if(nKeyPrice > pkMyChar.GetGoldcoin())
		{
			string sGoldAlert = TSingleton<GkTextManager>.Instance.GetTextFromUI("goldalert");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(sGoldAlert);
			TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ERROR");
			return;
		}

		MessageBoxDlg pkMsgDlg = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
		if(pkMsgDlg != null)
		{
			string sMessage = TSingleton<GkTextManager>.Instance.GetTextFromUI("keybuy");
			string sNotice = string.Format(sMessage, GAME.ItemDefine.KEY_NAME(nSelectedKeyIndex), 10);

			pkMsgDlg.SetMessage(sNotice, eUIButtonEvent.UIBTNEVENT_OK, eUIButtonEvent.UIBTNEVENT_CLOSE, SendPacketBuyKey, string.Empty);
		}
	}

	/// <summary>
	/// Maps key 1, 2 or 3 to exchange codes 4, 5 or 6. It always requests 10 keys, the same count
	/// shown in the confirmation text.
	/// </summary>
	void SendPacketBuyKey(object sender, eUIButtonEvent eEvent, string param)
	{
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		if(eEvent != eUIButtonEvent.UIBTNEVENT_OK)
		{
			return;
		}

		int nBuyIndex = 0;
		switch(nSelectedKeyIndex)
		{
		case 1:
			nBuyIndex = 4;
			break;
		case 2:
			nBuyIndex = 5;
			break;
		case 3:
			nBuyIndex = 6;
			break;
		default:
			return;
		}

		SOCKET_CASH_EXCHANGE_REQ packet = new SOCKET_CASH_EXCHANGE_REQ();
		packet.cashtype = nBuyIndex;
		packet.cashnum = 10;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CASH_EXCHANGE_REQ, packet);
	}

	/// <summary>
	/// On device, the progress image shows only if the store reports that the purchase started.
	/// Both paths clear bReceivedHistory, so the next history view reloads from the first page.
	/// </summary>
	public void OnProcessBuyCash(int cashid)
	{
		if(GkPlatform.IsEditor != true)
		{
			StoreInAppPurchase pkAppStore = gameObject.GetComponent<StoreInAppPurchase>();
			if(pkAppStore != null)
			{
				bool bStart = pkAppStore.BuyProduct(cashid);
				if(pkBuyProcess != null)
				{
					pkBuyProcess.gameObject.SetActive(bStart);
				}
				
				bReceivedHistory = false;
			}
		}
		else
		{
			// In the editor, the request goes straight to the server with fixed literal
			// transaction and receipt values, and the progress image is shown unconditionally.
			SOCKET_CASH_BUY_REQ packet = new SOCKET_CASH_BUY_REQ();
			packet.cashid = cashid;
			if(GkPlatform.IsEditor == true)
			{
				packet.storetype = 0;
			}
			else if(GkPlatform.IsAndroid == true)
			{
				packet.storetype = 1;
			}
			else if(GkPlatform.IsIPhone == true)
			{
				packet.storetype = 2;
			}
			else
			{
				packet.storetype = 3;
			}
			packet.cashkey = TSingleton<GameClient>.Instance.CashBuyKey;
			packet.transid = "GPA.3318-5387-6051-80692";
			packet.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.3318-5387-6051-80692\",\"Payload\":\"{\\\"json\\\":\\\"{\\\\\\\"orderId\\\\\\\":\\\\\\\"GPA.3318-5387-6051-80692\\\\\\\",\\\\\\\"packageName\\\\\\\":\\\\\\\"com.sydebex.losa.dev\\\\\\\",\\\\\\\"productId\\\\\\\":\\\\\\\"com.sydebex.los.crystal001\\\\\\\",\\\\\\\"purchaseTime\\\\\\\":1507709649327,\\\\\\\"purchaseState\\\\\\\":0,\\\\\\\"purchaseToken\\\\\\\":\\\\\\\"PURCHASE_TOKEN_PLACEHOLDER\\\\\\\"}\\\",\\\"signature\\\":\\\"SIGNATURE_PLACEHOLDER\\\"}\"}";
			packet.localprice = "Editor";
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CASH_BUY_REQ, packet);
			PlayerPrefs.SetInt("LOS_InAppCashID", 0);

			if(pkBuyProcess != null)
			{
				pkBuyProcess.gameObject.SetActive(true);
			}
			
			bReceivedHistory = false;
		}
	}

	/// <summary>
	/// Asks the store to consume the purchase only on device and only when consume is true. The
	/// progress image is hidden in every case.
	/// </summary>
	public void OnFinishBuyCash(int cashid, bool consume)
	{
		if(GkPlatform.IsEditor != true && consume == true)
		{
			StoreInAppPurchase pkAppStore = gameObject.GetComponent<StoreInAppPurchase>();
			if(pkAppStore != null)
			{
				pkAppStore.OnConsumePurchase(cashid);
			}
		}

		if(pkBuyProcess != null)
		{
			pkBuyProcess.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// On first open, or after a purchase, it requests the first page and disables the button until
	/// SetHistoryList enables it again. Otherwise it just redisplays the rows already received.
	/// </summary>
	void OnClickShowHistory()
	{
		if(bReceivedHistory == false)
		{
			nBaseSeq = 0;
			OnClickMoreHistory();
			pkShowHistory.interactable = false;
		}
		else
		{
			SetHistoryList(string.Empty);
		}
	}

	void OnClickMoreHistory()
	{
		// After the first page, a list holding fewer than 10 rows is taken as complete and
		// no further request is sent.
		if(bReceivedHistory == true && nHistoryCount < 10)
		{
			return;
		}

		SOCKET_CASH_HISTORY_REQ packet = new SOCKET_CASH_HISTORY_REQ();
		packet.baseseq = nBaseSeq;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CASH_HISTORY_REQ, packet);
	}

	/// <summary>
	/// Also re-enables the show button, which OnClickShowHistory disabled while waiting for a
	/// reply.
	/// </summary>
	void OnClickCloseHistory()
	{
		if(pkHistoryArea != null)
		{
			pkHistoryArea.gameObject.SetActive(false);
		}
		pkShowHistory.interactable = true;
	}

	/// <summary>
	/// A reply that comes before any history was received resets the rows, the count and the
	/// sequence. Later replies append to the existing rows. An empty string adds nothing and only
	/// refreshes the panel. Each row takes 44 units of height plus 4, so 10 rows give 444.
	/// </summary>
	public void SetHistoryList(string historyinfo)
	{
		if(bReceivedHistory == false)
		{
			ClearHistoryData();
			nHistoryCount = 0;
			nBaseSeq = 0;
		}

		pkShowHistory.interactable = true;

		if(historyinfo.Length > 0)
		{
			// Entries are separated by ServerInfoSeperator. Each entry is then passed to
			// SetHistoryData for field parsing.
			string[] splitInfo = historyinfo.Split(GAME.CharDefine.ServerInfoSeperator, StringSplitOptions.None);
			if(splitInfo.Length > 0)
			{
				for(int i = 0; i < splitInfo.Length; i++)
				{
					SetHistoryData(splitInfo[i]);
				}
			}
		}

		if(nHistoryCount == 0)
		{
			if(pkCashHistoryData != null)
			{
				pkCashHistoryData.gameObject.SetActive(false);
			}
			if(pkEmptyHistory != null)
			{
				pkEmptyHistory.gameObject.SetActive(true);
			}
		}
		else
		{
			if(pkEmptyHistory != null)
			{
				pkEmptyHistory.gameObject.SetActive(false);
			}
			if(pkHistoryContentRect != null)
			{
				pkHistoryContentRect.sizeDelta = new Vector2(0, (fIncHistoryHeight * nHistoryCount) + 4);
			}
		}

		if(pkHistoryArea != null)
		{
			pkHistoryArea.gameObject.SetActive(true);
		}
		
		bReceivedHistory = true;
	}

	/// <summary>
	/// Each entry needs at least four fields: sequence, product id, store code and epoch time.
	/// Shorter entries and unknown products are skipped, and a non-numeric field makes Parse throw.
	/// </summary>
	void SetHistoryData(string historydata)
	{
		if(historydata.Length <= 0)
		{
			return;
		}

		string[] splitData = historydata.Split(GAME.CharDefine.ServerDataSeperator, StringSplitOptions.None);
		if(splitData.Length < 4)
		{
			return;
		}

		long nSeq = long.Parse(splitData[0]);
		int nProduct = int.Parse(splitData[1]);
		int nStore = int.Parse(splitData[2]);
		long nEpoch = long.Parse(splitData[3]);

		CASHSHOP_INFO pkCashData = TSingleton<GkGameDataManager>.Instance.GetCashInfo(nProduct.ToString());
		if(pkCashData == null)
		{
			return;
		}

		string sStoreName = string.Empty;
		switch(nStore)
		{
		case 1:
			sStoreName = "Google";
			break;
		case 2:
			sStoreName = "Apple";
			break;
		default:
			sStoreName = "Open Market";
			break;
		}

		UICashHistoryData pkNewData;
		int nBaseNum = 0;
		string sCashName = string.Empty;
		// The first row reuses the template and starts the count at 1. Later rows are clones, and
		// nBaseSeq keeps the smallest sequence seen. For example, rows with sequences 57, 52 and
		// 55 leave it at 52 for the next page request.
		if(nBaseSeq == 0)
		{
			pkNewData = pkCashHistoryData;
			nBaseSeq = nSeq;
			nHistoryCount = 1;
		}
		else
		{
			pkNewData = Instantiate(pkCashHistoryData, pkCashHistoryData.transform.parent) as UICashHistoryData;
			kClearHistoryList.Add(pkNewData.gameObject);
			nHistoryCount++;
			if(nBaseSeq > nSeq)
			{
				nBaseSeq = nSeq;
			}
		}

		ReferenceCashType(pkCashData.CASHTYPE, ref nBaseNum, ref sCashName);
		// The row color comes from the tab color slot for the product's cash type.
		pkNewData.SetCashHistoryData(pkCashData, nEpoch, nBaseNum, sCashName, sStoreName, kTabColor[pkCashData.CASHTYPE-1]);
		pkNewData.gameObject.SetActive(true);
	}
}
