/*
 * Card for one wave battle room, with up to three player slots, round info, closing time and entry
 * cost. Slots are tracked by character unique number in nCharUnique, where 0 marks an empty slot,
 * so players can be updated or removed in place. The enter button checks the player's inventory
 * for the cost, asks for confirmation and passes the room ID to the BattleWaveDlg.
 */
using UnityEngine;
using PrivaRa;
using ObvaTec;
using GAME;
using System;
using UnityEngine.UI;

public class UIWaveData : MonoBehaviour
{
	public Image[]	pkUserCountry;
	public Image[]	pkUserVocation;
	public Image[]	pkUserWeapon;	// 무기
	public Text[]	pkUserName;		// 유저명

	public Text		pkRoundInfo;
	public Text		pkCloseTime;
	public Image	pkNeedItem;
	public Text		pkNeedNum;

	public Button	pkEnterBattle;

	/// <summary>
	/// One entry per slot. The loops assume three slots, while the bounds checks use
	/// pkUserCountry.Length.
	/// </summary>
	private int[] nCharUnique;
	private int nRoomID;
	private int nNeedItem;
	private int nNeedNum;

	public UIWaveData()
	{
		nCharUnique = new int[3];
		for (int i = 0; i < 3; ++i)
		{
			nCharUnique[i] = 0;
		}

		nRoomID = 0;
		nNeedItem = 0;
		nNeedNum = 0;
	}

	// Use this for initialization
	void Start ()
	{
		pkEnterBattle.onClick.AddListener (OnClickEnterBattle);
	}

	/// <summary>
	/// Returns the slot already holding charunique, else the first empty slot, else -1. Example:
	/// with slots [0, 7, 0], 7 gives 1 and 9 gives 0.
	/// </summary>
	private int FindUserIndex(int charunique)
	{
		int nAvaliableIndex = -1;
		for (int i = 0; i < 3; ++i) {
			if (nCharUnique [i] == charunique)
				return i;
			if(nAvaliableIndex < 0 && nCharUnique[i] == 0)
				nAvaliableIndex = i;
		}
				
		return nAvaliableIndex;
	}

	/// <summary>
	/// Resets a slot to the help icon and "waiting" text, and hides the flag and vocation.
	/// </summary>
	private void InitUserSlot(int index)
	{
		if (index < 0 || index >= pkUserCountry.Length)
			return;

		pkUserCountry[index].gameObject.SetActive (false);
		pkUserVocation[index].gameObject.SetActive (false);
		pkUserWeapon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("help");
		pkUserName [index].text = TSingleton<GkTextManager>.Instance.GetTextFromUI ("waiting");
		nCharUnique [index] = 0;
	}	

	public void InitWaveUserData()
	{
		for (int i = 0; i < pkUserCountry.Length; ++i) {
			InitUserSlot(i);				
		}
	}

	public void SetWaveUserData(int charunique, string country, string voc, int weapon, string name)
	{
		int nIndex = FindUserIndex (charunique);
		if (nIndex < 0 || nIndex >= pkUserCountry.Length)
			return;

		pkUserCountry [nIndex].sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon (country);
		pkUserVocation [nIndex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon (voc);
		pkUserWeapon [nIndex].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon (weapon);
		pkUserName [nIndex].text = name;

		pkUserCountry [nIndex].gameObject.SetActive (true);
		pkUserVocation [nIndex].gameObject.SetActive (true);

		nCharUnique [nIndex] = charunique;
	}

	public void DelWaveUserData(int charunique)
	{
		// Only the first matching slot is cleared.
		for (int i = 0; i < 3; ++i) {
			if (nCharUnique[i] == charunique)
			{
				InitUserSlot(i);
				break;
			}
		}
	}

	public void SetRoundData(int roomid, int round, int closetime, int needitem, int neednum)
	{
		nRoomID = roomid;
		nNeedItem = needitem;
		nNeedNum = neednum;

		pkRoundInfo.text = string.Format ("Round {0}", round);

		// Room 0 shows a fixed 5:00 instead of the close time, and OnClickEnterBattle ignores
		// clicks for it.
		if (roomid == 0) {
			pkCloseTime.text = "5:00";
		} else {
			pkCloseTime.text = SPUtil.GetTimeString ((double)closetime);
		}

		pkNeedItem.sprite 	  = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon (nNeedItem);
		pkNeedNum.text 		  = string.Format ("x {0}", nNeedNum);		
	}

	private void OnClickEnterBattle()
	{
		if (nRoomID == 0)
			return;
		
		// 재료 검사
		ItemData pkUserItemData = TSingleton<GkItemManager>.Instance.GetInvenItemData (nNeedItem);
		// A missing inventory entry counts as having none.
		if (pkUserItemData == null || pkUserItemData.nItemNum < nNeedNum) {
			string szNotice = TSingleton<GkTextManager>.Instance.GetTextFromUI ("notitem");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(szNotice);
			
			return;
		}
		
		string szMessage = TSingleton<GkTextManager>.Instance.GetTextFromUI("enterwave");
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg( szMessage, RequestJoinBattle, string.Empty );
	}
	
	private void RequestJoinBattle( System.Object sender, eUIButtonEvent eEvent, string param )
	{
		// The box is closed for any button; only OK goes on to join.
		TSingleton<GkUIManager>.Instance.CloseDialog( eUIDialogID.UID_MESSAGEBOX_DLG );
		
		if( eEvent != eUIButtonEvent.UIBTNEVENT_OK )
			return;
		
		BattleWaveDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveDlg>(eUIDialogID.UID_BATTLEWAVE_DLG);
		if (waveDlg != null)
			waveDlg.OnClickJoinBattle (nRoomID);
	}
}
