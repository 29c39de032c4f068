/*
 * Connects the game's cash shop to Unity IAP. At startup it registers every cash shop entry as a
 * consumable product and stores the controller and extensions once the store reports it is ready.
 * BuyProduct allows one purchase at a time: it keeps that entry in pkBuyCashInfo and saves its
 * cash id in PlayerPrefs. ProcessPurchase forwards the receipt to the game server and leaves the
 * transaction pending until OnConsumePurchase confirms it. OnPurchaseFailed and RestorePurchase
 * clear both the in-flight entry and the saved id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PrivaRa;

public class StoreInAppPurchase : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Both references are set only in OnInitialized, so every store call waits until Unity IAP has
	/// finished initializing asynchronously.
	/// </summary>
	IStoreController kStoreController;
	IExtensionProvider kExtensionProvider;

	/// <summary>
	/// The cash shop entry being bought, or null when no purchase is in flight. While it is
	/// non-null, BuyProduct refuses a second purchase.
	/// </summary>
	CASHSHOP_INFO 	pkBuyCashInfo = null;
	static private System.Action<bool>				pv;

	void Start()
	{	// Begin to configure our connection to Purchasing
		this.InitializePurchasing();
	}

	public bool IsInitialized()
	{	// Only say we are initialized if both the Purchasing references are set.
		return kStoreController != null && kExtensionProvider != null;
	}

	public void InitializePurchasing()
	{	if (this.IsInitialized())
			return;

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		List<CASHSHOP_INFO> kList = TSingleton<GkGameDataManager>.Instance.GetListAllData<CASHSHOP_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_CASHSHOP_INFO);
		for (int i = 0; i < kList.Count; i++)
		{
			// Each product uses its CASHNAME as its id on both the Apple and Google stores, so one
			// id string finds the product on either platform.
			IDs kIDs = new IDs
			{
				{ kList[i].CASHNAME, AppleAppStore.Name },
				{ kList[i].CASHNAME, GooglePlay.Name }
			};

			builder.AddProduct(kList[i].CASHNAME, ProductType.Consumable, kIDs);
		}

		// Initialization is asynchronous: the result arrives through OnInitialized or
		// OnInitializeFailed, not as a return value.
		UnityPurchasing.Initialize(this, builder);
	}


	public Product GetProduct(string pid)
	{	if (null == kStoreController)
			return null;
				
		return kStoreController.products.WithID(pid);
	}

	public string GetLocalizedPrice(string pid)
	{	Product kProduct = GetProduct(pid);
		// Returns an empty string before initialization or for an id the store doesn't list, so
		// callers can show a blank price instead of failing.
		if(null == kProduct || null == kProduct.metadata)
			return string.Empty;

		return kProduct.metadata.localizedPriceString;
	}
	

	/// <summary>
	/// True means only that the purchase was started. The outcome arrives later through
	/// ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public bool BuyProduct(int cashid)
	{	try
		{	if (IsInitialized())
			{	if(null != pkBuyCashInfo)
				{	Debug.Log("BuyProduct Fail. Already processing  : " + pkBuyCashInfo.CASHNAME);
					string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("iapprocessing");
					TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
					return false;
				}

				pkBuyCashInfo = TSingleton<GkGameDataManager>.Instance.GetCashInfo(cashid.ToString());
				if(null == pkBuyCashInfo)
				{	Debug.Log("BuyProduct Fail. Cannot find Cash Info : " + cashid);
					return false;
				}


				Product kProduct = GetProduct(pkBuyCashInfo.CASHNAME);
				if (null != kProduct && kProduct.availableToPurchase)
				{	Debug.Log(string.Format("Purchasing product: {0}", kProduct.definition.id));
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					kStoreController.InitiatePurchase(kProduct);
					// The cash id is saved so that a purchase delivered after a restart, when
					// pkBuyCashInfo is null again, can still be matched in ProcessPurchase.
					PlayerPrefs.SetInt("LOS_InAppCashID", cashid);
					return true;
				}
				// Purchasing product failed: either not found or not available for purchase
				Debug.Log("BuyProduct Fail. Not purchasing product");
			}
			else
			{	// Purchasing failed: not initialized.
				Debug.Log("BuyProduct Fail. Not initialized.");
			}
		}
		catch(Exception e)
		{	Debug.Log("BuyProduct Fail. Exception during purchase. " + e);
		}
		
		return false;
	}

	//=========================================================================
	public void RestorePurchase()
	{	if (!IsInitialized())
		{	Debug.Log("RestorePurchases Fail. Not initialized.");
			return;
		}

		// Restoring is attempted only on iPhone. Other platforms only log the attempt.
		if (GkPlatform.IsIPhone)
		{	// We are running on an Apple device. 
			Debug.Log("RestorePurchases started ...");
			var apple = kExtensionProvider.GetExtension<IAppleExtensions>();

			apple.RestoreTransactions((result)=>{	Debug.Log("RestorePurchases continuing: " + result + ".");	});
		}
		else
		{	Debug.Log("RestorePurchases Fail. Not supported on this platform. Current = " + Application.platform);
		}

		// The in-flight state and the saved id are reset on every platform, even when no restore
		// ran.
		pkBuyCashInfo = null;
		PlayerPrefs.SetInt("LOS_InAppCashID", 0);
	}

	//! Phase 1-2. Store initialized using info in IStoreListener.
	public void OnInitialized(IStoreController controller, IExtensionProvider provider)
	{	Debug.Log("OnInitialized : PASS");
		kStoreController	= controller;
		kExtensionProvider	= provider;
	}

	public void OnInitializeFailed(InitializationFailureReason reason)
	{	Debug.Log("OnInitializeFailed InitializationFailureReason: " + reason);
	}


	//! Phase 2 - 1. On Purchase is succeeded.
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		Debug.Log("Product transactionID = " + args.purchasedProduct.transactionID);
		Debug.Log("Product receipt = " + args.purchasedProduct.receipt);

		// The normal case: the delivered product is the one BuyProduct started.
		if ( null != pkBuyCashInfo && pkBuyCashInfo.CASHNAME.Equals(args.purchasedProduct.definition.id))
		{	SPPacket.SOCKET_CASH_BUY_REQ	req = new SPPacket.SOCKET_CASH_BUY_REQ();

			req.cashid		= pkBuyCashInfo.CASHINDEX;
			// The editor check comes first, so the editor always reports the default store type.
			if (GkPlatform.IsEditor)			req.storetype = (int)SPDefine.eInAppStoreType.INS_DEFAULT;
			else if (GkPlatform.IsAndroid)		req.storetype = (int)SPDefine.eInAppStoreType.INS_ANDROID;
			else if (GkPlatform.IsIPhone)		req.storetype = (int)SPDefine.eInAppStoreType.INS_IOS;
			else								req.storetype = (int)SPDefine.eInAppStoreType.INS_DEFAULT;
			req.cashkey			= TSingleton<GameClient>.Instance.CashBuyKey;
			req.transid			= args.purchasedProduct.transactionID;
			req.receipt			= args.purchasedProduct.receipt;
			req.localprice		= args.purchasedProduct.metadata.localizedPriceString;

			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_CASH_BUY_REQ, req);
			pkBuyCashInfo = null;
			PlayerPrefs.SetInt("LOS_InAppCashID", 0);

			// Pending keeps the store transaction open until OnConsumePurchase calls
			// ConfirmPendingPurchase. The in-flight state is already cleared, so a new purchase
			// can start.
			return PurchaseProcessingResult.Pending;	// Wait for server confirmation.
		}
		else if( null == pkBuyCashInfo)
		{	int cashid = PlayerPrefs.GetInt("LOS_InAppCashID");
			if(0 == cashid)
			{	return PurchaseProcessingResult.Complete;	// Consume.
			}

			SPPacket.SOCKET_CASH_BUY_REQ	req = new SPPacket.SOCKET_CASH_BUY_REQ();

			req.cashid		= cashid;
			if (GkPlatform.IsEditor)			req.storetype = (int)SPDefine.eInAppStoreType.INS_DEFAULT;
			else if (GkPlatform.IsAndroid)		req.storetype = (int)SPDefine.eInAppStoreType.INS_ANDROID;
			else if (GkPlatform.IsIPhone)		req.storetype = (int)SPDefine.eInAppStoreType.INS_IOS;
			else								req.storetype = (int)SPDefine.eInAppStoreType.INS_DEFAULT;
			// This path sends the literal key "trybackup" instead of the client's CashBuyKey, and
			// it leaves localprice unset.
			req.cashkey			= "trybackup";
			req.transid			= args.purchasedProduct.transactionID;
			req.receipt			= args.purchasedProduct.receipt;

			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_CASH_BUY_REQ, req);

			return PurchaseProcessingResult.Pending;	// Wait for server confirmation.
		}

		// Fail: Not pending protocol. 
		return PurchaseProcessingResult.Complete;	// Consume.
	}
	
	/// <summary>
	/// Maps the cash id to its store product and confirms the pending transaction. It does nothing
	/// before initialization or for an unknown id.
	/// </summary>
	public void OnConsumePurchase(int cashid)
	{	if (!IsInitialized())
			return;

		CASHSHOP_INFO 	kCashInfo = TSingleton<GkGameDataManager>.Instance.GetCashInfo(cashid.ToString());
		if(null != kCashInfo)
		{	Product kProduct = kStoreController.products.WithID(kCashInfo.CASHNAME);
			if (null != kProduct)
			{	kStoreController.ConfirmPendingPurchase(kProduct);	} 
		}
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failReason)
	{	Debug.Log(string.Format ("OnPurchaseFailed: Fail. Product: {0}, FailReason: {1}", product.definition.storeSpecificId, failReason));

		string strmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("iapcancel");
		TSingleton<GkUIManager>.Instance.SetGeneralNotice(strmsg);
		
		// Stays 0 when no purchase was in flight, and the shop dialog then receives 0.
		int 	iFailedCashID = 0;
		if (null != pkBuyCashInfo)
		{	iFailedCashID = pkBuyCashInfo.CASHINDEX;
			// Any transaction left pending for the failed entry is confirmed so the store does not
			// deliver it again.
			OnConsumePurchase(iFailedCashID);
			pkBuyCashInfo = null;
		}

		CashShopDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(PrivaRa.eUIDialogID.UID_CASHSHOP_DLG);
		if (null != pkDlg)
			pkDlg.OnFinishBuyCash(iFailedCashID, false);

		// Resets the saved id so that a later ProcessPurchase with no in-flight entry completes
		// the transaction instead of resending the request.
		PlayerPrefs.SetInt("LOS_InAppCashID", 0);
	}

}
