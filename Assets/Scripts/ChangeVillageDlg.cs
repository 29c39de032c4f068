/*
 * Sets up a dialog for switching game channel or village, plus two hidden utility buttons. Start
 * registers the dialog, hides both backgrounds, makes one button per channel reported by the game
 * client, and wires the village, server and tutorial buttons, disabling whichever button matches
 * the current channel or village. ShowVillageButton flips the backgrounds and the server button on
 * or off together. A channel change saves the server ip, shows the loading page and reconnects,
 * while a village change sends a move request packet; both clear the last village position.
 */
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChangeVillageDlg : UIBaseDialog {

	public Image pkChBG;
	public RectTransform pkContentRect;
	public Image pkVillBG;
	public Button pkChannel;
	public Button pkEastVillage;
	public Button pkWestVillage;
	public Button pkSouthVillage;
	public Button pkNorthVillage;
	public Button pkChangeServer;
	public Button pkTutoInit;
	/// <summary>
	/// Height of one channel row, used to size the scroll content: three channels give 44 * 3 + 4 =
	/// 136.
	/// </summary>
	private float fIncContentHeight = 44;
	private List<int> kChannelList;

	// Use this for initialization
	void Start () 
	{
		SetDialog(eUIDialogID.UID_CHANGEVILLAGE_DLG);

		if (pkChBG != null) {
			pkChBG.gameObject.SetActive (false);
		}
		if (pkVillBG != null) {
			pkVillBG.gameObject.SetActive (false);
		}

		// Channel
		kChannelList = new List<int> ();
		TSingleton<GameClient>.Instance.GetChannelList (ref kChannelList);
		if (pkChannel != null) {
			Button pkObj = null;
			for (int i = 0; i < kChannelList.Count; ++i) {
				int channelid = kChannelList [i];
				// The first channel reuses the template button, and later ones are cloned under
				// the same parent so they share its layout.
				if (i == 0) {
					pkObj = pkChannel;
				} else {
					pkObj = GameObject.Instantiate (pkChannel, pkChannel.transform.parent);
				}
				// The button for the channel already in use is disabled.
				pkObj.interactable = TSingleton<GameClient>.Instance.ChannelID != channelid;

				Text pkText = pkObj.GetComponentInChildren<Text> ();
				if (pkText != null) {
					pkText.text = string.Format ("CH {0}", channelid);

					ServerInfo kServerInfo = TSingleton<GameClient>.Instance.GetServerInfo (channelid);
					// A full server's button passes 0, which ChangeChannel treats as full, so it
					// shows the "serverfull" notice instead of reconnecting.
					if (kServerInfo != null && kServerInfo.IsFull ()) {
						pkText.color = Color.red;
						pkObj.onClick.AddListener (() => {
							ChangeChannel (0);
						});
					} else {
						pkText.color = Color.white;
						pkObj.onClick.AddListener (() => {
							// channelid is declared inside the loop, so each listener keeps its
							// own channel's id.
							ChangeChannel (channelid);
						});
					}
				}
				pkObj.gameObject.SetActive (true);
			}
			// pkObj stays null only when the channel list is empty, so the unused template is
			// hidden.
			if (pkObj == null) {
				pkChannel.gameObject.SetActive (false);
			} else {
				pkContentRect.sizeDelta = new Vector2 (0.0f, fIncContentHeight * kChannelList.Count + 4);
			}
		}

		if (pkEastVillage != null) {
			pkEastVillage.onClick.AddListener (ChangeEast);
			if (TSingleton<GameClient>.Instance.Village == "east") {
				pkEastVillage.interactable = false;
			}
		}
		if (pkWestVillage != null) {
			pkWestVillage.onClick.AddListener (ChangeWest);
			if (TSingleton<GameClient>.Instance.Village == "west") {
				pkWestVillage.interactable = false;
			}
		}
		if (pkSouthVillage != null) {
			pkSouthVillage.onClick.AddListener (ChangeSouth);
			if (TSingleton<GameClient>.Instance.Village == "south") {
				pkSouthVillage.interactable = false;
			}
		}
		if (pkNorthVillage != null) {
			pkNorthVillage.onClick.AddListener (ChangeNorth);
			if (TSingleton<GameClient>.Instance.Village == "north") {
				pkNorthVillage.interactable = false;
			}
		}

		// 최초 ip로 돌아감
		if (pkChangeServer != null) {
			pkChangeServer.onClick.AddListener (OnClickChangeServer);
			// The button starts hidden and only appears through ShowVillageButton.
			pkChangeServer.gameObject.SetActive (false);
		}

		// Tutorial Init
		if (pkTutoInit != null) {
			pkTutoInit.onClick.AddListener (OnClickInitTutorial);
			if (!GkPlatform.IsEditor) {
				pkTutoInit.gameObject.SetActive (false);
			}
		}

		SetShowAni(false);
		SetShow(true);
	}

	public void ShowVillageButton()
	{
		if (pkChBG != null) {
			// The toggle reads activeInHierarchy, so an object under an inactive parent reads as
			// hidden and gets switched on.
			pkChBG.gameObject.SetActive(!pkChBG.gameObject.activeInHierarchy);
		}
		if (pkVillBG != null) {
			pkVillBG.gameObject.SetActive(!pkVillBG.gameObject.activeInHierarchy);
		}

		if (pkChangeServer != null) {
			pkChangeServer.gameObject.SetActive(!pkChangeServer.gameObject.activeInHierarchy);
		}
	}

	// Channel
	void ChangeChannel(int channelid)
	{
		// Zero or negative ids come only from full-server buttons.
		if (channelid <= 0) {
			string kText = TSingleton<GkTextManager>.Instance.GetTextFromUI ("serverfull");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice (kText);
			return;
		}
		if (TSingleton<GameClient>.Instance.ChannelID == channelid) {
			return;
		}
		ServerInfo kServerInfo = TSingleton<GameClient>.Instance.GetServerInfo (channelid);
		// An unknown channel is ignored without saving anything or reconnecting.
		if (kServerInfo == null) {
			return;
		}

		// Server ip를 저장한다. 
		PlayerPrefs.SetString ("LastChannelIP", kServerInfo.ip);
		// The ip is saved before reconnecting.
		TSingleton<GkUIManager>.Instance.ShowLoadingPage (true);
		TSingleton<GameClient>.Instance.Reconnection ();

		TSingleton<GkMapManager>.Instance.ClearLastVillagePos ();
	}
	// Channel

	// Village
	void ChangeEast () {
		this.SetChangeVillage ("east");
	}

	void ChangeWest() {
		this.SetChangeVillage("west");
	}

	void ChangeSouth() {
		this.SetChangeVillage("south");
	}

	void ChangeNorth() {
		this.SetChangeVillage("north");
	}

	private void SetChangeVillage (string village) {
		// Picking the current village sends no packet and keeps the saved village position.
		if (TSingleton<GameClient>.Instance.Village == village) {
			return;
		}
		SPPacket.SOCKET_VILLAGE_MOVE_REQ req = new SPPacket.SOCKET_VILLAGE_MOVE_REQ ();
		req.village = village;

		TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_VILLAGE_MOVE_REQ, req);

		// Village Map Clear
		TSingleton<GkMapManager>.Instance.ClearLastVillagePos ();
	}
	// Village

	// Server connect
	void OnClickChangeServer()
	{
		// 하드코딩 0.
		PlayerPrefs.SetInt("LastServerID", 0);

		// 재접속 
		TSingleton<GameClient>.Instance.Reconnection ();

		// this button disappear.
		pkChangeServer.gameObject.SetActive(false);
	}
	// Server

	// Tutorial Init
	void OnClickInitTutorial()
	{
		// On devices this is reachable only in the editor, because Start hides the button
		// elsewhere.
		TSingleton<GkUIManager>.Instance.CleanTutorial ();
	}

}
