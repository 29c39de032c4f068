/*
 * Displays one row of a PVP room list. SetPVPListData parses a server record into one of two
 * views: an empty room with a create button, or an occupied room showing the opponent and a join
 * countdown. The parsed room ID gates everything else: Update counts down only while it is
 * nonzero, and both click handlers return early when it is zero. When the countdown runs out,
 * Update disables joining and clears the room ID, so later clicks do nothing.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPVPListData : MonoBehaviour
{
	public Text pkRoomID;
	public Text pkEmptyRoom;
	public Image pkCharNational;
	public Image pkCharRace;
	public Image pkCharVocation;
	public Image pkWeapon;
	public TextMeshProUGUI pkCharName;
	public Text pkRoomTimer;
	public Button pkCreateBattle;
	public Text pkCreateText;
	public Button pkJoinBattle;
	public Text pkJoinText;

	/// <summary>
	/// Room ID from the last parsed record; zero means no room, which stops Update and turns both
	/// buttons into no-ops.
	/// </summary>
	private int nRoomID;
	/// <summary>
	/// Absolute join deadline in Time.time seconds; zero for an empty room, so Update leaves the
	/// timer text alone.
	/// </summary>
	private float fRoomRemainTime;
	/// <summary>
	/// Seconds until the next countdown refresh; it is reloaded to 1 so the text is redrawn about
	/// once per second rather than every frame.
	/// </summary>
	private float fUpdateTimer;

	public UIPVPListData()
	{
		nRoomID = 0;
		fRoomRemainTime = 0.0f;
		fUpdateTimer = 1.0f;
	}

	void Start()
	{
		pkCreateBattle.onClick.AddListener(OnClickCreateBattle);
		pkJoinBattle.onClick.AddListener(OnClickJoinBattle);
	}

	void Update()
	{
		if (nRoomID == 0) {
			return;
		}

		fUpdateTimer -= Time.deltaTime;
		if (fUpdateTimer < 0.0f) {
			if (fRoomRemainTime > 0.0f) {
				// The cast truncates toward zero, so a deadline 0.5 s past still gives 0 and shows
				// zero time; only about 1.5 s past does nTimer reach -1 and close the row.
				int nTimer = (int)(fRoomRemainTime - Time.time);
				if (nTimer < 0) {
					pkJoinBattle.interactable = false;
					nRoomID = 0;
				}
				else {
					pkRoomTimer.text = SPUtil.GetTimeStringForDate((double)nTimer);
				}
			}
			fUpdateTimer = 1.0f;
		}
	}

	public void SetPVPListData(string datainfo)
	{
		// An empty string, a missing own character, or fewer than two fields each leave the row as
		// it was.
		if (datainfo.Length <= 0) {
			return;
		}

		GkCharUser charuser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (charuser == null) {
			return;
		}

		string[] datalist = datainfo.Split(CharDefine.ServerDataSeperator, System.StringSplitOptions.None);
		if (datalist.Length < 2) {
			return;
		}

		// Field 0 is the room ID, and int.Parse throws if it is not an integer. A record with
		// fewer than ten fields is treated as an empty room.
		nRoomID = int.Parse(datalist[0]);
		if (datalist.Length < 10) {
			pkRoomID.text = nRoomID.ToString();

			pkCharNational.gameObject.SetActive(false);
			pkCharRace.gameObject.SetActive(false);
			pkCharVocation.gameObject.SetActive(false);
			pkWeapon.gameObject.SetActive(false);
			pkCharName.gameObject.SetActive(false);
			pkJoinBattle.gameObject.SetActive(false);

			pkRoomID.gameObject.SetActive(true);
			pkEmptyRoom.gameObject.SetActive(true);
			pkCreateBattle.gameObject.SetActive(true);

			// {0:n0} adds digit grouping, e.g. 12000 shows as 12,000 under an English culture.
			pkCreateText.text = string.Format("Open Exp {0:n0}", charuser.GetPVPExpRates());
		
			// Zero keeps Update from running the countdown for an empty room.
			fRoomRemainTime = 0.0f;
		}
		else {
			// Occupied room: field 1 is the creation time, fields 2 to 5 are the name, race icon,
			// vocation and country names, and fields 7 to 9 are level, weapon item ID and age.
			double dCreateDatetime = double.Parse(datalist[1]);
			string szCharName = datalist[2];
			string szICONNAME = datalist[3];
			string szVocationName = datalist[4];
			string szCountryNation = datalist[5];
			int nLevel = int.Parse(datalist[7]);
			int nWeaponUnique = int.Parse(datalist[8]);
			int nAge = int.Parse(datalist[9]);
			
			pkCharNational.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(szCountryNation);
			pkCharRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(szICONNAME);
			pkCharVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(szVocationName);
			
			// A weapon ID of zero or less shows the placeholder icon; otherwise the item icon is
			// shown, plus a grade overlay when the item's attribute 4 is set.
			if (nWeaponUnique > 0) {
				pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(nWeaponUnique);

				GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(nWeaponUnique);
				if (pkItemInfo != null) {
					if (pkItemInfo.IsItemATB(4)) {
						TSingleton<GkUIManager>.Instance.MakeWeaponGradeIcon(pkWeapon.gameObject, pkItemInfo.GetItemLevel());
					}
				}
			}
			else {
				pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("emptyweapon");
			}

			System.Text.StringBuilder szTextBuilder = new System.Text.StringBuilder();
			szTextBuilder.Append("<color=white>{0} Lv.{1} [Age:{2}]");
			pkCharName.SetText(string.Format(szTextBuilder.ToString(), szCharName, nLevel, nAge));
			 
			pkCharNational.gameObject.SetActive(true);
			pkCharRace.gameObject.SetActive(true);
			pkCharVocation.gameObject.SetActive(true);
			pkWeapon.gameObject.SetActive(true);
			pkCharName.gameObject.SetActive(true);
			pkJoinBattle.gameObject.SetActive(true);
			
			pkRoomID.gameObject.SetActive(false);
			pkEmptyRoom.gameObject.SetActive(false);
			pkCreateBattle.gameObject.SetActive(false);

			pkJoinText.text = string.Format("Join Exp {0:n0}", charuser.GetPVPExpRates());

			// The join window ends 600 seconds after creation. If 120 seconds have passed, the
			// deadline is Time.time + 480 and the timer starts at 480. A room older than 600
			// seconds gets a past deadline, which Update closes on its next tick.
			int nPassedSecond = (int)SPUtil.GetPassedSeconds(dCreateDatetime);
			fRoomRemainTime = Time.time + (600 - nPassedSecond);

			int nTimer = (int)(fRoomRemainTime - Time.time);
			pkRoomTimer.text = SPUtil.GetTimeStringForDate((double)nTimer);
		}		
	}

	public void OnClickCreateBattle()
	{
		if(nRoomID==0) {
			return; 
		}

		GkCharUser charuser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (charuser == null) {
			return;
		}

		// Creating needs current experience at least equal to the PVP experience rate; otherwise a
		// notice built from the expneed text shows the required amount.
		if (charuser.GetCurrentExp() < charuser.GetPVPExpRates()) {
			string szFormat = TSingleton<GkTextManager>.Instance.GetTextFromUI("expneed");
			string szMessage = string.Format(szFormat, charuser.GetPVPExpRates());
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(szMessage);
			return;
		}

		string szCreateTitle = TSingleton<GkTextManager>.Instance.GetTextFromUI("createpvp");
		// The dialog receives "roomID,maxHP", e.g. "7,350", together with the create event ID.
		string szUseParams = string.Format("{0},{1}", nRoomID, charuser.GetMaxHP());

		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szCreateTitle, szUseParams, eUIButtonEvent.UIBTNEVENT_CREATEPVP);
	}

	public void OnClickJoinBattle()
	{
		if(nRoomID==0) {
			return; 
		}

		GkCharUser charuser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (charuser == null) {
			return;
		}

		// Same experience check and parameter format as creating, but with the join title and join
		// event.
		if (charuser.GetCurrentExp() < charuser.GetPVPExpRates()) {
			string szFormat = TSingleton<GkTextManager>.Instance.GetTextFromUI("expneed");
			string szMessage = string.Format(szFormat, charuser.GetPVPExpRates());
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(szMessage);
			return;
		}

		string szJoinTitle = TSingleton<GkTextManager>.Instance.GetTextFromUI("joinpvp");
		string szUseParams = string.Format("{0},{1}", nRoomID, charuser.GetMaxHP());

		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szJoinTitle, szUseParams, eUIButtonEvent.UIBTNEVENT_JOINPVP);
	}
}
