/*
 * Lists selectable countries so the player can change their flag, then sends the change after
 * confirmation. SetNationalInfo builds the rows only once from the national info table, skipping
 * excluded short codes, and sizes the content; later calls just show the dialog. ChangeCountryCode
 * asks for confirmation, showing a change count read from PlayerPrefs. The message box callback
 * sends SOCKET_CHANGEFLAG_REQ with the chosen short code.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;

public class NationalDlg : UIBaseDialog
{
	public RectTransform pkContentRect;
	public UINationalData pkNationalData;
	/// <summary>
	/// Becomes true after the first build, so later calls reuse the existing rows.
	/// </summary>
	private bool bCreatedAll;
	private float fIncContentHeight = 91f;
	/// <summary>
	/// Short codes skipped when rows are built.
	/// </summary>
	private List<string> ExceptCountryList;

	void Start()
	{
		SetDialog(eUIDialogID.UID_NATIONAL_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		bCreatedAll = false;

		ExceptCountryList = new List<string>();
		ExceptCountryList.Add("AF");
		ExceptCountryList.Add("CD");
		ExceptCountryList.Add("KP");

		AddCloseButton();
		SetShow(false);
	}

	public void SetNationalInfo()
	{
		if (!bCreatedAll)
		{
			int nCount = 0;
			List<NATIONAL_INFO> pData = TSingleton<GkGameDataManager>.Instance.GetListAllData<NATIONAL_INFO>(BradaRen.GkBaseData.eGameDataType.eGDT_NATIONAL_INFO);
			if (pData != null)
			{
				pkNationalData.gameObject.SetActive(false);
				for (int i = 0; i < pData.Count; ++i)
				{
					if (ExceptCountryList.Contains(pData[i].SHORTCODE)) continue;
					UINationalData pkNation = Instantiate<UINationalData>(pkNationalData, pkNationalData.transform.parent);
					pkNation.SetNationalData(pData[i]);
					pkNation.gameObject.SetActive(true);
					++nCount;
				}
			}

			if (nCount > 0)
				pkContentRect.sizeDelta = new Vector2(0.0f, fIncContentHeight * ((nCount + 1) / 4) + 20f);

			// 생성완료
			bCreatedAll = true;
		}
		SetShow(true);
	}

	public void ChangeCountryCode(NATIONAL_INFO ninfo)
	{
		if (ninfo == null) return;

		// 국기 교체 횟수
		int nChange = PlayerPrefs.GetInt("NationalFlagChange", 0);

		// 변경여부 확인창
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("changecountry"), ninfo.COUNTRYNAME));
		sb.AppendLine(string.Format("({0} : {1} / {2})", TSingleton<GkTextManager>.Instance.GetTextFromSystem("nationalflag"), nChange, 3));
		// The short code travels as the message box parameter and returns in the callback's param.
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(sb.ToString(), CallBackChangeCountry, ninfo.SHORTCODE);
	}

	// 국적 변경 처리
	void CallBackChangeCountry(System.Object sender, eUIButtonEvent eEvent, string param)
	{
		// 메시지 박스 닫기
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		// 확인
		if (eEvent == eUIButtonEvent.UIBTNEVENT_OK && param.Length > 0)
		{
			SPPacket.SOCKET_CHANGEFLAG_REQ pkPacket = new SPPacket.SOCKET_CHANGEFLAG_REQ();
			pkPacket.charunique = TSingleton<GameClient>.Instance.CharUnique;
			pkPacket.country = param;
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_CHANGEFLAG_REQ, pkPacket);
		}
	}
}
